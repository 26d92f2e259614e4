/*
 * Store transaction awaiting server validation; only subclasses can set its product id,
 * transaction id and receipt.
 */
using EvtaTix.Utilities;
using UnityEngine;

public class PendingTransaction
{
	public PendingTransaction()
	{
	}

	public string ProductId { get; protected set; }

	public string TransactionId { get; protected set; }

	public virtual string Receipt { get; protected set; }
}
