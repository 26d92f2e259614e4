using System;
using UnityEngine;

/// <summary>
/// The intro effect of a five-and-six combo: a sprinkle and a gumball piece in their colours
/// meeting at the board centre.
/// </summary>
public class SprinkleAndGumball : MonoBehaviour
{
    public void Init(Vector3 destination, float delay, Vector3 origin, float moveDuration, float holdDuration, bool isHorizontal, string sprinkleColor, string gumballColor)
    {
        throw new NotImplementedException();
    }
}
