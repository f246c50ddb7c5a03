/*
 * On Start, initializes the slot model's actor and weapon parts, then activates the actor at the
 * list index matching the preview type, applies the model to it and plays the named motion clip.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

public class CharacterPreview : MonoBehaviour {
	// 0 : Hero
	// 1 : Champion
	// 2 : Minion
	// 3 : Multi
	public List<SlotToActor> slotToActors;
	public SlotModel slotModelToUse;
	public enum CharacterPreviewType{
		HERO,CHAMPION,MINION,MULTI,SLIME
	};
	public CharacterPreviewType type;
	public string motionTouse = "Idel_1";

	public void Start(){
		slotModelToUse.ActorModel.Init(null);
		slotModelToUse.WeaponModel.Init(null);
		// The enum's integer value indexes slotToActors, so the list needs an entry at each index
		// in use; SLIME is index 4.
		slotToActors[(int)type].gameObject.SetActive(true);
		slotToActors[(int)type].ApplyModelInfo(slotModelToUse);
		slotToActors[(int)type].GetComponentInChildren<ObjectBoneSystem>().PlayClip(motionTouse);
	}
}
