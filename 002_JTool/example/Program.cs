/*
 * Loads the playlist named by the first argument, prints the formatter's FormatName and each path,
 * then, given a second argument, saves it as M3U, overwriting.
 */
using JTool.Media.Playlists;
using JTool.Media.Playlists.Formatters;

// Usage: JTool.Example <playlist> [<m3u to save>]
var formatter = new AutoFormatter();
var playlist = Playlist.Load(args[0], formatter);

Console.WriteLine(formatter.FormatName);
foreach (var path in playlist)
    Console.WriteLine(path);

if (args.Length > 1)
    Playlist.Save(args[1], playlist, new M3UFormatter(), overwrite: true);
