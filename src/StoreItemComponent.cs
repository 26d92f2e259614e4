using System;
using EvtaTix.Constants;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A store row for a pack bought with real money: its coins, its store title and price, and Buy,
/// which runs the purchase through the platform store. A completed purchase closes the store and
/// tells the popup that opened it.
/// </summary>
public class StoreItemComponent : ComponentController
{
	[SerializeField] private Image _itemImage;
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private TextMeshProUGUI _amountText;
	[SerializeField] private TextMeshProUGUI _priceText;
	[SerializeField] private Button _buyButton;

	private StoreItem _item;
	private string _context;
	private StorePopupEventHandler _popupEventHandler;
	private InAppPurchaseManager _purchaseManager;
	private bool _purchasing;

	public virtual void Init(StoreItem item, string context, StorePopupEventHandler popupEventHandler)
	{
		_item = item;
		_context = context;
		_popupEventHandler = popupEventHandler;

		_purchaseManager = InAppPurchaseManager.Instance;
		StoreProduct product = _purchaseManager.GetStoreProduct(item.GetProductId());
		_itemImage.sprite = ContentManager.Instance.GetSprite(Constants.HardCurrencyId);
		_titleText.text = product.title;
		_amountText.text = item.GetBundleHardCurrencyReward(false).ToString();
		_priceText.text = product.price;
		RegisterInteractableElements(_buyButton);

		_purchaseManager.OnPurchaseSuccess += OnPurchaseSuccess;
		_purchaseManager.OnPurchaseCancelled += OnPurchaseEnded;
		_purchaseManager.OnPurchaseFailed += OnPurchaseEnded;
	}

	public void OnBuyButton()
	{
		SetInteractablesEnabled(false);
		_purchasing = true;
		_purchaseManager.PurchaseProduct(_item.GetProductId(), _context);
	}

	private void OnPurchaseSuccess(object sender, EventArgs e)
	{
		if (!_purchasing)
		{
			return;
		}
		_purchasing = false;
		Events.Instance.Raise(new StorePurchaseSuccessEvent());
		if (_popupEventHandler != null)
		{
			_popupEventHandler.StorePopupPurchaseSucceeded();
		}
	}

	/// <summary>
	/// An unpaid, cancelled or refused purchase gives nothing; the row can be bought again.
	/// </summary>
	private void OnPurchaseEnded(object sender, EventArgs e)
	{
		if (!_purchasing)
		{
			return;
		}
		_purchasing = false;
		SetInteractablesEnabled(true);
	}

	private void OnDestroy()
	{
		_purchaseManager.OnPurchaseSuccess -= OnPurchaseSuccess;
		_purchaseManager.OnPurchaseCancelled -= OnPurchaseEnded;
		_purchaseManager.OnPurchaseFailed -= OnPurchaseEnded;
	}
}
