/*
 * Spawns a firework effect loaded from "Particle Outgame/" plus the configured environment name,
 * and destroys the last spawned instance when called with isOn false. The instance is placed at
 * this object's position under the given parent, given a fixed scale with z of 1, then shifted by
 * a scale-weighted offset.
 */
using UnityEngine;
using Telreto.FxR;

public class GUIFirework : MonoBehaviour
{
	[SerializeField]
	Vector3 offset = Vector3.zero;
	[SerializeField]
	float targetScale = 27f;
	[SerializeField]
	string environmentToUse = "Environment_Default";

	private Transform loadedFirework;
	
	public void ShowFirework(Transform parent, bool isOn)
	{
		if(isOn)
		{
		    Transform fireworkPrefab = ResourceManager.Instance.LoadEffectResource("Particle Outgame/" + environmentToUse);
            loadedFirework = Instantiate(fireworkPrefab) as Transform;
			loadedFirework.transform.position = transform.position;
			loadedFirework.transform.parent = parent;
			loadedFirework.transform.localScale = new Vector3(targetScale, targetScale, 1);
			loadedFirework.transform.localPosition += new Vector3(
				transform.localScale.x * offset.x,
				transform.localScale.y * offset.y,
				transform.localScale.z * offset.z);
		}
		else
		{
			if (loadedFirework != null)
			{
				loadedFirework.gameObject.SetActive(false);
				// It is deactivated first so it vanishes at once, because Unity defers Destroy
				// until the end of the frame.
				GameObject.Destroy(loadedFirework.gameObject);
			}
		}
	}
}
