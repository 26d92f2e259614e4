/*
 * Event that restricts board input to the listed coordinates or lifts the restriction.
 */
using System.Collections.Generic;
using EvtaTix.NetworkModels;

public class BoardControlEvent : GameEvent
{
    public enum EventType
    {
        RESTRICT_BOARD_INPUT, UNRESTRICT_BOARD_INPUT
    }

    public EventType Event;
    public List<BoardCoordinates> RestrictedInputCoordinates;
}
