// Stand-in for the game's NGUI text field UIInput2: keeps the text, shows it on its label, and on
// Submit sends functionName with the text to eventReceiver (or its own object). No keyboard.
using UnityEngine;

public class UIInput2 : MonoBehaviour
{
	public UILabel2 label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	[SerializeField]
	private string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value;
			if (label != null) label.text = value;
		}
	}

	/// <summary>What pressing return on the keyboard does: hands the typed text to the receiver.</summary>
	public void Submit()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}
