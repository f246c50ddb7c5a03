/*
 * Spawns one child object from the resource manager under this object and replaces any instance it
 * spawned before. ProcessInstantiation first destroys the held instance through
 * ProcessDeInstantiation. It then loads either a stage resource by the configured name or an
 * effect resource whose path joins the current stage name with that name. Both methods do nothing
 * while no ResourceManager instance exists.
 */
using System;

using UnityEngine;

public class Instantiator : MonoBehaviour
{
	public enum InstiateMode { FROM_STAGE, EFFECT }
	[SerializeField]
	private InstiateMode	mode;
	[SerializeField]
	private string			nameToInstantiate;

    private Transform		instancedTransform;

    public void ProcessDeInstantiation()
    {
		if (ResourceManager.Instance == null) {
			return;
		}
		
        if (instancedTransform != null)
        {
            UnityEngine.Object.DestroyImmediate(instancedTransform.gameObject);
            instancedTransform	= null;
        }
    }

    public void ProcessInstantiation()
    {
		if (ResourceManager.Instance == null) {
			return;
		}
		
        ProcessDeInstantiation();

        if (nameToInstantiate != string.Empty)
        {
            instancedTransform = null;

            if (mode == InstiateMode.FROM_STAGE) {
				instancedTransform = Instantiate(ResourceManager.Instance.LoadStageResource(nameToInstantiate)) as Transform;
			} else {
				// Path example: stage "A" and name "Fire" load "Particle Ingame/A_Fire".
				instancedTransform = Instantiate(ResourceManager.Instance.LoadEffectResource("Particle Ingame/" + Telreto.FxR.ModelManager.Instance.GamePlayStorage.StageName + "_" + nameToInstantiate)) as Transform;
			}
			
			instancedTransform.name = instancedTransform.name.Substring(0, instancedTransform.name.Length - 6);
			
            if (instancedTransform != null)
            {
                instancedTransform.parent = transform;
            }
        }
    }
}
