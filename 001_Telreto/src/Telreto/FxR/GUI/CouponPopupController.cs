/*
 * Coupon entry popup that sends the typed code to the "input_coupon" API while a loading overlay
 * is shown.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.Util;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class CouponPopupController : PopupController
	{
		[SerializeField]
		private UIInput2 couponInput;
		
		public override void Init(EntityMetaData metadata)
		{
			base.Init(metadata);
			
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		public void OnCouponSubmit()
		{
			string coupon = couponInput.text;
			PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.CouponLoading");
			ApiManager.Instance.CallApi("input_coupon", new Hashtable() { {"coupon", coupon} },
				(Hashtable datas) =>
				{
					OnCouponSucceed();
				},
				(int code, string msg, Hashtable param) =>
				{
					ErrorHandleUtil.HandleApiError(code, msg, param);
					OnCouponFailed();
				}
			);
		}
		
		/// <summary>
		/// Success closes the overlays and the popups (tooltips excepted), this one included,
		/// before the success alert appears.
		/// </summary>
		private void OnCouponSucceed()
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			PopupUtil.ShowAlertPopupTextKey("Shop.CouponSuccessPopup");
		}
		
		/// <summary>
		/// Failure clears only the loading overlay, so the coupon popup stays open after the error
		/// handler runs.
		/// </summary>
		private void OnCouponFailed()
		{
			GUIController.Instance.CloseEntityAllOverlayPanels();
		}
	}
}
