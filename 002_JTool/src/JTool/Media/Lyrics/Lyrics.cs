/*
 * Holds a timed lyric sheet with its metadata, keyed by timestamps in centiseconds, and reads and
 * writes it as LRC text. Lines live in a sorted dictionary, and _keys mirrors its keys as a list
 * for binary search, so every change to _lyrics must be followed by RebuildKey. Lookups return the
 * line showing at a given time after applying Offset, which is kept in milliseconds and divided by
 * ten when used. Saving writes header tags, then one line per timestamp or each text once with all
 * its time tags.
 */
using JTool.Media.Lyrics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;

namespace JTool.Media.Lyrics;
public class Lyrics
{
	private readonly List<int> _keys = new();
	private const string EDITOR = "JToolCore, http://tools.example/software/jtool";
	private static readonly string VERSION = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "Unknown";

	public string Album { get; set; }
	public string Artist { get; set; }
	public string Author { get; set; }
	public string Creator { get; set; }
	public string Editor { get; private set; }
	private SortedDictionary<int, Lyric> _lyrics = new();
	public int Length { get; set; }
	public int Offset { get; set; }
	public string Title { get; set; }
	public string Version { get; private set; }
	public IEnumerable<Lyric> Lines
	{
		get
		{
			foreach (Lyric lrc in _lyrics.Values)
			{
				yield return lrc;
			}
		}
	}

	public string this[TimeSpan time]
		=> this[(int)time.TotalCentiseconds()];
	public string this[int time]
		=> GetLyric(time);

	public Lyric GetLyricItem(int time)
	{
		// Offset is in milliseconds, so +500 shifts the lookup 50 centiseconds later and each
		// lyric appears that much earlier.
		int k = time + Offset / 10;
		if (_lyrics.ContainsKey(k))
			return _lyrics[k];

		// On a miss BinarySearch returns the complement of the insertion index. A result of -1
		// means k precedes every line or there are none; otherwise Abs(i) - 2 is the line just
		// before k. With keys 100, 500, 900 and k = 600 it returns -3, giving index 1, the line at
		// 500.
		int i = _keys.BinarySearch(k);
		if (i is -1)
			return null;
		return _lyrics[_keys[Math.Abs(i) - 2]];
	}
	public bool TryGetLyricItem(int time, [NotNullWhen(true)] out Lyric lyric)
	{
		lyric = GetLyricItem(time);
		return lyric != null;
	}
	public string GetLyric(int time)
	{
		if (!TryGetLyricItem(time, out Lyric item))
		{
			return null;
		}
		return item.Text;
	}
	public string[] GetLyrics(TimeSpan start, TimeSpan end)
		=> GetLyrics((int)start.TotalCentiseconds(), (int)end.TotalCentiseconds());
	public string[] GetLyrics(int start, int end)
	{
		if (end < start)
			(start, end) = (end, start);

		// Returns the lines from the one showing at start through the one showing at end. If start
		// precedes the first line the range begins at index 0; if end does, the result is empty.
		// Keys 100, 500, 900 with start 200 and end 950 give all three texts.
		if (TryGetLyricItem(end, out Lyric item))
		{
			int i = _keys.IndexOf(item.Timestamp);
			int a = 0;
			if (TryGetLyricItem(start, out Lyric start_item))
			{
				a = _keys.IndexOf(start_item.Timestamp);
			}
			int c = i - a + 1;
			return _keys.Skip(a)
				.Take(c)
				.Select(i => _lyrics[i].Text)
				.ToArray();
		}
		return [];
	}
	public string[] GetLyrics(TimeSpan time, uint count)
		=> GetLyrics((int)time.TotalCentiseconds(), count);
	public string[] GetLyrics(int time, uint count)
	{
		if (count < 2)
			throw new ArgumentOutOfRangeException(nameof(count), "Count must >= 2");

		List<string> l = [];
		// When nothing is showing yet, an empty current line is followed by the first count - 1
		// texts. Either way the result is padded to exactly count entries, so keys 100 and 500
		// with count 3, asked before 100, give "", then 100's and 500's texts.
		if (TryGetLyricItem(time, out Lyric item))
		{
			int i = _keys.IndexOf(item.Timestamp);
			foreach (int k in _keys.Skip(i).Take((int)count))
			{
				l.Add(_lyrics[k].Text);
			}
		}
		else
		{
			l.Add(string.Empty);
			foreach (int k in _keys.Take((int)count - 1))
			{
				l.Add(_lyrics[k].Text);
			}
		}
		while (l.Count < count)
			l.Add(string.Empty);

		return l.ToArray();
	}

	public bool Add(TimeSpan time, string lyric)
		=> Add((int)time.TotalCentiseconds(), lyric);
	public bool Add(int time, string lyric)
	{
		if (_lyrics.ContainsKey(time))
			return false;

		_lyrics.Add(time, new Lyric(time, lyric));
		RebuildKey();
		return true;
	}

