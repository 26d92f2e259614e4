using UnityEngine;

/// <summary>
/// A singleton that survives scene loads. A second copy (from a scene loaded again) removes itself.
/// </summary>
public class PersistentSingletonGameObject<T> : SingletonGameObject<T> where T : MonoBehaviour
{
	public virtual void Awake()
	{
		if (this != Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}
}
