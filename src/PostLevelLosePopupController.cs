using EvtaTix.Match.Core;
using TMPro;
using UnityEngine;

/// <summary>
/// The popup after a lost level: it shows the level that was lost (a league level by its league
/// number) and reports the loss; closing it leaves the board for the map. The life spent when the
/// level started is not given back.
/// </summary>
public class PostLevelLosePopupController : PopupController
{
	[Header("Level Lose:")]
	[SerializeField] private TextMeshProUGUI _levelText;

	public void Init(SingleLevelProfile level, bool isLeagueLevel)
	{
		_levelText.text = (isLeagueLevel ? SingletonGameObject<PlayerPersistenceManager>.Instance.NextLeagueLevelDisplayId : level.LevelID).ToString();
		Events.Instance.Raise(new LevelEvent { LevelID = level.LevelID, Type = LevelEvent.EventType.Fail, MovesMade = SingletonGameObject<BoardManager>.Instance.CurrentSession.MovesMade });
		base.Init();
	}

	public override void OnCancel()
	{
		ClosePopup(SingletonGameObject<BoardManager>.Instance.QuitBoard);
	}
}
