/*
 * Event notice popup. Init stores an optional "okay_action" callback and loads a banner whose URL
 * is read from the cached "config_special_vote" table under "special_vote_url_noty". Closing
 * clears the vote item flag, closes popups except tooltips, then runs the callback.
 */
using System;
using System.Collections;
using Telreto.FxR.Common;
using Telreto.FxR.Api;
namespace Telreto.FxR.GUI
{
	public class EventNotyController : PopupController
	{
		private EventNotyView eventNotyView;

		private Action FromMainController;
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			if(metaData["okay_action"] != null)
			{
				FromMainController = metaData["okay_action"] as Action;
			}

			eventNotyView = view as EventNotyView;

			SetGotchaBanner();
		}

		public void OnCloseButton()
		{
			ModelManager.Instance.PresentStorage.VoteItem = false;
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if(FromMainController != null)
			{
				FromMainController();
			}
		}

		private void SetGotchaBanner()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			
			// No banner is set when the config table or its URL entry is missing from the cache.
			if(cache["config_special_vote"] != null)
			{
				Hashtable temp = cache["config_special_vote"] as Hashtable;
				
				if(temp["special_vote_url_noty"] != null)
				{
					string url = temp["special_vote_url_noty"] as string;
					eventNotyView.SetBannerImage(url);
				}
			}
		}
	}
}
