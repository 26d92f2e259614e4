/*
 * Holds only string constants, grouped by where the sound belongs, and each value is spelled
 * exactly like its constant's name. To add a sound, add a constant and a clip of that exact name
 * under Resources/Audio. To rename one, rename the clip and every plain string that uses the name.
 */
namespace EvtaTix.Enumerations
{
	/// <summary>
	/// Names of the game's sounds and music. A name is also the clip's name under Resources/Audio, and
	/// the same names come as plain strings from components and FSM actions.
	/// </summary>
	public static class AudioIdentifier
	{
		// interface
		public const string BUTTON_CLICK = "BUTTON_CLICK";
		/// <summary>
		/// Being const, these values are copied into the code that uses them when it is compiled,
		/// so code built separately keeps the old text until it is rebuilt.
		/// </summary>
		public const string BOOSTER_BUTTON_ACTIVE = "BOOSTER_BUTTON_ACTIVE";
		public const string COIN_COLLECTION_1 = "COIN_COLLECTION_1";
		public const string COIN_COLLECTION_2 = "COIN_COLLECTION_2";
		public const string COIN_SOUND = "COIN_SOUND";
		public const string OBJECTIVE_MET = "OBJECTIVE_MET";
		public const string EXTRA_MOVES = "EXTRA_MOVES";

		// map
		public const string PROP_INTERACT = "PROP_INTERACT";

		// board
		public const string BASE_MATCH = "BASE_MATCH";
		public const string MISMATCH = "MISMATCH";
		public const string BONUS_CREATED = "BONUS_CREATED";
		public const string BONUS_COMBO = "BONUS_COMBO";
		public const string CAGE_CLEAR = "CAGE_CLEAR";
		public const string HONEY_SPREAD = "HONEY_SPREAD";
		public const string SHUFFLE = "SHUFFLE";
		public const string PORTAL = "PORTAL";
		public const string ROCKET_ACTIVATE = "ROCKET_ACTIVATE";
		public const string LAVA_CAKE_EXPLOSION = "LAVA_CAKE_EXPLOSION";
		public const string LAVA_X_LAVA = "LAVA_X_LAVA";
		public const string LID_POP = "LID_POP";
		public const string FROSTING_MATCH = "FROSTING_MATCH";
		public const string OBJECT_CREATOR_MATCH = "OBJECT_CREATOR_MATCH";
		public const string OBJECT_CREATOR_CLEAR = "OBJECT_CREATOR_CLEAR";
		/// <summary>
		/// Each step of the larger bonus effects has its own constant, so each step needs its own
		/// clip of the same name to be found.
		/// </summary>
		public const string MATCH_5_GLOW = "MATCH_5_GLOW";
		public const string MATCH_5_LINES = "MATCH_5_LINES";
		public const string MATCH_6_GLOW = "MATCH_6_GLOW";
		public const string MATCH_5_AND_5 = "MATCH_5_AND_5";
		public const string MATCH_5_AND_6 = "MATCH_5_AND_6";
		public const string MATCH_6_AND_6 = "MATCH_6_AND_6";
		public const string MATCH_6_AND_6_ROUND2 = "MATCH_6_AND_6_ROUND2";
		public const string MATCH_6_ARC_SOUND = "MATCH_6_ARC_SOUND";
		public const string MATCH_6_COLOR_CHANGE = "MATCH_6_COLOR_CHANGE";
		public const string MATCH_6_WOOSH = "MATCH_6_WOOSH";
		public const string MATCH_6_BREAK = "MATCH_6_BREAK";

		// music and jingles
		public const string MAP_MUSIC = "MAP_MUSIC";
		/// <summary>
		/// Music and jingles use the same kind of plain names as the short effects, and only this
		/// grouping tells them apart.
		/// </summary>
		public const string BOARD_MUSIC = "BOARD_MUSIC";
		public const string WIN_MUSIC = "WIN_MUSIC";
		public const string OUT_OF_MOVES_MUSIC = "OUT_OF_MOVES_MUSIC";
		public const string PROGRESSION_JINGLE = "PROGRESSION_JINGLE";
		public const string END_OF_DAY_JINGLE = "END_OF_DAY_JINGLE";
	}
}
