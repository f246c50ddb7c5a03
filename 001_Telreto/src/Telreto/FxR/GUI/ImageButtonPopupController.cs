/*
 * Popup that shows a vote-success message for the "msg" team and a banner whose URL comes from the
 * API cache. "config_data" names the cached table and "image_url" names the key inside it.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class ImageButtonPopupController : PopupController
	{
		private string team;
		private string configData;
		private string imageUrl;
		private ImageButtonPopupView imageButtonPopupView;
		
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			imageButtonPopupView = view as ImageButtonPopupView;
			
			if(metaData["msg"] != null)
			{
				team = metaData["msg"] as string;
			}
			
			if(metaData["config_data"] != null)
			{
				configData = metaData["config_data"] as string;
			}
			
			if(metaData["image_url"] != null)
			{
				imageUrl = metaData["image_url"] as string;
			}
			
			SetText();
			SetGotchaBanner();
		}
			
		private void SetText()
		{
			imageButtonPopupView.SetLabel(string.Format(TextManager.Instance["WinVote.VoteSucceed"], team));
		}
		
		private void SetGotchaBanner()
		{
			var cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
			
			if(cache[configData] != null)
			{
				Hashtable temp = cache[configData] as Hashtable;
				
				// No banner is set when the key was not supplied or the table lacks it. With
				// config_data "x" and image_url "y", the URL is read from cache["x"]["y"].
				if(imageUrl != null && temp[imageUrl] != null)
				{
					string url = temp[imageUrl] as string;
					imageButtonPopupView.SetBannerImage(url);
				}
			}
		}
	}
}
