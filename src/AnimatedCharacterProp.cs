using UnityEngine;

/// <summary>
/// A prop that is part of a character's rig and is shown only while an animation uses it.
/// </summary>
public class AnimatedCharacterProp : MonoBehaviour
{
    public void DisableAnimatedProp()
    {
        gameObject.SetActive(false);
    }
}
