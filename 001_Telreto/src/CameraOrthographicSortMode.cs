using UnityEngine;

/// <summary>
/// Orthographic sorting orders transparent objects by depth along the camera axis instead of by
/// distance to the camera position.
/// </summary>
public class CameraOrthographicSortMode : MonoBehaviour
{
	void Awake()
	{
		// this.camera is the legacy component shortcut and assumes a Camera sits on this
		// GameObject.
		this.camera.transparencySortMode = TransparencySortMode.Orthographic;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
