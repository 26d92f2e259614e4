/*
 * Booster notice: Event gives the stage, and BoosterType says which booster it concerns.
 */
using EvtaTix.Match.Core;

public class BoosterEvent : GameEvent
{
    public BoosterEvent() { }

    public enum EventType
    {
        BOOSTER_EXECUTED,
        PRELEVEL_BOOSTER_BUTTON_CLICKED,
        BOOSTER_EFFECT_COMPLETED,
    };
    public EventType Event { get; set; }
    public BoosterType BoosterType { get; set; }
}
