// Stand-in for Easy Font's EasyFontTextMesh (a text mesh component): keeps the text, colours,
// sizes and effect settings; builds no mesh, so the measured maxDistance and maxHeight stay 0.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour
{
	public class PrivateProperties
	{
		public Font font;
	}

	public PrivateProperties _privateProperties = new PrivateProperties();

	public string Text { get; set; }
	public int FontSize { get; set; }
	public float Size { get; set; }
	public float alpha { get; set; }
	public Color FontColorTop { get; set; }
	public Color FontColorBottom { get; set; }
	public bool EnableOutline { get; set; }
	public Color OutlineColor { get; set; }
	public float OutLineWidth { get; set; }
	public bool EnableShadow { get; set; }
	public Color ShadowColor { get; set; }
	public Vector3 ShadowDistance { get; set; }
	public float maxDistance { get; private set; }
	public float maxHeight { get; private set; }

	public EasyFontTextMesh()
	{
		Text = string.Empty;
		FontSize = 16;
		Size = 16;
		alpha = 1f;
		FontColorTop = Color.white;
		FontColorBottom = Color.white;
		OutlineColor = Color.black;
		ShadowColor = Color.black;
	}
}
