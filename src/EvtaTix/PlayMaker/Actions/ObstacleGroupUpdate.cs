/*
 * Raises an ObstacleEvent carrying questId on the shared event hub for its listeners, then
 * finishes immediately without waiting for any response.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using EvtaTix.Constants;
using EvtaTix.Playmaker.Actions;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class ObstacleGroupUpdate : FsmStateAction
    {
        [RequiredField]
        public FsmString questId;

        public override void OnEnter()
        {
            Events.Instance.Raise(new ObstacleEvent()
            {
                QuestId = questId.Value
            });
            Finish();
        }
    }
}
