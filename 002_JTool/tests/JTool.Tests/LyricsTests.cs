/*
 * Tests load LRC text written to a temporary directory and check tag parsing, timestamp expansion,
 * and time lookup with the file's offset. They also cover range and count queries, adding and
 * removing lines, moving lines under each TimeConflictSolution, folding the offset into the
 * stamps, and saving back to LRC. Timestamps are in hundredths of a second: [00:01.00] is 100 and
 * the 500 ms offset is 50.
 */
using JTool.Media.Lyrics;

namespace JTool.Tests;

public class LyricsTests : IDisposable
{
    private const string LRC = """
        [ar:Artist]
        [al:Album]
        [au:Author]
        [by:Creator]
        [re:Editor]
        [ti:Title: Part 1]
        [ve:1.0]
        [length: 03:20.00]
        [offset:+500]

        [00:01.00][00:05.500]One
        [00:03]Two
        [00:07.25]Three
        """;

    /// <summary>
    /// Each test instance gets its own temporary directory, which Dispose deletes recursively.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private Lyrics Load(string content = LRC)
    {
        var path = Path.Combine(_dir, Guid.NewGuid().ToString("N") + ".lrc");
        File.WriteAllText(path, content);
        var lyrics = new Lyrics();
        Assert.True(lyrics.LoadFromLrc(path));
        return lyrics;
    }

    /// <summary>
    /// Joins each line as its timestamp followed by its text, for example "100One", in stored
    /// order.
    /// </summary>
    private static string Dump(Lyrics lyrics) => string.Join(",", lyrics.Lines.Select(l => l.Timestamp + l.Text));

    [Fact]
    public void LoadFromLrc_ReadsTagsAndTimestamps()
    {
        var lyrics = Load();

        Assert.Equal(["Artist", "Album", "Author", "Creator", "Editor", "Title: Part 1", "1.0"],
            [lyrics.Artist, lyrics.Album, lyrics.Author, lyrics.Creator, lyrics.Editor, lyrics.Title, lyrics.Version]);
        Assert.Equal(20000, lyrics.Length);
        Assert.Equal(500, lyrics.Offset);
        // Lines come out sorted by time, and a line with two stamps appears once per stamp. The
        // three-digit fraction .500 is read as 550.
        Assert.Equal("100One,300Two,550One,725Three", Dump(lyrics));
        // A bracketed label in the middle of a line is removed, and both spaces around it are
        // kept.
        Assert.Equal("900Words before  after", Dump(Load("[00:09]Words before [label] after")));
        Assert.False(new Lyrics().LoadFromLrc(Path.Combine(_dir, "missing.lrc")));
    }

    /// <summary>
    /// The offset adds 50 hundredths to the query. Time 0 looks at 50, which is before the first
    /// line at 100, so there is no text. Time 249 looks at 299, still before Two at 300.
    /// </summary>
    [Theory]
    [InlineData(0, null)]
    [InlineData(50, "One")]
    [InlineData(249, "One")]
    [InlineData(99999, "Three")]
    public void Indexer_FindsLineInEffect_WithOffset(int time, string? text)
    {
        var lyrics = Load();
        Assert.Equal(text, lyrics[time]);
        // The TimeSpan overload takes milliseconds, so time is multiplied by 10.
        Assert.Equal(text, lyrics[TimeSpan.FromMilliseconds(time * 10)]);
    }

    [Fact]
    public void GetLyrics_ByRange_AndByCount()
    {
        var lyrics = Load();

        Assert.Equal(["One", "Two", "One", "Three"], lyrics.GetLyrics(0, 700));
        // The two times bound the range in either order, shifted by the offset: 600 and 250 cover
        // 300 to 650, which holds Two and One.
        Assert.Equal(["Two", "One"], lyrics.GetLyrics(600, 250));
        Assert.Empty(lyrics.GetLyrics(0, 10));

        // With a count, the first entry is the line in effect at the time plus the offset, and
        // later lines follow, padded with empty strings. At 0 no line is in effect yet, so the
        // first entry is empty. A count of 1 throws.
        Assert.Equal(["Two", "One", "Three"], lyrics.GetLyrics(250, 3u));
        Assert.Equal(["Three", "", ""], lyrics.GetLyrics(TimeSpan.FromSeconds(7), 3u));
        Assert.Equal(["", "One", "Two"], lyrics.GetLyrics(0, 3u));
        Assert.Throws<ArgumentOutOfRangeException>(() => lyrics.GetLyrics(0, 1u));
    }

