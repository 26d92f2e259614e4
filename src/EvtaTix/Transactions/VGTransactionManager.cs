using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using EvtaTix.Utilities;

namespace EvtaTix.Transactions
{
	public static class VGTransactionManager
	{
		public static void ValidatePendingTransaction(PendingTransaction purchase, Action<TransactionResult> onTransactionResult)
		{
#if UNITY_ANDROID
			bool sandbox = false;
#elif UNITY_IOS
			bool sandbox = false;
#endif

#if UNITY_ANDROID
			if(SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.SUBSCRIPTIONS))
			{
				GooglePlayBuyGoodsRequest request = new GooglePlayBuyGoodsRequest();
				request.SetSignedData(purchase.Receipt).SetSignature(((GooglePendingTransaction)purchase).Signature);

				request.Send(response => { OnBuyGoodsResponse(response, onTransactionResult);});	
			}
			else
			{
				ProcessAndroidReceipt(purchase.Receipt, ((GooglePendingTransaction)purchase).Signature, sandbox, onTransactionResult);
			}
#elif UNITY_IOS
			ProcessiOSReceipt(purchase.Receipt, sandbox, onTransactionResult);
#endif
		}

		static void ProcessiOSReceipt(string receipt, bool sandbox, Action<TransactionResult> callback)
		{
			LogEventRequest request = new LogEventRequest();
			request.SetEventKey("IOS_IAP_PROCESS_RECEIPT")
				.SetEventAttribute("RECEIPT", receipt)
				.SetEventAttribute("SANDBOX", sandbox ? 1 : 0);

			request.Send(response =>
			{
				TransactionResult result = new TransactionResult();
				result.Success = !response.HasErrors;
				if (response.HasErrors)
				{
					DebugLog.LogError("ProcessiOSReceipt error: " + response.Errors.JSON);
					result.DataString = response.Errors.JSON;
				}
				else if (response.ScriptData == null)
				{
					DebugLog.LogError("ProcessiOSReceipt has invalid response data");
					result.Success = false;
				}
				else
				{
					result.DataString = response.ScriptData.JSON;
				}

				callback.SafeInvoke(result);
			});
		}

		static void ProcessAndroidReceipt(string receipt, string signature, bool sandbox, Action<TransactionResult> callback)
		{
			LogEventRequest request = new LogEventRequest();
			request.SetEventKey("ANDROID_IAP_PROCESS_RECEIPT")
				.SetEventAttribute("RECEIPT", receipt)
				.SetEventAttribute("SIGNATURE", signature)
				.SetEventAttribute("SANDBOX", sandbox ? 1 : 0);

			request.Send(response =>
			{
				TransactionResult result = new TransactionResult();
				result.Success = !response.HasErrors;
				if (response.HasErrors)
				{
					DebugLog.LogError("ProcessAndroidReceipt error: " + response.Errors.JSON);
					result.DataString = response.Errors.JSON;
				}
				else if (response.ScriptData == null)
				{
					DebugLog.LogError("ProcessAndroidReceipt has invalid response data");
					result.Success = false;
				}
				else
				{
					result.DataString = response.ScriptData.JSON;
				}

				callback.SafeInvoke(result);
			});
		}

		public static void BuyVirtualGoods(string itemId, int quantity, string currency, Action<TransactionResult> onTransactionResult)
		{
			var request = new BuyVirtualGoodsRequest();
			request.SetCurrencyShortCode(currency)
				.SetQuantity(quantity)
				.SetShortCode(itemId);

			request.Send((response) =>
			{
				TransactionResult result = new TransactionResult();
				result.Success = !response.HasErrors;
				if (response.HasErrors)
				{
					DebugLog.LogError("BuyVirtualGoodsRequest failed, " + response.Errors.JSON.ToString());
				}
				else
				{
						var currencyConsumed = response.CurrencyConsumed;
						var currencyShortCode = response.CurrencyShortCode;
						var scriptData = response.ScriptData;

						if (scriptData == null || currencyConsumed == null || string.IsNullOrEmpty(currencyShortCode))
						{
							DebugLog.LogError("BuyVirtualGoodsResponse return null data.");
							result.Success = false;
						}
						else
						{
							result.DataString = scriptData.JSON;
						}
				}

				onTransactionResult.SafeInvoke(result);
			});
		}

		public static void ConsumeVirtualGoods(string itemId, int quantity, Action<TransactionResult> onTransactionResult)
		{
			var request = new ConsumeVirtualGoodRequest();
			request.SetShortCode(itemId).SetQuantity(quantity).SetDurable(true);

			request.Send(response =>
			{
				TransactionResult result = new TransactionResult();
				result.Success = !response.HasErrors;
				if (response.HasErrors)
				{
					DebugLog.LogError("ConsumeVirtualGoods failed, " + response.Errors.JSON.ToString());
				}
				else
				{
					result.DataString = response.ScriptData.JSON;
				}

				onTransactionResult.SafeInvoke(result);
			});
		}

		public static void ListVirtualGoods(List<ItemTag> tags, Action<TransactionResult> onTransactionResult)
		{
			List<string> tagList = tags.ConvertAll(x => x.ToString());

			var request = new ListVirtualGoodsRequest();
			request.SetIncludeDisabled(false)
				.SetTags(tagList);

			request.Send((response) =>
			{
				TransactionResult result = new TransactionResult();
				result.Success = !response.HasErrors;
				if (response.HasErrors)
				{
					DebugLog.LogError("ListVirtualGoodsRequest failed, " + response.Errors.JSON.ToString());
				}
				else
				{
					result.DataObject = response.VirtualGoods;
				}

				onTransactionResult.SafeInvoke(result);
			});
		}

		static void OnBuyGoodsResponse(BuyVirtualGoodResponse response, Action<TransactionResult> onTransactionResult)
		{
			TransactionResult result = new TransactionResult();
			result.Success = !response.HasErrors;
			if (response.HasErrors)
			{
				DebugLog.LogError("ValidatePendingTransaction error: " + response.Errors.JSON);
				result.DataString = response.Errors.JSON;
			}
			else if (response.ScriptData == null || response.TransactionIds == null)
			{
				DebugLog.LogError("ValidatePendingTransaction has invalid response data");
				result.Success = false;
			}
			else
			{
				result.DataString = response.ScriptData.JSON;
				result.DataObject = response.TransactionIds;
			}

			onTransactionResult.SafeInvoke(result);
		}
	}
}
