/*
 * Base type every Events payload derives from, plus a generic variant with an Enum EventType.
 */
using System;

public class GameEvent
{
    public GameEvent() { }
}

public class AnalyzedGameEvent<T> : GameEvent
{
    public AnalyzedGameEvent() { }

    public Enum EventType { get; set; }
}
