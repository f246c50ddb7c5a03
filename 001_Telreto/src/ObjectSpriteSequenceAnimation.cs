/*
 * Switches a tk2d sprite between two frames named in the inspector. LoadResource turns both names
 * into ids on the new visual, spawning shows the original frame, and StartAnimation shows the
 * changed one. LoadResource must run before StartAnimation, or changedID is still its default.
 */
using UnityEngine;

public class ObjectSpriteSequenceAnimation : ObjectSpriteAnimation
{
	[SerializeField]
	private string original = string.Empty;
	[SerializeField]
	private string changed = string.Empty;

	// Runtime use
	private int originalID;
	private int changedID;

	[SerializeField]
	protected tk2dSprite spriteToUse;
	
	public override void StartAnimation()
	{
		base.StartAnimation();
		spriteToUse.spriteId = changedID;
	}
	
	void OnSpawned()
	{
		if (spriteToUse != null)
		{
			spriteToUse.spriteId = originalID;
		}
	}

	public override void LoadResource(Telreto.FxR.SlotToActor slotToActor)
	{
		base.LoadResource(slotToActor);

		if (currenltyUsingObject != null)
		{
			spriteToUse = currenltyUsingObject.GetComponent<tk2dSprite>();			
			originalID = spriteToUse.GetSpriteIdByName(original);
			changedID = spriteToUse.GetSpriteIdByName(changed);
		}
	}
}
