/*
 * Vote popup for one team. The team name comes from "msg" and the banner URL from the cached
 * "config_special_vote" table. The vote button passes the team to the "okay_action_type_string"
 * callback.
 */
using System;
using System.Collections;
using Telreto.FxR.Common;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
	public class EventVoteController : PopupController
	{
		private EventVoteView eventVoteView;
		private Action<string> okayAction;

		private string team;

		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			eventVoteView = view as EventVoteView;
			
			if(metaData["msg"] != null)
			{
				team = metaData["msg"] as string;
			}

			if(metaData["okay_action_type_string"] != null)
			{
				okayAction = metaData["okay_action_type_string"] as Action<string>;
			}
			
			SetGotchaBanner();
			SetText();
		}
		
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		private void SetText()
		{
			// Needs team set from "msg"; it appears upper-cased in the localized prompt.
			eventVoteView.SetLabel(string.Format(TextManager.Instance["WinVote.Select"], team.ToUpper()));
		}
		
		private void SetGotchaBanner()
		{
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			
			if(cache["config_special_vote"] != null)
			{
				Hashtable temp = cache["config_special_vote"] as Hashtable;
				
				// The key is the prefix plus the raw team name, so team "blue" looks up
				// "special_vote_url_teamblue".
				string banner_url = "special_vote_url_team";
				banner_url += team;
				if(temp[banner_url] != null)
				{
					string url = temp[banner_url] as string;
					eventVoteView.SetBannerImage(url);
				}
			}
		}
		
		private void OnVoteButtonPressed()
		{
			// Requires the callback supplied in metadata.
			okayAction(team);
		}
	}
}
