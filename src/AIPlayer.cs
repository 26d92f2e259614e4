using EvtaTix.Match.Core;

/// <summary>
/// The bot that plays a level in level tests. Of the board's possible moves it takes the one that
/// clears the most pieces still wanted by the goals, then the biggest group; the first found wins a tie.
/// It plays the board's current session, which a restart of the board replaces.
/// </summary>
public class AIPlayer
{
    public static AIPlayer Create(BoardSessionManager session)
    {
        return new AIPlayer();
    }

    public BoardMoveData GetNextMove()
    {
        BoardManager board = SingletonGameObject<BoardManager>.Instance;
        BoardMoveData best = null;
        int bestGoals = -1;
        foreach (BoardMoveData move in MatchSolver.GetPossibleMoves(board.CurrentBoard))
        {
            int goals = 0;
            foreach (BoardBaseObject piece in move.MatchedPieces)
            {
                if (board.CurrentSession.IsObjective(piece.ContentID))
                {
                    goals++;
                }
            }

            if (goals > bestGoals || goals == bestGoals && move.MatchedPieces.Count > best.MatchedPieces.Count)
            {
                best = move;
                bestGoals = goals;
            }
        }

        return best;
    }
}
