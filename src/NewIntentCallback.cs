/*
 * An event type with no data, raised and listened for by type.
 */
using EvtaTix;
using EvtaTix.Utilities;
using UnityEngine;

public class NewIntentCallback: GameEvent
{

    public NewIntentCallback()
    {

    }
}
