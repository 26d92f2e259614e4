/*
 * A serializable set of ScrollRect settings that ScrollRectSetter copies onto its ScrollRect for
 * one orientation group.
 */
using System;
using UnityEngine.UI;

namespace Orientation
{
	[Serializable]
	public class ScrollRectSetterData : BaseComponentSetterData
	{
		public bool Horizontal;
		public bool Vertical;
		public ScrollRect.MovementType MovementType;
		public float Elasticity;
		public bool Inertia;
		public float DecelerationRate;
		public float ScrollSensitivity;
	}
}
