/*
 * Wraps GameSparks requests for authentication, push registration, player data, lives, level and
 * quest progress, leagues, daily spins and messages, and hands each outcome to a caller callback.
 * Authentication and push registration send their SDK requests directly and pass the typed
 * response straight back. Most other calls build a LogEventRequest through CreateRequest, add
 * attributes, optionally mark it durable, and send it through SendRequest. SendRequest routes the
 * reply into ResponseHandler, which turns it into a TransactionResult holding error JSON, script
 * data JSON or the full response JSON. The class holds no mutable state, so calls are independent
 * and complete asynchronously.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace EvtaTix.Transactions
{
	public static class PlayerTransactionManager
	{
		/// <summary>
		/// Event keys are sent verbatim by CreateRequest as the LogEvent key, so changing a value
		/// here changes which backend event a method triggers.
		/// </summary>
		static readonly string SET_PLAYER_NAME = "SET_PLAYER_NAME";
		static readonly string SET_LOGIN_DAYS = "SET_LOGIN_DAYS";
		static readonly string SET_LAST_LOGIN_MS = "SET_LAST_LOGIN_MS";
		static readonly string SET_MAX_LIVES = "SET_MAX_LIVES";
		static readonly string SET_LIVES = "SET_LIVES";
		static readonly string SET_BOOSTER_LIVES = "SET_BOOSTER_LIVES";
		static readonly string SET_NEXT_LIFE_MS = "SET_NEXT_LIFE_MS";
		static readonly string SET_UNLIMITED_LIVES_MS = "SET_UNLIMITED_LIVES_MS";
		static readonly string LEVEL_COMPLETE = "LEVEL_COMPLETE";
		static readonly string REGION_COMPLETE = "REGION_COMPLETE";
		static readonly string COMPLETE_QUEST = "COMPLETE_QUEST";
		static readonly string EQUIP_ITEM = "EQUIP_ITEM";
		static readonly string REMOVE_PUSH_REGISTRATION = "REMOVE_PUSH_REGISTRATION";
		static readonly string COMPLETE_FTUE = "COMPLETE_FTUE";
		static readonly string CLAIM_MESSAGE = "CLAIM_MESSAGE";
		static readonly string CLAIM_FB_REQUEST = "CLAIM_FB_REQUEST";
		static readonly string REGISTER_FRIEND_INSTALL = "REGISTER_FRIEND_INSTALL";
		static readonly string FORCE_CLIENT_UPDATE = "FORCE_CLIENT_UPDATE";
		static readonly string GET_SERVER_TIME = "GET_SERVER_TIME";
		static readonly string GET_LEAGUE_CONFIG = "GET_LEAGUE_CONFIG";
		static readonly string LEAGUE_LEVEL_COMPLETE = "LEAGUE_LEVEL_COMPLETE";
		static readonly string GET_LEAGUE_LEADERBOARDS = "GET_LEAGUE_LEADERBOARDS";
		static readonly string CLAIM_LEAGUE_REWARD = "CLAIM_LEAGUE_REWARD";
		static readonly string GET_DAILY_SPIN = "GET_DAILY_SPIN";
		static readonly string CLAIM_DAILY_SPIN = "CLAIM_DAILY_SPIN";

		/// <summary>
		/// Attribute keys are sent verbatim as attribute names in SetEventAttribute, each paired
		/// with the value a method passes in.
		/// </summary>
		static readonly string PLAYER_NAME = "PLAYER_NAME";
		static readonly string LOGIN_DAYS = "LOGIN_DAYS";
		static readonly string LAST_LOGIN_MS = "LAST_LOGIN_MS";
		static readonly string MAX_LIVES = "MAX_LIVES";
		static readonly string LIVES = "LIVES";
		static readonly string BOOSTER_LIVES = "BOOSTER_LIVES";
		static readonly string NEXT_LIFE_MS = "NEXT_LIFE_MS";
		static readonly string UNLIMITED_LIVES_MS = "UNLIMITED_LIVES_MS";
		static readonly string LEVEL_ID = "LEVEL_ID";
		static readonly string REGION_ID = "REGION_ID";
		static readonly string QUEST_ID = "QUEST_ID";
		static readonly string REWARD_ITEM = "REWARD_ITEM";
		static readonly string REWARD_BUNDLE_ID = "REWARD_BUNDLE_ID";
		static readonly string ITEM_ID = "ITEM_ID";
		static readonly string ITEM_INDEX = "ITEM_INDEX";
		static readonly string PUSH_REGISTRATION_ID = "PUSH_REGISTRATION_ID";
		static readonly string FTUE_NAME = "FTUE_NAME";
		static readonly string BONUS_CURRENCY = "BONUS_CURRENCY";
		static readonly string MESSAGE_ID = "MESSAGE_ID";
		static readonly string FB_REQUEST_ID = "FB_REQUEST_ID";
		static readonly string FB_ACCESS_TOKEN = "FB_ACCESS_TOKEN";
		static readonly string REF_ID = "REF_ID";
		static readonly string CLIENT_VERSION = "CLIENT_VERSION";
		static readonly string IS_EXTREME = "IS_EXTREME";
		static readonly string INCLUDE_GLOBAL = "INCLUDE_GLOBAL";
		static readonly string SPIN_ID = "SPIN_ID";

		/// <summary>
		/// The callback receives the raw AuthenticationResponse rather than a TransactionResult, so
		/// the caller checks HasErrors itself.
		/// </summary>
		public static void DeviceAuthentication(Action<AuthenticationResponse> callback)
		{
			DeviceAuthenticationRequest request = new DeviceAuthenticationRequest();
			request.Send(callback);
		}

		public static void SocialAuthentication(string accessToken, Action<AuthenticationResponse> callback)
		{
			FacebookConnectRequest request = new FacebookConnectRequest();
			// SetSyncDisplayName(true) asks the backend to take the player's display name from the
			// Facebook account when connecting.
			request.SetAccessToken(accessToken).SetSyncDisplayName(true);
			request.Send(callback);
		}

		public static void DisconnectSocialAuth(Action<SocialDisconnectResponse> callback)
		{
			SocialDisconnectRequest request = new SocialDisconnectRequest();
			// "FB" selects the Facebook link as the social connection to disconnect.
			request.SetSystemId("FB");
			request.Send(callback);
		}

		public static void RegisterPushNotification(string deviceOS, string pushToken, Action<PushRegistrationResponse> callback)
		{
			PushRegistrationRequest request = new PushRegistrationRequest();
			// Like authentication, this bypasses ResponseHandler and gives the caller the typed
			// PushRegistrationResponse.
			request.SetDeviceOS(deviceOS).SetPushId(pushToken);
			request.Send(callback);
		}

		public static void RemovePushRegistration(string registrationId, Action<TransactionResult> callback)
		{
			// Removal goes through a LogEvent, so unlike registration its result arrives as a
			// TransactionResult. The explicit false keeps it non-durable.
			SendLogEventRequest(REMOVE_PUSH_REGISTRATION, PUSH_REGISTRATION_ID, registrationId, callback, false);
		}

		public static void GetPlayerData(Action<TransactionResult> callback)
		{
			AccountDetailsRequest request = new AccountDetailsRequest();
			// Passing useScriptData false makes DataString the full response JSON even when script
			// data is present, because the account fields live in the response body.
			request.Send((AccountDetailsResponse response) => { ResponseHandler(response, callback, false); });
		}

		public static void GetMessages(Action<TransactionResult> callback)
		{
			ListMessageRequest request = new ListMessageRequest();
			// As with GetPlayerData, false keeps the whole message list JSON instead of any script
			// data.
			request.Send((ListMessageResponse response) => { ResponseHandler(response, callback, false); });
		}

		public static void ClaimFbRequest(string fbRequestId, Action<TransactionResult> callback)
		{
			LogEventRequest request = CreateRequest(CLAIM_FB_REQUEST);
			request.SetEventAttribute(FB_REQUEST_ID, fbRequestId);
			// Precondition: a Facebook session must exist, because CurrentAccessToken is
			// dereferenced here with no check before the token string is read.
			request.SetEventAttribute(FB_ACCESS_TOKEN, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
			// SendRequest leaves durability untouched, so this claim goes out non-durable.
			SendRequest(request, callback);
		}

		public static void ClaimMessage(string messageId, Action<TransactionResult> callback)
		{
			// isDurable is omitted and defaults to false.
			SendLogEventRequest(CLAIM_MESSAGE, MESSAGE_ID, messageId, callback);
		}

		public static void SetPlayerName(string playerName, Action<TransactionResult> callback)
		{
			// This call, like the other profile and progress writes, sets isDurable to true.
			SendLogEventRequest(SET_PLAYER_NAME, PLAYER_NAME, playerName, callback, true);
		}

		public static void AddLives(int deltaLives, Action<TransactionResult> callback)
		{
			// The int overload is chosen. deltaLives is sent unchanged as LIVES on the SET_LIVES
			// event, so AddLives(-1) sends LIVES = -1.
			SendLogEventRequest(SET_LIVES, LIVES, deltaLives, callback, true);
		}

		public static void SetNextLifeMs(long nextLifeMs, Action<TransactionResult> callback)
		{
			// The long overload is chosen because millisecond times overflow int. For example,
			// 3,000,000,000 ms is past int's 2,147,483,647 limit.
			SendLogEventRequest(SET_NEXT_LIFE_MS, NEXT_LIFE_MS, nextLifeMs, callback, true);
		}

		public static void LevelComplete(int levelId, string rewardBundleId, int bonusCurrency, Action<TransactionResult> callback)
		{
			// Events with several attributes are built by hand, because every SendLogEventRequest
			// overload carries at most one attribute.
			LogEventRequest request = CreateRequest(LEVEL_COMPLETE);
			request.SetEventAttribute(LEVEL_ID, levelId);
			request.SetEventAttribute(REWARD_BUNDLE_ID, rewardBundleId);
			request.SetEventAttribute(BONUS_CURRENCY, bonusCurrency);
			// This event is marked durable, unlike the league variant, which never calls
			// SetDurable.
			request.SetDurable(true);
			SendRequest(request, callback);
		}

		public static void RegionComplete(int regionId, string rewardBundleId, Action<TransactionResult> callback)
		{
			LogEventRequest request = CreateRequest(REGION_COMPLETE);
			request.SetEventAttribute(REGION_ID, regionId);
			request.SetEventAttribute(REWARD_BUNDLE_ID, rewardBundleId);
			request.SetDurable(true);
			SendRequest(request, callback);
		}

		public static void CompleteQuest(string questId, string rewardItem, Action<TransactionResult> callback)
		{
			LogEventRequest request = CreateRequest(COMPLETE_QUEST);
			request.SetEventAttribute(QUEST_ID, questId);
			request.SetEventAttribute(REWARD_ITEM, rewardItem);
			request.SetDurable(true);
			SendRequest(request, callback);
		}

		public static void EquipItem(string itemId, int itemIndex, Action<TransactionResult> callback)
		{
			LogEventRequest request = CreateRequest(EQUIP_ITEM);
			request.SetEventAttribute(ITEM_ID, itemId);
			request.SetEventAttribute(ITEM_INDEX, itemIndex);
			request.SetDurable(true);
			SendRequest(request, callback);
		}

		public static void CompleteFTUE(string ftueName, Action<TransactionResult> callback)
		{
			SendLogEventRequest(COMPLETE_FTUE, FTUE_NAME, ftueName, callback, true);
		}

		public static void RegisterFriendInstall(string refId, Action<TransactionResult> callback)
		{
			SendLogEventRequest(REGISTER_FRIEND_INSTALL, REF_ID, refId, callback);
		}

		public static void ForceUpdateCheck(int clientVersion, Action<TransactionResult> callback)
		{
			SendLogEventRequest(FORCE_CLIENT_UPDATE, CLIENT_VERSION, clientVersion, callback);
		}

		public static void FetchServerTime(Action<TransactionResult> callback)
		{
			// The request carries no attributes and makes no SetDurable call.
			LogEventRequest request = CreateRequest(GET_SERVER_TIME);
			SendRequest(request, callback);
		}

		public static void GetLeagueConfig(Action<TransactionResult> callback)
		{
			// The attribute-less overload sends only the event key, with isDurable defaulting to
			// false.
			SendLogEventRequest(GET_LEAGUE_CONFIG, callback);
		}

		public static void LeagueLevelComplete(int levelId, int isExtreme, string bundleId, int bonusReward, Action<TransactionResult> callback)
		{
			LogEventRequest request = CreateRequest(LEAGUE_LEVEL_COMPLETE);
			request.SetEventAttribute(LEVEL_ID, levelId);
			// isExtreme is passed as an int flag, so callers supply 0 or 1 rather than a bool.
			request.SetEventAttribute(IS_EXTREME, isExtreme);
			request.SetEventAttribute(REWARD_BUNDLE_ID, bundleId);
			request.SetEventAttribute(BONUS_CURRENCY, bonusReward);
			SendRequest(request, callback);
		}

		public static void GetLeaderboards(bool includeGlobalLeaderboard, Action<TransactionResult> callback)
		{
			// The bool is mapped to 1 or 0 so the int overload can carry it. For example, true
			// sends INCLUDE_GLOBAL = 1.
			SendLogEventRequest(GET_LEAGUE_LEADERBOARDS, INCLUDE_GLOBAL, includeGlobalLeaderboard ? 1 : 0, callback);
		}

		public static void ClaimLeagueReward(Action<TransactionResult> callback)
		{
			SendLogEventRequest(CLAIM_LEAGUE_REWARD, callback);
		}

		public static void GetDailySpin(Action<TransactionResult> callback)
		{
			SendLogEventRequest(GET_DAILY_SPIN, callback);
		}

		public static void ClaimDailySpin(int spinId, Action<TransactionResult> callback)
		{
			SendLogEventRequest(CLAIM_DAILY_SPIN, SPIN_ID, spinId, callback);
		}

		public static void SetLoginDays(int loginDays, Action<TransactionResult> callback)
		{
			// This setter and the login and lives setters below pass no durability flag, so they
			// default to non-durable.
			SendLogEventRequest(SET_LOGIN_DAYS, LOGIN_DAYS, loginDays, callback);
		}

		public static void SetLastLoginMs(long lastLoginMs, Action<TransactionResult> callback)
		{
			// Both millisecond setters here resolve to the long overload, keeping full timestamps.
			SendLogEventRequest(SET_LAST_LOGIN_MS, LAST_LOGIN_MS, lastLoginMs, callback);
		}

		public static void SetMaxLives(int maxLives, Action<TransactionResult> callback)
		{
			SendLogEventRequest(SET_MAX_LIVES, MAX_LIVES, maxLives, callback);
		}

		public static void SetBoosterLives(int boosterLives, Action<TransactionResult> callback)
		{
			SendLogEventRequest(SET_BOOSTER_LIVES, BOOSTER_LIVES, boosterLives, callback);
		}

		public static void SetUnlimitedLivesMs(long unlimitedLivesMs, Action<TransactionResult> callback)
		{
			SendLogEventRequest(SET_UNLIMITED_LIVES_MS, UNLIMITED_LIVES_MS, unlimitedLivesMs, callback);
		}

		/// <summary>
		/// The four overloads differ only in attribute type (none, int, long or string). C# picks
		/// one by the argument's static type, so an int variable binds to the int version and a
		/// long to the long one.
		/// </summary>
		static void SendLogEventRequest(string eventKey, Action<TransactionResult> callback, bool isDurable = false)
		{
			LogEventRequest request = CreateRequest(eventKey);
			request.SetDurable(isDurable);
			SendRequest(request, callback);
		}

		static void SendLogEventRequest(string eventKey, string attributeKey, int attribute, Action<TransactionResult> callback, bool isDurable = false)
		{
			LogEventRequest request = CreateRequest(eventKey);
			request.SetEventAttribute(attributeKey, attribute);
			request.SetDurable(isDurable);
			SendRequest(request, callback);
		}

		static void SendLogEventRequest(string eventKey, string attributeKey, long attribute, Action<TransactionResult> callback, bool isDurable = false)
		{
			LogEventRequest request = CreateRequest(eventKey);
			request.SetEventAttribute(attributeKey, attribute);
			request.SetDurable(isDurable);
			SendRequest(request, callback);
		}

		static void SendLogEventRequest(string eventKey, string attributeKey, string attribute, Action<TransactionResult> callback, bool isDurable = false)
		{
			LogEventRequest request = CreateRequest(eventKey);
			request.SetEventAttribute(attributeKey, attribute);
			request.SetDurable(isDurable);
			SendRequest(request, callback);
		}

		/// <summary>
		/// Returns a request that has only its event key set, so callers can add attributes and
		/// durability before passing it to SendRequest.
		/// </summary>
		static LogEventRequest CreateRequest(string eventKey)
		{
			LogEventRequest request = new LogEventRequest();
			request.SetEventKey(eventKey);
			return request;
		}

		static void SendRequest(LogEventRequest request, Action<TransactionResult> callback)
		{
			// Every LogEvent reply uses ResponseHandler's default useScriptData of true, so script
			// data from the server takes priority over the raw body.
			request.Send((LogEventResponse response) => { ResponseHandler(response, callback); });
		}

		/// <summary>
		/// Success is simply the negation of HasErrors. DataString comes from the first matching
		/// source: error JSON, then script data JSON (if allowed and present), then the full
		/// response JSON.
		/// </summary>
		static void ResponseHandler(GSTypedResponse response, Action<TransactionResult> callback, bool useScriptData = true)
		{
			TransactionResult result = new TransactionResult();
			result.Success = !response.HasErrors;
			if (response.HasErrors)
			{
				// On failure the caller gets the error object's JSON rather than any partial
				// payload.
				result.DataString = response.Errors.JSON;
			}
			else if (useScriptData && response.ScriptData != null)
			{
				result.DataString = response.ScriptData.JSON;
			}
			else
			{
				// This is the fallback when script data is disallowed or null. For example, a
				// LogEvent reply with no script data yields the whole response JSON.
				result.DataString = response.JSONString;
			}

			// Reached from every branch, so the callback runs once for each response received.
			callback.SafeInvoke(result);
		}
	}
}
