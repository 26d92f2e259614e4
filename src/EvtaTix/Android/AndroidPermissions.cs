/*
 * Keeps at most one pending callback. RequestPermissions stores it and sends the permission names
 * joined by commas, so "a" and "b" go out as "a,b". The native answer is handed to
 * OnRequestPermissionsResult, which parses it into results and passes them to that callback.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaTix.Android
{
	/// <summary>
	/// Android runtime permissions. A request goes to the native side, which answers through
	/// GameManager.OnRequestPermissionsResult with one result per permission as JSON.
	/// </summary>
	public static class AndroidPermissions
	{
		public enum PermissionStatus
		{
			Granted,
			Denied
		}

		public class PermissionRequestResult
		{
			public string Permission;
			public PermissionStatus Status;
			public bool ShouldShowRequestPermissionRationale;
		}

		/// <summary>
		/// Only one request is tracked at a time, so a second RequestPermissions before the first
		/// answer replaces the first callback.
		/// </summary>
		private static Action<PermissionRequestResult[]> _pendingCallback;
		private static AndroidJavaClass _native;

		private static AndroidJavaClass Native
		{
			get
			{
				if (_native == null)
				{
					_native = new AndroidJavaClass("com.evtatix.redemption.Permissions");
				}
				return _native;
			}
		}

		public static bool IsPermissionGranted(string permission)
		{
			return Native.CallStatic<bool>("isPermissionGranted", permission);
		}

		public static void RequestPermissions(string[] permissions, Action<PermissionRequestResult[]> callback)
		{
			_pendingCallback = callback;
			Native.CallStatic("requestPermissions", string.Join(",", permissions));
		}

		public static void OnRequestPermissionsResult(string message)
		{
			Action<PermissionRequestResult[]> callback = _pendingCallback;
			// The slot is cleared before the callback runs, so a callback that starts a new
			// request keeps its new callback stored instead of having it wiped.
			_pendingCallback = null;
			callback.SafeInvoke(JsonConvert.DeserializeObject<PermissionRequestResult[]>(message));
		}
	}
}
