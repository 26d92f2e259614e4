using UnityEngine;

/// <summary>
/// A pooled effect made of particle systems; its particles are stopped and cleared when it goes back
/// into the pool.
/// </summary>
public class PooledParticleItem : PooledItem<Component>
{
	private readonly ParticleSystem[] _particleSystems;

	public PooledParticleItem(GameObject instance) : base(instance)
	{
		_particleSystems = instance.GetComponentsInChildren<ParticleSystem>(true);
	}

	internal override void OnReturned()
	{
		foreach (ParticleSystem particles in _particleSystems)
		{
			particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
		}
		base.OnReturned();
	}
}