	public bool Remove(TimeSpan time)
		=> Remove((int)time.TotalCentiseconds());
	public bool Remove(int time)
	{
		if (!_lyrics.ContainsKey(time))
			return false;

		_lyrics.Remove(time);
		RebuildKey();
		return true;
	}

	public bool AdjustTime(int time, int offset, TimeConflictSolution solution = TimeConflictSolution.AutoAdjust)
	{
		// The line is found with Offset applied but moved from its stored timestamp, and offset
		// here is in centiseconds.
		Lyric? lrc = GetLyricItem(time);
		if (lrc is null)
			return false;

		int newtime = lrc.Timestamp + offset;
		if (_lyrics.ContainsKey(newtime))
		{
			newtime = SolveConfliction(lrc.Timestamp, newtime, solution);
			if (newtime < 0)
				return false;
		}

		// The line is removed under its old key before its Timestamp changes, keeping key and
		// Timestamp equal; the IndexOf lookups in GetLyrics rely on this.
		_lyrics.Remove(lrc.Timestamp);
		lrc.Timestamp = newtime;
		_lyrics.Add(lrc.Timestamp, lrc);

		RebuildKey();
		return true;
	}
	private int SolveConfliction(int oldTime, int newTime, TimeConflictSolution solution)
	{
		int o = -1;
		switch (solution)
		{
			case TimeConflictSolution.Overwrite:
				_lyrics.Remove(newTime);
				return newTime;
			// AutoAdjust steps from the clashing time back toward the old time: +1 when moving
			// earlier, -1 when moving later. AdjustToLater always steps +1, and any other value
			// steps -1. Moving 500 by +400 onto an occupied 900 tries 899, then 898, and so on;
			// walking below zero gives -1.
			case TimeConflictSolution.AutoAdjust:
				if (oldTime > newTime)
					o = 1;
				break;
			case TimeConflictSolution.AdjustToLater:
				o = 1;
				break;
		}
		while (newTime >= 0)
		{
			if (!_lyrics.ContainsKey(newTime))
			{
				return newTime;
			}
			else
			{
				newTime += o;
			}
		}
		return -1;

	}

	public void CalibrateTimestamp()
	{
		if (Offset == 0)
			return;

		// Subtracting Offset / 10 from every key bakes the offset in, so each line is still found
		// at the same moment once Offset is zero; the uniform shift keeps keys distinct and in
		// order.
		int t = Offset / 10;
		SortedDictionary<int, Lyric> dictionary = new();
		foreach (KeyValuePair<int, Lyric> pair in _lyrics)
		{
			pair.Value.Timestamp -= t;
			dictionary.Add(pair.Key - t, pair.Value);
		}
		_lyrics = dictionary;
		RebuildKey();
		Offset = 0;
	}
	private void RebuildKey()
	{
		_keys.Clear();
		_keys.AddRange(_lyrics.Keys);
	}

