/*
 * Shows first-time-user tutorials. Init loads tutorial data through GameDataManager and maps each
 * tutorial name to a prefab. An FTUETriggerEvent picks the tutorial for its trigger and level. If
 * that tutorial has a prefab and the player has not completed it, an instance is created under
 * this object and a coroutine watches it until its PlayMaker graph finishes. That finish raises
 * FTUECompleteEvent, which records completion through PlayerPersistenceManager. Restarts and scene
 * loads destroy any running tutorial objects.
 */
using EvtaTix;
using EvtaTix.Constants;
using EvtaTix.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FTUEDataLoadedEvent : GameEvent
{
    public FTUEDataLoadedEvent()
    {

    }
}

public class FTUETriggerEvent : GameEvent
{
    /// <summary>
    /// Built from the constructor's trigger and level id, and matched against the loaded data in
    /// OnReceiveTriggerEvent.
    /// </summary>
    public FTUETriggerData TriggerData;
    public FTUETriggerEvent(FTUETrigger trigger, int levelId)
    {
        TriggerData = new FTUETriggerData(trigger, levelId);
    }
}

public class FTUETriggerFailedEvent : GameEvent
{
    public FTUETriggerFailedEvent()
    {

    }
}

public class FTUECompleteEvent : GameEvent
{
    /// <summary>
    /// Set by object initializer when raised. OnFTUEComplete rejects an empty or unknown name.
    /// </summary>
    public string FTUEName;

    public FTUECompleteEvent()
    {

    }
}

public class FTUEManager : SingletonGameObject<FTUEManager>
{
    private Dictionary<string, GameObject> _ftuePrefabsDict;
    private FTUEData _ftueData;

    private void Awake()
    {
        _ftuePrefabsDict = new Dictionary<string, GameObject>();
        // Only the reset and scene listeners are added here; Init adds the trigger listener.
        Events.Instance.AddListener<ApplicationRestartEvent>(OnSoftReset);
        Events.Instance.AddListener<SceneEvent>(OnSceneEvent);
    }

    public override void OnDestroy()
    {
        // Also removes the trigger and completion listeners added by Init and
        // OnReceiveTriggerEvent.
        Events.Instance.RemoveListener<FTUETriggerEvent>(OnReceiveTriggerEvent);
        Events.Instance.RemoveListener<FTUECompleteEvent>(OnFTUEComplete);
        Events.Instance.RemoveListener<ApplicationRestartEvent>(OnSoftReset);
        Events.Instance.RemoveListener<SceneEvent>(OnSceneEvent);
        base.OnDestroy();
    }

    public void Init()
    {
        GameDataManager.Instance.LoadData(Constants.GS_FTUE_DATA, ParseFTUEJson);
        Events.Instance.AddListener<FTUETriggerEvent>(OnReceiveTriggerEvent);
    }

    private void ParseFTUEJson(string jsonString)
    {
        _ftueData = FTUEData.ParseFTUEData(jsonString);
        // A failed parse leaves an empty FTUEData so lookups still have an object, and the loaded
        // event is raised either way.
        if (_ftueData == null)
        {
            DebugLog.LogError("FTUEData parse returns null.");
            _ftueData = new FTUEData();
        }
        
        foreach (string ftueName in _ftueData.Ftues.Keys)
        {
            // Each tutorial is mapped to the prefab that ContentManager returns for its name.
            _ftuePrefabsDict[ftueName] = ContentManager.Instance.GetPrefab(ftueName);
        }

        Events.Instance.Raise(new FTUEDataLoadedEvent());
    }

    private void OnReceiveTriggerEvent(FTUETriggerEvent evt)
    {
        string ftueName = this._ftueData.GetFTUEbyTrigger(evt.TriggerData);
        if (ftueName == null)
        {
            Events.Instance.Raise(new FTUETriggerFailedEvent());
            return;
        }

        if (!_ftuePrefabsDict.ContainsKey(ftueName))
        {
            Events.Instance.Raise(new FTUETriggerFailedEvent());
            DebugLog.LogError("Cannot find FTUE sequence prefab " + ftueName);
            return;
        }

        // A tutorial already completed is skipped and reported as a failed trigger, like an
        // unknown one.
        if(PlayerPersistenceManager.Instance.PlayerData.CompletedFTUEs.Contains(ftueName))
        {
            Events.Instance.Raise(new FTUETriggerFailedEvent());
            return;
        }
        GameObject prefab = _ftuePrefabsDict[ftueName];
        GameObject ftue = GameObject.Instantiate(prefab, transform);
        StartCoroutine(WaitForFTUEFinished(ftueName, ftue.GetComponent<PlayMakerFSM>()));
        // Added for each started tutorial and removed by OnFTUEComplete on the first completion
        // event it receives.
        Events.Instance.AddListener<FTUECompleteEvent>(OnFTUEComplete);
    }

    /// <summary>
    /// A tutorial is complete once its graph has run to its end; one cleaned up before that is not.
    /// </summary>
    private IEnumerator WaitForFTUEFinished(string ftueName, PlayMakerFSM fsm)
    {
        yield return new WaitUntil(() => fsm == null || fsm.Fsm.Finished);
        if (fsm != null)
        {
            Events.Instance.Raise(new FTUECompleteEvent { FTUEName = ftueName });
        }
    }

    private void OnFTUEComplete(FTUECompleteEvent evt)
    {
        Events.Instance.RemoveListener<FTUECompleteEvent>(OnFTUEComplete);

        if (string.IsNullOrEmpty(evt.FTUEName))
        {
            DebugLog.LogError("Received FTUE complete signal, but no FTUE is defined in the event.");
            return;
        }

        if (!_ftuePrefabsDict.ContainsKey(evt.FTUEName))
        {
            DebugLog.LogError("Unrecognized FTUE name for completion - " + evt.FTUEName);
            return;
        }

        // Completion is recorded only after the name is checked against the loaded prefab map.
        PlayerPersistenceManager.Instance.RequestCompleteFTUE(evt.FTUEName);
        AnalyticsManager.TrackAttributionTutorialEvent(evt.FTUEName);
    }

    private void OnSoftReset(ApplicationRestartEvent evt)
    {
        CleanUpFTUEObjects();
        // The prefab map is emptied but _ftueData is kept, so until Init runs again every matched
        // trigger fails the prefab check.
        _ftuePrefabsDict.Clear();
    }

    private void OnSceneEvent(SceneEvent evt)
    {
        if(evt.Type == SceneEvent.EventType.LEVEL_WAS_LOADED)
        {
            // Destroying the instance makes the watched fsm null, so its coroutine ends without
            // raising a completion event.
            CleanUpFTUEObjects();
        }
    }

    private void CleanUpFTUEObjects()
    {
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
