using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Button laid over the image list; ImageListController shifts it by the space the square cells
	/// take beyond the images' real heights.
	/// </summary>
	public class ImagePopupOverlayButton : MonoBehaviour
	{
		private bool hasBasePosition;
		private Vector3 basePosition;
		private float additionalY;

		/// <summary>
		/// Offset on y from the button's first position.
		/// </summary>
		public float additionalYValue
		{
			get { return additionalY; }
			set
			{
				if (!hasBasePosition)
				{
					basePosition = transform.localPosition;
					hasBasePosition = true;
				}
				additionalY = value;
				transform.localPosition = basePosition + new Vector3(0, value, 0);
			}
		}
	}
}
