/// <summary>
/// Prompt asking the player to rate the app.
/// </summary>
public class RateOurGamePopupController : PopupController {

    #region ----------- GAME
    // called from button
    public void Confirm() {
        SDKManager.Instance.RateApp();
        ClosePopup();
    }

    // called from button
    public void Dismiss() {
        ClosePopup();
    }
    #endregion ---------- GAME
}
