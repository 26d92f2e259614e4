/// <summary>
/// Pending transaction built from a Google purchase: the order id becomes TransactionId, the
/// original JSON becomes Receipt, and the signature is kept.
/// </summary>
public class GooglePendingTransaction : PendingTransaction
{
	public GooglePendingTransaction(Prime31.GooglePurchase purchase)
	{
		base.ProductId = purchase.productId;
		base.TransactionId = purchase.orderId;
		this.Receipt = purchase.originalJson;
		this.Signature = purchase.signature;
	}

	public string Signature { get; private set; }
}
