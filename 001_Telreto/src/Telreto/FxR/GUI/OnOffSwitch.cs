using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// Shows the "on" object or the "off" object.
	/// </summary>
	public class OnOffSwitch : MonoBehaviour
	{
		[SerializeField]
		private GameObject on;
		[SerializeField]
		private GameObject off;

		private bool isOn;

		public bool IsOn
		{
			get { return isOn; }
			set
			{
				isOn = value;
				if (on != null)
				{
					on.SetActive(value);
				}
				if (off != null)
				{
					off.SetActive(!value);
				}
			}
		}
	}
}
