/*
 * Shows one mileage reward slot: Init looks up the reward at the slot's index in MileageStorage
 * and shows it with its rewarded state, playing the reward animation only on the current reward.
 * Slots past the end of the reward list are hidden.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class MileagePopupSlotController : ControllerBase
	{
		//--------------------------- public member variables ------------------------//
		//-------------------------- private member variables ------------------------//
        private MileagePopupSlotView _mileageSlotView;

        //--------------------------------- MonoBehaviour Functions ------------------------//
		public MileagePopupSlotController() {}

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

            _mileageSlotView = view as MileagePopupSlotView;

            // Works like an is check: any other metadata type leaves the slot as it was.
            if(typeof(MileagePopupSlotEntityMetaData).IsAssignableFrom(metaData.GetType()))
            {
                MileagePopupSlotEntityMetaData mileageMetadata = 
                    (MileagePopupSlotEntityMetaData)metaData;

                int slotIndex = mileageMetadata.SlotIndex;

                List<MileageStorage.GotchaMileageReward> mileageList =
                                    ModelManager.Instance.MileageStorage.mileageRewardList;

                // Example: with 5 rewards and 6 slots, indexes 0 to 4 are shown and the slot with
                // index 5 is deactivated.
                if(slotIndex < mileageList.Count)
                {
                    bool isRewarded = ModelManager.Instance.MileageStorage.IsRewarded(slotIndex);
                    
                    bool isPlayRewardAnim = mileageMetadata.IsPlayRewardAnimation;
                    
                    // The popup-wide flag is narrowed per slot: even when the popup asks for
                    // animation, only the slot that IsCurrentReward reports plays it. The
                    // completion callback is still passed to every shown slot.
                    isPlayRewardAnim &=
                                ModelManager.Instance.MileageStorage.IsCurrentReward(slotIndex);

                    _mileageSlotView.gameObject.SetActive(true);
                    _mileageSlotView.SetMileageReward(slotIndex, mileageList[slotIndex]);
                    _mileageSlotView.SetRewarded(isRewarded,
                                                isPlayRewardAnim,
                                                mileageMetadata.OnCompleteStotAnimtion);
                }
                else 
                {
                    _mileageSlotView.gameObject.SetActive(false);
                }
            }
		} 

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		//---------------------------------- Event Listeners ------------------------------//
	}
}
