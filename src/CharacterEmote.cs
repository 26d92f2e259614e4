/// <summary>
/// The faces a dialogue portrait can show.
/// </summary>
public enum CharacterEmote
{
	Neutral,
	Happy,
	Sad,
	Surprised,
	Angry
}
