/*
 * Typed accessors over the string-keyed store of PopupEntityMetaData. They carry the hero, weapon,
 * draw result, world award, callbacks and display options into GotchaPopupController and
 * GotchaPreviewPanelController. Each property reads and writes one key, and the reference-type
 * getters use as, so an entry of another type reads as null.
 */
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class GotchaPopupEntityMetaData : PopupEntityMetaData
	{
		public GotchaPopupEntityMetaData()
		{
			// Seeds gotcha_type so a popup built without it still has a string;
			// GotchaPopupController builds event names from it.
			this["gotcha_type"] = GotchaPopupType.INFO.ToString();
		}

		public string Type
		{
			get{return this["type"] as string;}
			set{this["type"] = value;}
		}

		public string Popup
		{
			get{return this["popup"] as string;}
			set{this["popup"] = value;}
		}

		public GotchaModel Gotcha
		{
			get{return this["gotcha"] as GotchaModel;}
			set{this["gotcha"] = value;}
		}
		
		/// <summary>
		/// Stored under "slot" and "weapon", the raw keys GotchaPreviewPanelController reads
		/// directly.
		/// </summary>
		public SlotModel Slot
		{
			get{return this["slot"] as SlotModel;}
			set{this["slot"] = value;}
		}

		public WeaponModel Weapon
		{
			get{return this["weapon"] as WeaponModel;}
			set{this["weapon"] = value;}
		}

		public string GotchaType
		{
			get{return this["gotcha_type"] as string;}
			set{this["gotcha_type"] = value;}
		}

		public WorldAwardModel World
		{
			get{return this["world_award"] as WorldAwardModel;}
			set{this["world_award"] = value;}
		}

		public Action<string> RequestGotcha
		{
			get{return this["gotcha_action"] as Action<string>;}
			set{this["gotcha_action"] = value;}
		}

		public Action ActionInWorld
		{
			get{return this["world_action"] as Action;}
			set{this["world_action"] = value;}
		}

		public Action Retrain
		{
			get{return this["retrain"] as Action;}
			set{this["retrain"] = value;}
		}

		public string CloseType
		{
			get{ return this["close_type"] as string;}
			set{ this["close_type"] = value;}
		}

		public float ExpGaugeValue
		{
			// The getter unboxes with a cast, so the stored value must be a boxed float; a null
			// entry throws instead of reading as zero.
			get{ return (float)this["exp_gauge_value"] ;}
			set{ this["exp_gauge_value"] = value;}
		}

		public string SuccessGrade
		{
			get{ return this["success_grade"] as string; }
			set{ this["success_grade"] = value;}
		}

		/// <summary>
		/// GotchaPopupController plays a sound effect by this name whenever it is non-empty.
		/// </summary>
		public string VocieName
		{
			get{return this["voice_name"] as string; }
			set{this["voice_name"] = value;}
		}
	}
}
