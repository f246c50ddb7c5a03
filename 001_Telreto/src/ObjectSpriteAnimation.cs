/*
 * Builds the actor's visual when resources load. It destroys the previous instance and forms a
 * resource name from the slot's skin name between preFix and postFix. It then loads that resource
 * and instantiates it as a child with the configured offset and scale and zero rotation.
 * Subclasses read currenltyUsingObject afterwards.
 */
using UnityEngine;
using Telreto.FxR;

public class ObjectSpriteAnimation : ObjectAnimation
{
	[SerializeField]
	private Transform objectToUse;

	protected Transform currenltyUsingObject;

	[SerializeField]
	private Vector3 offset = Vector3.zero;
	[SerializeField]
	private Vector3 size = Vector3.one;

	public override void LoadResource(SlotToActor slotToActor)
	{
		base.LoadResource(slotToActor);

		if (currenltyUsingObject != null)
		{
			DestroyImmediate(currenltyUsingObject.gameObject);
		}

		if (slotToActor != null)
		{
			string skinName = slotToActor.GetDictionaryString("Actor/SkinName");		
			if (skinName != null && skinName != string.Empty)
			{
				animationName = preFix + skinName + postFix;
			}
		}

		// If animationName is empty, objectToUse keeps its serialized prefab. If the load returns
		// null, nothing is instantiated and currenltyUsingObject keeps a reference to the
		// destroyed instance.
		if (animationName != string.Empty)
		{
			if (slotToActor == null)
			{
				Debug.LogWarning("Skin name is not assigned by slot model.");
			}

			objectToUse = ResourceManager.Instance.LoadStageResource(animationName);	
		}
		
		if (objectToUse != null)
		{
			currenltyUsingObject = Instantiate(objectToUse) as Transform;

			currenltyUsingObject.parent = this.transform;
			currenltyUsingObject.localPosition = offset;
			currenltyUsingObject.transform.localScale = size;

			currenltyUsingObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
		}
	}
}
