using System;

/// <summary>
/// Sends the named character to a prop; the callback runs once the character starts the interaction.
/// </summary>
public class InteractivePropEvent : GameEvent
{
    public string characterName;
    public InteractiveProp prop;
    public Action callback;
}
