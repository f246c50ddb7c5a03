/*
 * Holds the clip definitions that ObjectBoneSystem builds its named clips from.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectBoneAnimationItemList : MonoBehaviour
{
	public List<AnimationItem> itemList;
}
