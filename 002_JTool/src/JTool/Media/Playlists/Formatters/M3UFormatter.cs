/*
 * Describes M3U for the text-based reader and writer: Export writes the two header lines before
 * the paths, and Import skips every "#" line.
 */
namespace JTool.Media.Playlists.Formatters;


//    M3UFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~
public class M3UFormatter : TextBasedFormatter
{
    protected override string Header           => "#EXTM3U\n#EXTENC:UTF-8";
    protected override string Footer           => string.Empty;
    protected override string CommentStartWith => "#";
    public override    string FormatName       => "Extended MP3 URL";
}
