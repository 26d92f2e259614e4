/*
 * Plain serializable group of float values that together describe one camera shake.
 */
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class CameraShakeParams
{
    public float magnitude;
    public float roughness;
    public float fadeIn;
    public float fadeOut;
    public float duration;
}
