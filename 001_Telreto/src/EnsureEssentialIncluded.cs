using Telreto.FxR;
using UnityEngine;

/// <summary>
/// Ensure essential included.
/// </summary>
public class EnsureEssentialIncluded : MonoBehaviour
{
	/// <summary>
	/// The essentially added prefab.
	/// </summary>
	public Transform EssentiallyAddedPrefab;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// The instance gets the searched name, so later scenes find it and skip creating another.
		if (GameObject.Find("Essential Check") == null) {
			var essentialTransform = Instantiate(EssentiallyAddedPrefab) as Transform;
			essentialTransform.gameObject.name = "Essential Check";
		}
	}
}
