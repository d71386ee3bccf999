/*
 * Describes plain text for the text-based reader and writer: no header, footer or comment prefix,
 * so every non-blank trimmed line is read as a path.
 */
namespace JTool.Media.Playlists.Formatters;


//    PlainTextFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
public class PlainTextFormatter : TextBasedFormatter
{
    protected override string Header           => string.Empty;
    protected override string Footer           => string.Empty;
    protected override string CommentStartWith => string.Empty;
    public override    string FormatName       => "Plain Text";
}
