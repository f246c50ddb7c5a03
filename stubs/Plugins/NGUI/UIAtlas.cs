// Stand-in for NGUI's UIAtlas (a sprite sheet): the atlas art is not shipped, so every sprite name
// answers a blank placeholder sprite of that name with an empty rect; holds no texture.
using System;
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

	public Sprite GetSprite(string name)
	{
		return new Sprite { name = name };
	}
}
