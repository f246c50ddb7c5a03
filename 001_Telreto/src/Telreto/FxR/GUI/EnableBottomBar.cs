/*
 * Shows the shared bottom bar once, when the host object starts.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class EnableBottomBar : MonoBehaviour
	{
		public void Start()
		{
			GUIController.Instance.ShowBottomBar();
		}
	}
}
