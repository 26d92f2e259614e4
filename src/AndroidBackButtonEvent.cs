/// <summary>
/// Empty event GameManager raises in the frame the Escape key, which Unity also reports for the
/// Android back key, is released.
/// </summary>
public class AndroidBackButtonEvent : GameEvent
{
	public AndroidBackButtonEvent()
	{
	}
}
