/*
 * Reports a character object and whether it has arrived.
 */
using UnityEngine;

public class CharacterArrivedEvent : GameEvent
{
    public GameObject characterObject;
    public bool arrived;
}
