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
		Component component = null;
		// Swaps GameSparks' default platform component for RedemptionPlatformBase once base setup
		// has run.
		DefaultPlatform component2 = base.GetComponent<DefaultPlatform>();
		component = component2;
		if (component2 != null)
		{
			UnityEngine.Object.Destroy(component);
			base.gameObject.AddComponent<RedemptionPlatformBase>();
		}
	}
}
