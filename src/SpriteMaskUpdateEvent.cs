/*
 * Names a sprite transform and whether it is to be masked or unmasked.
 */
using UnityEngine;

public class SpriteMaskUpdateEvent : GameEvent
{
    public SpriteMaskUpdateEvent() { }

    public enum Type
    {
        Mask,
        Unmask
    };

    public Type EventType { get; set; }
    public Transform SpriteTransform { get; set; }
}
