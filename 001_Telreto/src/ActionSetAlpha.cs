/*
 * Sets each tk2dSprite under targetVisual to white with alphaToSet as its alpha, replacing any
 * tint.
 */
using UnityEngine;

public class ActionSetAlpha : ActionBase 
{
	[SerializeField]
	private float alphaToSet;
	[SerializeField]
	private GameObject targetVisual;
	
	protected override void ProcessApplying()
	{
		tk2dSprite[] sprites = targetVisual.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite sprite in sprites)
		{
			sprite.color = new Color(1, 1, 1, alphaToSet);
		}
	}
}
