// Stand-in for 2D Toolkit's tk2dSpriteCollectionData (a sprite sheet): keeps the sprite definitions
// and textures.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Texture[] textures = new Texture[0];
}
