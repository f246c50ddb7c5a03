/*
 * Drives the main screen's display: per-slot hero names, rank icons, shadows and boards, the
 * message, quest, friend and hot-deal badges, the crown, global and party-preset buttons, and a
 * fever banner. Init fills fixed texts and hooks SetBadgeInfo, SetHotDealBadge and
 * SetFeverBannerIcon to storage and fever-manager events. It also runs the badge and fever setup
 * once, and OnDestroy removes those handlers. The per-slot setters take a slot index and skip
 * indexes past the end of a list or null entries, while the crown setters index their lists
 * directly. Badge animations come from TelretoTween components on the badge objects, fetched in
 * Init before any badge method uses them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class MainView : ViewBase
	{
		[SerializeField] List<UILabel2> nameList;
		
		/// <summary>
		/// Slot positions exposed read-only through HeroPosition; nothing in this class reads them.
		/// </summary>
		[SerializeField] List<Vector3> heroPosition;
		
		[SerializeField] List<UISprite> rankList;
		
		[SerializeField]
		private SwapHero swapHero;
		
		[SerializeField]
		private UILabel2 messageBadgeLabel;
		
		[SerializeField]
		private UILabel2 questBadgeLabel;
		
		[SerializeField]
		private UILabel2 friendBadgeLabel;
		
		[SerializeField]
		private GameObject globalButton;
		
		[SerializeField]
		private GameObject partyPresetButton;
		
		[SerializeField] public GameObject messageBadge;
		[SerializeField] public GameObject questBadge;
		[SerializeField] public GameObject friendBadge;
		[SerializeField] public GameObject hotdealBadge;

		[SerializeField] List<UISprite> shadow;
		[SerializeField] List<GameObject> board;
		[SerializeField] List<UILabel2> labelBoard;
		[SerializeField]
		private StableLabels stableLabels;
		/// <summary>
		/// Created by SetFeverBannerIcon the first time a banner is shown and reused afterwards;
		/// null until then.
		/// </summary>
		private FeverLongBannerView feverLongBanner;
		/// <summary>
		/// Set only in Init: true when a fever is active then and its banner has not been opened.
		/// It defaults to false, so SetFeverBannerIcon shows nothing for a fever that was not
		/// active at Init.
		/// </summary>
		private bool feverBannerCanShow;
		
		/// <summary>
		/// Taken from the badge objects in Init; BadgeTweenSwitch and SetHotDealBadge reset or
		/// restart them.
		/// </summary>
		private TelretoTween tweenerMessageBadge;
		private TelretoTween tweenerQuestBadge;
		private TelretoTween tweenerFriendBadge;
		private TelretoTween tweenerHotDealBadge;
		
		/// <summary>
		/// Indexed by position in SetCrownButtonOnEnabled and SetCrownButtonOffEnabled, with no
		/// range check.
		/// </summary>
		[SerializeField] List<GameObject> CrownButtonOn;
		[SerializeField] List<GameObject> CrownButtonOff;

		// Getter, Setter

		public List<Vector3> HeroPosition { get { return heroPosition; } }

		// Override
		//////////////////////////////////////////////////////////////////////
		public override void Init()
		{
			// Every board label starts with the empty-slot text; a null or empty list is skipped.
			if (labelBoard != null && labelBoard.Count > 0)
			{
				for (int i = 0; i < labelBoard.Count; i++)
				{
					if (labelBoard[i] != null)
					{
						labelBoard[i].text = TextManager.Instance["Main.StableLabels.EmptySlot"];
					}
				}
			}
			
			// Keeps the badge counts current whenever presents change; removed again in OnDestroy.
			if (ModelManager.Instance.PresentStorage != null)
				ModelManager.Instance.PresentStorage.PresentListChanged += SetBadgeInfo;
			
			stableLabels.SetStableLabels();
			
			// The quest badge animates only when more quests are completable than the stored
			// previous count. For example, previous 2 and current 3 gives true, while 3 and 3
			// gives false.
			if (ModelManager.Instance.SettingStorage.PrevQuestBoxCount < ModelManager.Instance.QuestStorage.CheckSucceedQuestCount)
			{
				ModelManager.Instance.SettingStorage.questBoxAni = true;
			}
			else
			{
				ModelManager.Instance.SettingStorage.questBoxAni = false;
			}
			
			// These lookups must come before SetBadgeInfo and BadgeTweenSwitch, because
			// BadgeTweenSwitch uses the tweeners without a null check.
			tweenerMessageBadge = this.messageBadge.GetComponent<TelretoTween>();
			tweenerQuestBadge = this.questBadge.GetComponent<TelretoTween>();
		    tweenerFriendBadge = this.friendBadge.GetComponent<TelretoTween>();
			tweenerHotDealBadge = this.hotdealBadge.GetComponent<TelretoTween>();
			SetBadgeInfo();
			BadgeTweenSwitch();
			
			if (ModelManager.Instance.HotDealStorage != null)
				ModelManager.Instance.HotDealStorage.OnUpdateModifyDate += SetHotDealBadge;
			
			if (FeverManager.Instance.IsFeverActive)
			{
				feverBannerCanShow = !FeverManager.Instance.IsAlreadyOpened(FeverManager.Instance.CurrentFeverData.Id);
			}
			SetFeverBannerIcon();
			// From here on, every fever state change re-runs the banner logic, which hides the
			// banner once the fever ends.
			FeverManager.Instance.FeverStateChange += SetFeverBannerIcon;
			
		}
		//--------------------------------------------------

		public void SetName(int i, string text)
		{
			// Shows the label first, so a slot hidden by SetName(i, false) becomes visible again
			// when it is given text.
			SetName(i, true);
			if (i < nameList.Count && nameList[i] != null)
			{
				nameList[i].text = text;
			}
		}
		//-------------------------------------------------
		
		public void SetName(int i, bool enable)
		{
			if (i < nameList.Count && nameList[i] != null)
			{
				nameList[i].gameObject.SetActive(enable);
			}
		}
		//-------------------------------------------------
		
		public void SetShadow(int i, bool enable)
		{
			if (i < shadow.Count && shadow[i] != null)
			{
				shadow[i].gameObject.SetActive(enable);
			}
		}
		//-------------------------------------------------
		
		public void SetBoard(int i, bool enable)
		{
			if (i < board.Count && board[i] != null)
			{
				board[i].gameObject.SetActive(enable);
			}
		}
		//-------------------------------------------------
		
		public void SetRank(int i, string rank)
		{	
			// Shows the icon, then takes its sprite name and the name label's font colour from the
			// rank storage. Both lists must hold index i for either value to change.
			RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;
			SetRank(i, true);
			if (i < rankList.Count && i < nameList.Count && rankList[i] != null && nameList[i] != null)
			{
				rankList[i].spriteName = rankStorage.GetIconName(rank);
				nameList[i].color = rankStorage.GetFontColor(rank);
			}
		}
		//-------------------------------------------------
		
		public void SetRank(int i, bool enable)
		{
			if (i < rankList.Count && rankList[i] != null)
			{
				rankList[i].gameObject.SetActive(enable);
			}
		}
		//-------------------------------------------------

		public void Swap(int clickedButton)
		{
			swapHero.Swap(clickedButton);
		}
		//--------------------------------------------------

		public void SetCrownButtonOnEnabled(int pos, bool isEnabled)
		{
			// pos must be a valid index into CrownButtonOn; the List indexer throws
			// ArgumentOutOfRangeException otherwise.
			CrownButtonOn[pos].SetActive(isEnabled);
		}
		//-------------------------------------------------

		public void SetCrownButtonOffEnabled(int pos, bool isEnabled)
		{
			CrownButtonOff[pos].SetActive(isEnabled);
		}
		//-------------------------------------------------

		public void SetGlobalButtonEnabled(bool isEnabled)
		{
			globalButton.SetActive(isEnabled);
		}
		//--------------------------------------------------

		public void SetPartyPresetButtonEnabled(bool isEnabled)
		{
			partyPresetButton.SetActive(isEnabled);
		}
		//--------------------------------------------------

		// Private Class
		//////////////////////////////////////////////////////////////////////
		[Serializable]
		private class StableLabels
		{
			[SerializeField]
			private UILabel2 questLabel;
			
			[SerializeField]
			private UILabel2 messageBoxLabel;
			
			[SerializeField]
			private UILabel2 friendManageLabel;
			
			[SerializeField]
			private UILabel2 globalRankingHelpLabel;
			
			[SerializeField]
			private UILabel2 hotdealNameLabel;
			
			[SerializeField]
			private UILabel2 partyNameLabel;
			
			[SerializeField]
			private List<UILabel2> actorLabel;
			
			[SerializeField]
			private List<UILabel2> weaponLabel;

			[SerializeField]
			private List<UILabel2> emptyBoardLabel;
			
			/// <summary>
			/// Fills fixed captions from TextManager during Init. Every label field must be
			/// assigned, and each of the three lists needs at least three entries, or the loop
			/// throws.
			/// </summary>
			public void SetStableLabels()
			{
				questLabel.text = TextManager.Instance["Main.StableLabels.Quest"];
				messageBoxLabel.text = TextManager.Instance["Main.StableLabels.MessageBox"];
				friendManageLabel.text = TextManager.Instance["Main.StableLabels.FriendManage"];
				globalRankingHelpLabel.text = TextManager.Instance["Main.StableLabels.GlobalRankingHelp"];
				hotdealNameLabel.text = TextManager.Instance["Hotdeal.PopupButtonTitle"];
				partyNameLabel.text = TextManager.Instance["GamePlay.StableLabels.PartyInfo.Title"];
				for (int i = 0; i < 3; ++i)
				{
					actorLabel[i].text = TextManager.Instance["Main.StableLabels.ActorLabel"];
					weaponLabel[i].text = TextManager.Instance["Main.StableLabels.WeaponLabel"];
					emptyBoardLabel[i].text = TextManager.Instance["Main.StableLabels.EmptyBoard"];
				}
			}
		}

		[Serializable]
		private class SwapHero
		{
			/// <summary>
			/// Tween settings set in the inspector and passed unchanged to both the hero panel swap
			/// and the shadow swap.
			/// </summary>
			[SerializeField]
			private float duration = 1f;
			
			[SerializeField]
			private float delay;
			
			[SerializeField]
			private int loop = 1;
			
			[SerializeField]
			private Holoville.HOTween.LoopType loopType;
			
			[SerializeField]
			private Holoville.HOTween.EaseType easeType;

			public void Swap(int clickedButton)
			{
				GUIController.Instance.ActorWeaponPanel.SwapHero(clickedButton, duration, delay, loop, loopType, easeType);
			}
			//-------------------------------------------------
			
			public void ShadowSwap(Transform a, Transform b)
			{
				TelretoSwap.Swap(a, b, duration, delay, loop, loopType, easeType);
			}
		}

		public void SetFeverBannerIcon()
		{
			// With no active fever, any existing banner is hidden but kept for reuse, and nothing
			// is created.
			if (!FeverManager.Instance.IsFeverActive)
			{
				if (feverLongBanner != null)
				{
					feverLongBanner.HideBanner(null);
				}
				return;
			}
			if (!feverBannerCanShow)
			{
				return;
			}
			if (feverLongBanner == null)
			{
				GameObject template = ResourceManager.Instance.LoadGUIResource("OutGame/Page/Main/FeverLongBanner").gameObject;
				if (template == null)
				{
					return;
				}
				
				template = UnityEngine.Object.Instantiate(template) as GameObject;
				feverLongBanner = template.GetComponent<FeverLongBannerView>();
				feverLongBanner.transform.parent = this.transform;
				feverLongBanner.transform.localScale = new Vector3(1f, 1f, 1f);
				// Vector3.forward * -250 is (0, 0, -250): centred on this view in x and y, and 250
				// units toward negative z in its local space.
				feverLongBanner.transform.localPosition = Vector3.forward * -250.0f;
			}
			// Runs on every call that gets this far, so each fever state change re-initialises the
			// existing banner with empty metadata.
			feverLongBanner.GetComponent<ControllerBase>().Init(new EntityMetaData());
		}
		
		public void SetHotDealBadge()
		{
			HotDealStorage hotDealStorage = ModelManager.Instance.HotDealStorage;
			bool existsHotdealPackages = false;
			bool onceHotDealOpenCheck  = false;
			if (hotDealStorage != null)
			{
				if (hotDealStorage.HotDealPackages.Count != 0)
				{
					existsHotdealPackages = true;
				}
				if (hotDealStorage.IsPackageModify())
				{
					onceHotDealOpenCheck = true;
				}
			}
			
			if (hotdealBadge != null)
				hotdealBadge.SetActive(existsHotdealPackages);
			
			if (tweenerHotDealBadge != null)
			{
				// The tween is reset on every call and restarted only when the storage reports a
				// package change, so the badge can be visible but still.
				tweenerHotDealBadge.KillHotweenAndReset();
				if (onceHotDealOpenCheck)
					tweenerHotDealBadge.OnCall("HotDealBadge");
			}
		}
		
		/// <summary>
		/// Tweenメニュー設定
		/// </summary>
		private void BadgeTweenSwitch()
		{
			// Each tween is reset before it is started again, so repeated calls never run the same
			// badge animation twice at once; a false flag leaves it reset.
			if (ModelManager.Instance.SettingStorage.messageBoxAni)
			{
				tweenerMessageBadge.KillHotweenAndReset();
				tweenerMessageBadge.OnCall("MessageBadge");
			}
			else
			{
				tweenerMessageBadge.KillHotweenAndReset();
			}


			if (ModelManager.Instance.SettingStorage.questBoxAni)
			{
				tweenerQuestBadge.KillHotweenAndReset();
				tweenerQuestBadge.OnCall("QuestBadge");
			}
			else
			{
				tweenerQuestBadge.KillHotweenAndReset();
			}

		}
		
		/// <summary>
		/// Each badge shows its count as text and is hidden when the count is zero; for example,
		/// three presents make the message badge read 3. Runs from Init and on every present list
		/// change.
		/// </summary>
		private void SetBadgeInfo()
		{
			// プレゼント数の表示
			if (ModelManager.Instance.PresentStorage != null && ModelManager.Instance.PresentStorage.Present_count != 0) {
				this.messageBadgeLabel.text = ModelManager.Instance.PresentStorage.Present_count.ToString();
				this.messageBadge.gameObject.SetActive(true);
			} else {
				this.messageBadge.gameObject.SetActive(false);
			}

			// 挑戦可能クエスト数の表示
			if (ModelManager.Instance.QuestStorage.CheckSucceedQuestCount != 0) {
				this.questBadgeLabel.text = ModelManager.Instance.QuestStorage.CheckSucceedQuestCount.ToString();
				this.questBadge.gameObject.SetActive(true);
			} else {
				this.questBadge.gameObject.SetActive(false);
			}

			// API申請回数の表示
			var askedCount = ModelManager.Instance.FriendsStorage.AskFriendIds.Count;
			if (askedCount != 0) {
				this.friendBadgeLabel.text = askedCount.ToString();
				this.friendBadge.gameObject.SetActive(true);
			} else {
				this.friendBadge.gameObject.SetActive(false);
			}

		}
		
		protected override void OnDestroy()
		{
			// Removes the handlers added in Init, so the storages and fever manager stop calling
			// into this destroyed view; base.OnDestroy runs last.
			ModelManager modelManager = ModelManager.Instance;
			if (modelManager != null)
			{
				if (modelManager.PresentStorage != null)
					modelManager.PresentStorage.PresentListChanged -= SetBadgeInfo;
				
				if (ModelManager.Instance.HotDealStorage != null)
					ModelManager.Instance.HotDealStorage.OnUpdateModifyDate -= SetHotDealBadge;
			}
			
			FeverManager.Instance.FeverStateChange -= SetFeverBannerIcon;
			
			base.OnDestroy();
		}
	}
}
