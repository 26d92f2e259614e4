/*
 * Applies one of four saved RectTransform layouts to _rectTransform, one for each portrait and
 * landscape direction of the screen. An orientation outside these four, or data not marked as
 * saved, leaves the transform untouched. Saved data that is missing logs a warning.
 */
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
	public class RectTransformSetterPlus : BaseComponentSetter
	{
		[SerializeField]
		private RectTransform _rectTransform;

		[Space]
		[SerializeField]
		private RectTransformSetterData _portraitData;

		[Space]
		[SerializeField]
		private RectTransformSetterData _portraitUpsideDownData;

		[Space]
		[SerializeField]
		private RectTransformSetterData _landscapeLeftData;

		[Space]
		[SerializeField]
		private RectTransformSetterData _landscapeRightData;

		public override void LoadComponentData(ScreenOrientation orientation)
		{
			if (_rectTransform == null)
			{
				DebugLog.LogWarning("_rectTransform not assigned. Data not saved.");
				return;
			}

			switch (orientation)
			{
				case ScreenOrientation.Portrait:
					LoadData(_portraitData);
					break;
				case ScreenOrientation.PortraitUpsideDown:
					LoadData(_portraitUpsideDownData);
					break;
				case ScreenOrientation.LandscapeLeft:
					LoadData(_landscapeLeftData);
					break;
				case ScreenOrientation.LandscapeRight:
					LoadData(_landscapeRightData);
					break;
			}
		}

		private void LoadData(RectTransformSetterData data)
		{
			if (!data.DataIsSaved)
			{
				DebugLog.LogWarning("No data saved, skipping.");
				return;
			}

			// Setting offsetMin and offsetMax also changes sizeDelta and anchoredPosition. Setting
			// anchoredPosition afterwards makes the saved position the final one.
			_rectTransform.pivot = data.RectPivot;
			_rectTransform.sizeDelta = data.RectSizeDelta;
			_rectTransform.anchorMin = data.RectAnchorMin;
			_rectTransform.anchorMax = data.RectAnchorMax;
			_rectTransform.offsetMin = data.RectOffsetMin;
			_rectTransform.offsetMax = data.RectOffsetMax;
			_rectTransform.anchoredPosition = data.RectAnchoredPosition;
			_rectTransform.transform.localRotation = data.TransformLocalRotation;
			_rectTransform.transform.localScale = data.TransformLocalScale;
		}
	}
}
