/*
 * Reads and writes the PLS layout. Export writes a "[playlist]" line, numbered "FileN=path" lines,
 * then the entry count and version. Import keeps the value of each line starting with "File" in
 * any letter case, so header, count and version lines are skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace JTool.Media.Playlists.Formatters;


//    PlsFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~
public class PlsFormatter : IFormatter
{
    public string FormatName => "museArc Playlist";


    public bool Export(string path, IEnumerable<string> list, bool overwrite = false)
    {
        if (File.Exists(path) && !overwrite)
        {
            return false;
        }

        int index = 0;

        using StreamWriter writer = new(path);

        writer.WriteLine("[playlist]");

        foreach (string file in list)
        {
            writer.WriteLine($"File{++index}={file}");
        }

        // Index holds the number of paths written, so an empty list gives "NumberOfEntries=0".
        writer.WriteLine($"NumberOfEntries={index}\n" +
                          "Version=2");

        return true;
    }


    public IEnumerable<string> Import(string path)
    {
        using StreamReader reader = new(path);

        List<string> list = [];

        while (!reader.EndOfStream)
        {
            string? content = reader.ReadLine()?.Trim();

            if (string.IsNullOrWhiteSpace(content) ||
                !content.StartsWith("File", StringComparison.CurrentCultureIgnoreCase))
            {
                continue;
            }

            // The line is split only at its first '=' so a path holding '=' survives; for example
            // "File2=C:\x=y.mp3" gives "C:\x=y.mp3". A line with no '=' is dropped.
            string[] array = content.Split('=', 2);

            if (array.Length == 2)
            {
                list.Add(array[1]);
            }
        }

        return list;
    }
}
