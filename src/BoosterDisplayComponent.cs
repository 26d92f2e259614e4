/*
 * Shows one booster icon with its count prefixed by x, so a count of 3 reads x3, then runs the
 * base Init.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoosterDisplayComponent : ComponentController
{

    [SerializeField]
    private Image _item;

    [SerializeField]
    private TextMeshProUGUI _count;

    public void Init( Sprite sprite, int count ) {
        _item.sprite = sprite;
        _count.text = "x" + count.ToString();
        base.Init();
    }
}
