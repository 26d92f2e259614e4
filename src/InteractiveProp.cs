using System;
using UnityEngine;

/// <summary>
/// A map prop that characters walk to and play an animation at; it is occupied while in use.
/// </summary>
public class InteractiveProp : MonoBehaviour
{
    public Characters[] characters;
    public Transform characterLocator;
    public float characterOrientation;
    public string characterTrigger;

    public void PropSelected()
    {
        throw new NotImplementedException();
    }

    public void StartInteraction()
    {
        SingletonGameObject<MapGeometryManager>.Instance.OccupyProp(this);
    }

    public void FinishInteraction()
    {
        SingletonGameObject<MapGeometryManager>.Instance.FreeProp(this);
    }
}
