/*
 * Appends one LRC header line such as "[ar:Name]" plus a newline when the value is not blank, and
 * returns the same builder so calls can be chained.
 */
using System.Text;


namespace JTool.Media.Lyrics;


//    LyricsExtension Class
// ~~~~~~~~~~~~~~~~~~~~~~~~~~
internal static class LyricsExtension
{
    public static StringBuilder AppendLrcTag(this StringBuilder sb, string tag, string value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            sb.Append('[');
            sb.Append(tag);
            sb.Append(':');
            sb.Append(value);
            sb.AppendLine("]");
        }

        return sb;
    }
}
