/*
 * Wraps PlayerPrefs with fixed defaults and stores flags as the ints 1 and 0, so each key named in
 * Key should be read and written only through these methods. PlayerPrefs.Save writes all changed
 * values to storage.
 */
using UnityEngine;

namespace EvtaTix.LocalDataCache
{
	/// <summary>
	/// Small values kept on the device between runs (in the player preferences). A missing string
	/// reads as empty, a missing number as 0 and a missing flag as false.
	/// </summary>
	public static class PlayerKeyValue
	{
		public static class Key
		{
			public const string LastPlayedTime = "LastPlayedTime";
			public const string LastPlayedUserId = "LastPlayedUserId";
			public const string LastPlayedOffline = "LastPlayedOffline";
			public const string SoundDisabled = "SoundDisabled";
			public const string MusicDisabled = "MusicDisabled";
			public const string PushRegistrationData = "PushRegistrationData";
			public const string HasRequestedPushPermissionOnIOS = "HasRequestedPushPermissionOnIOS";
			public const string HasRequestedPushOnFirstGameStart = "HasRequestedPushOnFirstGameStart";
			public const string HasLivesOnApplicationPause = "HasLivesOnApplicationPause";
			public const string DailySpinNotifSecondsUntilShown = "DailySpinNotifSecondsUntilShown";
			public const string SentRequests = "SentRequests";
			public const string ExperimentParams = "ExperimentParams_";
		}

		public static string GetStringValue(string key)
		{
			return PlayerPrefs.GetString(key, string.Empty);
		}

		public static void SetStringValue(string key, string value)
		{
			PlayerPrefs.SetString(key, value);
		}

		public static int GetIntValue(string key)
		{
			return PlayerPrefs.GetInt(key, 0);
		}

		public static void SetIntValue(string key, int value)
		{
			PlayerPrefs.SetInt(key, value);
		}

		public static bool GetBoolValue(string key)
		{
			// Only a stored 1 reads as true; any other int on the same key, such as 2 written
			// through SetIntValue, reads as false.
			return PlayerPrefs.GetInt(key, 0) == 1;
		}

		public static void SetBoolValue(string key, bool value)
		{
			PlayerPrefs.SetInt(key, value ? 1 : 0);
		}

		/// <summary>
		/// Tells a stored default apart from a missing key. GetIntValue gives 0 for both, but this
		/// is true only once a value has been set.
		/// </summary>
		public static bool HasDataForKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		/// <summary>
		/// After deletion, each getter returns its default for this key again.
		/// </summary>
		public static void DeleteValue(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}
	}
}
