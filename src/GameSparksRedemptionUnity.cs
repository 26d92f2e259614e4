/*
 * Extends the GameSparks Unity component: after the base Start, a DefaultPlatform component on the
 * same object is destroyed and replaced with RedemptionPlatformBase. Without one, nothing changes.
 */
using System;
using GameSparks.Platforms;
using UnityEngine;

public class GameSparksRedemptionUnity : GameSparksUnity
{
	public GameSparksRedemptionUnity()
	{
	}

	protected override void Start()
	{
		base.Start();
		DefaultPlatform defaultPlatform = base.GetComponent<DefaultPlatform>();
		if (defaultPlatform != null)
		{
			UnityEngine.Object.Destroy(defaultPlatform);
			base.gameObject.AddComponent<RedemptionPlatformBase>();
		}
	}
}
