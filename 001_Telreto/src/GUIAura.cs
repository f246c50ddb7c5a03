/*
 * Spawns an aura effect for a given rank under a given parent, and later hides or removes it.
 * ShowAura with isOn true looks up the rank's effect path and instantiates the prefab at this
 * object's position. It then reparents, scales and offsets the instance. With isOn false it
 * destroys the last instance it spawned. SetAuraVisibility only toggles that stored instance.
 */
using UnityEngine;
using Telreto.FxR;

public class GUIAura : MonoBehaviour
{
	[SerializeField]
	Vector3 offset = Vector3.zero;
	[SerializeField]
	float targetScale = 27f;

	private Transform loadedAura;

	public void ShowAura(Transform parent, bool isOn, string rank)
	{
		if (isOn)
		{
			var auraPath = ModelManager.Instance.RankDataStorage.GetAuraPath(rank);
			var auraPrefab = ResourceManager.Instance.LoadEffectResource(auraPath);
			if (auraPrefab != null)
			{
				loadedAura = Instantiate(auraPrefab) as Transform;
				loadedAura.transform.position = transform.position;
				loadedAura.transform.parent = parent;
				loadedAura.transform.localScale = new Vector3(targetScale, targetScale, 1f);
				// The offset is scaled per axis by this object's own local scale. For example,
				// offset (1,0,0) with a scale x of 2 moves the aura 2 units along local x after
				// reparenting.
				loadedAura.transform.localPosition += new Vector3(
					transform.localScale.x * offset.x,
					transform.localScale.y * offset.y,
					transform.localScale.z * offset.z);
			}
		}
		else
		{
			if (loadedAura != null)
			{
				loadedAura.gameObject.SetActive(false);
				GameObject.Destroy(loadedAura.gameObject);
			}
		}
	}

	public void SetAuraVisibility(bool isOn)
	{
		if (loadedAura != null)
		{
			loadedAura.gameObject.SetActive(isOn);
		}
	}
}
