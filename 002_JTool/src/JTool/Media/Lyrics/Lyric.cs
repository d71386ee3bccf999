namespace JTool.Media.Lyrics;


//    Lyric Class
// ~~~~~~~~~~~~~~~~
public class Lyric(int time, string text)
{
    /// <summary>
    /// 歌词的时间戳，以百分秒为单位
    /// </summary>
    public int Timestamp { get; set; } = time;


    /// <summary>
    /// 歌词的时间戳，以 01:23.45 的形式表示
    /// 如果时间戳小于 0 ，则返回 "Error"
    /// </summary>
    public string TimestampString =>
        Timestamp >= 0 ?
            $"{Timestamp / 6000:00}:{Timestamp / 100 % 60:00}.{Timestamp % 100:00}" :
            "Error";


    /// <summary>
    /// 歌词的标签，例如：[00:00.10]
    /// 如果时间戳小于 0 ，则返回 "Error"
    /// </summary>
    public string LrcTag =>
        Timestamp >= 0 ?
            $"[{Timestamp / 6000:00}:{Timestamp / 100 % 60:00}.{Timestamp % 100:00}]" :
            "Error";


    /// <summary>
    /// 字符串，以半角空格分割
    /// </summary>
    public string Text { get; set; } = text;


    /// <summary>
    /// Timestamp is in hundredths of a second: 12345 gives "[02:03.45] text". A negative timestamp
    /// gives "Error text", without brackets.
    /// </summary>
    public override string ToString()
        => LrcTag + " " + Text;
}
