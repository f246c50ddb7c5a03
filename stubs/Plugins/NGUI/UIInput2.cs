// Stand-in for the game's NGUI text field UIInput2: keeps the text that is typed into it. No keyboard.
using UnityEngine;

public class UIInput2 : MonoBehaviour
{
	[SerializeField]
	private string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}
