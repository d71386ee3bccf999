/*
 * Declares delegate types for player error and state-change events, and an enum of player states
 * where Error is -1.
 */
namespace JTool.Media.Players;

public delegate void PlayerErrorHandler(object sender, ErrorEventArgs e);

public delegate void PlayerStateChangedHandler(object sender, StateChangedEventArgs e);

public enum PlayerState
{
    Error = -1,
    Unknown = 0,
    NoMedia = 1,
    Loading = 2,
    Stopped = 3,
    Playing = 4,
    Paused = 5,
    Seeking = 6
}
