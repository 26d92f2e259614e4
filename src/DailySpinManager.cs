/*
 * Holds the player's daily spin status fetched from the server and claims the next spin.
 * RefreshDailySpinStatus replaces Status with a JSON reply parsed through
 * DailySpinStatusConverter. ReportDailySpin picks the spin type from Status.SpinCount, claims it,
 * and writes the reply's counters back into Status. Status is cleared, with a
 * DailySpinStatusUpdatedEvent, on app restart, on going offline and on an identity change, so a
 * claim needs a fresh refresh first.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaTix.Transactions;
using EvtaTix.Utilities;

public class DailySpinManager
{
    public DailySpinManager()
    {
        Status = null;
        IsDailySpinShownThisSession = false;
        Events.Instance.AddListener<ApplicationRestartEvent>(OnAppRestart);
        Events.Instance.AddListener<NetworkStatusChangedEvent>(OnOfflineEvent);
        Events.Instance.AddListener<AuthEvent>(OnPlayerIdentityChanged);
    }

    public DailySpinStatus Status { get; set; }

    public bool IsDailySpinShownThisSession { get; set; }

    private void OnAppRestart(ApplicationRestartEvent evt)
    {
        ResetDailySpinData();
    }

    private void OnOfflineEvent(NetworkStatusChangedEvent evt)
    {
        if (evt.IsOffline)
        {
            ResetDailySpinData();
        }
    }

    private void OnPlayerIdentityChanged(AuthEvent evt)
    {
        // Other AuthEvent types leave the status untouched.
        if (evt.EventType != AuthEvent.Type.IdentityChanged)
        {
            return;
        }

        ResetDailySpinData();
    }

    private void ResetDailySpinData()
    {
        Status = null;
        
        // Listeners are notified while Status is null, so they must handle a null status.
        Events.Instance.Raise(new DailySpinStatusUpdatedEvent());
    }

    public void RefreshDailySpinStatus(Action onComplete = null)
    {
        // When offline or when the feature is gated off, the call completes at once without
        // touching Status.
        if (SingletonGameObject<GameManager>.Instance.IsOffline || SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.DAILY_SPIN))
        {
            onComplete.SafeInvoke();
            return;
        }

        // New players skip the request, and Status keeps whatever value it had.
        if (SingletonGameObject<GameManager>.Instance.AuthManager.IsNewPlayer)
        {
            onComplete.SafeInvoke();
            return;
        }
        
        PlayerTransactionManager.GetDailySpin(result =>
        {
            if (!result.Success)
            {
                DebugLog.LogError("Failed to refresh daily spin status: " + result.DataString);
                onComplete.SafeInvoke();
                return;
            }

            // On a parse failure Status keeps its previous value, but the update event and the
            // callback still fire below. The converter returns null when spinCount or
            // availableSpins is missing, and that sets Status to null.
            try
            {
                Status = JsonConvert.DeserializeObject<DailySpinStatus>(result.DataString, new DailySpinStatusConverter());
            }
            catch (JsonException e)
            {
                DebugLog.LogError("Failed to parse daily spin status response: " + e.Message);
            }

            Events.Instance.Raise(new DailySpinStatusUpdatedEvent());
            onComplete.SafeInvoke();
        });
    }

    public void ReportDailySpin(Action<bool> onComplete)
    {
        if (SingletonGameObject<GameManager>.Instance.IsOffline || SingletonGameObject<GameManager>.Instance.FeatureGates.IsFeatureDisabled(FeatureGates.FeatureType.DAILY_SPIN))
        {
            onComplete.SafeInvoke(false);
            return;
        }

        // This also yields NONE while Status is null.
        var type = GetNextAvailableDailySpinType();
        if (type == DailySpinType.NONE)
        {
            DebugLog.LogError("No daily spin available to report");
            onComplete.SafeInvoke(false);
            return;
        }

        // The server receives the enum's numeric value.
        var spinType = (int)type;

        PlayerTransactionManager.ClaimDailySpin(spinType, result =>
        {
            if (!result.Success)
            {
                DebugLog.LogError("Failed to report daily spin: " + result.DataString);
                onComplete.SafeInvoke(false);
                return;
            }

            ParseSpinReportResponse(result.DataString, onComplete);
        });
    }

    private void ParseSpinReportResponse(string json, Action<bool> onComplete)
    {
        // The anonymous template only fixes the field names and types that
        // DeserializeAnonymousType reads.
        var respDef = new
        {
            spinCount = int.MinValue,
            lastSpinTime = long.MinValue,
            appliedReward = new Dictionary<string,int>(),
            appliedRewardIdx = int.MinValue,
        };

        try
        {
            var resp = JsonConvert.DeserializeAnonymousType(json, respDef);

            // Status is overwritten field by field, so AvailableSpins from the last refresh is
            // kept.
            Status.SpinCount = resp.spinCount;
            Status.LastSpinTimeInMs = resp.lastSpinTime;
            Status.LastSpinAppliedRewards = resp.appliedReward;
            Status.LastSpinAppliedRewardsIdx = resp.appliedRewardIdx;

            // The same reply also carries inventory changes, which PlayerData parses.
            PlayerData.ParseInventoryReturn(json);

            // The caller learns of success before the analytics below run.
            onComplete.SafeInvoke(true);
            
            // Analytics
            var costs = Status.AvailableSpins[Status.SpinCount - 1].Cost;
            // The code reads SpinCount - 1 as the index of the spin just claimed: a claim that
            // returns spinCount 1 reads AvailableSpins[0]. The type name comes from casting the
            // count back to the enum.
            var spinType = ((DailySpinType)Status.SpinCount).ToString();
            AnalyticsManager.RecordPurchaseBundle(spinType, costs, Status.LastSpinAppliedRewards);
            AnalyticsManager.RecordDailySpinEvent("spin_completed", spinType);
        }
        catch (JsonException e)
        {
            DebugLog.LogError("Failed to parse daily spin status response: " + e.Message);
            onComplete.SafeInvoke(false);
        }
    }

    /// <summary>
    /// Maps the claimed count to the next spin: 0 gives FREE_SPIN, 1 to 3 give the paid spins in
    /// order, and any other count gives NONE.
    /// </summary>
    public DailySpinType GetNextAvailableDailySpinType()
    {
        if (Status == null)
        {
            return DailySpinType.NONE;
        }

        if (Status.SpinCount == 0)
        {
            return DailySpinType.FREE_SPIN;
        }

        if (Status.SpinCount == 1)
        {
            return DailySpinType.PAID_SPIN_1;
        }

        if (Status.SpinCount == 2)
        {
            return DailySpinType.PAID_SPIN_2;
        }

        if (Status.SpinCount == 3)
        {
            return DailySpinType.PAID_SPIN_3;
        }

        return DailySpinType.NONE;
    }

    public SpinConfiguration GetNextAvailableDailySpinConfiguration()
    {
        var type = GetNextAvailableDailySpinType();
        if (type == DailySpinType.NONE)
        {
            return null;
        }
        
        // The enum's numeric value minus one is the index into AvailableSpins.
        return Status.AvailableSpins[(int)type - 1];
    }
}

/// <summary>
/// Built only by DailySpinStatusConverter on refresh and updated in place after each claim;
/// LastSpinAppliedRewards stays null until a claim sets it.
/// </summary>
public class DailySpinStatus
{
    public DailySpinStatus()
    {
        AvailableSpins = new System.Collections.Generic.List<SpinConfiguration>();
    }

    public int SpinCount { get; set; }
    public long LastSpinTimeInMs { get; set; }

    public System.Collections.Generic.Dictionary<string, int> LastSpinAppliedRewards { get; set; }
    public int LastSpinAppliedRewardsIdx { get; set; }

    public System.Collections.Generic.List<SpinConfiguration> AvailableSpins { get; set; }
}

/// <summary>
/// One offered spin: its cost map and a list of reward maps, both empty until the converter fills
/// them.
/// </summary>
public class SpinConfiguration
{
    public SpinConfiguration()
    {
        Cost = new System.Collections.Generic.Dictionary<string, int>();
        RewardTable = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>();
    }

    public System.Collections.Generic.Dictionary<string, int> Cost { get; set; }
    public System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>> RewardTable { get; set; }
}

/// <summary>
/// Raised after each refresh reply that arrives successfully and on each reset; it carries no data.
/// </summary>
public class DailySpinStatusUpdatedEvent : GameEvent
{
}
