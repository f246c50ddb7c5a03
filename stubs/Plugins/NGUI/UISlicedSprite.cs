// Stand-in for NGUI's UISlicedSprite (a nine-sliced sprite widget): a UISprite; draws nothing.
public class UISlicedSprite : UISprite
{
}
