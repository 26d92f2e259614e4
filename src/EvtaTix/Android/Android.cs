using System;
using UnityEngine;

namespace EvtaTix.Android
{
	/// <summary>
	/// Calls into the game's native Android helper: notifications, settings, sharing and the
	/// device's auto-rotation setting.
	/// </summary>
	public static class Android
	{
		private static AndroidJavaClass _native;

		private static AndroidJavaClass Native
		{
			get
			{
				if (_native == null)
				{
					_native = new AndroidJavaClass("com.evtatix.redemption.NativeUtils");
				}
				return _native;
			}
		}

		public static bool NotificationsAllowed()
		{
			return Native.CallStatic<bool>("notificationsAllowed");
		}

		public static string GetApplicationPackage()
		{
			return Native.CallStatic<string>("getApplicationPackage");
		}

		public static void OpenApplicationDetailsSettings(string package)
		{
			Native.CallStatic("openApplicationDetailsSettings", package);
		}

		/// <summary>
		/// Schedules a local notification with the given id; deepLinkPath is handed back when it is
		/// opened.
		/// </summary>
		public static void ShowNotification(int id, int deepLinkPath, DateTime fireTimeUtc, string title, string message, Color color, bool sound, bool vibrate, bool lights, string bigIcon)
		{
			long fireTimeMs = (long)(fireTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
			Native.CallStatic("showNotification", id, deepLinkPath, fireTimeMs, title, message, ColorUtility.ToHtmlStringRGBA(color), sound, vibrate, lights, bigIcon);
		}

		public static void CancelNotification(int id)
		{
			Native.CallStatic("cancelNotification", id);
		}

		public static void ShareText(string subject, string text, bool withChooser, string chooserTitle)
		{
			Native.CallStatic("shareText", subject, text, withChooser, chooserTitle);
		}

		/// <summary>
		/// Whether the device's own setting lets the screen rotate.
		/// </summary>
		public static bool CanAutoRotate()
		{
			return Native.CallStatic<bool>("canAutoRotate");
		}
	}
}
