using System.Collections;
using EvtaTix.Match.Core;
using TMPro;
using UnityEngine;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// The banner shown at the start of a level: it presents the level's game mode, then opens its
    /// doors and raises BoardDoorsOpenedEvent.
    /// </summary>
    public class GameBoardDoor : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _gameModeLabel;

        [SerializeField]
        private float _openDuration = 1f;

        /// <summary>
        /// The text of the session's game mode, keyed by the mode's id.
        /// </summary>
        public void PopulateGameModeInfo()
        {
            GameMode mode = BoardManager.Instance.CurrentSession.Mode;
            _gameModeLabel.text = LanguageManager.Instance.GetLocalizedText(EvtaTix.Constants.Constants.GAME_MODE_KEY_PREFIX + (int)mode);
        }

        /// <summary>
        /// The banner shows for its open time, then the doors open onto the board.
        /// </summary>
        public void Open()
        {
            gameObject.SetActive(true);
            StartCoroutine(OpenDoors());
        }

        private IEnumerator OpenDoors()
        {
            yield return new WaitForSeconds(_openDuration);
            Events.Instance.Raise(new BoardDoorsOpenedEvent());
            gameObject.SetActive(false);
        }
    }
}
