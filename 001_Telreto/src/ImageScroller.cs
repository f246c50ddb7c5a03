/*
 * Scrolls the material texture sideways at the game speed times speedFactor. The covered distance
 * wraps at virtualSize so the offset stays between 0 and 1, and y is fixed at 0.99.
 */
using UnityEngine;

public class ImageScroller : MonoBehaviour {
	
	[SerializeField]
	private float speedFactor;
	private float internalVirtualSize;
	
	[SerializeField]
	private bool isOn = true;	// 卷轴是否进行

	[SerializeField]
	private int virtualSize = 480;

	void Update () {

		if(this.isOn)
		{
			this.internalVirtualSize += SpeedController.Instance.ResultSpeed * speedFactor * Time.deltaTime;
		
			// virtualSizeの大きさを超えたら保持する
			while(internalVirtualSize > virtualSize)
			{
				internalVirtualSize -= virtualSize;
				if(internalVirtualSize < 0.0f) internalVirtualSize = 0.0f;
			}

			// Example: with virtualSize 480, a distance of 500 wraps to 20, giving an offset of
			// 20/480 ≈ 0.042.
			this.renderer.material.mainTextureOffset = new Vector2( (internalVirtualSize/virtualSize), 0.99f);
		}


	}
}
