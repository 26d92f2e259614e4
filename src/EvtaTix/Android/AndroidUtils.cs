using UnityEngine;

namespace EvtaTix.Android
{
	public static class AndroidUtils
	{
		private static AndroidJavaClass _redemptionActivityClass;

		/// <summary>
		/// The game's own Android activity, which the native side initialises on start.
		/// </summary>
		public static AndroidJavaClass RedemptionActivityClass
		{
			get
			{
				if (_redemptionActivityClass == null)
				{
					_redemptionActivityClass = new AndroidJavaClass("com.evtatix.redemption.RedemptionActivity");
				}
				return _redemptionActivityClass;
			}
		}
	}
}
