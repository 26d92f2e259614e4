/*
 * Base PlayMaker action for startup steps. While its state is active it listens for disk-full and
 * transaction errors, and each logs and opens a network-error popup whose close restarts the app.
 * Finish raises a progress event and sends "StateComplete" to the machine. Every exit records
 * startup_flow analytics with timing and the concrete action type. The two flags live as machine
 * bools, so every action in the same machine sees them.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using EvtaTix.Enumerations;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// Playmaker StartupAction base class with analytics
/// </summary>
[ActionCategory("Redemption.Startup")]
public class StartupAction : FsmStateAction
{
    /// <summary>
    /// Reads and writes the machine bool named "UseLocalData", so the machine must define a
    /// variable with exactly that name.
    /// </summary>
    protected bool UseLocalData
    {
        get { return Fsm.GetFsmBool("UseLocalData").Value; }
        set { Fsm.GetFsmBool("UseLocalData").Value = value; }
    }

    protected bool UseLocalAsset
    {
        get { return Fsm.GetFsmBool("UseLocalAsset").Value; }
        set { Fsm.GetFsmBool("UseLocalAsset").Value = value; }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Subscribed on enter and removed on exit, so only the active step reacts to these errors.
        Events.Instance.AddListener<DiskFullError>(OnDiskFullError);
        Events.Instance.AddListener<TransactionErrorEvent>(OnTransactionErrorEvent);
    }

    public override void OnExit()
    {
        base.OnExit();
        Events.Instance.RemoveListener<DiskFullError>(OnDiskFullError);
        Events.Instance.RemoveListener<TransactionErrorEvent>(OnTransactionErrorEvent);
        // Analytics are recorded on every exit, whether or not Finish was called.
        RecordAnalytics();
    }

    /// <summary>
    /// Subclasses call this when done. The "StateComplete" event must match a transition defined in
    /// the machine.
    /// </summary>
    public virtual void Finish()
    {
        base.Finish();
        Events.Instance.Raise(new StartupProgressEvent());
        Fsm.Event("StateComplete");
    }

    protected void ShowNetworkErrorPopup()
    {
        // The popup result is ignored, and the app restarts whatever the user chooses.
        SingletonGameObject<GameManager>.Instance.OpenNetworkErrorPopup((result) =>
        {
            SingletonGameObject<GameManager>.Instance.RestartApplication(null);
        });
    }

    protected void ShowOnlineRequiredPopup()
    {
        SingletonGameObject<GameManager>.Instance.OpenOnlineRequiredPopup((result) =>
        {
            SingletonGameObject<GameManager>.Instance.RestartApplication(null);
        });
    }

    protected void RecordAnalytics()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["start_time"] = State.RealStartTime;
        data["duration"] = State.StateTime;
        data["end_time"] = State.RealStartTime + State.StateTime;
        data["total_time"] = Time.realtimeSinceStartup;
        // GetType gives the derived action's name, so each startup step is reported separately.
        data["type"] = GetType().ToString();
        AnalyticsManager.RecordEvent(AnalyticsEventType.startup_flow, data, false);
    }

    /// <summary>
    /// Sends only a custom type string, with no timing fields.
    /// </summary>
    protected void RecordAnalytics(string customType)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["type"] = customType;
        AnalyticsManager.RecordEvent(AnalyticsEventType.startup_flow, data, false);
    }

    private void OnDiskFullError(DiskFullError error)
    {
        DebugLog.LogError("Disk is full!");
        // A full disk also shows the network-error popup, which leads to a restart.
        ShowNetworkErrorPopup();
    }

    private void OnTransactionErrorEvent(TransactionErrorEvent e)
    {
        DebugLog.LogError("Transaction error happened at " + e.Context.ToString());
        ShowNetworkErrorPopup();
    }
}