    [Fact]
    public void Add_And_Remove()
    {
        var lyrics = Load();

        // Add refuses a time that is already taken (300). A TimeSpan of 4 s is 400, and 360 plus
        // the offset reaches that new line.
        Assert.False(lyrics.Add(300, "Again"));
        Assert.True(lyrics.Add(TimeSpan.FromSeconds(4), "Four"));
        Assert.Equal("Four", lyrics[360]);
        Assert.True(lyrics.Remove(400));
        Assert.False(lyrics.Remove(400));
        Assert.Equal("Two", lyrics[360]);
    }

    /// <summary>
    /// When a line is moved onto a taken time, Overwrite drops the line already there. AutoAdjust
    /// stops one hundredth short on the side the line came from (A ends at 199, C at 201).
    /// AdjustToEarlier and AdjustToLater place the line one before or one after the line already
    /// there, whatever the direction. With no conflict, the target time is used as given.
    /// </summary>
    [Theory]
    [InlineData(100, 100, TimeConflictSolution.Overwrite, "200A,300C")]
    [InlineData(100, 100, TimeConflictSolution.AutoAdjust, "199A,200B,300C")]
    [InlineData(300, -100, TimeConflictSolution.AutoAdjust, "100A,200B,201C")]
    [InlineData(300, -100, TimeConflictSolution.AdjustToEarlier, "100A,199C,200B")]
    [InlineData(100, 100, TimeConflictSolution.AdjustToLater, "200B,201A,300C")]
    [InlineData(100, 50, TimeConflictSolution.AdjustToLater, "150A,200B,300C")]
    public void AdjustTime_SolvesConflicts(int time, int offset, TimeConflictSolution solution, string expected)
    {
        var lyrics = new Lyrics();
        lyrics.Add(100, "A");
        lyrics.Add(200, "B");
        lyrics.Add(300, "C");

        Assert.True(lyrics.AdjustTime(time, offset, solution));
        Assert.Equal(expected, Dump(lyrics));
    }

    [Fact]
    public void AdjustTime_Refuses_WithoutLineOrRoomEarlier()
    {
        var lyrics = new Lyrics();
        lyrics.Add(5, "A");
        lyrics.Add(0, "B");

        // Moving A to 0 finds no earlier room, since B sits at 0, so the call is refused. In an
        // empty Lyrics there is no line to move.
        Assert.False(lyrics.AdjustTime(5, -5, TimeConflictSolution.AdjustToEarlier));
        Assert.False(new Lyrics().AdjustTime(0, 1));
        Assert.Equal("0B,5A", Dump(lyrics));
    }

    [Fact]
    public void CalibrateTimestamp_FoldsOffsetIntoStamps()
    {
        var lyrics = Load();
        // Calibration subtracts the 50 offset from each stamp (100 becomes 50) and sets Offset to
        // 0, so lookups then use the time directly: 250 is Two and 600 is One.
        lyrics.CalibrateTimestamp();

        Assert.Equal(0, lyrics.Offset);
        Assert.Equal("50One,250Two,500One,675Three", Dump(lyrics));
        Assert.Equal("Two", lyrics[250]);
        Assert.Equal("One", lyrics[600]);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SaveToLrc_IsLoadedBackTheSame(bool compress)
    {
        var lyrics = Load();
        var path = Path.Combine(_dir, "saved.lrc");

        Assert.True(lyrics.SaveToLrc(path, compress));
        // Compressed output puts both stamps of "One" on a single line, so only one line ends in
        // "]One".
        Assert.Equal(compress ? 1 : 2, File.ReadAllLines(path).Count(l => l.EndsWith("]One")));

        var loaded = new Lyrics();
        Assert.True(loaded.LoadFromLrc(path));
        // Editor comes back as a fixed value written by SaveToLrc rather than the loaded "Editor";
        // the other tags, Version, Length and Offset survive.
        Assert.Equal(["Artist", "Album", "Author", "Creator", "Title: Part 1", "JToolCore, http://tools.example/software/jtool"],
            [loaded.Artist, loaded.Album, loaded.Author, loaded.Creator, loaded.Title, loaded.Editor]);
        Assert.Equal(lyrics.Version, loaded.Version);
        Assert.Equal(20000, loaded.Length);
        Assert.Equal(500, loaded.Offset);
        Assert.Equal(Dump(lyrics), Dump(loaded));

        // Saving to an existing file fails unless overwrite is true.
        Assert.False(lyrics.SaveToLrc(path, compress));
        Assert.True(lyrics.SaveToLrc(path, compress, overwrite: true));
    }
}
