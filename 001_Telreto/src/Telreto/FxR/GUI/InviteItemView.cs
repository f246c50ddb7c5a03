/*
 * Shows one friend in the invite list: a message saying whether they were invited, their picture,
 * and an invite button. The button is enabled only for friends not yet invited. It is forced off
 * whenever the cached "config_ui" table contains "disable_invite", even when no friend is passed.
 */
using System.Collections;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class InviteItemView : ViewBase
	{
		[SerializeField] LazyTexture face;
		[SerializeField] UILabel2 message;
		[SerializeField] UISprite buttonSprite;
		[SerializeField] GameObject button;
		[SerializeField] Color disabled;
		[SerializeField] UILabel2 inviteLabel;

		/// <summary>
		/// Opaque white tint for the enabled button; the disabled tint comes from the serialized
		/// disabled field.
		/// </summary>
		Color enabledColor = new Color(1, 1, 1, 1);

		public override void Init()
		{
			base.Init();
			inviteLabel.text = TextManager.Instance["Invite.StableLabels.Invite"];
		}

		public void SetItemInfo(FriendModel friendModelToUse)
		{
			if (friendModelToUse != null)
			{
				if (friendModelToUse.IsInvited)
				{
					SetButtonEnable(false);
					message.text = string.Format(TextManager.Instance["Invite.Invited"], friendModelToUse.Name);
				}
				else
				{
					SetButtonEnable(true);
					message.text = string.Format(TextManager.Instance["Invite.NotInvited"], friendModelToUse.Name);
				}

				// The picture source is chosen in order: profile image URL first, then the
				// thumbnail of the friend slot's actor skin, otherwise the picture is hidden.
				if (!string.IsNullOrEmpty(friendModelToUse.ProfileImageUrl))
				{
					face.SetTexture(friendModelToUse.ProfileImageUrl);
					face.gameObject.SetActive(true);
				}
				else if (!string.IsNullOrEmpty(friendModelToUse.Slot.ActorModel.skinName))
				{
					string skinName = friendModelToUse.Slot.ActorModel.skinName;
					face.texture = ResourceManager.Instance.LoadThumbResource(skinName);
					face.gameObject.SetActive(true);
				}
				else
				{
					face.gameObject.SetActive(false);
				}
			}

			// configui 설정 여부에 따른 disable 처리
			MemoryKeyValueCache cache = ApiManager.Instance.Cache;
			// Only the presence of the "disable_invite" key is checked, not its value; because
			// this runs last, it overrides the enable set above.
			Hashtable cachedConfigui = cache["config_ui"] as Hashtable;

			if (cachedConfigui != null && cachedConfigui.ContainsKey("disable_invite"))
			{
				SetButtonEnable(false);
			}
		}

		public void SetButtonEnable(bool enable)
		{
			// Turning off the BoxCollider is what stops taps; the color change is only the visual
			// cue.
			button.GetComponent<BoxCollider>().enabled = enable;
			buttonSprite.color = enable ? enabledColor : disabled;
		}
	}
}
