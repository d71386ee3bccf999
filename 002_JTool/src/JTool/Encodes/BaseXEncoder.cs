/*
 * Encodes bytes as text over a caller-chosen alphabet of distinct printable ASCII characters,
 * reading each fixed-size block of bytes as one big-endian number and writing it in base Count.
 * The constructor validates the alphabet, builds the reverse lookup and picks the block geometry,
 * and Encode and Decode share these. A trailing partial block is written at the width its largest
 * possible value needs, and Decode gets its byte count back from that width.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

namespace JTool.Encodes;

public class BaseXEncoder
{
	/// <summary>
	/// Codes 33 to 126 give 94 characters, and duplicates are rejected, so the alphabet never grows
	/// past this capacity.
	/// </summary>
	private const int MAX = 94;

	private readonly List<char> CHARS = new(MAX);
	/// <summary>
	/// Maps each alphabet character back to its digit value for decoding.
	/// </summary>
	private readonly Dictionary<char, ulong> REV;

	public int BlockSize { get; init; }
	public int Count => CHARS.Count;
	public int EncodedSize { get; init; }
	public double Ratio { get; init; }
	public ReadOnlyCollection<char> Characters => CHARS.AsReadOnly();

	public BaseXEncoder(string chars)
		: this(chars.ToCharArray()) { }

	public BaseXEncoder(IEnumerable<char> chars)
	{
		InitializeCharList(chars);
		REV = InitializeReverseDictionary();
		var (d, b) = FindBestBlockSize();
		EncodedSize = d;
		BlockSize = b;
		Ratio = (double)EncodedSize / BlockSize;
	}

	private void InitializeCharList(IEnumerable<char> chars)
	{
		foreach (char c in chars)
		{
			if (!c.IsPrintableAscii())
				throw new ArgumentException($"'{c}' is not a printable ASCII character.", nameof(chars));

			if (CHARS.Contains(c))
				throw new ArgumentException($"Character '{c}' is duplicated.", nameof(chars));

			CHARS.Add(c);
		}
		if (Count < 2)
			throw new ArgumentException("Chars too short, must >= 2.", nameof(chars));
	}
	private Dictionary<char, ulong> InitializeReverseDictionary()
	{
		return CHARS.Select((Char, Index) => new { Char, Index })
			.ToDictionary(o => o.Char, o => (ulong)o.Index);
	}

	/// <summary>
	/// 256 to the powers 1 through 7, the value ranges of blocks of one to seven bytes; seven is
	/// the largest block whose value fits a ulong.
	/// </summary>
	private static readonly ulong[] E256 = [256, 65536, 16777216, 4294967296, 1099511627776, 281474976710656, 72057594037927936];
	/// <returns>(encodeSize, blockSize)</returns>
	private (int encodeSize, int blockSize) FindBestBlockSize()
	{
		int bestSize = 0;
		int blockSize = 0;
		int bestBlocks = 0;
		double marginValue = double.MaxValue;

		// For each block size, r is the number of base-Count digits it needs and ceil(r) - r the
		// wasted digit capacity; the least waste wins, with earlier sizes winning ties. With 85
		// characters, four bytes give r of about 4.99, so each 4 bytes become 5 characters.
		foreach (ulong exp in E256)
		{
			double r = Math.Log(exp, Count);
			if (double.IsInteger(r))
				return ((int)r, blockSize + 1);

			int i = (int)Math.Ceiling(r);
			double vl = Math.Abs(r - i);
			if (vl < marginValue)
			{
				bestSize = i;
				marginValue = vl;
				bestBlocks = blockSize;
			}
			blockSize++;
		}
		return (bestSize, bestBlocks + 1);
	}

	public string? Encode(byte[] bytes)
	{
		if (bytes is null)
			return null;
		if (bytes.Length == 0)
			return string.Empty;
		return InternalEncode([.. bytes]);
	}
	public byte[]? Decode(string text)
	{
		if (text is null)
			return null;
		if (text.Length == 0)
			return [];

		List<byte> b = new(text.Length * BlockSize / EncodedSize + BlockSize);
		int i = 0;
		for (; i + EncodedSize <= text.Length; i += EncodedSize)
			b.AddRange(BaseXToBytes(text.Substring(i, EncodedSize), BlockSize));
		// A shorter tail came from a partial block, so its byte count is the smallest n whose
		// maximum value needs at least as many characters as the tail.
		if (i < text.Length)
		{
			int n = 1;
			while (MaxLength(n) < text.Length - i)
				n++;
			b.AddRange(BaseXToBytes(text[i..], n));
		}
		return [.. b];
	}
	private string InternalEncode(List<byte> b)
	{
		StringBuilder bd = new(b.Count * EncodedSize / BlockSize);
		ulong last = 0;
		while (b.Count >= BlockSize)
		{
			ulong u = BytesToUlong(b.GetRange(0, BlockSize), last);
			b.RemoveRange(0, BlockSize);
			// Full blocks are padded with the zero digit to EncodedSize, so Decode can split the
			// text at fixed widths.
			bd.Append(UlongToBaseX(u, true));
		}
		if (b.Count > 0)
		{
			ulong u = BytesToUlong(b);
			bd.Append(UlongToBaseX(u, false).PadLeft(MaxLength(b.Count), CHARS[0]));
		}
		return bd.ToString();
	}

	private static ulong BytesToUlong(List<byte> b, ulong last = 0)
	{
		ulong u = last;
		foreach (byte c in b)
		{
			u = (u << 8) + c;
		}
		return u;
	}

	private byte[] BaseXToBytes(string s, int count)
	{
		ulong u = 0;
		// A character outside the alphabet makes the dictionary lookup throw KeyNotFoundException.
		foreach (char c in s)
			u = u * (ulong)Count + REV[c];

		byte[] b = new byte[count];
		// Writes the value's low count bytes in big-endian order, filling from the end.
		for (int i = count - 1; i >= 0; i--, u >>= 8)
			b[i] = (byte)u;
		return b;
	}

	// Length of the largest value that the specified count of bytes takes, which is the length of a last group of that many bytes.
	private int MaxLength(int bytes)
		=> UlongToBaseX((1UL << 8 * bytes) - 1, false).Length;

	// Algorithm
	/*
	 * Data: UInt64
	 * Table: Characters.
	 * Fill: Fill up to the EncodedSize.
	 * 
	 * Index = Data % Table.Count
	 * Add Char from Table by Index
	 * Data /= Table.Count
	 * Until Data = 0
	 * Reverse chars
	 * If Fill then
	 *		Until Chars.Count = EncodedSize
	 *		Add Table[0]
	 * End
	 */
	private string UlongToBaseX(ulong u, bool fill)
	{
		ulong mc = (ulong)Count;

		var c = new List<char>(EncodedSize);
		while (u >= mc)
		{
			ulong i = u % mc;
			c.Add(CHARS[(int)i]);
			u /= mc;
		}
		c.Add(CHARS[(int)u]);
		if (fill)
		{
			while (c.Count < EncodedSize)
				c.Add(CHARS[0]);
		}
		return new string([.. c.Reverse<char>()]);
	}
}
