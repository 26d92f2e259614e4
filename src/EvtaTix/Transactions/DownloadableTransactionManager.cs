/*
 * Asks the GameSparks backend for a downloadable's URL by short code and passes the caller a
 * TransactionResult. On success the URL is in DataString; on error the errors are logged and
 * Success is false.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using EvtaTix.Utilities;

namespace EvtaTix.Transactions
{
	public static class DownloadableTransactionManager
	{
		public static void GetDownloadableUrl(string shortCode, System.Action<TransactionResult> callback)
		{
			new GetDownloadableRequest()
				.SetShortCode(shortCode)    
				.Send((GetDownloadableResponse response) => 
				{
					var result = new TransactionResult();
					result.Success = !response.HasErrors;

					if(response.HasErrors)
						DebugLog.LogError("GetDownloadableRequest failed for shortcode " + shortCode + ". Reason: " + response.Errors.JSON);
					else
						result.DataString = response.Url;

					callback.SafeInvoke(result);		
				});			
		}
	}
}
