/*
 * Shows the serialized opening images in an image popup on Init and starts the game when that
 * popup closes. Init subscribes to GUIController's EntityClosedEvent and OnDestroy unsubscribes.
 * Only the closing of an entity named "ImagePopupPanel" triggers the game start call.
 */
using System;
using System.Collections.Generic;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class OpeningController : ControllerBase
	{
		[SerializeField]
		List<Texture> textureList;
	
		public OpeningController() : base()
		{
		}

		public override void Init (EntityMetaData metadata)
		{
			base.Init (metadata);
			
			if (GUIController.Instance != null) {
				GUIController.Instance.EntityClosedEvent += new Action<string>(CheckDestuctionOfOpening);
			}
			
			ShowOpening();
		}

		public void ShowOpening()
		{
			// With an empty list no popup opens here.
			if(textureList.Count > 0) {
				PopupUtil.ShowImagePopup(textureList);
			}
		}

		protected override void OnDestroy()
		{
			if (GUIController.Instance != null) {
				// A new delegate for the same method and instance compares equal, so this removes
				// the handler added in Init.
				GUIController.Instance.EntityClosedEvent -= new Action<string>(CheckDestuctionOfOpening);
			}
			base.OnDestroy();
		}
		
		void CheckDestuctionOfOpening(string toCheck)
		{
			if (toCheck.Equals("ImagePopupPanel")) {
				OnProgressButtonPressed();
			}
		}
		
		public void OnProgressButtonPressed()
		{
			GamePlayController.Instance.CallGameStartApi (null, null, null);
		}
	}
}
