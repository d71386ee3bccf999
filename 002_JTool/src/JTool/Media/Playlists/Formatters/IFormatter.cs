/*
 * Contract for a named playlist format that reads a path into strings and writes strings back to a
 * path.
 */
using System.Collections.Generic;

namespace JTool.Media.Playlists.Formatters;

public interface IFormatter
{
    string FormatName { get; }
    IEnumerable<string> Import(string path);
    bool Export(string path, IEnumerable<string> list, bool overwrite=false);
}
