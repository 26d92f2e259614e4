/*
 * Sends analytics for the PlayMaker state machine on the same object. On each state change it
 * records the state just left. When the start state is entered it also records the machine's owner
 * and name. On destroy it records the last state if the machine had finished.
 */
using System.Collections.Generic;
using HutongGames.PlayMaker;
using EvtaTix.Enumerations;
using UnityEngine;

/// <summary>
/// Record PlayMaker state change analytics.
/// </summary>
[RequireComponent(typeof(PlayMakerFSM))]
public class PlayMakerAnalytics : MonoBehaviour
{
    /// <summary>
    /// Awake dereferences this without a null check, so it must be assigned in the inspector.
    /// </summary>
    [SerializeField] private PlayMakerFSM _fsmComponent;

    private void Awake()
    {
        // The handler added here is removed in OnDestroy.
        _fsmComponent.Fsm.StateChanged += OnStateChange;
    }

    private void OnDestroy()
    {
        FsmState state = _fsmComponent.Fsm.PreviousActiveState;

        // An unfinished machine logs nothing on destroy.
        if (_fsmComponent.Fsm.Finished && state != null)
        {
            RecordAnalytics(state);
        }
        _fsmComponent.Fsm.StateChanged -= OnStateChange;
    }

    private void OnStateChange(FsmState state)
    {
        // Entering the start state marks a new run, so the machine itself is logged first.
        if (state.Name == _fsmComponent.Fsm.StartState)
        {
            RecordAnalytics(_fsmComponent.Fsm);
        }

        FsmState prevState = _fsmComponent.Fsm.PreviousActiveState;
        if (prevState != null)
        {
            RecordAnalytics(prevState);
        }
    }

    private void RecordAnalytics(Fsm fsm)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // The "(Clone)" suffix is stripped so instances report their prefab's name, for example
        // "Door(Clone)" becomes "Door".
        data["fsm_owner"] = fsm.OwnerName.Replace("(Clone)", string.Empty);
        data["fsm_name"] = fsm.Name;
        AnalyticsManager.RecordEvent(AnalyticsEventType.playmaker_fsm, data, true);
    }

    private void RecordAnalytics(FsmState state)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data["state_name"] = state.Name;
        data["is_sequence"] = state.IsSequence;
        data["start_time"] = state.RealStartTime;
        data["duration"] = state.StateTime;
        // end_time is start plus duration, for example 12.5 + 3.0 gives 15.5.
        data["end_time"] = state.RealStartTime + state.StateTime;
        AnalyticsManager.RecordEvent(AnalyticsEventType.playmaker_fsm, data, true);
    }
}
