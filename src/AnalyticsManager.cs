/*
 * Sends gameplay, store and app-lifecycle analytics to DeltaDNA, and sends selected attribution
 * and revenue events to the Adjust SDK and Facebook. Initialize subscribes static handlers to the
 * game's event bus and builds the two DeltaDNA handlers that every later RecordEvent and
 * RecordTransaction chain attaches; those handlers stay null until it runs. Plain events go
 * through RecordEvent, which merges common app and player params first. Purchases and item use
 * become DeltaDNA Transactions whose received and spent Product sets come from the GetProducts
 * helpers. Level play accumulates counters in the shared static _levelParams dictionary across
 * many LevelEvents, which is sent at level start and at each level end and cleared after the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using DeltaDNA;
using GameSparks.Core;
using EvtaTix.Match.Core;
using EvtaTix.Constants;
using EvtaTix.Utilities;

public static class AnalyticsManager
{
    /// <summary>
    /// Names written as the currency type of received hard currency: HARD_CURRENCY when the item's
    /// type is CURRENCY, HARD_CURRENCY_TOKEN for other items and for any bonus reward.
    /// </summary>
    private enum CurrencyType
    {
        HARD_CURRENCY,
        HARD_CURRENCY_TOKEN
    }

    /// <summary>
    /// ToString of each value becomes the transaction type string passed to the DeltaDNA
    /// Transaction constructor.
    /// </summary>
    private enum TransactionType
    {
        PURCHASE,
        IAP_START,
        IAP_CANCEL,
        IAP_FAIL,
        PURCHASE_BUNDLE,
        PURCHASE_ITEM,
        CONSUME_ITEM
    }

    // Adjust attribution event tokens
    private const string PURCHASE_EVENT_TOKEN = "ADJUST_PURCHASE_EVENT_TOKEN";
    /// <summary>
    /// Passed to TrackAttributionEvent, which skips only null or empty tokens, so each of these
    /// non-empty values is sent when its event fires.
    /// </summary>
    private const string NEW_SESSION_EVENT_TOKEN = "ADJUST_NEW_SESSION_EVENT_TOKEN";
    private const string FIRST_TIME_PLAYER_EVENT_TOKEN = "ADJUST_FIRST_TIME_PLAYER_EVENT_TOKEN";
    private const string LEVEL_COMPLETE_EVENT_TOKEN = "ADJUST_LEVEL_COMPLETE_EVENT_TOKEN";
    private const string TUTORIAL_COMPLETE_EVENT_TOKEN = "ADJUST_TUTORIAL_COMPLETE_EVENT_TOKEN";

    // Member variables
    private static Dictionary<string, object> _levelParams = new Dictionary<string, object>();
    /// <summary>
    /// Attached to every DeltaDNA event chain so engagement responses reach CampaignManager;
    /// assigned in Initialize.
    /// </summary>
    private static DeltaDNA.GameParametersHandler _gameParametersHandler = null;
    private static DeltaDNA.ImageMessageHandler _imageMessageHandler = null;
    /// <summary>
    /// Only read by DebugLogIfVerbose.
    /// </summary>
    public static bool VerboseLog = false;

    private static Events.EventDelegate<AppEvent> OnAppEventReference = null;
    private static Events.EventDelegate<AuthEvent> OnAuthEventReference = null;
    private static Events.EventDelegate<BoosterEvent> OnBoosterEventReference = null;
    private static Events.EventDelegate<LevelEvent> OnLevelEventReference = null;
    private static Events.EventDelegate<UIOrientationChangedEvent> OnOrientationChangedReference = null;

    public static void Initialize()
    {
        Events.Instance.AddListener<AppEvent>(OnAppEvent);
        Events.Instance.AddListener<AuthEvent>(OnAuthEvent);
        Events.Instance.AddListener<BoosterEvent>(OnBoosterEvent);
        Events.Instance.AddListener<LevelEvent>(OnLevelEvent);
        Events.Instance.AddListener<UIOrientationChangedEvent>(OnOrientationChanged);

        // Needs the CampaignManager singleton to exist, because its parse methods are bound here
        // as the callbacks.
        _gameParametersHandler = new GameParametersHandler(SingletonObject<CampaignManager>.Instance.ParseGameParameters);

        _imageMessageHandler = new ImageMessageHandler(DDNA.Instance, SingletonObject<CampaignManager>.Instance.ParseImageMessage);
    }

    /// <summary>
    /// Mutates and sends the caller's dictionary itself, which includes the shared _levelParams.
    /// Common params are assigned by indexer, so they overwrite same-named caller keys. For
    /// example, a caller's "level_id" is replaced by the player's MaxLevelId unless
    /// includeCommonAnalytics is false.
    /// </summary>
    public static void RecordEvent(AnalyticsEventType type, Dictionary<string, object> eventParams, bool includeCommonAnalytics = true)
    {
        // Initialize event params
        if (eventParams == null)
        {
            eventParams = new Dictionary<string, object>();
        }

        // Add common analytics params
        AddCommonParams((string key, object value) =>
        {
            eventParams[key] = value;
        }, includeCommonAnalytics);

        // Debug log analytics event
        DebugLogIfVerbose(type.ToString(), eventParams);

        // Ensure the user is set
        if (String.IsNullOrEmpty(DDNA.Instance.UserID))
        {
            // A missing UserID is only logged; the event is still recorded.
            DebugLog.LogError("[DeltaDNA] " + type.ToString() + " UserID is null");
        }
        // Any exception from building or running the DeltaDNA chain is logged and swallowed, so
        // analytics failures never reach the gameplay code that called this.
        try
        {
            // Record event
            DDNA.Instance.RecordEvent(type.ToString(), eventParams)
                        .Add(_gameParametersHandler)
                        .Add(_imageMessageHandler)
                        .Run();
        }
        catch (Exception e)
        {
            DebugLog.LogError("DeltaDNA exception: " + e.ToString());
        }
    }

    private static void DebugLogIfVerbose(string eventName, Dictionary<string, object> eventParams)
    {
        if (VerboseLog)
        {
        }
    }

    /// <summary>
    /// Like the cancel and fail variants, this only records a DeltaDNA transaction; nothing is sent
    /// to the Adjust SDK or Facebook.
    /// </summary>
    public static void RecordPurchaseIapStart(string productId, string context)
    {
        RecordIapTransactionResult(TransactionType.IAP_START, productId, context);
    }

    /// <summary>
    /// The DeltaDNA transaction is always attempted. The Adjust SDK revenue additionally needs
    /// attribution enabled and a non-empty transactionId, and Facebook needs a non-empty productId.
    /// Both of those also need a matching store product.
    /// </summary>
    public static void RecordPurchaseIapComplete(string productId, string context, string transactionId)
    {
        // Record performance data
        RecordIapTransactionResult(TransactionType.PURCHASE, productId, context);
        // Record attribution revenue
        TrackAttributionRevenue(productId, transactionId);
        // Track Facebook Revenue
        TrackFBRevenue(productId, context);
    }

    public static void RecordPurchaseIapCancel(string productId, string context)
    {
        RecordIapTransactionResult(TransactionType.IAP_CANCEL, productId, context);
    }

    public static void RecordPurchaseIapFail(string productId, string context)
    {
        RecordIapTransactionResult(TransactionType.IAP_FAIL, productId, context);
    }

    /// <summary>
    /// An unknown bundle id is logged and nothing is recorded.
    /// </summary>
    public static void RecordPurchaseBundle(string bundleId, int bonusCurrencyReward = 0)
    {
        var storeItem = SingletonObject<EconomyManager>.Instance.GetBundleInfo(bundleId);
        if (storeItem == null)
        {
            DebugLog.LogError("StoreItem not found: " + bundleId);
            return;
        }
        RecordPurchaseBundle(storeItem, bonusCurrencyReward);
    }

    /// <summary>
    /// A non-empty _levelParams is treated as a level in progress, so the bundle's hard currency
    /// cost is added to that level's currency_spent counter. Any counter written after the last
    /// level end also makes Count positive.
    /// </summary>
    public static void RecordPurchaseBundle(StoreItem bundle, int bonusCurrencyReward = 0)
    {
        if (_levelParams.Count > 0)
        {
            int currencySpent = bundle.GetBundleCurrencyCost(Constants.HardCurrencyId, true);
            AggregateParam("currency_spent", currencySpent);
        }

        var transaction = CreateTransaction(bundle, TransactionType.PURCHASE_BUNDLE, bonusCurrencyReward);
        RecordTransaction(transaction);
    }

    /// <summary>
    /// The StoreItem built here comes from the arguments, not from EconomyManager, and gets no
    /// bonus reward. It goes through the overload above, so it also feeds currency_spent during a
    /// level.
    /// </summary>
    public static void RecordPurchaseBundle(string name, Dictionary<string, int> cost, Dictionary<string, int> reward)
    {
        // Create a mock store item that can be used to create the product and transaction.
        var storeItem = new StoreItem()
        {
            CurrencyCosts = cost,
            BundledItems = reward,
            ItemId = name,
            Type = ItemType.VGOOD
        };
        RecordPurchaseBundle(storeItem);
    }

    /// <summary>
    /// Received products are the item's bundled rewards plus the item itself at the given quantity;
    /// spent products are the item's price.
    /// </summary>
    public static void RecordPurchaseItem(string itemId, int quantity)
    {
        var storeItem = SingletonObject<EconomyManager>.Instance.GetItem(itemId);
        if (storeItem == null)
        {
            DebugLog.LogError("StoreItem not found: " + itemId);
            return;
        }

        var receivedProducts = GetProductsReceived(storeItem);
        receivedProducts.AddItem(storeItem.ItemId, storeItem.Type.ToString(), quantity);
        var spentProducts = GetProductsSpent(storeItem);
        var transaction = CreateTransaction(storeItem, TransactionType.PURCHASE_ITEM, receivedProducts, spentProducts);
        RecordTransaction(transaction);
    }

    /// <summary>
    /// Nothing is received. The spent set holds the item's usual price products plus the consumed
    /// item at the given quantity.
    /// </summary>
    public static void RecordConsumeItem(string itemId, int quantity)
    {
        var storeItem = SingletonObject<EconomyManager>.Instance.GetItem(itemId);
        if (storeItem == null)
        {
            DebugLog.LogError("StoreItem not found: " + itemId);
            return;
        }

        var receivedProducts = new Product();
        var spentProducts = GetProductsSpent(storeItem);
        spentProducts.AddItem(storeItem.ItemId, storeItem.Type.ToString(), quantity);
        var transaction = CreateTransaction(storeItem, TransactionType.CONSUME_ITEM, receivedProducts, spentProducts);
        RecordTransaction(transaction);
    }

    public static void RecordEquipItem(string itemName, int itemId)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["prop_name"] = itemName;
        eventParams["prop_id"] = itemId;
        RecordEvent(AnalyticsEventType.equip_item, eventParams);
    }

    /// <summary>
    /// data_variant is the experiment suffix of the current region's data id, taken from
    /// RegionDataManager.
    /// </summary>
    public static void RecordQuestComplete(string questId, string rewardItem, string propName, int propId)
    {
        var gameManager = SingletonGameObject<GameManager>.Instance;
        var eventParams = new Dictionary<string, object>();
        eventParams["quest_id_str"] = questId;
        eventParams["reward_item"] = rewardItem;
        eventParams["prop_name"] = propName;
        eventParams["prop_id"] = propId;
        eventParams["data_version"] = gameManager.CurrentDataVersion;
        eventParams["asset_version"] = gameManager.CurrentAssetVersion;
        eventParams["data_variant"] = gameManager.RegionDataManager.GetExperimentSuffixForId(gameManager.RegionDataManager.CurrentRegion.DataId);
        RecordEvent(AnalyticsEventType.quest_complete, eventParams);
    }

    /// <summary>
    /// gs_available and gs_durable_count are always sent; each optional argument is added only when
    /// it is non-empty or has a value.
    /// </summary>
    public static void RecordOfflineEvent(string itemId = null, string bundleId = null, string productId = null, string context = null, bool? timeout = null, bool? syncRequired = null, float? offlineSessionTime = null)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["gs_available"] = SingletonGameObject<GameSparksManager>.Instance.GSAvailable;
        eventParams["gs_durable_count"] = GS.DurableQueueCount;
        if (!string.IsNullOrEmpty(itemId))
        {
            eventParams["try_purchase_item"] = itemId;
        }
        if (!string.IsNullOrEmpty(bundleId))
        {
            eventParams["try_purchase_bundle"] = bundleId;
        }
        if (!string.IsNullOrEmpty(productId))
        {
            eventParams["try_purchase_product"] = productId;
        }
        if (!string.IsNullOrEmpty(context))
        {
            eventParams["context"] = context;
        }
        if (timeout.HasValue)
        {
            eventParams["gs_timeout"] = timeout.Value;
        }
        if (syncRequired.HasValue)
        {
            eventParams["gs_sync_required"] = syncRequired.Value;
        }
        if (offlineSessionTime.HasValue)
        {
            eventParams["gs_offline_time"] = offlineSessionTime.Value;
        }
        RecordEvent(AnalyticsEventType.offline_event, eventParams);
    }

    public static void RecordOrientationEvent(string currentOrientation)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["orientation"] = currentOrientation;
        RecordEvent(AnalyticsEventType.orientation_event, eventParams);
    }

    /// <summary>
    /// -1 is the "not supplied" sentinel for leagueProgression and rank, so a real value of -1
    /// cannot be reported.
    /// </summary>
    public static void RecordLeagueEvent(string eventType, string leagueId, int leagueProgression = -1, string rewardWon = null, int rank = -1)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["league_event_type"] = eventType;
        eventParams["league_id"] = leagueId;
        if (leagueProgression != -1)
        {
            eventParams["total_league_levels_played"] = leagueProgression;
        }
        if (!string.IsNullOrEmpty(rewardWon))
        {
            eventParams["league_reward_bundle_won"] = rewardWon;
        }
        if (rank != -1)
        {
            eventParams["league_rank_in_group"] = rank;
        }
        RecordEvent(AnalyticsEventType.league_event, eventParams);
    }

    /// <summary>
    /// Unlike most methods here, only null is skipped, so an empty spinType is still sent.
    /// </summary>
    public static void RecordDailySpinEvent(string eventType, string spinType = null)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["daily_spin_event_type"] = eventType;
        if(spinType != null)
        {
            eventParams["daily_spin_type"] = spinType;
        }
        RecordEvent(AnalyticsEventType.daily_spin, eventParams);
    }

    /// <summary>
    /// Both strings are cut to maxLength, 512 by default, through the Truncate extension.
    /// </summary>
    public static void RecordErrorlogEvent(string errorMsg, string stackTrace, int maxLength = 512)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["error_str"] = errorMsg.Truncate(maxLength);
        eventParams["stack_trace"] = stackTrace.Truncate(maxLength);
        RecordEvent(AnalyticsEventType.error_log, eventParams);
    }

    /// <summary>
    /// acquisitionChannel is network + "-" + campaign. Network "Organic" with no campaign gives
    /// "Organic-", and a null network gives a string starting with "-". Common player data is
    /// excluded by passing false, so only app_id, app_version and gs_user_id are merged.
    /// </summary>
    public static void RecordAttributionEvent(com.adjust.sdk.AdjustAttribution attribution)
    {
        var eventParams = new Dictionary<string, object>();
        var acquisitionChannel = attribution.network + "-";
        acquisitionChannel += attribution.campaign ?? string.Empty;
        eventParams["acquisitionChannel"] = acquisitionChannel;
        eventParams["adjAttrActivityKind"] = "UNKNOWN";
        eventParams["adjAttrAdgroup"] = attribution.adgroup ?? string.Empty;
        eventParams["adjAttrCampaign"] = attribution.campaign ?? string.Empty;
        eventParams["adjAttrClickLabel"] = attribution.clickLabel ?? string.Empty;
        eventParams["adjAttrCreative"] = attribution.creative ?? string.Empty;
        eventParams["adjAttrDeviceId"] = attribution.adid ?? string.Empty;
        eventParams["adjAttrNetwork"] = attribution.network ?? string.Empty;
        eventParams["adjAttrTrackerName"] = attribution.trackerName ?? string.Empty;
        eventParams["adjAttrTrackerToken"] = attribution.trackerToken ?? string.Empty;
        RecordEvent(AnalyticsEventType.adjustAttribution, eventParams, false);
    }

    /// <summary>
    /// Every app event is recorded with its lowercased type and the canvas's current orientation.
    /// </summary>
    private static void OnAppEvent(AppEvent evt)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["app_event_type"] = evt.EventType.ToString().ToLower();
        eventParams["orientation"] = SingletonGameObject<GameCanvas>.Instance.CurrentOrientation.ToString();
        RecordEvent(AnalyticsEventType.app_event, eventParams);

        // Track adjust attribution events.
        switch (evt.EventType)
        {
        // Only Start sends the new-session attribution event; other app events are recorded to
        // analytics alone.
        case AppEvent.Type.Start:
            // Only Start sends the new-session attribution event; other app events are recorded to
            // analytics alone.
            TrackAttributionEvent(NEW_SESSION_EVENT_TOKEN);
            break;
        }
    }

    private static void OnOrientationChanged(UIOrientationChangedEvent evt)
    {
        RecordOrientationEvent(SingletonGameObject<GameCanvas>.Instance.CurrentOrientation.ToString());
    }

    /// <summary>
    /// A null NewPlayer counts as false, both in the event and when deciding the first-time-player
    /// attribution.
    /// </summary>
    private static void OnAuthEvent(AuthEvent evt)
    {
        var eventParams = new Dictionary<string, object>();
        eventParams["auth_event_type"] = evt.EventType.ToString().ToLower();
        eventParams["new_player"] = evt.NewPlayer ?? false;
        RecordEvent(AnalyticsEventType.auth_event, eventParams);

        // Track adjust attribution events.
        switch (evt.EventType)
        {
        case AuthEvent.Type.GSAuthComplete:
            if (evt.NewPlayer ?? false)
            {
                TrackAttributionEvent(FIRST_TIME_PLAYER_EVENT_TOKEN);
            }
            break;
        }
    }

    /// <summary>
    /// Counts land in _levelParams even outside a level. Because only level ends clear it, counts
    /// made between levels carry into the next level's record.
    /// </summary>
    private static void OnBoosterEvent(BoosterEvent evt)
    {
        switch (evt.Event)
        {
        case BoosterEvent.EventType.BOOSTER_EXECUTED:
            AggregateParam("booster_" + evt.BoosterType.ToString().ToLower());
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Start fills _levelParams and sends it at once. Mid-level events only bump counters.
    /// LevelComplete stores move counts for a later Success. Quit, Fail and Success share one
    /// ending path that sends the accumulated record and then clears it.
    /// </summary>
    private static void OnLevelEvent(LevelEvent evt)
    {
        switch (evt.Type)
        {
        case LevelEvent.EventType.Start:
            _levelParams["level_event_type"] = evt.Type.ToString();
            // Stored as a float; the end path unboxes it with a float cast, so the stored type
            // must stay float.
            _levelParams["start_time"] = Time.time;
            _levelParams["start_moves"] = evt.MovesRemaining;
            _levelParams["current_played_level"] = evt.LevelID;
            _levelParams["league_level"] = evt.IsLeagueLevel;
            _levelParams["league_id"] = evt.LeagueId;
            _levelParams["league_level_display_id"] = evt.LeagueLevelDisplayId;
            _levelParams["data_version"] = SingletonGameObject<GameManager>.Instance.CurrentDataVersion;
            _levelParams["data_variant"] = SingletonGameObject<GameManager>.Instance.LevelDataManager.GetExperimentSuffixForId(evt.LevelID);
            SetLevelObjectiveParams("start_obj_");
            foreach (var booster in SingletonGameObject<BoardManager>.Instance.PrelevelBoosters)
            {
                // Keeps the text before the first '_' and lowercases it, so a booster named
                // "Hammer_3" counts as "booster_hammer".
                AggregateParam("booster_" + booster.ToString().Split('_')[0].ToLower()); // Strip of the the level postfix so all pre-level boosters are unaffected by level.
            }
            RecordEvent(AnalyticsEventType.level_event, _levelParams);
            break;
        case LevelEvent.EventType.MovePurchased:
            AggregateParam("moves_purchased");
            break;
        case LevelEvent.EventType.LevelComplete:
            _levelParams["moves_made"] = evt.MovesMade;
            _levelParams["moves_remaining"] = evt.MovesRemaining;
            break;
        case LevelEvent.EventType.Shuffle:
            AggregateParam("board_shuffle");
            break;
        case LevelEvent.EventType.BonusCreated:
            // Only the first entry of BonusTypes is counted for a created bonus.
            AggregateParam("bonus_created_" + evt.BonusTypes[0].ToString());
            break;
        case LevelEvent.EventType.BonusPlayed:
        {
            foreach (var type in evt.BonusTypes)
            {
                if (type == BoardPieceType.BonusCombo)
                {
                    // Combos are counted by the ComboPlayed case instead.
                    continue; // Track combo separately.
                }
                AggregateParam("bonus_played_" + type.ToString());
            }
            break;
        }
        case LevelEvent.EventType.ComboPlayed:
        {
            // A multi-flag value formatted as "A, B" becomes the key "combo_A_B".
            var cleanComboType = evt.ComboType.ToString().Replace(", ", "_");
            AggregateParam("combo_" + cleanComboType);
            break;
        }
        case LevelEvent.EventType.OutOfMoves:
            AggregateParam("out_of_moves");
            break;
        case LevelEvent.EventType.Quit:
            _levelParams["moves_remaining"] = evt.MovesRemaining;
            // The gotos chain the cases. Quit records moves_remaining and moves_made, Fail records
            // moves_made, and all three then share the Success code.
            goto case LevelEvent.EventType.Fail;
        case LevelEvent.EventType.Fail:
            _levelParams["moves_made"] = evt.MovesMade;
            goto case LevelEvent.EventType.Success;
        case LevelEvent.EventType.Success:
            _levelParams["level_event_type"] = evt.Type.ToString();
            _levelParams["current_played_level"] = evt.LevelID;
            SetLevelObjectiveParams("end_obj_");
            // If no Start was seen since the last clear, there is no start_time and play_time is
            // omitted.
            if (_levelParams.ContainsKey("start_time"))
            {
                float startTime = (float)_levelParams["start_time"];
                _levelParams["play_time"] = Time.time - startTime;
            }

            RecordEvent(AnalyticsEventType.level_event, _levelParams);


			// Track adjust attribution events.
			switch (evt.Type)
			{
			case LevelEvent.EventType.Success:
                // Reads the league_level flag that Start stored as a bool; only non-league
                // successes send the level-complete attribution event with the level id.
                if (!(bool)_levelParams["league_level"]) // skip league levels.
                {
                    var adjustParams = new Dictionary<string, string>();
                    adjustParams.Add("level_id", evt.LevelID.ToString());
                    TrackAttributionEvent(LEVEL_COMPLETE_EVENT_TOKEN, adjustParams);
                }
				break;
			}
            // Clearing resets every counter and makes Count zero again, which stops
            // RecordPurchaseBundle adding currency_spent until something writes here again.
            _levelParams.Clear();
            break;
        }
    }

    /// <summary>
    /// app_id is added when the app identifier is non-empty. app_version and gs_user_id are added
    /// only when GameManager exists. Lives, level, region and balance are added only when requested
    /// and player data is loaded.
    /// </summary>
    private static void AddCommonParams(Action<string, object> addParams, bool includeCommonAnalytics)
    {
        if (!string.IsNullOrEmpty(Application.identifier))
        {
            addParams("app_id", Application.identifier);
        }

        if (SingletonGameObject<GameManager>.Exists)
        {
            addParams("app_version", SingletonGameObject<GameManager>.Instance.ClientBuildNumber);
            if (!string.IsNullOrEmpty(SingletonGameObject<GameManager>.Instance.AuthManager.UserId))
            {
                addParams("gs_user_id", SingletonGameObject<GameManager>.Instance.AuthManager.UserId);
            }
        }

        if (includeCommonAnalytics && SingletonGameObject<PlayerPersistenceManager>.Exists)
        {
            var playerData = SingletonGameObject<PlayerPersistenceManager>.Instance.PlayerData;
            if (playerData != null)
            {
                addParams("current_lives", SingletonGameObject<PlayerPersistenceManager>.Instance.CurrentLives);
                // level_id is the player's furthest level, distinct from current_played_level in
                // level events.
                addParams("level_id", playerData.MaxLevelId);
                addParams("region_id", playerData.MaxRegionId);
                addParams("hard_currency", SingletonGameObject<PlayerPersistenceManager>.Instance.HardCurrencyBalance);
            }
        }
    }

    /// <summary>
    /// The stored value must be a boxed int for the cast to work. Two default calls give 2, and
    /// currency_spent of 100 then 50 gives 150.
    /// </summary>
    private static void AggregateParam(string paramName, int count = 1)
    {
        if (_levelParams.ContainsKey(paramName))
        {
            _levelParams[paramName] = (int)_levelParams[paramName] + count;
        }
        else
        {
            _levelParams[paramName] = count;
        }
    }

    /// <summary>
    /// Target keys are sorted so the numbering is stable. Targets {B:5, A:3} become prefix0 = 3 and
    /// prefix1 = 5, recording counts by sorted position without the piece names.
    /// </summary>
    private static void SetLevelObjectiveParams(string prefix)
    {
        var boardManager = SingletonGameObject<BoardManager>.Instance;
        var totalTargets = boardManager.CurrentSession.TotalTargets;
        var keyList = totalTargets.Keys.ToList();
        keyList.Sort();
        int i = 0;
        foreach (var piece in keyList)
        {
            var key = prefix + i;
            _levelParams[key] = totalTargets[piece];
            ++i;
        }
    }

    /// <summary>
    /// Same flow as RecordEvent, but common params always include player data and are attached
    /// through AddParam on the transaction.
    /// </summary>
    private static void RecordTransaction(Transaction transaction)
    {
        // Add in common analytics params into the transaction object. 
        AddCommonParams(delegate(string key, object value)
        {
            transaction.AddParam(key, value);
        }, true);

        DebugLogIfVerbose(transaction.Name, transaction.AsDictionary());

        if (String.IsNullOrEmpty(DDNA.Instance.UserID))
        {
            DebugLog.LogError("[DeltaDNA] " + transaction.Name + " UserID is null");
        }
        try
        {
            DDNA.Instance.RecordEvent(transaction)
                        .Add(_gameParametersHandler)
                        .Add(_imageMessageHandler)
                        .Run();
        }
        catch (Exception e)
        {
            DebugLog.LogError("DeltaDNA exception: " + e.ToString());
        }
    }

    /// <summary>
    /// Looks the bundle up by store product id, stamps that product id and the purchase context on
    /// the transaction, and drops the record when no bundle matches.
    /// </summary>
    private static void RecordIapTransactionResult(TransactionType transactionType, string productId, string context)
    {
        var storeItem = SingletonObject<EconomyManager>.Instance.FindIapBundleInfo(productId);
        if (storeItem == null)
        {
            DebugLog.LogError("StoreItem not found: " + productId);
            return;
        }

        var transaction = CreateTransaction(storeItem, transactionType);
        transaction.SetProductId(storeItem.GetProductId());
        transaction.AddParam("context", context);
        RecordTransaction(transaction);
    }

    /// <summary>
    /// Builds both product sets from the store item itself; bonusCurrencyReward only affects the
    /// received side.
    /// </summary>
    private static Transaction CreateTransaction(StoreItem storeItem, TransactionType transactionType, int bonusCurrencyReward = 0)
    {
        // Create the products.
        var receivedProducts = GetProductsReceived(storeItem, bonusCurrencyReward);
        var spentProducts = GetProductsSpent(storeItem);
        return CreateTransaction(storeItem, transactionType, receivedProducts, spentProducts);
    }

    private static Transaction CreateTransaction(StoreItem storeItem, TransactionType transactionType, Product received, Product spent)
    {
        return new Transaction(storeItem.ItemId, transactionType.ToString(), received, spent);
    }

    /// <summary>
    /// Hard currency and bonus get dedicated virtual-currency entries, and every other bundled item
    /// becomes a "virtual_good".
    /// </summary>
    private static Product GetProductsReceived(StoreItem storeItem, int bonusCurrencyReward = 0)
    {
        var receivedProducts = new Product();
        int amount = storeItem.GetBundleHardCurrencyReward();
        if (amount > 0)
        {
            // A CURRENCY item rewarding 500 gives hard_currency/HARD_CURRENCY/500; any other item
            // type rewarding 500 gives hard_currency/HARD_CURRENCY_TOKEN/500.
            CurrencyType type = (storeItem.Type == ItemType.CURRENCY ? CurrencyType.HARD_CURRENCY : CurrencyType.HARD_CURRENCY_TOKEN);
            receivedProducts.AddVirtualCurrency("hard_currency", type.ToString(), amount);
        }

        if (bonusCurrencyReward > 0)
        {
            receivedProducts.AddVirtualCurrency("bonus_currency", CurrencyType.HARD_CURRENCY_TOKEN.ToString(), bonusCurrencyReward);
        }

        foreach (var bundledItem in storeItem.BundledItems)
        {
            // Exclude the hard currency rewards because we have dedicated entries for it already.
            if (bundledItem.Key == Constants.HardCurrencyId ||
                    bundledItem.Key == Constants.HardCurrencyRewardTokenId)
            {
                continue;
            }

            receivedProducts.AddItem(bundledItem.Key, "virtual_good", bundledItem.Value);
        }

        return receivedProducts;
    }

    private static Product GetProductsSpent(StoreItem storeItem)
    {
        var spentProducts = new Product();
        // IAP-tagged items are priced in real money from the store product. If that product is
        // missing, an empty spent set is returned and the transaction is still recorded.
        if (storeItem.Tags.Contains(ItemTag.IAP))
        {
            var storeProduct = InAppPurchaseManager.Instance.GetStoreProduct(storeItem.GetProductId());
            if (storeProduct == null)
            {
                DebugLog.LogError("Unable to find store product: " + storeItem.GetProductId());
                return spentProducts;
            }
            // Product.ConvertCurrency turns the store's decimal price and currency code into the
            // integer amount that SetRealCurrency takes.
            int amountInMicros = Product.ConvertCurrency(storeProduct.currencyCode, storeProduct.priceDecimal);
            spentProducts.SetRealCurrency(storeProduct.currencyCode, amountInMicros);
        }
        else
        {
            foreach (var pair in storeItem.CurrencyCosts)
            {
                // Every cost is named "hard_currency", with the currency id from the cost table as
                // its type.
                spentProducts.AddVirtualCurrency("hard_currency", pair.Key, pair.Value);
            }
        }
        return spentProducts;
    }

    private static void TrackAttributionRevenue(string productId, string transactionId)
    {
        if (!SingletonGameObject<SDKManager>.Instance.IsAttributionEnabled())
        {
            // Only track attribution revenue for actual purchases - don't allow purchases hacked in analytics-world.
            return;
        }

        // Revenue events are sent only with a non-empty transaction id.
        if (String.IsNullOrEmpty(transactionId))
        {
            DebugLog.LogError("Transaction id is null or empty: " + transactionId);
            return;
        }

        var storeProduct = InAppPurchaseManager.Instance.GetStoreProduct(productId);
        if (storeProduct == null)
        {
            DebugLog.LogError("StoreProduct not found: " + productId);
            return;
        }
        try
        {
            // The store's decimal price is converted to double for the SDK; conversion errors land
            // in the catch below.
            double revenue = Convert.ToDouble(storeProduct.priceDecimal);
            var adjustEvent = new com.adjust.sdk.AdjustEvent(PURCHASE_EVENT_TOKEN);
            adjustEvent.setRevenue(revenue, storeProduct.currencyCode);
            adjustEvent.setTransactionId(transactionId);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }
        catch (Exception e)
        {
            DebugLog.LogError("TrackAttributionRevenue exception: " + e.ToString());
        }
    }

    public static void TrackAttributionTutorialEvent(string tutorialName)
    {
        var adjustParams = new Dictionary<string, string>();
        adjustParams.Add("tutorial_name", tutorialName);
        TrackAttributionEvent(TUTORIAL_COMPLETE_EVENT_TOKEN, adjustParams);
    }

    /// <summary>
    /// The same key/value pairs are attached as both callback and partner parameters; a null or
    /// empty token sends nothing.
    /// </summary>
    private static void TrackAttributionEvent(string eventToken, Dictionary<string, string> eventParams = null)
    {
        if (string.IsNullOrEmpty(eventToken))
        {
            return;
        }

        try
        {
            var adjustEvent = new com.adjust.sdk.AdjustEvent(eventToken);
            if (eventParams != null)
            {
                foreach (var param in eventParams)
                {
                    adjustEvent.addCallbackParameter(param.Key, param.Value);
                    adjustEvent.addPartnerParameter(param.Key, param.Value);
                }
            }
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);
        }
        catch (Exception e)
        {
            DebugLog.LogError("TrackAttributionEvent " + eventToken + " exception: " + e.ToString());
        }
    }

    // Facebook

    public static void TrackFBRevenue(string productId, string context)
    {
       // An empty product id stops the Facebook purchase log before any store lookup.
       if (String.IsNullOrEmpty(productId))
        {
            DebugLog.LogError("Product id is null or empty.");
            return;
        }

        var storeProduct = InAppPurchaseManager.Instance.GetStoreProduct(productId);
        if (storeProduct == null)
        {
            DebugLog.LogError("StoreProduct not found: " + productId);
            return;
        }
        try
        {
            // The price is converted to float, which the Facebook LogPurchase call takes; the
            // product id and purchase context go along as parameters.
            var priceDecimal = Convert.ToSingle(storeProduct.priceDecimal);
            var purchaseParams = new Dictionary<string, object>();
            purchaseParams["product_id"] = productId;
            purchaseParams["context"] = context;
            Facebook.Unity.FB.LogPurchase(priceDecimal, storeProduct.currencyCode, purchaseParams);
        }
        catch (Exception e)
        {
            DebugLog.LogError("TrackFBRevenue exception: " + e.ToString());
        }
    }
}
