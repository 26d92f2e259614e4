/*
 * Lets the player pick a configuration for a customizable prop group, either to equip or buy it,
 * or to choose it as a quest reward. Init builds one grid component per selectable configuration.
 * In normal mode it also hides the map's bottom UI and, after a frame, places a label over the
 * equipped item. Each selection goes through Refresh, which previews the configuration on the prop
 * group, moves the label and shows the price or owned state. OnConfirm then equips, buys and
 * equips, or opens the store for more currency, and the store reports back through
 * StorePopupEventHandler. Quest mode just applies the choice and closes.
 */
using System.Collections;
using System.Collections.Generic;
using EvtaTix.Constants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemSelectPopupController : PopupController, StorePopupEventHandler
{
    [Header("Item Select:")]
    [SerializeField] private GameObject _gridTransform;
    [SerializeField] private Button _closeButton;

    [Header("Config Label:")]
    [SerializeField] private RectTransform _configLabel;
    [SerializeField] private GameObject _costGroup;
    [SerializeField] private TextMeshProUGUI _itemNameText;
    [SerializeField] private TextMeshProUGUI _itemCostText;
    [SerializeField] private GameObject _purchasedTextGroup;
    
    [Header("Quest Label:")]
    [SerializeField] private RectTransform _questLabel;
    [SerializeField] private TextMeshProUGUI _questItemNameText;
    
    [Header("Misc:")]
    [SerializeField] private Button _confirmButton;

    private List<ItemSelectComponent> _items = new List<ItemSelectComponent>();
    private CustomPropGroup _propGroup;
    private PropData[] _propData;
    
    /// <summary>
    /// Configuration currently previewed. Refresh sets it, and OnConfirm and the purchase requests
    /// read it.
    /// </summary>
    private ItemSelectComponent _selectedComponent;
    /// <summary>
    /// Store item for the selected configuration when it is not owned. It is null when the
    /// configuration is owned or is not found in the economy.
    /// </summary>
    private StoreItem _purchasableItem;
    /// <summary>
    /// Quest-reward mode: there is no close button and no back button, nothing is bought, and
    /// confirm stays disabled until the first pick.
    /// </summary>
    private bool _questReward;

    public GameObject GridObject
    {
        get { return _gridTransform; }
    }
    
    public GameObject ConfigurationLabel
    {
        get { return _configLabel.gameObject; }
    }
    
    public GameObject QuestLabel
    {
        get { return _questLabel.gameObject; }
    }

    public Button ConfirmButton
    {
        get { return _confirmButton; }
    }

    /// <summary>
    /// Reads _selectedComponent, so a Refresh must have run first.
    /// </summary>
    public int SelectedConfig
    {
        get { return _selectedComponent.ConfigId; }
    }
    
    /// <summary>
    /// Only confirm and close are toggled by SetInteractablesEnabled while a request is pending.
    /// </summary>
    protected override Selectable[] GetPopupInteractableElements()
    {
        return new Button[]
        {
            _confirmButton,
            _closeButton
        };
    }

    public void Init(CustomPropGroup propGroup, bool questReward)
    {
        _propGroup = propGroup;
        _propData = propGroup.propConfigurations;
        _questReward = questReward;

        // Configurables items will be at index 1 and on, based on master data ordering (first item is never available for customization)
        ConfigurationLabel.SetActive(false);
        QuestLabel.SetActive(false);
        // Starts at 1 so index 0 never gets a component. The loop index is the config id passed to
        // each component.
        for (var i = 1; i < _propData.Length; ++i)
        {
            // Skip any 'disabled' items that aren't owned
            if (_propData[i].State == PropConfigState.Disabled && !PropUtils.IsOwned(_propGroup.PropName, i))
            {
                continue;
            }
            
            var comp = SingletonGameObject<UIManager>.Instance.AddComponent<ItemSelectComponent>(_gridTransform);
            comp.Init(i, this, _propData[i].Sprite, propGroup.PropName);
            _items.Add(comp);
        }

        var equippedIdx = PropUtils.GetEquippedConfig(_propGroup.PropName);
        if (_questReward)
        {
            _closeButton.gameObject.SetActive(false);
            // Confirm stays disabled in quest mode until a selection calls Refresh.
            _confirmButton.interactable = false;
        }
        else
        {
            _closeButton.gameObject.SetActive(true);
            SingletonGameObject<UIManager>.Instance.MapHUD.ShowBottomUI(false);
            // Get/Set label and focus it on the equipped item
            StartCoroutine(SetupLabel(equippedIdx));
        }

        base.Init();
    }

    private IEnumerator SetupLabel(int equippedIdx)
    {
        // Wait a frame just for good measure.
        yield return new WaitForEndOfFrame();
        
        // Spawn configuration label and set initial config data. 
        // Skipped configs shift the list, so look up the item by its config id
        var selectedComponent = _items.FindIndex(item => item.ConfigId == equippedIdx);
        // Unless, we have no equipped configuration in the list, then it is always at idx 0
        if(selectedComponent < 0)
        {
            selectedComponent = 0;
        }
        Refresh(_items[selectedComponent]);
        ConfigurationLabel.SetActive(true);
    }

    public void Refresh(ItemSelectComponent selectedComponent)
    {
        _selectedComponent = selectedComponent;
        // Previews the chosen configuration on the prop group. OnCancel and a successful
        // transaction later call the group's own Refresh.
        _propGroup.SetupProps(selectedComponent.ConfigId);
        _confirmButton.interactable = true;

        if (_questReward)
        {
            _questLabel.gameObject.SetActive(true);
            // Matches the label's world x to the selected item while keeping its own y, then
            // zeroes its local z.
            _questLabel.position = new Vector3(selectedComponent.transform.position.x, _questLabel.position.y, 0);
            _questLabel.localPosition = new Vector3(_questLabel.localPosition.x, _questLabel.localPosition.y, 0);
            // The config id indexes _propData directly, which works because component ids are the
            // array indices assigned in Init.
            _questItemNameText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(_propData[selectedComponent.ConfigId].DescKey);
        }
        else
        {
            _configLabel.position = new Vector3(selectedComponent.transform.position.x, _configLabel.position.y, 0);
            _configLabel.localPosition = new Vector3(_configLabel.localPosition.x, _configLabel.localPosition.y, 0);
            _itemNameText.text = SingletonGameObject<LanguageManager>.Instance.GetLocalizedText(_propData[selectedComponent.ConfigId].DescKey);

            // Owned configurations show the purchased group and clear _purchasableItem. Unowned
            // ones show the hard-currency cost of their store item.
            if (PropUtils.IsOwned(_propGroup.PropName, selectedComponent.ConfigId))
            {
                _purchasedTextGroup.SetActive(true);
                _costGroup.SetActive(false);
                _purchasableItem = null;
            }
            else
            {
                _purchasedTextGroup.SetActive(false);
                _costGroup.SetActive(true);
                _purchasableItem = SingletonObject<EconomyManager>.Instance.GetItem(PropUtils.GetInventoryItemName(_propGroup.PropName, selectedComponent.ConfigId));
                if (_purchasableItem != null)
                {
                    // If no store item is found, the cost text keeps its previous value.
                    _itemCostText.text = _purchasableItem.GetBundleCurrencyCost(Constants.HardCurrencyId).ToString();
                }
            }
        }

        // Focus the component
        for (int i = 0; i < _items.Count; i++)
        {
            // The selected item is made non-interactive and every other item interactive, so the
            // current choice cannot be clicked again.
            bool focusEnabled = _items[i].ConfigId == selectedComponent.ConfigId;
            _items[i].SetInteractive(!focusEnabled);
        }
    }

    public void OnConfirm()
    {
        if (_questReward)
        {
            // In quest mode the choice is applied with the second argument true, and the popup
            // closes without any transaction.
            _propGroup.SetupProps(_selectedComponent.ConfigId, true);
            ClosePopup();
        }
        else
        {
            // Buttons stay disabled until a transaction callback or the store popup re-enables
            // them.
            SetInteractablesEnabled(false);
            // Equip if they already own it
            if (PropUtils.IsOwned(_propGroup.PropName, _selectedComponent.ConfigId))
            {
                RequestEquipProp();
            }
            // If they need it, purchase and equip on affordability
            else if (SingletonObject<EconomyManager>.Instance.CanAffordItem(_purchasableItem))
            {
                RequestPurchaseAndEquipSelectedProp();
            }
            else // Else popup store to buy currency
            {
                // The store popup reports back through StorePopupPurchaseCanceled or
                // StorePopupPurchaseSucceeded.
                SingletonGameObject<UIManager>.Instance.OpenPopup<StorePopupController>().Init("lowfunds_prop", this);
            }
        }
    }

    private void RequestPurchaseAndEquipSelectedProp()
    {
        SingletonGameObject<PlayerPersistenceManager>.Instance.RequestPurchaseAndEquipPropItem(_propGroup.PropName, _selectedComponent.ConfigId, OnTransactionSuccess, OnPurchaseFail);
    }

    private void RequestEquipProp()
    {
        SingletonGameObject<PlayerPersistenceManager>.Instance.RequestEquipProp(_propGroup.PropName, _selectedComponent.ConfigId,OnTransactionSuccess, OnTransactionFail);
    }

    private void OnTransactionSuccess()
    {
        // After success the prop group refreshes, the bottom HUD comes back and the popup closes.
        _propGroup.Refresh();
        SingletonGameObject<UIManager>.Instance.MapHUD.ShowBottomUI(true);
        ClosePopup();
    }

    private void OnTransactionFail()
    {
        SetInteractablesEnabled(true);
        SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>().Init(MessagePopupController.MessageType.Info,
            "UI_Purchase_Error",
            "Error"); 
    }

    /// <summary>
    /// A failed purchase only re-enables input; unlike a failed equip, it shows no message here.
    /// </summary>
    private void OnPurchaseFail()
    {
        SetInteractablesEnabled(true);
    }
    
    public override void OnCancel()
    {
        base.OnCancel();
        // Cancelling refreshes the prop group after the base close and brings back the map's
        // bottom UI.
        _propGroup.Refresh();
        
        SingletonGameObject<UIManager>.Instance.MapHUD.ShowBottomUI(true);
    }

    public void StorePopupPurchaseCanceled()
    {
        SetInteractablesEnabled(true);
    }

    public void StorePopupPurchaseSucceeded()
    {
        // Affordability is checked again because the store purchase may still not cover the price.
        // If it does not, input is re-enabled and the player stays in this popup.
        if (SingletonObject<EconomyManager>.Instance.CanAffordItem(_purchasableItem))
        {
            RequestPurchaseAndEquipSelectedProp();
        }
        else
        {
            SetInteractablesEnabled(true);
        }
    }

    /// <summary>
    /// In quest mode the back button is ignored, so the player must confirm a choice.
    /// </summary>
    protected override void HandleBackSoftButton()
    {
        if(_questReward)
        {
            // Unable to close.
            return;
        }

        base.HandleBackSoftButton();
    }
}
