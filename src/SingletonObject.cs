/// <summary>
/// Base of the game's plain-object singletons, made on first use.
/// </summary>
public class SingletonObject<T> where T : class, new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T();
			}
			return _instance;
		}
	}
}
