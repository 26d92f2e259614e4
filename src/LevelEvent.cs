/*
 * Level progress event: Type names the moment, and the other properties carry level id, move
 * counts, combo and bonus details, and league context.
 */
using EvtaTix.Match.Core;
using System.Collections.Generic;

public class LevelEvent : GameEvent
{
    public LevelEvent() { }

    public enum EventType
    {
        Start,
        MovePurchased,
        LevelComplete,
        Shuffle,
        BonusCreated,
        BonusPlayed,
        ComboPlayed,
        OutOfMoves,
        Success,
        Fail,
        Quit
    }

    public int LevelID { get; set; }
    public ComboMatchType ComboType { get; set; }
    public EventType Type { get; set; }
    public int MovesRemaining { get; set; }
    public int MovesMade { get; set; }
    /// <summary>
    /// BonusTypes is an auto-property, so it is null unless the raiser assigns a list.
    /// </summary>
    public List<BoardPieceType> BonusTypes { get; set; }
    public bool IsLeagueLevel { get; set; }
    public string LeagueId { get; set; }
    public int LeagueLevelDisplayId { get; set; }
}
