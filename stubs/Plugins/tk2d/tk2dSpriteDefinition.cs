// Stand-in for 2D Toolkit's tk2dSpriteDefinition (one sprite of a collection): keeps its name and
// texture UVs.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	public Vector2[] uvs = new Vector2[0];
}
