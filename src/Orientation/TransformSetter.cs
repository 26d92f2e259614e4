/*
 * Applies a saved local position, rotation and scale to _transform. Both portrait orientations use
 * the portrait data, and every other orientation uses the landscape data.
 */
using EvtaTix.Utilities;
using UnityEngine;

namespace Orientation
{
	public class TransformSetter : BaseComponentSetter
	{
		[SerializeField]
		private Transform _transform;

		[Space]
		[SerializeField]
		private TransformSetterData _portraitData;

		[Space]
		[SerializeField]
		private TransformSetterData _landscapeData;

		public override void LoadComponentData(ScreenOrientation orientation)
		{
			if (_transform == null)
			{
				DebugLog.LogWarning("_transform not assigned. Data not saved.");
				return;
			}

			// Every non-portrait value, not only the landscape ones, takes the landscape data.
			if (orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown)
			{
				LoadData(_portraitData);
			}
			else
			{
				LoadData(_landscapeData);
			}
		}

		private void LoadData(TransformSetterData data)
		{
			// When the data isn't marked saved, the transform keeps its current values.
			if (!data.DataIsSaved)
			{
				DebugLog.LogWarning("No data saved, skipping.");
				return;
			}

			_transform.transform.localPosition = data.TransformLocalPosition;
			_transform.transform.localRotation = data.TransformLocalRotation;
			_transform.transform.localScale = data.TransformLocalScale;
		}
	}
}
