/*
 * Shows the number of invites through a localized format string and loads a banner image from a
 * URL into a LazyTexture.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class InviteView : ViewBase
	{
		[SerializeField] UILabel2 inviteNum;
		[SerializeField] LazyTexture inviteBanner;
		
		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetInviteNum(int number)
		{
			inviteNum.text = string.Format(TextManager.Instance["Invite.InviteNum"], number.ToString());
		}

		public void SetBannerImage(string url)
		{
			inviteBanner.SetTexture(url);
		}
	}
}
