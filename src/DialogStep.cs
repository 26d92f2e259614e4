using UnityEngine;

/// <summary>
/// One line of a dialogue sequence: its text key, the speaker's index and face, and the world object
/// the indicator points at.
/// </summary>
public class DialogStep
{
	public string localizationTerm;
	public CharacterEmote emote;
	public int activeCharacter;
	public Transform anchor;
}
