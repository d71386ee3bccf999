/*
 * Reads and writes the MPC playlist layout. Export writes a "MPCPLAYLIST" line and then two
 * numbered lines per path. Import takes the text after the second comma of each line that contains
 * ",filename,", and ignores the header and the type lines.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace JTool.Media.Playlists.Formatters;


//    MpcplFormatter Class
// ~~~~~~~~~~~~~~~~~~~~~~~~~
public class MpcplFormatter : IFormatter
{
    public string FormatName => "Media Player Classic Playlist";


    public bool Export(string path, IEnumerable<string> list, bool overwrite = false)
    {
        if (File.Exists(path) && !overwrite)
        {
            return false;
        }

        int index = 0;

        using StreamWriter writer = new(path);

        writer.WriteLine("MPCPLAYLIST");

        foreach (string file in list)
        {
            // Index is incremented once, in the first line, so both lines share the number; for
            // two files the output is "1,type,0", "1,filename,…", "2,type,0", "2,filename,…".
            writer.WriteLine($"{++index},type,0\n" +
                             $"{index},filename,{file}");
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

            if (string.IsNullOrWhiteSpace(content) || !content.Contains(",filename,"))
            {
                continue;
            }

            string[] array = content.Split(',');

            if (array.Length == 3)
            {
                list.Add(array[2]);
            }
            else if (array.Length > 3)
            {
                // Commas inside a path are rejoined; for example "3,filename,C:\a,b.mp3" splits
                // into four parts, and joining from part 2 gives back "C:\a,b.mp3".
                list.Add(string.Join(',', array, 2, array.Length - 2));
            }
        }

        return list;
    }
}
