// Stand-in for NGUI's UISprite (an atlas sprite widget): keeps the atlas and sprite name; draws
// nothing.
public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}
