/*
 * Shows a popup offering one booster pack that is paid for in hard currency. If the player has too
 * little, it sends them to the store first. Init stores the booster type and an optional success
 * callback, then Refresh fills the icon, name, cost, amount and balance, and caches whether the
 * bundle is affordable. Confirming either requests the purchase or opens a store popup with this
 * controller as its event handler. The store's success or cancel calls refresh the popup and
 * either retry the purchase or re-enable the buttons. A completed purchase runs the callback and
 * closes the popup.
 */
using System;
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterPurchasePopupController : PopupController, StorePopupEventHandler
{
	[Header("Booster Purchase:")]
	[SerializeField]
	private TextMeshProUGUI _boosterCostText;

	[SerializeField]
	private TextMeshProUGUI _currencyBalanceText;

	[SerializeField]
	private Image _boosterIcon;

	[SerializeField]
	private Button _buyButton;

	[SerializeField]
	private Button _closeButton;

	[SerializeField]
	private TextMeshProUGUI _boosterAmountText;

	[SerializeField]
	private TextMeshProUGUI _boosterNameText;

	[SerializeField]
	private string _boosterAmountPrefix;

	private BoosterType _boosterToPurchase;

	private Action _successCallback;

	private bool _canAffordPurchase;

	protected override Selectable[] GetPopupInteractableElements()
	{
		return new Selectable[]
		{
			_buyButton,
			_closeButton
		};
	}

	public void Init(BoosterType boosterToPurchase, Action purchaseSuccessCallback = null)
	{
		_boosterToPurchase = boosterToPurchase;
		_successCallback = purchaseSuccessCallback;

		// Refresh runs before base.Init, so the labels and _canAffordPurchase are filled before
		// the popup finishes initialising.
		Refresh();
		base.Init();
	}

	private void Refresh()
	{
		string bundleId = GameStoreUtils.GetBundleIdForBoosterPack(_boosterToPurchase);
		StoreItem b = EconomyManager.Instance.GetBundleInfo(bundleId);

		// This flag is a snapshot taken only in Refresh, so OnConfirmBoosterPurchase acts on the
		// balance seen at the last refresh.
		_canAffordPurchase = EconomyManager.Instance.CanAffordBundle(bundleId);
		string itemId = GameStoreUtils.GetItemIdForBoosterType(_boosterToPurchase);

		_boosterIcon.sprite = ContentManager.Instance.GetSprite(_boosterToPurchase.ToString());
		_boosterNameText.text = GetLocalizedNameForBoosterType(_boosterToPurchase);
		_boosterCostText.text = b.GetBundleCurrencyCost(Constants.HardCurrencyId, true).ToString();
		_boosterAmountText.text = _boosterAmountPrefix + b.GetBundleRewardAmount(itemId, true).ToString();
		_currencyBalanceText.text = PlayerPersistenceManager.Instance.HardCurrencyBalance.ToString();
	}

	private string GetLocalizedNameForBoosterType(BoosterType boosterType)
	{
		string key = string.Format("BOOSTER_NAME_{0}", boosterType);
		return LanguageManager.Instance.GetLocalizedText(key);
	}

	public void OnConfirmBoosterPurchase()
	{
		if (_canAffordPurchase)
		{
			RequestBuyBoosterPack();
		}
		else
		{
			// The buttons stay disabled while the store is open, and only
			// StorePopupPurchaseCanceled or StorePopupPurchaseSucceeded turn them back on.
			SetInteractablesEnabled(false);
			StorePopupController openPopup = UIManager.Instance.OpenPopup<StorePopupController>(null, false, true);
			openPopup.Init("lowfunds_booster", this);
		}
	}

	public void StorePopupPurchaseCanceled()
	{
		Refresh();
		SetInteractablesEnabled(true);
	}

	public void StorePopupPurchaseSucceeded()
	{
		// The store purchase has changed the balance, so the flag is recomputed. If the player
		// still can't afford it, the buttons are re-enabled instead of reopening the store.
		Refresh();

		if (_canAffordPurchase)
		{
			RequestBuyBoosterPack();
		}
		else
		{
			SetInteractablesEnabled(true);
		}
	}

	private void RequestBuyBoosterPack()
	{
		// The buttons stay off until OnTransactionError re-enables them or OnBoosterPackPurchased
		// closes the popup.
		SetInteractablesEnabled(false);
		PlayerPersistenceManager.Instance.RequestBuyBoosterPack(_boosterToPurchase, OnBoosterPackPurchased, OnTransactionError);
	}

	private void OnBoosterPackPurchased()
	{
		// The caller's callback runs before the popup closes.
		_successCallback.SafeInvoke();
		ClosePopup();
	}

	private void OnTransactionError()
	{
		SetInteractablesEnabled(true);
	}
}
