/*
 * Signals that content identified by ContentID has loaded.
 */
using System;

public class ContentLoadedEvent : GameEvent
{
    public ContentLoadedEvent() { }
    public String ContentID { get; set; }
}
