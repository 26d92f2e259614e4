/*
 * Pause menu that shows the stored music and sound settings in two toggles and writes them back
 * when toggled. The back button, a screen click and quit all go through the board HUD's pause
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.Match.Core;

public class PausePopupController : PopupController
{
    [Header("Pause Menu:")]

    [SerializeField]
    private Toggle _musicToggle;

    [SerializeField]
    private Toggle _soundToggle;

    public override void Init()
    {
        base.Init();
        Refresh();
    }

    private void Refresh()
    {
        // The toggles show the enabled state while the stored flags hold the disabled state, hence
        // the inversion.
        _musicToggle.isOn = !SingletonGameObject<PlayerPersistenceManager>.Instance.MusicDisabled;
        _soundToggle.isOn = !SingletonGameObject<PlayerPersistenceManager>.Instance.SoundDisabled;
    }

    protected override void HandleBackSoftButton()
    {
        SingletonGameObject<UIManager>.Instance.BoardHUD.OnPauseBtnClicked();
    }

    public void OnScreenClick()
    {
        SingletonGameObject<UIManager>.Instance.BoardHUD.OnPauseBtnClicked();
    }

    public void OnQuit()
    {
        // The quit confirmation uses the small Confirm layout; the level is left only if the
        // player confirms, after a Quit event is raised with the moves made and remaining.
        SingletonGameObject<UIManager>.Instance.OpenPopup<MessagePopupController>().Init(MessagePopupController.MessageType.Confirm, "Msg_Quit_Level_Confirm", "Title_Quit_Level", true, (bool confirm) =>
        {
            if (confirm)
            {
                Events.Instance.Raise(new LevelEvent { LevelID = SingletonGameObject<BoardManager>.Instance.CurrentSession.LevelId, Type = LevelEvent.EventType.Quit, MovesMade = SingletonGameObject<BoardManager>.Instance.CurrentSession.MovesMade, MovesRemaining = SingletonGameObject<BoardManager>.Instance.CurrentSession.MovesRemaining });
                SingletonGameObject<BoardManager>.Instance.QuitBoard();
            }
        });
        // Runs right after the confirmation opens, not after the player answers.
        SingletonGameObject<UIManager>.Instance.BoardHUD.OnPauseBtnClicked();
    }

    public void OnMusic()
    {
        SingletonGameObject<PlayerPersistenceManager>.Instance.MusicDisabled = !_musicToggle.isOn;
    }

    public void OnSound()
    {
        SingletonGameObject<PlayerPersistenceManager>.Instance.SoundDisabled = !_soundToggle.isOn;
    }
}
