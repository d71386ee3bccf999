/*
 * Picks a concrete formatter by reading the first non-blank line of the file, delegates Import to
 * it, and keeps it in _formatter so a later Export writes the same detected format. Import must
 * run before Export, or Export throws InvalidOperationException. FormatName stays empty until a
 * format has been detected, and each Import replaces the remembered formatter.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace JTool.Media.Playlists.Formatters;


//    AutoFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~~
public class AutoFormatter : IFormatter
{
    private IFormatter?  _formatter;

    /// <summary>
    /// Lines are read and trimmed until one is not blank or the stream ends; an empty file leaves
    /// content null and falls through to plain text.
    /// </summary>
    protected virtual IFormatter DetermineFormatter(string path)
    {
        using StreamReader reader = new(path);

        // 忽略空行
        string? content;
        do
        {
            content = reader.ReadLine()?.Trim();
        }
        while (string.IsNullOrEmpty(content) && !reader.EndOfStream);

        // Lines shorter than four characters cannot hold a signature, so they mean plain text;
        // this check also guards the four-character slice below.
        if (content is not { Length: > 3 })
        {
            return new PlainTextFormatter();
        }

        // The first four characters are compared in upper case. For example, "#EXTM3U" gives
        // "#EXT" and selects M3U, "<?wpl" selects WPL, and any other "<?xml" declaration selects
        // XSPF.
        return content[..4].ToUpper() switch
        {
            "<ASX" => new AsxFormatter(),
            "#EXT" => new M3UFormatter(),
            "MPCP" => new MpcplFormatter(),
            "[PLA" => new PlsFormatter(),
            "<?WP" => new WplFormatter(),
            "<?XM" => new XspfFormatter(),
            _      => new PlainTextFormatter(),
        };
    }

    public string FormatName
    {
        get
        {
            return _formatter?.FormatName ?? string.Empty;
        }
    }


    public virtual IEnumerable<string> Import(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentNullException(nameof(path));
        }

        if (!File.Exists(path))
        {
            throw new IOException($"{path} not exist.");
        }

        _formatter = DetermineFormatter(path);

        return _formatter.Import(path);
    }


    public virtual bool Export(string path, IEnumerable<string> list, bool overwrite = false)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentNullException(nameof(path));
        }

        ArgumentNullException.ThrowIfNull(list);

        // Export has no file of its own to inspect, so it relies on the format that the last
        // Import detected.
        if (_formatter is null)
        {
            throw new InvalidOperationException($"For {nameof(AutoFormatter)}, you must call {nameof(Import)} method before you can call {nameof(Export)} method.");
        }

        return _formatter.Export(path, list, overwrite);
    }
}
