/*
 * Tests Playlist loading with format detection by AutoFormatter and export in the detected format.
 * They also save and reload through each concrete formatter, check refusal to overwrite and error
 * cases, and cover list editing and range checks. Files go to a temporary directory per test
 * instance, which Dispose removes.
 */
using JTool.Media.Playlists;
using JTool.Media.Playlists.Formatters;

namespace JTool.Tests;

public class PlaylistTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private string Write(string content)
    {
        var path = Path.Combine(_dir, Guid.NewGuid().ToString("N"));
        File.WriteAllText(path, content);
        return path;
    }

    /// <summary>
    /// Each sample holds the same two entries, one of them with a space. The written files have no
    /// extension, so the format must be found from the content, and leading blank lines are skipped
    /// before detection.
    /// </summary>
    [Theory]
    [InlineData("#EXTM3U\n#EXTINF:1,A\n/a.mp3\n/b c.mp3", "Extended MP3 URL")]
    [InlineData("[playlist]\nFile1=/a.mp3\nFile2=/b c.mp3\nNumberOfEntries=2\nVersion=2", "museArc Playlist")]
    [InlineData("<asx version=\"3.0\"><entry><ref href=\"/a.mp3\" /></entry><entry><ref href=\"/b c.mp3\" /></entry></asx>", "Advanced Stream Redirector")]
    [InlineData("<?wpl version=\"1.0\"?><smil><body><seq><media src=\"/a.mp3\" /><media src=\"/b c.mp3\" /></seq></body></smil>", "Windows Media Player Playlist")]
    [InlineData("<?xml version=\"1.0\"?><playlist xmlns=\"http://xspf.org/ns/0/\"><trackList><track><location>/a.mp3</location></track><track><location>/b c.mp3</location></track></trackList></playlist>", "XML Shareable Playlist Format")]
    [InlineData("MPCPLAYLIST\n1,type,0\n1,filename,/a.mp3\n2,type,0\n2,filename,/b c.mp3", "Media Player Classic Playlist")]
    [InlineData("/a.mp3\n/b c.mp3", "Plain Text")]
    [InlineData("\n  \n#EXTM3U\n/a.mp3\n/b c.mp3", "Extended MP3 URL")]
    public void Load_DetectsFormat_AndExportWritesItBack(string content, string format)
    {
        var auto = new AutoFormatter();
        var list = Playlist.Load(Write(content), auto);

        Assert.Equal(format, auto.FormatName);
        Assert.Equal(["/a.mp3", "/b c.mp3"], list);

        var copy = Path.Combine(_dir, "copy");
        // Export writes the format this AutoFormatter detected on import, so a fresh AutoFormatter
        // must detect the same format again.
        Assert.True(auto.Export(copy, list));
        var again = new AutoFormatter();
        Assert.Equal(["/a.mp3", "/b c.mp3"], again.Import(copy));
        Assert.Equal(format, again.FormatName);
    }

    /// <summary>
    /// A header that only appears on a later line, or a first line that matches no header, falls
    /// back to plain text, and every line is kept as an entry.
    /// </summary>
    [Theory]
    [InlineData("abc\n#EXTM3U", new[] { "abc", "#EXTM3U" })]
    [InlineData("C:\\music\\a.mp3\n[playlist]", new[] { "C:\\music\\a.mp3", "[playlist]" })]
    public void Load_ShortOrUnknownFirstLine_IsPlainText(string content, string[] entries)
    {
        Assert.Equal(entries, Playlist.Load(Write(content)));
    }

    [Fact]
    public void Load_And_Export_Errors()
    {
        // A missing file throws IOException and a whitespace path throws ArgumentNullException.
        // Exporting from an AutoFormatter that has imported nothing throws
        // InvalidOperationException.
        Assert.Throws<IOException>(() => Playlist.Load(Path.Combine(_dir, "missing.m3u")));
        Assert.Throws<ArgumentNullException>(() => Playlist.Load(" "));
        Assert.Throws<InvalidOperationException>(() => new AutoFormatter().Export(Path.Combine(_dir, "x"), ["/a"]));
    }

    public static TheoryData<IFormatter> Formatters =>
        [new M3UFormatter(), new PlsFormatter(), new AsxFormatter(), new WplFormatter(), new XspfFormatter(), new MpcplFormatter(), new PlainTextFormatter()];

    [Theory]
    [MemberData(nameof(Formatters))]
    public void Save_IsReadBackBySameFormatter_AndRefusesExistingFile(IFormatter formatter)
    {
        // The entries mix XML-special characters, spaces, a query string with & and =, and a
        // Windows path with a comma and =, so each format's escaping is exercised.
        string[] entries = ["/m/a & b <1>.mp3", "/m/with space.flac", "http://h/s?x=1&y=2", "C:\\m\\a,b=c.mp3"];
        var path = Path.Combine(_dir, "list");

        Assert.True(Playlist.Save(path, new Playlist(entries), formatter));
        Assert.Equal(entries, Playlist.Load(path, formatter));

        // Saving to an existing path returns false and leaves the file unchanged unless overwrite
        // is set.
        Assert.False(Playlist.Save(path, new Playlist(["/other.mp3"]), formatter));
        Assert.Equal(entries, Playlist.Load(path, formatter));
        Assert.True(Playlist.Save(path, new Playlist(["/other.mp3"]), formatter, overwrite: true));
        Assert.Equal(["/other.mp3"], Playlist.Load(path, formatter));
    }

    [Fact]
    public void Editing()
    {
        var list = new Playlist(["a", "b"]);
        // Empty and null entries are skipped when a batch is added or inserted, and a batch
        // inserted at 1 keeps its order.
        list.Add(["c", "", null!, "d"]);
        list.Insert(1, ["x", "", "y"]);
        list.Add("e");
        list.Insert(0, "f");
        Assert.Equal(["f", "a", "x", "y", "b", "c", "d", "e"], list.ToArray());

        Assert.True(list.Remove("x"));
        Assert.False(list.Remove("x"));
        // Remove returns false for an absent or empty entry. RemoveAt(2, 2) then drops two items
        // from index 2 (b and c).
        Assert.False(list.Remove(""));
        list.RemoveAt(0);
        list.RemoveAt(2, 2);
        Assert.Equal(["a", "y", "d", "e"], list);

        // Swap(0, 3) exchanges a and e, giving e, y, d, a, and setting index 1 gives e, z, d, a.
        // CopyTo writes these from target index 1, so the first slot stays null.
        Assert.True(list.Swap(0, 3));
        list[1] = "z";
        Assert.Equal("z", list[1]);
        Assert.Contains("a", list);
        Assert.Equal(3, list.IndexOf("a"));
        var target = new string[5];
        list.CopyTo(target, 1);
        Assert.Equal("|e|z|d|a", string.Join('|', target));
    }

    [Fact]
    public void OutOfRange()
    {
        var list = new Playlist(["a", "b"]);
        // Swap with an index outside the list returns false and changes nothing, while the indexer
        // throws IndexOutOfRangeException on reads and writes, even for an empty list.
        Assert.False(list.Swap(0, 2));
        Assert.False(list.Swap(-1, 1));
        Assert.Equal(["a", "b"], list);
        Assert.Throws<IndexOutOfRangeException>(() => list[2]);
        Assert.Throws<IndexOutOfRangeException>(() => list[-1] = "x");
        Assert.Throws<IndexOutOfRangeException>(() => new Playlist()[0]);
    }
}
