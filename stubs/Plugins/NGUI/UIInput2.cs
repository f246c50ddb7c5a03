// Stand-in for the game's NGUI text field UIInput2: keeps the text that is typed into it, and on the typed
// text's submit sends functionName with the text to eventReceiver (or its own object), as NGUI's field does.
// No keyboard.
using UnityEngine;

public class UIInput2 : MonoBehaviour
{
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	[SerializeField]
	private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	/// <summary>What the keyboard does: the typed text goes into the field and is submitted.</summary>
	public void Submit(string typed)
	{
		mText = typed;
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}
