/*
 * A game event carrying one of three social kinds, fixed at construction.
 */
using System;

public class SocialEvent : GameEvent
{
    public enum Type
    {
        Requests,
        GameFriends,
        InvitableFriends
    }

    public SocialEvent(Type type)
    {
        EventType = type;
    }

    public Type EventType { get; private set; }
}
