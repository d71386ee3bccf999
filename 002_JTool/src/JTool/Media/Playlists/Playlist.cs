/*
 * A mutable list of path strings that implements IList<string> over a private List. Its static
 * Load and Save hand the file work to an IFormatter. The indexer throws IndexOutOfRangeException
 * on a bad index, while Swap returns false instead. The bulk Add and Insert overloads drop null
 * and empty paths; the single-item ones do not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JTool.Media.Playlists.Formatters;


namespace JTool.Media.Playlists;


//    Playlist Class
// ~~~~~~~~~~~~~~~~~~~
public class Playlist : IList<string>
{
    public static Playlist Load(string path, IFormatter? formatter = null)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentNullException(nameof(path));
        }

        // AutoFormatter is the default because it can detect the format when reading; Save has no
        // such default, since AutoFormatter can export only after an Import.
        formatter ??= new AutoFormatter();

        return new Playlist(formatter.Import(path));
    }


    public static bool Save(string path, Playlist playlist, IFormatter formatter, bool overwrite = false)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentNullException(nameof(path));
        }

        ArgumentNullException.ThrowIfNull(formatter);
        ArgumentNullException.ThrowIfNull(playlist);

        return formatter.Export(path, playlist, overwrite);
    }


    private readonly List<string> _list;


    public int  Count   => _list.Count;
    public bool IsEmpty => Count <= 0;


    #region 构造
    /// <summary>
    /// The input is copied into a new list, so later changes to the source sequence do not affect
    /// this playlist.
    /// </summary>
    public Playlist(IEnumerable<string>? list = null)
        => _list = list is null ? [] : [.. list];


    #endregion
    #region 索引器
    public bool IsReadOnly => false;


    public string this[int index]
    {
        get
        {
            CheckIndexOutOfRange(index, true);
            return _list[index];
        }
        set
        {
            CheckIndexOutOfRange(index, true);
            _list[index] = value;
        }
    }


    #endregion
    #region 成员方法
    public void Add(string path)
        => _list.Add(path);


    /// <summary>
    /// Null and empty entries are filtered out here, unlike Add(string), which stores any value as
    /// given.
    /// </summary>
    public void Add(IEnumerable<string> paths)
        => _list.AddRange(paths.Where(x => !string.IsNullOrEmpty(x)));


    public void Clear()
        => _list.Clear();


    public void Insert(int index, string path)
        => _list.Insert(index, path);


    public void Insert(int index, IEnumerable<string> paths)
        => _list.InsertRange(index, paths.Where(x => !string.IsNullOrEmpty(x)));


    public bool Remove(string path)
    {
        // Null or empty input returns false without searching, even if an empty string was stored
        // through Add(string).
        if (path is not { Length: > 0 })
        {
            return false;
        }

        return _list.Remove(path);
    }


    public void RemoveAt(int index)
        => _list.RemoveAt(index);


    public void RemoveAt(int index, int count)
        => _list.RemoveRange(index, count);


    public bool Contains(string path)
        => _list.Contains(path);


    public int IndexOf(string path)
        => _list.IndexOf(path);


    public bool Swap(int a, int b)
    {
        // Out-of-range indexes make Swap return false rather than throw; the tuple assignment then
        // exchanges the two entries in place.
        if (CheckIndexOutOfRange(a) || CheckIndexOutOfRange(b))
        {
            return false;
        }

        (_list[b], _list[a]) = (_list[a], _list[b]);

        return true;
    }


    public void CopyTo(string[] target, int index)
        => _list.CopyTo(target, index);


    public string[] ToArray()
        => _list.ToArray();


    public IEnumerator<string> GetEnumerator()
        => _list.GetEnumerator();


    IEnumerator IEnumerable.GetEnumerator()
        => GetEnumerator();


    /// <summary>
    /// 检查索引越界
    /// 如果越界且 <paramref name="exception"/> 为 true 则抛出异常
    /// </summary>
    /// <param name="index">检查的索引</param>
    /// <param name="exception">出现越界异常时是否抛出异常，默认值为 false。</param>
    private bool CheckIndexOutOfRange(int index, bool exception = false)
    {
        // For example, with Count 3, index 3 or -1 is out of range, and on an empty list every
        // index is.
        bool result = IsEmpty || index >= Count || index < 0;

        if (result && exception)
        {
            throw new IndexOutOfRangeException("Specified index does not exist.");
        }

        return result;
    }
    #endregion
}
