/*
 * Sets up the mileage popup: Init reads optional flags and a completion callback from its
 * metadata, may start the firework effect, and then initialises every slot controller with its
 * position and the shared animation settings.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class MileagePopupController : PopupController
	{
		//------------------------------- Serialize Fields -----------------------//
		[SerializeField]private List<MileagePopupSlotController> slotCtrlList;
		//--------------------------------- MonoBehaviour Functions ------------------------//
		public MileagePopupController() {}

		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);

			// Each optional key is checked for null first, so a missing entry keeps the default of
			// false or no callback.
			bool isShowRewardAnimation = false;
			if(metadata["isShowRewardAnimation"] != null)
			{
				isShowRewardAnimation = (bool)metadata["isShowRewardAnimation"];
			}

			System.Action onCompleteRewardAnimation = null;
			if(metadata["onCompleteRewardAnimation"] != null)
			{
				onCompleteRewardAnimation = metadata["onCompleteRewardAnimation"] as System.Action;
			}

			if(metadata["isShowFirework"] != null && (bool)metadata["isShowFirework"])
			{
				MileagePopupView mileageView = view.GetComponent<MileagePopupView>();
				mileageView.PlayFirework();
			}
			
			var i = 0;
			// Slots are numbered by their order in the serialized list, starting at 0. Each slot
			// gets the same animation flag and callback, and MileagePopupSlotController decides
			// which slot actually animates.
			foreach(MileagePopupSlotController item in slotCtrlList)
			{
				MileagePopupSlotEntityMetaData slotData = new MileagePopupSlotEntityMetaData()
				{
					SlotIndex = i,
					IsPlayRewardAnimation = isShowRewardAnimation,
					OnCompleteStotAnimtion = onCompleteRewardAnimation
				};
				item.Init(slotData);
				++i;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		//---------------------------------- Event Listeners ------------------------------//

		//------------------------------ Private Functions ----------------------------//

		//############################# Public Functions ##############################//
		//****************************** Property ********************************

		//****************************** Event Listener ********************************
		
		//****************************** Delegate ********************************
		
		//****************************** Coroutine ********************************
	}
}
