using UnityEngine;

namespace EvtaTix.Utilities
{
	public static class PlatformUtils
	{
		/// <summary>
		/// Puts the app in the background, as the device's home button would, instead of quitting.
		/// </summary>
		public static void SendApplicationToBackground()
		{
			AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call<bool>("moveTaskToBack", true);
		}
	}
}
