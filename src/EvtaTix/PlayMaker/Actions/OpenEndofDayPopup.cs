/*
 * After waiting for the end of the frame, looks up a reward bundle by id and opens the end-of-day
 * popup with its items, parented under root.
 */
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;
using EvtaTix.Utilities;
using System.Collections.Generic;
using System.Linq;
using EvtaTix.Constants;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class OpenEndofDayPopup : FsmStateAction
    {
        public GameObject root;
        public FsmString RewardBundleId;

        public override void OnEnter()
        {
            base.StartCoroutine(OpenEndofDay());
        }

        private IEnumerator OpenEndofDay()
        {
            yield return new WaitForEndOfFrame();
            string rewardBundleId = RewardBundleId.Value;
            StoreItem rewardsBundle = SingletonObject<EconomyManager>.Instance.GetBundleInfo(rewardBundleId);
            // A missing bundle logs an error and ends the coroutine before Finish is reached.
            if (rewardsBundle == null)
            {
                DebugLog.LogError("Cannot find reward bundle " + rewardBundleId);
                yield break;
            }
            // The bundled items are copied into a new dictionary; ToDictionary throws on a
            // duplicate key.
            Dictionary<string, int> rewards = rewardsBundle.BundledItems.ToDictionary(k => k.Key, k => k.Value);
            SingletonGameObject<UIManager>.Instance.OpenPopup<EndOfDayPopupController>(root).Init(rewards);

            Finish();
        }
    }
}
