/// <summary>
/// The game's random numbers. Board play draws from a source seeded once per board session, so a
/// session can be replayed from its seed; effects draw from the engine's source. Both follow the
/// engine's seed (the player's --seed).
/// </summary>
public class RandomNumberManager : SingletonObject<RandomNumberManager>
{
	private System.Random _sessionRandom;

	public RandomNumberManager()
	{
		RegenerateBoardSessionSeed();
	}

	public int CurrentBoardSessionSeed { get; private set; }

	public void RegenerateBoardSessionSeed()
	{
		CurrentBoardSessionSeed = UnityEngine.Random.Range(0, int.MaxValue);
		_sessionRandom = new System.Random(CurrentBoardSessionSeed);
	}

	/// <summary>
	/// A number from 0 to 1 from the session source.
	/// </summary>
	public float GenerateFloat()
	{
		return (float)_sessionRandom.NextDouble();
	}

	/// <summary>
	/// From min (inclusive) to max (exclusive).
	/// </summary>
	public int Range(int min, int max, bool useSessionSeed = true)
	{
		if (!useSessionSeed)
		{
			return UnityEngine.Random.Range(min, max);
		}
		return max <= min ? min : _sessionRandom.Next(min, max);
	}

	public float Range(float min, float max, bool useSessionSeed = true)
	{
		if (!useSessionSeed)
		{
			return UnityEngine.Random.Range(min, max);
		}
		return min + (float)_sessionRandom.NextDouble() * (max - min);
	}
}
