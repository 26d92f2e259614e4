using System.Collections;
using System.Collections.Generic;
using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// Hands out instances of its prefabs by prefab name, reusing the ones given back. A prefab with a
/// particle system is handed out as a PooledParticleItem. Instances wait, inactive, under the
/// manager.
/// </summary>
public class PoolingManager : SingletonGameObject<PoolingManager>
{
	[SerializeField] private List<GameObject> _prefabs = new List<GameObject>();

	private readonly Dictionary<string, GameObject> _prefabsByName = new Dictionary<string, GameObject>();
	private readonly Dictionary<string, Queue<PooledItem<Component>>> _freeItems = new Dictionary<string, Queue<PooledItem<Component>>>();
	private readonly Dictionary<GameObject, PooledItem<Component>> _items = new Dictionary<GameObject, PooledItem<Component>>();
	private readonly Dictionary<GameObject, string> _names = new Dictionary<GameObject, string>();

	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Reads the prefab list again, so prefabs added to it since are found.
	/// </summary>
	public void Init()
	{
		foreach (GameObject prefab in _prefabs)
		{
			_prefabsByName[prefab.name] = prefab;
		}
	}

	public PooledItem<Component> GetObjectFromPool(string prefabName)
	{
		return GetObjectFromPool(prefabName, Vector3.zero, Quaternion.identity);
	}

	public PooledItem<Component> GetObjectFromPool(string prefabName, Vector3 position)
	{
		return GetObjectFromPool(prefabName, position, Quaternion.identity);
	}

	/// <summary>
	/// An active instance of the named prefab at the given place, or null when there is no such
	/// prefab.
	/// </summary>
	public PooledItem<Component> GetObjectFromPool(string prefabName, Vector3 position, Quaternion rotation)
	{
		PooledItem<Component> item = TakeFreeItem(prefabName);
		if (item == null)
		{
			GameObject prefab;
			if (!_prefabsByName.TryGetValue(prefabName, out prefab))
			{
				DebugLog.LogError("PoolingManager: no prefab named " + prefabName);
				return null;
			}
			GameObject instance = Instantiate(prefab, position, rotation, transform);
			instance.name = prefabName;
			item = instance.GetComponentInChildren<ParticleSystem>(true) != null ? new PooledParticleItem(instance) : new PooledItem<Component>(instance);
			_items[instance] = item;
			_names[instance] = prefabName;
		}
		item.MyTransform.SetPositionAndRotation(position, rotation);
		item.MyObject.SetActive(true);
		return item;
	}

	/// <summary>
	/// Takes the instance back after delay seconds of game time. An object that did not come from the
	/// pool is destroyed instead.
	/// </summary>
	public void ReturnObjectToPool(GameObject instance, float delay = 0f)
	{
		if (delay > 0f)
		{
			StartCoroutine(ReturnAfter(instance, delay));
			return;
		}
		PooledItem<Component> item;
		if (!_items.TryGetValue(instance, out item))
		{
			Destroy(instance);
			return;
		}
		// Already waiting in the pool: given back twice.
		if (!instance.activeSelf && instance.transform.parent == transform)
		{
			return;
		}
		instance.SetActive(false);
		instance.transform.SetParent(transform, false);
		_freeItems[_names[instance]].Enqueue(item);
		item.OnReturned();
	}

	private PooledItem<Component> TakeFreeItem(string prefabName)
	{
		Queue<PooledItem<Component>> free;
		if (!_freeItems.TryGetValue(prefabName, out free))
		{
			free = new Queue<PooledItem<Component>>();
			_freeItems[prefabName] = free;
		}
		while (free.Count > 0)
		{
			PooledItem<Component> item = free.Dequeue();
			// An instance that someone destroyed instead of returning is dropped.
			if (item.MyObject != null)
			{
				return item;
			}
		}
		return null;
	}

	private IEnumerator ReturnAfter(GameObject instance, float delay)
	{
		yield return new WaitForSeconds(delay);
		ReturnObjectToPool(instance);
	}
}
