/*
 * Per-slot settings that MileagePopupController builds for each mileage slot: its index, whether
 * to play the reward animation, and a callback for when the animation completes.
 */
using System;

namespace Telreto.FxR.GUI
{
	public class MileagePopupSlotEntityMetaData : EntityMetaData 
	{
		//------------------------------ Public Properties --------------------------//
		public int SlotIndex
		{
			get { return (int)this["slot_index"]; }
			set { this["slot_index"] = value; }	
		}

        public bool IsPlayRewardAnimation
        {
            get { return (bool)this["play_animation"]; }
            set { this["play_animation"] = value; }	
        }

        public Action OnCompleteStotAnimtion
        {
            get { return this["on_complete_animation"] as Action; }
            set { this["on_complete_animation"] = value; }	
        }
	}
}
