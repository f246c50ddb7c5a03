// Stand-in for 2D Toolkit's tk2dSprite (a plain sprite): a tk2dBaseSprite; draws nothing.
public class tk2dSprite : tk2dBaseSprite
{
}
