/// <summary>
/// The feedback texts the board animates over the play area (GameBoardAnimator finds each by this id).
/// None is the unset value: no additional text.
/// </summary>
public enum GameFeedbackTextOptions
{
    None,
    LevelComplete,
    BonusTime,
    OutOfMoves
}
