/*
 * After a delay, sends a -1 attack to every active interactive actor under ObjectController whose
 * layer matches one of the configured layer names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionKillObject : ActionBase 
{
	[SerializeField]
	private float delayTime;
	[SerializeField]
	private List<string> killLayerMask = new List<string>();

	protected override void ProcessApplying()
	{
		if (killLayerMask != null)
		{
			// Stopping first cancels any pending kill, so only the latest apply fires after
			// delayTime.
			StopAllCoroutines();
			StartCoroutine(KillObjectCoroutine(killLayerMask));
		}
	}

	IEnumerator KillObjectCoroutine(List<string> layerMasks)
	{
		yield return new WaitForSeconds(delayTime);

		ObjectActorInteractive[] actors = ObjectController.Instance.gameObject.GetComponentsInChildren<ObjectActorInteractive>();
		Vector2 defaultKnockBackSize = new Vector2(10, 30);

		foreach (ObjectActorInteractive actor in actors)
		{
			if (actor.gameObject.activeInHierarchy == true)
			{
				// An actor that matches several names is attacked once per match.
				foreach (var layerMask in layerMasks)
				{
					if (actor.gameObject.layer == LayerMask.NameToLayer(layerMask))
					{
						actor.OnAttacked(-1f, false, null, null, defaultKnockBackSize);
					}
				}
			}
		}
	}
}
