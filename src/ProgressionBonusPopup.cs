using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the items of a reward bundle (a progression chest, a daily spin prize); closing it raises
/// ProgressionBonusPopupClosedEvent.
/// </summary>
public class ProgressionBonusPopup : PopupController
{
    [SerializeField]
    private Transform _itemRoot;

    [SerializeField]
    private BundleItemComponent _itemTemplate;

    public void Init(Dictionary<string, int> bundledItems)
    {
        _itemTemplate.gameObject.SetActive(false);
        foreach (KeyValuePair<string, int> item in bundledItems)
        {
            BundleItemComponent itemComponent = Instantiate(_itemTemplate, _itemRoot);
            itemComponent.gameObject.SetActive(true);
            itemComponent.Init(item.Key, item.Value);
        }

        base.Init();
    }

    public override void OnCancel()
    {
        ClosePopup(() => Events.Instance.Raise(new ProgressionBonusPopupClosedEvent()));
    }
}
