using System.Collections;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using EvtaTix.Playmaker.Actions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup before a level: its number and goals, the pre-level booster slots, and Play, which
/// starts the level with the chosen boosters through the LoadBoardScene action (a life is used and
/// the board scene loads).
/// </summary>
public class PreLevelPopupController : PopupController
{
	[SerializeField]
	private TextMeshProUGUI _levelNumberText;

	[SerializeField]
	private GridLayoutGroup _objectives;

	[SerializeField]
	private GridLayoutGroup _prelevelBoosters;

	[SerializeField]
	private TextMeshProUGUI _boosterToolTipText;

	private List<PrelevelBoosterComponent> _boosterSlots = new List<PrelevelBoosterComponent>();

	private Coroutine _hideToolTip;

	private int _levelId;

	private bool _isLeague;

	/// <summary>
	/// The goals and the booster slots show once the level's data is loaded. The level's pre-level
	/// boosters fill the slots in order; a slot stays locked below the level at which it unlocks.
	/// </summary>
	public void Init(int levelId, bool isLeague = false)
	{
		base.Init();
		_levelId = levelId;
		_isLeague = isLeague;
		_levelNumberText.text = levelId.ToString();
		_boosterToolTipText.gameObject.SetActive(false);
		Events.Instance.AddListener<PreLevelBoosterToolTipEvent>(OnBoosterToolTip);

		SingletonObject<LevelManager>.Instance.GenerateLevelProfile(levelId, level =>
		{
			if (level == null || this == null)
			{
				return;
			}

			int index = 0;
			foreach (KeyValuePair<string, int> goal in level.GetTotalTargets())
			{
				ObjectiveItemComponent item = SingletonGameObject<UIManager>.Instance.AddComponent<ObjectiveItemComponent>(_objectives.gameObject);
				item.Init(ContentManager.Instance.GetSprite(goal.Key), goal.Value.ToString(), index, _objectives.transform);
				index++;
			}

			List<BoosterType> boosters = SingletonObject<LevelManager>.Instance.AllLevelInfos.PrelevelBoosters;
			for (int i = 0; i < EvtaTix.Constants.Constants.MaxPrelevelBoosterCount; i++)
			{
				int unlocksAtLevel = EvtaTix.Constants.Constants.PreLevelBoosterUnlockLevels[i];
				BoosterType type = levelId >= unlocksAtLevel && i < boosters.Count ? boosters[i] : BoosterType.NONE;
				PrelevelBoosterComponent slot = SingletonGameObject<UIManager>.Instance.AddComponent<PrelevelBoosterComponent>(_prelevelBoosters.gameObject);
				slot.name = type.ToString();
				slot.Init(type, levelId, unlocksAtLevel, isLeague);
				_boosterSlots.Add(slot);
			}
		});
	}

	public PrelevelBoosterComponent GetPrelevelBoosterComponent(BoosterType type)
	{
		return _boosterSlots.Find(slot => slot.Type == type);
	}

	public void OnPlay()
	{
		// A level needs a life to spend (ConsumeLife never goes below zero): without one, the refill opens.
		if (!PlayerPersistenceManager.Instance.HasLives)
		{
			SingletonGameObject<UIManager>.Instance.OpenPopup<LifeRefillPopupController>(null, false).Init();
			return;
		}
		PlayerPersistenceManager.Instance.LastPlayedLevel.PrelevelBoosters = _boosterSlots.FindAll(slot => slot.Selected).ConvertAll(slot => slot.Type);
		ClosePopup(() =>
		{
			new LoadBoardScene().OnEnter();
			// A league level is the one the popup was opened with; the board reads it once the fade is over.
			if (_isLeague)
			{
				PlayerPersistenceManager.Instance.LastPlayedLevel.LevelId = _levelId;
				PlayerPersistenceManager.Instance.LastPlayedLevel.IsLeagueLevel = true;
			}
		});
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Events.Instance.RemoveListener<PreLevelBoosterToolTipEvent>(OnBoosterToolTip);
	}

	/// <summary>
	/// A locked slot shows, for a moment, the level at which it unlocks.
	/// </summary>
	private void OnBoosterToolTip(PreLevelBoosterToolTipEvent evt)
	{
		_boosterToolTipText.text = string.Format(SingletonGameObject<LanguageManager>.Instance.GetLocalizedText("PRELEVEL_BOOSTER_UNLOCK"), evt.UnlocksAtLevel);
		_boosterToolTipText.gameObject.SetActive(true);
		if (_hideToolTip != null)
		{
			StopCoroutine(_hideToolTip);
		}
		_hideToolTip = StartCoroutine(HideToolTip());
	}

	private IEnumerator HideToolTip()
	{
		yield return new WaitForSeconds(EvtaTix.Constants.Constants.BoosterToolTipDuration);
		_boosterToolTipText.gameObject.SetActive(false);
	}
}
