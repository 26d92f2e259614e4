using UnityEngine;

/// <summary>
/// Base of the game's MonoBehaviour singletons. Instance is the component found in the loaded scenes;
/// when none is there, a GameObject named after the type is made to hold it and kept across scene
/// loads. Exists only looks, and creates nothing.
/// </summary>
public class SingletonGameObject<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			if (_instance == null)
			{
				GameObject holder = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(holder);
				_instance = holder.AddComponent<T>();
			}
			return _instance;
		}
	}

	public static bool Exists
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			return _instance != null;
		}
	}

	public virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
