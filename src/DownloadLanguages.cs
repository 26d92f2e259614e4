/*
 * A startup state that initialises localisation and then loads the remote language source, passing
 * UseLocalAsset. It finishes whatever result the callback receives.
 */
using HutongGames.PlayMaker;

[ActionCategory("Redemption.Startup")]
public class DownloadLanguages : StartupAction
{
    public override void OnEnter()
    {
        base.OnEnter();

        SingletonGameObject<LanguageManager>.Instance.InitLocalization();
        SingletonGameObject<LanguageManager>.Instance.LoadRemoteLanguageSource(result => { Finish(); }, UseLocalAsset);
    }
}
