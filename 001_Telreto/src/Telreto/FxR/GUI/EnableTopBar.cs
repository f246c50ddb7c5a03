/*
 * Shows the shared top bar once, when the host object starts.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class EnableTopBar : MonoBehaviour
	{
		public void Start()
		{
			GUIController.Instance.ShowTopBar();
		}
	}
}
