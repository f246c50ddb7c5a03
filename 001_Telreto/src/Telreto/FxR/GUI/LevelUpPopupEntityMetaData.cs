/*
 * Typed accessors for the level-up popup: the new adventure level, a current and a previous value
 * for each boost and mode flag, and the list of rewarded items.
 */
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class LevelUpPopupEntityMetaData : PopupEntityMetaData 
	{
		//------------------------------ Public Properties --------------------------//
		public int AdventureLevel
		{
			get { return (int)this["adventure_level"]; }
			set { this["adventure_level"] = value; }	
		}

    /// <summary>
    /// Each Cur/Prev pair is kept under two independent keys, for example score_boost_value and
    /// prev_score_boost_value, so setting one does not set the other.
    /// </summary>
    public float CurScoreBoostValue {
        get { return (float)this["score_boost_value"]; }
        set { this["score_boost_value"] = value; }
    }

    public float PrevScoreBoostValue {
        get { return (float)this["prev_score_boost_value"]; }
        set { this["prev_score_boost_value"] = value; }
    }

    /// <summary>
    /// Like the other value-type getters, these unbox directly; a float stored under
    /// berserk_slot_add, say, throws InvalidCastException instead of converting.
    /// </summary>
    public int CurBerserkSlotAdd {
        get { return (int)this["berserk_slot_add"]; }
        set { this["berserk_slot_add"] = value; }
    }

    public int PrevBerserkSlotAdd {
        get { return (int)this["prev_berserk_slot_add"]; }
        set { this["prev_berserk_slot_add"] = value; }
    }

    public int CurDamageBoost {
        get { return (int)this["damage_boost"]; }
        set { this["damage_boost"] = value; }
    }

    public int PrevDamageBoost {
        get { return (int)this["prev_damage_boost"]; }
        set { this["prev_damage_boost"] = value; }
    }

    public bool CurStoryResurrect {
        get { return (bool)this["active_story_resurrect"]; }
        set { this["active_story_resurrect"] = value; }
    }

    public bool PrevStoryResurrect {
        get { return (bool)this["prev_active_story_resurrect"]; }
        set { this["prev_active_story_resurrect"] = value; }
    }

    public bool CurBlitzModeOpen {
        get { return (bool)this["blitz_mode_open"]; }
        set { this["blitz_mode_open"] = value; }
    }

    public bool PrevBlitzModeOpen {
        get { return (bool)this["prev_blitz_mode_open"]; }
        set { this["prev_blitz_mode_open"] = value; }
    }

    public bool CurHellModeOpen {
        get { return (bool)this["hell_mode_open"]; }
        set { this["hell_mode_open"] = value; }
    }

    public bool PrevHellModeOpen {
        get { return (bool)this["prev_hell_mode_open"]; }
        set { this["prev_hell_mode_open"] = value; }
    }
		/// <summary>
		/// Each rewarded item is expected to be a Hashtable with skin_name and an int amount,
		/// matching how LevelUpPopupController reads it.
		/// </summary>
		public ArrayList RewardedItems
		{
			get { return this["rewarded_items"] as ArrayList; }
			set { this["rewarded_items"] = value; }	
		}
	}
}
