using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The intro effect of a six-and-six combo, showing the two pieces' sprites.
/// </summary>
public class GumballAndGumball : MonoBehaviour
{
    public void Init(List<string> spriteIds)
    {
        throw new NotImplementedException();
    }
}
