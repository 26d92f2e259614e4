using System;
using UnityEngine;

/// <summary>
/// One configuration of a customisable prop: its picker icon, its name key and whether it is offered.
/// </summary>
[Serializable]
public class PropData
{
    public PropConfigState State;
    public Sprite Sprite;
    public string DescKey;
}
