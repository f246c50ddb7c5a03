// Stand-in for NGUI's UICheckbox (a toggle): keeps the checked state, toggles it on the click
// message, and sends functionName with the new state to eventReceiver (or its own object) on change.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[SerializeField]
	private bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			mChecked = value;
			if (string.IsNullOrEmpty(functionName)) return;
			GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
			receiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
