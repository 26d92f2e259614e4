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

    private void OnEnable()
    {
        SingletonGameObject<MapGeometryManager>.Instance.AddAvailableProp(this);
    }

    private void OnDisable()
    {
        if (SingletonGameObject<MapGeometryManager>.Exists)
        {
            SingletonGameObject<MapGeometryManager>.Instance.RemoveAvailableProp(this);
            SingletonGameObject<MapGeometryManager>.Instance.RemoveOccupiedProp(this);
        }
    }

    /// <summary>
    /// A tap on the prop bounces it and sends one of its characters, picked at random, to it.
    /// </summary>
    public void PropSelected()
    {
        Characters character = characters[UnityEngine.Random.Range(0, characters.Length)];
        PropSelected(SingletonGameObject<CharacterManager>.Instance.GetActiveCharacter(character).name, true, null);
    }

    /// <summary>
    /// Sends the named character to the prop; onInteractionStarted runs once it is there and
    /// starts the interaction.
    /// </summary>
    public void PropSelected(string characterName, bool bounce, Action onInteractionStarted)
    {
        if (bounce)
        {
            MapAnimator.Bounce(gameObject);
        }

        Events.Instance.Raise(new InteractivePropEvent
        {
            characterName = characterName,
            prop = this,
            callback = onInteractionStarted
        });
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
