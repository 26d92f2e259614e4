using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The intro effect of a six-and-six combo, showing the two pieces' sprites.
/// </summary>
public class GumballAndGumball : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _firstRenderer;

    [SerializeField]
    private SpriteRenderer _secondRenderer;

    public void Init(List<string> spriteIds)
    {
        _firstRenderer.sprite = ContentManager.Instance.GetSprite(spriteIds[0]);
        _secondRenderer.sprite = ContentManager.Instance.GetSprite(spriteIds[1]);
    }
}
