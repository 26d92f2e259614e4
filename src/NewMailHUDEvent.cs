/// <summary>
/// Shows (Enable true) or hides the map HUD's new-mail notice.
/// </summary>
public class NewMailHUDEvent : GameEvent
{
	public bool Enable { get; set; }
}
