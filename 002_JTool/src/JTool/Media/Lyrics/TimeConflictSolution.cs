/*
 * Lists the ways a timing conflict between lyric lines can be resolved.
 */
namespace JTool.Media.Lyrics;

public enum TimeConflictSolution
{
    AutoAdjust,
    AdjustToEarlier,
    AdjustToLater,
    Overwrite
}
