/*
 * Each LateUpdate while isOn, moves the background vertically against the camera's rise from
 * originalCameraY, scaled by cameraMovementFactor, with x and z left alone.
 */
using UnityEngine;

//背景屏幕的显示
public class BackgroundBehaviour : MonoBehaviour
{
	public bool isOn;
	[SerializeField]
	private float cameraMovementFactor;
	private	GameObject cameraGameObject;
	[SerializeField]
	private float yOffset;
	[SerializeField]
	private float originalCameraY = 11.0f;
	
	void Start () 
	{
		this.cameraGameObject = Camera.mainCamera.gameObject;
	}
	
	void LateUpdate () 
	{
		if(isOn)
		{
			this.AdjustY();
		}
	}
	
	void AdjustY()
	{
		// Example: factor 0.5, originalCameraY 11, camera at y 15 and yOffset 2 give 0.5 × (11 −
		// 15) + 2 = 0.
		this.transform.position = new Vector3(this.transform.position.x, this.cameraMovementFactor * (this.originalCameraY -this.cameraGameObject.transform.position.y) + this.yOffset, this.transform.position.z);
	}
}
