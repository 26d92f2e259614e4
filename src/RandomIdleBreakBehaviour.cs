/*
 * On enable, fires the optional initial animator trigger, then loops until disabled: it waits a
 * random number of seconds between minTime and maxTime and fires one trigger picked at random from
 * IdleBreakTriggers.
 */
using UnityEngine;
using System.Collections;

public class RandomIdleBreakBehaviour : MonoBehaviour
{	
	[SerializeField] private Animator _animator;
	[SerializeField] private string InitialTrigger = "default";

	[SerializeField] private float minTime = 25;
	[SerializeField] private float maxTime = 50;
	[SerializeField] private string[] IdleBreakTriggers = new string[]{"active"};

	private void OnEnable()
	{
		if(_animator != null)
		{
			if(!string.IsNullOrEmpty(InitialTrigger))
			{
				_animator.SetTrigger(InitialTrigger);
			}	

			StartCoroutine(IdleBreakCoroutine());
		}
	}

	IEnumerator IdleBreakCoroutine()
	{
		yield return new WaitForSeconds(GetRandomDelay());
		while(true)
		{
			// The int overload of Random.Range excludes its upper bound, so index runs from 0 to
			// Length - 1.
			int index = Random.Range(0, IdleBreakTriggers.Length);
			_animator.SetTrigger(IdleBreakTriggers[index]);
			yield return new WaitForSeconds(GetRandomDelay());
		}

	}

	private float GetRandomDelay()
	{
		return Random.Range(minTime, maxTime);
	}
}
