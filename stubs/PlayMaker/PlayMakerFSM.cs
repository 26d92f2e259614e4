// Stand-in for PlayMaker's PlayMakerFSM component: the MonoBehaviour that owns an Fsm, starts it on
// Start (and again when re-enabled), updates it each frame and stops it when disabled.
using System;
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour
{
    private Fsm fsm = new Fsm();
    [NonSerialized] private bool _started;

    public Fsm Fsm { get { return fsm; } }
    public string FsmName { get { return fsm.Name; } set { fsm.Name = value; } }
    public FsmVariables FsmVariables { get { return fsm.Variables; } }
    public string ActiveStateName { get { return fsm.ActiveStateName; } }

    public FsmState AddState(string stateName, params FsmStateAction[] actions) { return fsm.AddState(stateName, actions); }
    public FsmTransition AddTransition(string fromState, string eventName, string toState) { return fsm.AddTransition(fromState, eventName, toState); }
    public FsmTransition AddGlobalTransition(string eventName, string toState) { return fsm.AddGlobalTransition(eventName, toState); }
    public T AddVariable<T>(T variable) where T : NamedVariable { return fsm.AddVariable(variable); }

    public void SendEvent(string eventName) { fsm.Event(eventName); }

    private void Awake() { fsm.Init(this); }

    private void Start()
    {
        _started = true;
        fsm.Start();
    }

    private void OnEnable()
    {
        if (_started) fsm.Start();
    }

    private void OnDisable() { fsm.Stop(); }

    private void Update() { fsm.Update(); }
}
