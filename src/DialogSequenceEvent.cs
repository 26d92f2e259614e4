/*
 * Dialog sequence progress event: Type gives the stage, with a selected prop name and a config
 * number attached.
 */
using System;

public class DialogSequenceEvent : GameEvent
{
    public enum EventType
    {
        SequenceStart,
        SequenceComplete,
        SequenceStepStart,
        SequenceStepComplete,
        SequenceStepSkip,
    };

    public EventType Type;
    public String SelectedProp;
    public int SelectedConfig;
}
