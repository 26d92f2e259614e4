/// <summary>
/// The board states a tutorial can wait for (WaitForGameBoardState maps each to its state class).
/// </summary>
public enum BoardState
{
    Matchable,
    Matching,
    Boosting,
    Preparation
}
