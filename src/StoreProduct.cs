/// <summary>
/// Copy of a Prime31 store product: id, title, price text, description, currency code and decimal
/// price. InAppPurchaseManager caches these by lower-cased productId. ToString lists every field
/// except priceDecimal.
/// </summary>
public class StoreProduct
{
	public StoreProduct()
	{
	}

	public StoreProduct(Prime31.IAPProduct prod)
	{
		this.productId = prod.productId;
		this.title = prod.title;
		this.price = prod.price;
		this.description = prod.description;
		this.currencyCode = prod.currencyCode;
		this.priceDecimal = prod.priceDecimal;
	}

	public string productId { get; private set; }

	public string title { get; private set; }

	public string price { get; private set; }

	public string description { get; private set; }

	public string currencyCode { get; private set; }

	public decimal priceDecimal { get; private set; }

	public override string ToString()
	{
		return string.Format("[StoreProduct[: ProductId: {0}, title: {1}, price: {2}, description: {3}, priceCurrencyCode: {4}]", new object[] { this.productId, this.title, this.price, this.description, this.currencyCode });
	}
}
