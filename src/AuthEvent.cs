/*
 * Authentication outcome event. EventType defaults to FBLoginComplete, and NewPlayer stays null
 * unless the raiser sets it.
 */
using UnityEngine;


public class AuthEvent : GameEvent
{
    public enum Type
    {
        FBLoginComplete,
        FBLoginCanceled,
        FBLoginError,
        FBLogoutComplete,
        FBNetworkRequired,

        GSAuthComplete,
        GSAuthError,

        OnlineAuthRequired,
        IdentityChanged,
    }

    public Type EventType = Type.FBLoginComplete;

    public bool? NewPlayer = null;
}
