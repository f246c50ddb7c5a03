/*
 * Shows one present in the message box: the sender's face and name, a message built from a
 * localised template, an award icon or thumbnail, the amount, the time left, and which buttons
 * apply. Init must run before SetItemInfo, because it builds the SpriteScaler used for award
 * icons. SetItemInfo resets the buttons, detaches from the previous present's timer and picks the
 * icon by award type. It then subscribes to the new present's timer, so SetLeft refreshes the
 * remaining time on each tick; OnDestroy clears that hook.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Telreto.FxR.GUI
{
	public class MessageItemView : ViewBase
	{
		// 資源素材の用途によって若干表示方法が変わるので
		// 表示対象物のコンポーネントに応じて用途をわけた。
		// 画像アイコン表示用のオブジェクト
		private SpriteScaler presentIcon;
		[SerializeField]
		private LazyTexture face;
		[SerializeField]
		private UILabel2 left;
		[SerializeField]
		private UILabel2 message;
		// リソース表示方法２の対象オブジェクト
		[SerializeField]
		private UISprite spriteIcon;
		[SerializeField]
		private UITexture portrait;
		[SerializeField]
		private UIAtlas mainAtlas;
		[SerializeField]
		private UILabel2 amount;

		[SerializeField]
		private UILabel2 receiveLabel;
		
		[SerializeField]
		private GameObject deleteButton;
		
		[SerializeField]
		private GameObject itemInfo;
		[SerializeField]
		private GameObject aVoteButton;
		[SerializeField]
		private GameObject bVoteButton;
		[SerializeField]
		private GameObject receiveButton;
		[SerializeField]
		private UILabel2 teamALabel;
		[SerializeField]
		private UILabel2 teamBLabel;

		/// <summary>
		/// The present currently shown; its OnTimerChanged is cleared when another present replaces
		/// it or when the view is destroyed.
		/// </summary>
		private PresentModel presentToUse;

		/// <summary>
		/// Thumbnail URL shown in the face slot for yg_win_13_ticket presents; it must be set
		/// before SetItemInfo is called for that type.
		/// </summary>
		public String WinThumNailUrl;

		private int prvDay = 0;
		private int prvHour = 0;
		private int prvMinute = -1;

		public override void Init()
		{
			base.Init();

			presentIcon = new SpriteScaler(spriteIcon, mainAtlas);
			teamALabel.text = TextManager.Instance["WinVote.TeamA"];
			teamBLabel.text = TextManager.Instance["WinVote.TeamB"];
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (presentToUse)
			{
				// Assigning null clears every handler on the model's OnTimerChanged, not just this
				// view's lambda.
				presentToUse.OnTimerChanged = null;
			}
		}
		
		public void SetItemInfo(PresentModel presentToUse)
		{
			// Starting state for a receivable item; the award switch below overrides it for text,
			// image and vote presents.
			itemInfo.SetActive(true);
			aVoteButton.SetActive(false);
			bVoteButton.SetActive(false);
			receiveButton.SetActive(true);
			deleteButton.SetActive(true);

			if (this.presentToUse)
			{
				this.presentToUse.OnTimerChanged = null;
			}

			if (presentToUse != null)
			{
				string friendName = string.Empty;
				// Only friend senders show a face and a name. If the friend is not in
				// FriendsStorage, the name stays empty and the unknown-friend text is used
				// instead.
				if (presentToUse.SenderType == PresentModel.SenderTypeEnum.Friend)
				{
					FriendModel friend = ModelManager.Instance.FriendsStorage[presentToUse.Sender];
					if (friend != null)
					{
						face.gameObject.SetActive(true);
						face.SetTexture(friend.ProfileImageUrl);
						friendName = friend.Name;
					}
					else
					{
						face.gameObject.SetActive(false);
					}
				}
				else
				{
					face.gameObject.SetActive(false);
				}
				
				// Template placeholders are {0} sender name, {1} localised item type, {2} amount,
				// and {3} hero name for Character awards or weapon name for any other type. A null
				// message falls back to the default template.
				message.text = string.Format(presentToUse.Message ?? TextManager.Instance["Message.DefaultMessage"],
				                             string.IsNullOrEmpty(friendName) ? TextManager.Instance["Message.UnknownFriend"] : friendName,
				                             TextManager.Instance["Message.ItemType." + presentToUse.AwardType.ToString()] ?? string.Empty,
				                             presentToUse.Amount.ToString() ?? string.Empty,
				                             presentToUse.AwardType == AwardTypeEnum.Character ? TextManager.Instance["Hero." + presentToUse.Item_id + ".Name"] : TextManager.Instance["Weapon." + presentToUse.Item_id + ".Name"]);

				// Amount visibility is set before the switch, and thumbnail types hide it again
				// afterwards.
				SetAmount(presentToUse);
				
				// Receivable by default, which hides the delete button; the Image, Text and vote
				// cases switch it back.
				SetReceivable(true);
				spriteIcon.enabled = true;
				portrait.gameObject.SetActive(false);


				switch (presentToUse.AwardType)
				{
				case AwardTypeEnum.Weapon:
					portrait.gameObject.SetActive(true);
					portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(WeaponModel.GetKeyImageFromID(presentToUse.Item_id));
					spriteIcon.enabled = false;
					amount.enabled = false;
					break;
				case AwardTypeEnum.Character:
					// The character thumbnail comes from the actor's SkinName entry. Without one,
					// the portrait stays hidden and the sprite icon is off as well.
					Hashtable actorInfo = ModelManager.Instance.LocalDataStorage.GetActorInfo(presentToUse.Item_id);
					
					if (actorInfo != null && actorInfo.ContainsKey("SkinName"))
					{
						portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(actorInfo["SkinName"] as string);
						portrait.gameObject.SetActive(true);
					}
					spriteIcon.enabled = false;
					amount.enabled = false;
					break;
				case AwardTypeEnum.Trophy:
					portrait.mainTexture = ResourceManager.Instance.LoadThumbResource(presentToUse.Item_id);
					portrait.gameObject.SetActive(true);
					spriteIcon.enabled = false;
					amount.enabled = false;
					break;
				case AwardTypeEnum.Cash :
				{
					presentIcon.SetSprite(ModelManager.Instance.UserDataStorage.CrystalType);
					break;
				}
				case AwardTypeEnum.Money:
				{
					presentIcon.SetSprite("common_ruby");
					break;
				}
				case AwardTypeEnum.Ap:
				{
					presentIcon.SetSprite("common_ap");
					break;
				}
				case AwardTypeEnum.Gotcha_ticket:
				{
					presentIcon.SetSprite("common_gotcha_ticket");
					break;
				}
				case AwardTypeEnum.Berserk:
				{
					presentIcon.SetSprite("shop_berserk");
					break;
				}
				case AwardTypeEnum.Revival:
				{
					presentIcon.SetSprite("shop_resurrection");
					break;
				}
				case AwardTypeEnum.Present_point:
				{
					presentIcon.SetSprite("common_present");
					break;
				}
				case AwardTypeEnum.Booster:
				{
					// Only these three booster ids set a sprite; any other id leaves the icon as
					// it was.
					if (presentToUse.Item_id.Equals("rubyplus")) {
						presentIcon.SetSprite("shop_rubyplus");
					}else if (presentToUse.Item_id.Equals("shield")) {
						presentIcon.SetSprite("shop_shield");
					}else if (presentToUse.Item_id.Equals("magnet")) {
						presentIcon.SetSprite("shop_magnet");
					}
					break;
				}
				case AwardTypeEnum.Image:
				case AwardTypeEnum.Text:
				{
					SetReceivable(false);
					break;
				}
				case AwardTypeEnum.yg_win_13_ticket:
					aVoteButton.SetActive(true);
					bVoteButton.SetActive(true);
					// SetReceivable(false) turns the delete button on, so it is turned off again
					// after that call, leaving only the two vote buttons.
					SetReceivable(false);
					receiveButton.SetActive(false);
					deleteButton.SetActive(false);
					this.face.gameObject.SetActive(true);
					this.face.SetTexture(WinThumNailUrl);
					break;
				default:
				{
					presentIcon.SetSprite();
					break;
				}
				}

				SetLeft(presentToUse);

				// The lambda captures this present, so each timer tick updates the remaining time
				// shown for it.
				this.presentToUse = presentToUse;
				presentToUse.OnTimerChanged += () =>
				{
					SetLeft(presentToUse);
				};

			}
		}
		
		private void SetAmount(PresentModel presentToUse)
		{
			this.amount.enabled = presentToUse.Amount >= 1;
			this.amount.text = string.Format("{0}", presentToUse.Amount);
		}
		
		private void SetLeft(PresentModel presentToUse)
		{
			// Adds one second and shows only the largest non-zero unit. For example, an
			// ExpireTimer of 86399.5 casts to 86399, plus 1 is 86400, giving 1 day; 59.2 becomes
			// 60, giving 1 minute.
			int remainingTime = (int)presentToUse.ExpireTimer + 1;
			int day = remainingTime / (60 * 60 * 24);
			remainingTime = remainingTime % (60 * 60 * 24);
			int hour = remainingTime / (60 * 60);
			remainingTime = remainingTime % (60 * 60);
			int minute = remainingTime / 60;
			remainingTime = remainingTime % 60;
			int second = remainingTime;

			if (day > 0)
			{
				{
					left.text = string.Format("{0}{1} {2}", day, TextManager.Instance["Common.Time.Day"], TextManager.Instance["Common.Time.Remain"]);
				}
			}
			else if (hour > 0)
			{
				{
					left.text = string.Format("{0}{1} {2}", hour, TextManager.Instance["Common.Time.Hour"], TextManager.Instance["Common.Time.Remain"]);
				}
			}
			else if (minute > 0)
			{
				{
					left.text = string.Format("{0}{1} {2}", minute, TextManager.Instance["Common.Time.Minute"], TextManager.Instance["Common.Time.Remain"]);
				}
			}
			else
			{
				{
					left.text = string.Format("{0}{1} {2}", second, TextManager.Instance["Common.Time.Second"], TextManager.Instance["Common.Time.Remain"]);
				}
			}
		}

		private void SetReceivable(bool enable)
		{
			// Receivable items hide the delete button and show the item info with the receive
			// caption. Non-receivable items show the delete button, hide the item info and use the
			// see caption.
			deleteButton.SetActive(!enable);

			if (enable)
			{
				receiveLabel.text = TextManager.Instance["Message.StableLabels.Receive"];
			}
			else
			{
				receiveLabel.text = TextManager.Instance["Message.StableLabels.See"];
			}

			itemInfo.SetActive(enable);
		}
	}
}