	public bool SaveToLrc(string filename, bool compress = true, bool overwrite = false)
	{
		if (string.IsNullOrWhiteSpace(filename))
			return false;
		if (File.Exists(filename) && overwrite == false)
			return false;

		Editor = EDITOR;
		Version = VERSION;
		File.WriteAllText(filename, this.GenerateLrc(compress));
		return true;
	}
	private string GenerateLrc(bool compress)
	{
		StringBuilder sb = new();
		sb.AppendLrcTag("al", Album)
			.AppendLrcTag("ar", Artist)
			.AppendLrcTag("au", Author)
			.AppendLrcTag("by", Creator)
			.AppendLrcTag("re", Editor)
			.AppendLrcTag("ti", Title)
			.AppendLrcTag("ve", Version);
		if (Length > 0)
			sb.AppendFormat("[length:{0}]{1}", new Lyric(Length, string.Empty).TimestampString, Environment.NewLine);
		if (Offset != 0)
			sb.AppendFormat("[offset:{0}{1}]{2}", Offset > 0 ? "+" : "-", Math.Abs(Offset), Environment.NewLine);


		if (compress)
		{
			foreach (var pair in CompressLyric())
			{
				sb.Append(pair.Value);
				sb.AppendLine(pair.Key);
			}
		}
		else
		{
			foreach (Lyric lrc in _lyrics.Values)
			{
				sb.Append(lrc.LrcTag);
				sb.AppendLine(lrc.Text);
			}
		}
		return sb.ToString();
	}
	private Dictionary<string, string> CompressLyric()
	{
		// Text:Tags
		Dictionary<string, string> dictionary = [];
		foreach (Lyric lrc in _lyrics.Values)
		{
			// Lines with identical text collect all their time tags, so "la" at two times is
			// written once, after both tags.
			if (!dictionary.TryAdd(lrc.Text, lrc.LrcTag))
				dictionary[lrc.Text] += lrc.LrcTag;
		}
		return dictionary;
	}
	public bool LoadFromLrc(string filename)
	{
		if (string.IsNullOrWhiteSpace(filename))
			return false;
		if (!File.Exists(filename))
			return false;

		// Resets the metadata so values from a previous sheet do not survive when the file lacks
		// those tags.
		Album = Artist = Author = Creator = Editor = Title = Version = string.Empty;
		Length = Offset = 0;
		ParseLrc(File.ReadAllLines(filename));
		RebuildKey();
		return true;
	}
	private static readonly char[] SPLITTER = [':', '.'];
	private void ParseLrc(string[] lines)
	{
		_lyrics.Clear();
		List<int> time_tags = [];
		foreach (string line in lines)
		{
			time_tags.Clear();
			string pending_text = line;
			// Strips bracket groups one at a time: metadata tags are applied, timestamps are
			// collected and other groups are dropped. The text that remains is shared by every
			// timestamp on the line, so "[00:12.34][01:00.00]Hi" adds "Hi" at 1234 and 6000.
			while (true)
			{
				string? sqrb = CutFirstSquareBrackets(ref pending_text);
				if (sqrb is null)
				{
					break;
				}

				if (ParseAndApplySpecialTag(sqrb))
					continue;

				int ts = ParseTimestamp(sqrb);
				if (ts >= 0)
				{
					time_tags.Add(ts);
				}
			}
			foreach (int tag in time_tags)
			{
				string text = pending_text.Trim();
				if (_lyrics.ContainsKey(tag))
				{
					// A timestamp already present, from this line or an earlier one, gets the new
					// text appended after a space.
					_lyrics[tag].Text += " " + text;
				}
				else
				{
					_lyrics.Add(tag, new(tag, text));
				}
			}
		}
	}
	private string? CutFirstSquareBrackets(ref string text)
	{
		if (string.IsNullOrWhiteSpace(text))
			return null;
		int l = text.IndexOf('[');
		if (l < 0)
			return null;
		int r = text.IndexOf(']', l);
		if (r < 0)
			return null;

		string result = text.Substring(l + 1, r - l - 1);
		text = text[..l] + text[(r + 1)..];
		return result;
	}
	private bool ParseAndApplySpecialTag(string text)
	{
		if (string.IsNullOrWhiteSpace(text) || text.Length < 2)
			return false;

		string[] split = text.Split(':', 2);
		if (split.Length < 2)
		{
			return false;
		}

		string value = split[1].Trim();
		// Tags are matched case-insensitively on their first two letters, so a timestamp such as
		// "00:12.34" falls through to ParseTimestamp; only length and offset check the full word.
		switch (text.Left(2).ToLower())
		{
			case "al":
				Album = value;
				return true;
			case "ar":
				Artist = value;
				return true;
			case "au":
				Author = value;
				return true;
			case "by":
				Creator = value;
				return true;
			case "le":
				if (text.ToLower().Left(6) != "length")
					return false;
				// Skips "length:" and reads the rest as a timestamp, so a malformed length becomes
				// -1.
				Length = ParseTimestamp(text[7..].Trim());
				return true;
			case "of":
				if (text.ToLower().Left(6) != "offset")
					return false;
				Offset = ParseOffset(value);
				return true;
			case "re":
				Editor = value;
				return true;
			case "ti":
				Title = value;
				return true;
			case "ve":
				Version = value;
				return true;
		}
		return false;
	}

	private int ParseTimestamp(string text)
	{
		string[] splitted = text.Split(SPLITTER);
		int milliseconds = 0, centiseconds = 0;
		if (splitted.Length is < 2 or > 3)
			return -1;

		// Mins
		if (!int.TryParse(splitted[0], out int mins))
			return -1;
		// Sec
		if (!int.TryParse(splitted[1], out int sec))
			return -1;

		// Milliseconds
		if (splitted.Length is 3)
		{
			if (splitted[2].Length > 2)
			{
				if (!int.TryParse(splitted[2], out milliseconds))
					return -1;
			}
			else
			{
				if (!int.TryParse(splitted[2], out centiseconds))
					return -1;
			}
		}
		// A fraction of three or more digits is read as milliseconds, one or two as centiseconds:
		// "01:02.345" and "01:02.34" both give 6234, while "01:02.5" gives 6205.
		return (mins * 60 + sec) * 100 + milliseconds / 10 + centiseconds;
	}
	private int ParseOffset(string text)
	{
		if (text.StartsWith("+"))
		{
			if (int.TryParse(text[1..].Trim(), out int milliseconds))
				return milliseconds;
		}
		else if (text.StartsWith("-"))
		{
			if (int.TryParse(text[1..].Trim(), out int milliseconds))
				return -milliseconds;
		}
		else
		{
			if (int.TryParse(text, out int milliseconds))
				return milliseconds;
		}
		// Offsets are in milliseconds with an optional sign; unparseable text gives 0.
		return 0;
	}
}
