/*
 * HUD update message for the match board. Event selects the change; Moves defaults to -1, and the
 * origin pose defaults to zero position and identity rotation until set.
 */
using UnityEngine;

public class BoardHUDUpdateEvent : GameEvent
{
    public BoardHUDUpdateEvent() { }

    public enum UpdateEvent
    {
        UPDATE_MOVES,
        DECREASE_TARGET_COUNT,
        INCREASE_TARGET_COUNT,
        ENABLE_BOOSTER_BUTTONS,
        DISABLE_BOOSTER_BUTTONS,
        ENABLE_PAUSE_BUTTON,
        DISABLE_PAUSE_BUTTON,
    };

    public UpdateEvent Event { get; set; }
    public string Name;
    public int Moves = -1;
    public float Delay;
    public string SpecialId;
    public Vector3 OriginatedPosition = Vector3.zero;
    public Quaternion OriginatedRotation = Quaternion.identity;
    
}
