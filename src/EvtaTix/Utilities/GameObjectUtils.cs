using UnityEngine;

namespace EvtaTix.Utilities
{
	public static class GameObjectUtils
	{
		/// <summary>
		/// Moves the object and all its children to the named layer.
		/// </summary>
		public static void SetGameObjectLayerRecursively(this GameObject gameObject, string layerName)
		{
			int layer = LayerMask.NameToLayer(layerName);
			foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = layer;
			}
		}
	}
}
