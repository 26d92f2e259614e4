using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;

/// <summary>
/// Extension methods the game's files use without naming a namespace.
/// </summary>
public static class Extensions
{
	public static void SafeInvoke(this Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void SafeInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	/// <summary>
	/// Shuffles the list in place; the same seed always gives the same order.
	/// </summary>
	public static void Shuffle<T>(this List<T> list, int seed)
	{
		Random random = new Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	public static string Truncate(this string value, int maxLength)
	{
		if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
		{
			return value;
		}
		return value.Substring(0, maxLength);
	}

	/// <summary>
	/// How far the FSM has come through its states, listed in order: 1 in its last state.
	/// </summary>
	public static float GetProgress(this PlayMakerFSM fsm)
	{
		FsmState[] states = fsm.Fsm.States;
		return (Array.IndexOf(states, fsm.Fsm.ActiveState) + 1) / (float)states.Length;
	}
}
