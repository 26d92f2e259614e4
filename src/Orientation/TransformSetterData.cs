/*
 * A serializable local position, rotation and scale that TransformSetter applies for one
 * orientation group.
 */
using System;
using UnityEngine;

namespace Orientation
{
	[Serializable]
	public class TransformSetterData : BaseComponentSetterData
	{
		public Vector3 TransformLocalPosition;
		public Quaternion TransformLocalRotation;
		public Vector3 TransformLocalScale;
	}
}
