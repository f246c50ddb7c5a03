// Stand-in for NGUI's UIAtlas (a sprite sheet): keeps the list of sprite names and rects; holds no
// texture.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name;
		/// <summary>Inner rect of the sprite in atlas pixels.</summary>
		public Rect inner;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary>The sprite of that name, or null.</summary>
	public Sprite GetSprite(string name)
	{
		foreach (Sprite sprite in spriteList)
		{
			if (sprite.name == name) return sprite;
		}
		return null;
	}
}
