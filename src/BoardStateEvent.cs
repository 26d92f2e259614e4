/*
 * Board state notification: Event picks the kind, and PreviousStateType and CurrentStateType carry
 * the state types involved.
 */
using EvtaTix.Match.Core;
using System;

public class BoardStateEvent : GameEvent
{
    public BoardStateEvent() { }
    public Type PreviousStateType { get; set; }
    public Type CurrentStateType { get; set; }

    public enum StateEvent
    {
        STATE_CHANGED,
        FIRST_BOARD_PIECE_SELECTED,
        PRE_LEVEL_SEQUENCE_COMPLETED,
        LEAVING_MATCHABLE,
        LEAVING_INIT,
    }

    public StateEvent Event { get; set; }
}
