/*
 * Shows one goal's sprite with its remaining target: a positive target appears as a number, while
 * zero or less swaps the number for a check mark, and then the base Init runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OutofMoveGoalComponentController : ComponentController
{
    [SerializeField]
    private Image _goalImg;
    [SerializeField]
    private GameObject _checkMark;
    [SerializeField]
    private TextMeshProUGUI _count;

    public void Init(Sprite sprite, int target)
    {
        _goalImg.sprite = sprite;

        if(target > 0)
        {
            _count.gameObject.SetActive(true);
            _checkMark.SetActive(false);
            _count.text = target.ToString();
        }
        else
        {
            _count.gameObject.SetActive(false);
            _checkMark.SetActive(true);
        }

        base.Init();
    }
}
