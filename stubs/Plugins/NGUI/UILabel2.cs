// Stand-in for the game's NGUI text widget UILabel2: keeps the text, the animated text and the
// colours, and raises textChanged / animateTextChanged when they change; draws nothing.
using UnityEngine;

public class UILabel2 : UIWidget
{
	public delegate void OnTextChanged(string prev, string text);

	/// <summary>Raised with the old and new value when text changes.</summary>
	public OnTextChanged textChanged;

	/// <summary>Raised with the old and new value when animateText changes (a count-up in progress).</summary>
	public OnTextChanged animateTextChanged;

	/// <summary>Each label of a prefab has its font; the stand-in gives every label one.</summary>
	public Font font = new Font();
	public int fontSize;
	public int lineWidth;
	public Color effectColor = Color.black;

	[SerializeField]
	private string mText = "";

	private string mAnimateText;

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			string prev = mText;
			mText = value;
			if (textChanged != null) textChanged(prev, value);
		}
	}

	/// <summary>
	/// Text shown for a moment while text is animated towards its value; text itself stays.
	/// </summary>
	public string animateText
	{
		get { return mAnimateText; }
		set
		{
			if (mAnimateText == value) return;
			string prev = mAnimateText;
			mAnimateText = value;
			if (animateTextChanged != null) animateTextChanged(prev, value);
		}
	}
}
