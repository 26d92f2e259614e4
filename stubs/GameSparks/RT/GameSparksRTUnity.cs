// Stand-in for the GameSparks SDK's real-time namespace (GameSparks.RT): the game imports it and opens
// no real-time session, so its scene component does nothing.
using UnityEngine;

namespace GameSparks.RT
{
    public class GameSparksRTUnity : MonoBehaviour
    {
    }
}
