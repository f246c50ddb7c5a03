// Stand-in for 2D Toolkit's tk2dBaseSprite (the base of its sprites): keeps the collection, sprite
// id and colour; draws nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color = Color.white;

	/// <summary>Index of the named sprite in Collection, or 0 when there is none.</summary>
	public int GetSpriteIdByName(string name)
	{
		if (Collection != null)
		{
			for (int i = 0; i < Collection.spriteDefinitions.Length; i++)
			{
				tk2dSpriteDefinition def = Collection.spriteDefinitions[i];
				if (def != null && def.name == name) return i;
			}
		}
		return 0;
	}

	public void SetSprite(string name)
	{
		spriteId = GetSpriteIdByName(name);
	}

	/// <summary>Local bounds of the drawn sprite; nothing is drawn, so they are empty.</summary>
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, Vector3.zero);
	}
}
