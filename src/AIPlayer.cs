using System;
using EvtaTix.Match.Core;

/// <summary>
/// The bot that plays a level in level tests: it picks the next move on the board of its session.
/// </summary>
public class AIPlayer
{
    private BoardSessionManager _session;

    public static AIPlayer Create(BoardSessionManager session)
    {
        AIPlayer player = new AIPlayer();
        player._session = session;
        return player;
    }

    public BoardMoveData GetNextMove()
    {
        throw new NotImplementedException();
    }
}
