using System;
using UnityEngine;

/// <summary>
/// One instance handed out by the PoolingManager, with its main parts found once. MyComponent is the
/// instance's own script (the first MonoBehaviour on its root).
/// </summary>
public class PooledItem<T> where T : Component
{
	public PooledItem(GameObject instance)
	{
		MyObject = instance;
		MyTransform = instance.transform;
		MyComponent = instance.GetComponent<MonoBehaviour>() as T;
		MyAnimator = instance.GetComponentInChildren<Animator>(true);
		MySpriteRenderer = instance.GetComponentInChildren<SpriteRenderer>(true);
		MyTrailRenderer = instance.GetComponentInChildren<TrailRenderer>(true);
	}

	/// <summary>
	/// Raised (with the item as sender) when the item goes back into its pool.
	/// </summary>
	public event EventHandler ReturnedToPool;

	public GameObject MyObject { get; private set; }

	public Transform MyTransform { get; private set; }

	public T MyComponent { get; private set; }

	public Animator MyAnimator { get; private set; }

	public SpriteRenderer MySpriteRenderer { get; private set; }

	public TrailRenderer MyTrailRenderer { get; private set; }

	public void ReturnToPool(float delay = 0f)
	{
		SingletonGameObject<PoolingManager>.Instance.ReturnObjectToPool(MyObject, delay);
	}

	internal virtual void OnReturned()
	{
		ReturnedToPool?.Invoke(this, EventArgs.Empty);
	}
}
