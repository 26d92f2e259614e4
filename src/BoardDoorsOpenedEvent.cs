/// <summary>
/// Raised when the game-mode banner's doors have opened at the start of a level.
/// </summary>
public class BoardDoorsOpenedEvent : GameEvent
{
}
