/*
 * Carries a backend call's success flag and its string or object payload.
 */
using UnityEngine;

public class TransactionResult
{
	public bool Success;
	public string DataString;
	public object DataObject;
}
