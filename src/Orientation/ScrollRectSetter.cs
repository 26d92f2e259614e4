/*
 * Copies saved scroll settings onto _scrollRect for the current orientation. The two portrait
 * orientations share one data set, and every other value uses the landscape set.
 */
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Orientation
{
	public class ScrollRectSetter : BaseComponentSetter
	{
		[SerializeField]
		private ScrollRect _scrollRect;

		[Space]
		[SerializeField]
		private ScrollRectSetterData _portraitData;

		[Space]
		[SerializeField]
		private ScrollRectSetterData _landscapeData;

		public override void LoadComponentData(ScreenOrientation orientation)
		{
			if (_scrollRect == null)
			{
				DebugLog.LogWarning("_scrollRect not assigned. Data not saved.");
				return;
			}

			// Any value other than the two portrait ones falls through to the landscape data.
			if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
			{
				LoadData(_portraitData);
			}
			else
			{
				LoadData(_landscapeData);
			}
		}

		private void LoadData(ScrollRectSetterData data)
		{
			// When no data is saved, the current scroll settings stay as they are.
			if (!data.DataIsSaved)
			{
				DebugLog.LogWarning("No data saved, skipping.");
				return;
			}

			_scrollRect.horizontal = data.Horizontal;
			_scrollRect.vertical = data.Vertical;
			_scrollRect.movementType = data.MovementType;
			_scrollRect.elasticity = data.Elasticity;
			_scrollRect.inertia = data.Inertia;
			_scrollRect.decelerationRate = data.DecelerationRate;
			_scrollRect.scrollSensitivity = data.ScrollSensitivity;
		}
	}
}
