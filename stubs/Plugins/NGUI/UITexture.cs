// Stand-in for NGUI's UITexture (a widget showing a whole texture): keeps the texture and its UV
// rect; draws nothing.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}
