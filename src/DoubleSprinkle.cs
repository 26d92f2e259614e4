/*
 * Shows two sprites in a horizontal or vertical intro animation and tweens the object to a
 * destination after a delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoubleSprinkle : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _leftRenderer;

    [SerializeField]
    private SpriteRenderer _rightRenderer;

    [SerializeField]
    private Animator _animator;

    public void Init(Vector3 destination, float delay, float duration, bool isHorizontal, List<string> spriteIds)
    {
        _animator.SetTrigger(isHorizontal ? "Intro_H" : "Intro_V");

        // Horizontal mode swaps the pair so spriteIds[1] sits on the left; spriteIds needs at
        // least two entries.
        if (isHorizontal)
        {
            _leftRenderer.sprite = ContentManager.Instance.GetSprite(spriteIds[1]);
            _rightRenderer.sprite = ContentManager.Instance.GetSprite(spriteIds[0]);
        }
        else
        {
            _leftRenderer.sprite = ContentManager.Instance.GetSprite(spriteIds[0]);
            _rightRenderer.sprite = ContentManager.Instance.GetSprite(spriteIds[1]);
        }

        LeanTween.move(gameObject, destination, duration).setEaseInOutCubic().setDelay(delay);
    }
}
