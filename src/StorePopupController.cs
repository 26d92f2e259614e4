/*
 * Store popup that lists IAP entries, putting plain items and bundles in separate layouts, and
 * closes when a purchase succeeds or the player cancels. An optional StorePopupEventHandler is
 * passed to every entry and told when the store is canceled. Offline, Init closes the store at
 * once and opens the online-required popup.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class StorePopupController : PopupController {
    
    // EDITOR
    [Header("Store:")]
    [SerializeField]
    private Transform _bundleLayout = null;
    [SerializeField]
    private Transform _itemLayout = null;

    private string _context;

    // optional handler for when a store item listener isnt observing the event
    private StorePopupEventHandler _popupEventHandler = null;

    public void Init(string context, StorePopupEventHandler popupEventHandler = null) {
        _popupEventHandler = popupEventHandler;

        // The handler is stored before this check, so closing offline still reports a cancel to
        // it; returning before base.Init leaves no purchase listener registered.
        if (SingletonGameObject<GameManager>.Instance.IsOffline) {
            OnCancel();  // close the store
            GameManager.Instance.OpenOnlineRequiredPopup(null);
            return;
        }

        base.Init();

        _context = context;

        // The context is recorded for analytics and also passed to each entry.
        _analytics["context"] = context;

        InitializeStoreItems();

        Events.Instance.AddListener<StorePurchaseSuccessEvent>(OnStorePurchaseSuccess);
    }

    protected override void TransitionIn(PopupAnimationState state = PopupAnimationState.Enter) {
        base.TransitionIn(PopupAnimationState.Enter);
        // In the board scene the map HUD is opened before the top bar is scrimmed.
        if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene) {
            SingletonGameObject<UIManager>.Instance.OpenMapHUD(true, false, false, false, false);
        }
        SingletonGameObject<UIManager>.Instance.MapHUD.ScrimTopBar(true, true, false, false);
    }

    public override void OnCancel() {
        // mark popup handler as canceled
        if (_popupEventHandler != null) {
            _popupEventHandler.StorePopupPurchaseCanceled();
        }
        ClosePopupAndClean();
    }

    private void ClosePopupAndClean() {
        ClosePopup(() => {
            if (SingletonGameObject<GameSceneManager>.Instance.CurrentSceneType == SceneType.BoardScene) {
                SingletonGameObject<UIManager>.Instance.MapHUD.ShowTopUI(false, true);
            }
            SingletonGameObject<UIManager>.Instance.MapHUD.ScrimTopBar(false, true, false, true);
        });
    }

    /// <summary>
    /// Success closes without the handler's cancel notice, unlike OnCancel.
    /// </summary>
    private void OnStorePurchaseSuccess(StorePurchaseSuccessEvent ev) {
        ClosePopupAndClean();
    }

    /// <summary>
    /// Entries with no bundled items go to the item layout, subscription bundles are logged and
    /// left out, and other bundles go to the bundle layout.
    /// </summary>
    private void InitializeStoreItems() {
        List<StoreItem> bundleItems = EconomyManager.Instance.GetBundles(ItemTag.IAP);

        foreach (StoreItem bundle in bundleItems) {
            // Items with no bundled items are not bundles, they are items
            if (bundle.BundledItems.Count == 0) {
                StoreItemComponent storeItemComponent = SingletonGameObject<UIManager>.Instance.AddComponent<StoreItemComponent>(_itemLayout.gameObject, false);
                storeItemComponent.Init(bundle, _context, _popupEventHandler);
            } else {
                if (bundle.IsSubscriptionProduct) {
                    Debug.Log("SUB PROD: " + bundle.GetProductId());
                    continue;
                }

                StoreBundleComponent storeBundleComponent = SingletonGameObject<UIManager>.Instance.AddComponent<StoreBundleComponent>(_bundleLayout.gameObject, false);
                storeBundleComponent.Init(bundle, _context, _popupEventHandler);
            }
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Events.Instance.RemoveListener<StorePurchaseSuccessEvent>(OnStorePurchaseSuccess);
    }
}
