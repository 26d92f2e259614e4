using UnityEngine;

namespace EvtaTix.Utilities
{
	/// <summary>
	/// The game's logging wrapper over the engine's log.
	/// </summary>
	public static class DebugLog
	{
		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			Debug.LogError(message);
		}
	}
}
