using System.Collections.Generic;
using EvtaTix.Match.Core;

namespace EvtaTix.LevelEditor
{
	/// <summary>
	/// The level editor's state (issue N). IsEditMode is true only while the editor runs a board.
	/// </summary>
	public class LevelEditorManager : SingletonGameObject<LevelEditorManager>
	{
		public static bool IsEditMode { get; set; }

		public List<BoosterType> AppliedPreLevelBooster = new List<BoosterType>();

		public bool LossPrevention1;

		public bool LossPrevention2;

		public int CurrentBoardIdx;
	}
}
