/*
 * Raises a ProgressionPropRefreshEvent naming a quest prop, its selected config index and whether
 * to animate, then finishes.
 */
using HutongGames.PlayMaker;
using EvtaTix.Constants;
using System;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class RefreshProgressionQuestItem : FsmStateAction
    {
        public FsmString questItem;
        public FsmInt selectedItemConfig;
        public FsmBool playAnimation;

        public override void OnEnter()
        {
            // A null or empty questItem raises nothing, but the action still finishes so the state
            // moves on.
            if (!string.IsNullOrEmpty(questItem.Value))
            {
                Events.Instance.Raise(new ProgressionPropRefreshEvent()
                {
                    PropName = questItem.Value,
                    Index = selectedItemConfig.Value,
                    PlayAnimation = playAnimation.Value,
                });
            }

            Finish();
        }
    }
}
