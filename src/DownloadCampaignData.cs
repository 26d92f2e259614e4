/*
 * A startup state that reaches the GameStart campaign decision point with empty params and
 * finishes from that call's callback.
 */
using DeltaDNA;
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadCampaignData : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        SingletonObject<CampaignManager>.Instance.ReachDecisionPoint(DecisionPoint.GameStart, new Params(), Finish, true);
    }
}
