/*
 * Looks up a reward bundle by id and opens the progression bonus popup with that bundle's items,
 * finishing right after the popup is opened.
 */
using HutongGames.PlayMaker;

namespace EvtaTix.Playmaker.Actions
{
    [ActionCategory("Studio")]
    public class OpenRewardPopup : FsmStateAction
    {
        public FsmString RewardBundleId;

        public override void OnEnter()
        {
            StoreItem rewardsBundle = SingletonObject<EconomyManager>.Instance.GetBundleInfo(RewardBundleId.Value);
            SingletonGameObject<UIManager>.Instance.OpenPopup<ProgressionBonusPopup>().Init(rewardsBundle.BundledItems);
            Finish();
        }
    }
}
