/*
 * Makes a barrier ignore every hit, with no hooks, knockback or damage, while isUnbreakable is
 * set; otherwise it uses the base hit handling. CanBreakableOptionLevel exposes
 * breakableBarrierOptionLevel read-only.
 */
using System.Collections.Generic;

using UnityEngine;

using Telreto.FxR;

public class ObjectBarrierInteractive : ObjectActorInteractive
{
	public bool isUnbreakable;

    [SerializeField]
    int breakableBarrierOptionLevel = 1;

	public int CanBreakableOptionLevel
	{
		get
		{
			return breakableBarrierOptionLevel;
		}
	}
	
    public override void OnAttacked(float damage, bool isCritical, List<string> strongerAgainst, List<NameIntPair> bonusWhenKilled, Vector2 knockBackDegree)
	{
		if(isUnbreakable == true)
			return;

        base.OnAttacked(damage, isCritical, strongerAgainst, bonusWhenKilled, knockBackDegree);
	}
}
