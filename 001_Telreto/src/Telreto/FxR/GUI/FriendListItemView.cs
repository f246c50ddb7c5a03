/*
 * Fills one row of a friend list with a name, an avatar, last-play text and an invite state. The
 * avatar is either a texture loaded from a profile URL or a leader-skin thumbnail. SetItemType
 * chooses which group of controls is shown for the invite, list or accept menu. SetItemInfo fills
 * in the data, and SetBannerImage turns the row into a banner-only entry. Init records the invite
 * sprite's editor color, which SetInviteEnable later restores as the enabled tint.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class FriendListItemView : ViewBase
	{
		[SerializeField]
		private UILabel2 nickNameLabel;
		[SerializeField]
		private LazyTexture profileImage;
		[SerializeField]
		private UITexture leaderImage;
		[SerializeField]
		private LazyTexture inviteBannerImage;

		[SerializeField]
		private GameObject inviteGroup;
		[SerializeField]
		private GameObject inviteButton;
		[SerializeField]
		private UISprite inviteButtonSprite;
		[SerializeField]
		private UILabel2 inviteButtonLabel;
		[SerializeField]
		private UILabel2 inviteInfoLabel;

		[SerializeField]
		private GameObject gameFriendGroup;
		[SerializeField]
		private UILabel2 gameFriendInfoLabel;

		[SerializeField]
		private GameObject askGroup;
		[SerializeField]
		private UILabel2 askAcceptButtonLabel;
		[SerializeField]
		private UILabel2 askInfoLabel;

		[SerializeField]
		private Color disabledColor = Color.white;
		/// <summary>
		/// Replaced in Init by the sprite's current color. disabledColor comes from the Inspector.
		/// </summary>
		private Color enabledColor = Color.white;

		public string DisplayedNickname
		{
			get { return nickNameLabel.text; }
		}

		public override void Init()
		{
			base.Init();

			this.enabledColor = this.inviteButtonSprite.color;
			this.askAcceptButtonLabel.text = TextManager.Instance["GameFriend.StableLabels.Accpet"];
			this.inviteButtonLabel.text = TextManager.Instance["GameFriend.StableLabels.Invite"];
		}

		public void SetBannerImage(string url)
		{
			if (this.inviteBannerImage != null)
			{
				this.inviteBannerImage.SetTexture(url);
			}

			this.inviteBannerImage.gameObject.SetActive(true);
			this.profileImage.gameObject.SetActive(false);
			this.nickNameLabel.gameObject.SetActive(false);
			this.leaderImage.gameObject.SetActive(false);
			this.inviteGroup.SetActive(false);
			this.gameFriendGroup.SetActive(false);
			this.askGroup.SetActive(false);
		}

		public void SetItemInfo(FriendModel friendModelToUse)
		{
			if (friendModelToUse != null)
			{
				// With no profile URL, the row tries the leader-skin thumbnail instead. In both
				// branches the chosen image is turned on only when the friend has a name, so
				// otherwise that image keeps its earlier active state.
				if (string.IsNullOrEmpty(friendModelToUse.ProfileImageUrl))
				{
					// set leaderSkin
					if (!string.IsNullOrEmpty(friendModelToUse.LeaderSkinName))
					{
						if (!string.IsNullOrEmpty(friendModelToUse.Name))
						{
							leaderImage.mainTexture = ResourceManager.Instance.LoadThumbResource(friendModelToUse.LeaderSkinName);
							leaderImage.gameObject.SetActive(true);
						}
					}
					else
					{
						leaderImage.gameObject.SetActive(false);
					}
					
					profileImage.gameObject.SetActive(false);
				}
				else
				{
					// set profile
					this.leaderImage.gameObject.SetActive(false);
					
					if (!string.IsNullOrEmpty(friendModelToUse.Name))
					{
						this.profileImage.SetTexture(friendModelToUse.ProfileImageUrl);
						this.profileImage.gameObject.SetActive(true);
					}
				}
				
				// An empty name shows placeholder text here, but the invite strings below are
				// still formatted with the raw name.
				if (string.IsNullOrEmpty(friendModelToUse.Name))
				{
					this.nickNameLabel.text = TextManager.Instance["GameFriend.StableLabels.NoNameUser"];
				}
				else
				{
					this.nickNameLabel.text = friendModelToUse.Name;
				}
				
				if (friendModelToUse.IsInvited)
				{
					this.inviteInfoLabel.text = string.Format(TextManager.Instance["Invite.Invited"], friendModelToUse.Name);
					this.SetInviteEnable(false);
				}
				else
				{
					this.inviteInfoLabel.text = string.Format(TextManager.Instance["Invite.NotInvited"], friendModelToUse.Name);
					this.SetInviteEnable(true);
				}
			}

			// After the model data is applied, the cached UI config can force the invite off. Only
			// the presence of the "disable_invite" key matters, not its value, and the check runs
			// even when the model is null.
			Telreto.FxR.Common.MemoryKeyValueCache cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
			System.Collections.Hashtable config_ui = cache["config_ui"] as System.Collections.Hashtable;
			if (config_ui != null && config_ui.ContainsKey("disable_invite"))
			{
				SetInviteEnable(false);
			}
			// Hides any banner left over from a SetBannerImage call, so a reused row shows friend
			// content again.
			this.inviteBannerImage.gameObject.SetActive(false);
		}

		public void SetInviteEnable(bool enable)
		{
			// Turning off the BoxCollider makes the button ignore touches. The tint only shows the
			// state.
			this.inviteButton.GetComponent<BoxCollider>().enabled = enable;
			this.inviteButtonSprite.color = enable ? this.enabledColor : this.disabledColor;
		}

		public void SetLastPlayTime(System.TimeSpan pastTime)
		{
			this.gameFriendInfoLabel.text = TextManager.Instance["GameFriend.StableLabels.LastPlay"];
			// Each result starts with the LastPlay prefix. More than 30 days adds the "old" text.
			// From 1 to 30 days, for example 5 days and 3 hours, the day count is appended with
			// the day suffix. Zero days and zero hours with 20 minutes appends "20" and the minute
			// suffix.
			if (pastTime.Days > 30)
			{
				this.gameFriendInfoLabel.text += TextManager.Instance["GameFriend.StableLabels.LastPlayOld"];
			}
			else if (pastTime.Days > 0)
			{
				this.gameFriendInfoLabel.text += pastTime.Days;
				this.gameFriendInfoLabel.text += TextManager.Instance["GameFriend.StableLabels.LastPlayDay"];
			}
			else if (pastTime.Hours > 0 && pastTime.Minutes > 0)
			{
				this.gameFriendInfoLabel.text += pastTime.Hours;
				this.gameFriendInfoLabel.text += TextManager.Instance["GameFriend.StableLabels.LastPlayHour"];
			}
			else if (pastTime.Hours == 0 && pastTime.Minutes > 0)
			{
				this.gameFriendInfoLabel.text += pastTime.Minutes;
				this.gameFriendInfoLabel.text += TextManager.Instance["GameFriend.StableLabels.LastPlayMin"];
			}
			else
			{
				this.gameFriendInfoLabel.text += TextManager.Instance["GameFriend.StableLabels.LastPlayNew"];
			}
			
			// Copied so that the accept group shows the same last-play text as the list group.
			this.askInfoLabel.text = this.gameFriendInfoLabel.text;
		}

		public void SetLastPlayOld()
		{
			this.gameFriendInfoLabel.text = TextManager.Instance["GameFriend.StableLabels.LastPlay"];
			this.gameFriendInfoLabel.text += TextManager.Instance["GameFriend.StableLabels.LastPlayOld"];
			
			this.askInfoLabel.text = this.gameFriendInfoLabel.text;
		}

		public void SetItemType(FriendController.FriendMenuType type)
		{
			this.inviteBannerImage.gameObject.SetActive(false);
			this.profileImage.gameObject.SetActive(true);
			// The nickname is hidden only in the invite menu. Each of the three known menu types
			// turns on one group, and any other value turns on none.
			this.nickNameLabel.gameObject.SetActive(type != FriendController.FriendMenuType.INVITE_MENU);
			
			this.inviteGroup.SetActive(type == FriendController.FriendMenuType.INVITE_MENU);
			this.gameFriendGroup.SetActive(type == FriendController.FriendMenuType.LIST_MENU);
			this.askGroup.SetActive(type == FriendController.FriendMenuType.ACCEPT_MENU);
		}
	}
}
