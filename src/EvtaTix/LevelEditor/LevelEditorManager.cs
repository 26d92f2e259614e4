using System.Collections;
using System.Collections.Generic;
using EvtaTix.Match.Core;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EvtaTix.LevelEditor
{
	/// <summary>
	/// The level editor's state and its main controls. IsEditMode is true while the editor is open: the
	/// board then plays the edited level (with the chosen loss-prevention variation and pre-level
	/// boosters) instead of the player's, and goes back to the editor when it quits.
	/// </summary>
	public class LevelEditorManager : SingletonGameObject<LevelEditorManager>
	{
		public static bool IsEditMode { get; set; }

		public List<BoosterType> AppliedPreLevelBooster = new List<BoosterType>();

		public bool LossPrevention1;

		public bool LossPrevention2;

		public int CurrentBoardIdx;

		/// <summary>
		/// The option chosen on the editor's toolbar: what a slot button puts in its cell.
		/// </summary>
		public string SelectedOption { get; private set; }

		[SerializeField] private int _levelId = 1;
		[SerializeField] private GameObject _editorView;
		[SerializeField] private GameObject _clearBehindSetting;
		[SerializeField] private GameObject _variationLabel;
		[SerializeField] private InputField _runsInput;
		[SerializeField] private Text _warningsText;

		private GameObject _shownVariation;

		private void Awake()
		{
			IsEditMode = true;
			Events.Instance.AddListener<ToolbarOptionChangedEvent>(OnToolbarOptionChanged);
			Events.Instance.AddListener<LevelEditorBoardUnloadEvent>(OnBoardUnload);
		}

		public override void OnDestroy()
		{
			IsEditMode = false;
			Events.Instance.RemoveListener<ToolbarOptionChangedEvent>(OnToolbarOptionChanged);
			Events.Instance.RemoveListener<LevelEditorBoardUnloadEvent>(OnBoardUnload);
			base.OnDestroy();
		}

		/// <summary>
		/// Opens the level from the bundled level data; the editing panels show once it is loaded.
		/// </summary>
		private void Start()
		{
			_editorView.SetActive(false);
			Events.Instance.AddListener<LevelDataUpdatedEvent>(OnLevelDataLoaded);
			SingletonGameObject<GameManager>.Instance.LevelDataManager.LoadLatestData(true);
		}

		private void OnLevelDataLoaded(LevelDataUpdatedEvent msg)
		{
			Events.Instance.RemoveListener<LevelDataUpdatedEvent>(OnLevelDataLoaded);
			SingletonObject<LevelManager>.Instance.GenerateLevelProfile(_levelId, level =>
			{
				if (level == null)
				{
					DebugLog.LogError("Level not found: " + _levelId);
					return;
				}

				CurrentBoardIdx = 0;
				_clearBehindSetting.SetActive(level.GameType == GameMode.ClearBehindBoard);
				_editorView.SetActive(true);
			});
		}

		/// <summary>
		/// The designer plays the level.
		/// </summary>
		public void OnPlay()
		{
			SingletonGameObject<LevelTestManager>.Instance.ShouldUseAI = false;
			StartCoroutine(PlayBoard());
		}

		/// <summary>
		/// The AI plays the level as many times as the runs field says, then the averages show.
		/// </summary>
		public void OnTestLevel()
		{
			int runs;
			if (!int.TryParse(_runsInput.text, out runs) || runs <= 0)
			{
				_runsInput.text = "1";
				runs = 1;
			}

			SingletonGameObject<LevelTestManager>.Instance.TotalRuns = runs;
			SingletonGameObject<LevelTestManager>.Instance.ShouldUseAI = true;
			StartCoroutine(PlayBoard());
		}

		/// <summary>
		/// Runs the level checks and shows their warnings.
		/// </summary>
		public void OnCheckLevel()
		{
			bool passed = LevelUnitTests.RunTests(SingletonObject<LevelManager>.Instance.AllLevelInfos);
			foreach (string warning in LevelUnitTests.Warnings)
			{
				Debug.LogWarning("Level " + _levelId + ": " + warning);
			}

			_warningsText.text = passed ? "No warnings" : string.Join("\n", LevelUnitTests.Warnings);
		}

		public void OnLossPrevention1(bool on)
		{
			LossPrevention1 = on;
		}

		public void OnLossPrevention2(bool on)
		{
			LossPrevention2 = on;
		}

		/// <summary>
		/// Hides the editing panels and plays the edited level on the board scene, which the board's quit
		/// unloads again.
		/// </summary>
		private IEnumerator PlayBoard()
		{
			_editorView.SetActive(false);
			_shownVariation = Instantiate(_variationLabel, transform);
			yield return SceneManager.LoadSceneAsync(SceneType.BoardScene.ToString(), LoadSceneMode.Additive);
			SingletonGameObject<UIManager>.Instance.OpenBoardHUD(true);
			SingletonGameObject<BoardSceneLoader>.Instance.LoadBoard();
		}

		private void OnBoardUnload(LevelEditorBoardUnloadEvent msg)
		{
			Destroy(_shownVariation);
			_editorView.SetActive(true);
		}

		private void OnToolbarOptionChanged(ToolbarOptionChangedEvent msg)
		{
			SelectedOption = msg.SelectedOption;
		}
	}
}
