// Stand-in for 2D Toolkit's tk2dFilledSprite (a partly filled sprite, used as a gauge): keeps the
// fill amount; draws nothing.
public class tk2dFilledSprite : tk2dBaseSprite
{
	public float fillAmount = 1f;
}
