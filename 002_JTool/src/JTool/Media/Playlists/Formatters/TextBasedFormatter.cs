/*
 * Reads and writes one-path-per-line playlists; subclasses supply only the header, footer and
 * comment prefix. Export returns false for an existing file unless overwrite is true, then writes
 * the header, each path as given, and the footer. Import trims each line and keeps those that are
 * not blank, header or footer text, or comments.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace JTool.Media.Playlists.Formatters;


//    TextBasedFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
public abstract class TextBasedFormatter : IFormatter
{
    protected abstract string Header           { get; }
    protected abstract string Footer           { get; }
    protected abstract string CommentStartWith { get; }
    public abstract    string FormatName       { get; }


    public bool Export(string path, IEnumerable<string> list, bool overwrite = false)
    {
        if (File.Exists(path) && !overwrite)
        {
            return false;
        }

        using StreamWriter writer = new(path);

        // An empty Header or Footer writes nothing, so plain text output holds only the paths.
        if (Header is { Length: > 0 })
        {
            writer.WriteLine(Header);
        }

        foreach (string file in list)
        {
            writer.WriteLine(file);
        }

        if (Footer is { Length: > 0 })
        {
            writer.WriteLine(Footer);
        }

        return true;
    }


    public IEnumerable<string> Import(string path)
    {
        using StreamReader reader = new(path);

        List<string> list = [];

        while (!reader.EndOfStream)
        {
            string? content = reader.ReadLine()?.Trim();

            // A line is also skipped when it appears anywhere inside Header or Footer, since this
            // is a substring test; for M3U this drops both "#EXTM3U" and "#EXTENC:UTF-8". An empty
            // CommentStartWith turns the comment test off.
            if (string.IsNullOrWhiteSpace(content)          ||
                Header.Contains(content)                    ||
                Footer.Contains(content)                    ||
                CommentStartWith is { Length: > 0 } &&
                content.StartsWith(CommentStartWith))
            {
                continue;
            }

            list.Add(content);
        }

        return list;
    }
}
