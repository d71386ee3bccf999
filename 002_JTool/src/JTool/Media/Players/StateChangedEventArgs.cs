/*
 * Event data for StateChanged, carrying the state before and after a change that ChangeState has
 * made.
 */
using System;


namespace JTool.Media.Players;


//    StateChangedEventArgs Class
// ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
public class StateChangedEventArgs : EventArgs
{
    public StateChangedEventArgs(PlayerState last, PlayerState state)
    {
        LastState = last;
        State     = state;
    }


    public PlayerState LastState { get; protected set; }
    public PlayerState State     { get; protected set; }
}
