/*
 * Opens item selection for a quest item, waits for its popup to close, then stores the chosen
 * config index and finishes. The event is raised at the end of the entry frame, and the listener
 * added with it is removed on exit.
 */
using HutongGames.PlayMaker;
using EvtaTix.Match.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class SelectQuestItem : FsmStateAction
    {
        public FsmString questItem;
        public FsmInt selectedItemConfig;

        public override void OnEnter()
        {
            base.StartCoroutine(WaitToRaiseItemSelectEvent());
        }

        private IEnumerator WaitToRaiseItemSelectEvent()
        {
            yield return new WaitForEndOfFrame();

            // With a null or empty questItem no event or listener is set up, so the action never
            // finishes by itself.
            if (!string.IsNullOrEmpty(questItem.Value))
            {
                Events.Instance.Raise(new ItemSelectEvent()
                {
                    itemName = questItem.Value,
                });
                Events.Instance.AddListener<PopupEvent>(OnItemSelectConfirmed, false);
            }
        }

        public override void OnExit()
        {
            Events.Instance.RemoveListener<PopupEvent>(OnItemSelectConfirmed);
        }

        private void OnItemSelectConfirmed(PopupEvent ev)
        {
            // Other popups, and events other than ClosePopup, are ignored.
            if (ev.PopupController is ItemSelectPopupController
              && ev.Type == PopupEvent.EventType.ClosePopup)
            {
                selectedItemConfig.Value = (ev.PopupController as ItemSelectPopupController).SelectedConfig;
                Finish();
            }
        }

    }
}
