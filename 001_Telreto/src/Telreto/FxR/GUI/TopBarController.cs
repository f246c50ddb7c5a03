/*
 * Keeps the top bar view in step with the model storages: money, inventory counts, AP, league
 * grade, ranking and adventure level. It also opens shop and level-info popups from the bar's
 * buttons. Init subscribes one handler per storage event, then calls each handler once, so the bar
 * shows current values without waiting for a change. OnDestroy removes the same handlers and
 * checks each storage for null first. Every handler reads straight from ModelManager storages and
 * pushes the values to the TopBarView that Init gets from the base view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class TopBarController : LocaleController
	{
		/// <summary>
		/// The entity paths for which the bar shows inventory counts instead of the AP timer. An
		/// opened path must match an entry exactly.
		/// </summary>
		[SerializeField] private List<string> inventoryUsePath = new List<string>();

		private TopBarView topBarView;

		public override void Init (EntityMetaData metaData)
		{
			base.Init (metaData);
			// The view must be a TopBarView. The as cast gives null otherwise, and every handler
			// dereferences topBarView.
			this.topBarView = this.view as TopBarView;

			GUIController.Instance.EntityPageOpenedEvent += new System.Action<string>(OnEntityNameChanged);
			ModelManager.Instance.AdventureLevelStorage.LevelChanged += new System.Action(OnLevelChanged);
			ModelManager.Instance.UserDataStorage.UserDataChangedEvent += OnMoneyRetrieved;
			ModelManager.Instance.InventoryStorage.InventoryChanged += OnChangedInventory;
			ModelManager.Instance.ApModel.ApChanged += OnApModelChanged;
			// Grade and subgrade changes both go to OnGradeChanged, because the shown plate
			// depends on both values.
			ModelManager.Instance.GlobalRankingStorage.GradeChanged += new System.Action(OnGradeChanged);
			ModelManager.Instance.GlobalRankingStorage.SubgradeChanged += new System.Action(OnGradeChanged);
			ModelManager.Instance.GlobalRankingStorage.GlobalRankingChanged += new System.Action(OnRankingChanged);
			this.OnMoneyRetrieved();
			this.OnChangedInventory();
			this.OnApModelChanged();
			// An empty path shows the timer and hides inventory, unless inventoryUsePath holds an
			// empty string.
			this.OnEntityNameChanged(string.Empty);
			this.OnGradeChanged();
			this.OnRankingChanged();
			this.OnLevelChanged();
		}

		protected override void OnDestroy ()
		{
			ModelManager manager = ModelManager.Instance;
			if (manager != null)
			{
				if (manager.AdventureLevelStorage != null)
				{  
					// Each removal uses a new delegate. It still matches the handler added in
					// Init, because delegate equality compares the target and the method.
					manager.AdventureLevelStorage.LevelChanged -= new System.Action(OnLevelChanged);
				}
				if (manager.UserDataStorage != null)
				{  
					manager.UserDataStorage.UserDataChangedEvent -= OnMoneyRetrieved;
				}
				if (manager.InventoryStorage != null)
				{
					manager.InventoryStorage.InventoryChanged -= OnChangedInventory;
				}
				if (manager.ApModel != null)
				{
					manager.ApModel.ApChanged -= OnApModelChanged;
				}
				if (manager.GlobalRankingStorage != null)
				{
					manager.GlobalRankingStorage.GradeChanged -= new System.Action(OnGradeChanged);
					manager.GlobalRankingStorage.SubgradeChanged -= new System.Action(OnGradeChanged);
					manager.GlobalRankingStorage.GlobalRankingChanged -= new System.Action(OnRankingChanged);
				}
			}

			GUIController gui = GUIController.Instance;
			if (gui != null)
			{
				gui.EntityPageOpenedEvent -= new System.Action<string>(OnEntityNameChanged);
			}
		}

		private void OnMoneyRetrieved()
		{
			UserDataStorage userData = ModelManager.Instance.UserDataStorage;
			topBarView.SetRuby(userData.Money);
			topBarView.SetCrystal(userData.Cash);
		}

		private void OnChangedInventory()
		{
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			this.topBarView.SetActorInven(inventoryStorage.Actors.Count, inventoryStorage.MaxActor);
			this.topBarView.SetWeaponInven(inventoryStorage.Weapons.Count, inventoryStorage.MaxWeapon);
  		}

		private void OnEntityNameChanged(string path)
		{
			// Inventory counts and the timer are never shown at the same time.
			bool active = this.inventoryUsePath.Contains(path);
			this.topBarView.SetActiveInven(active);
			this.topBarView.SetActiveTimer(!active);
		}

		private void OnApModelChanged()
		{
			ApStorage storage = ModelManager.Instance.ApModel;
			this.topBarView.RefreshAp(storage.Ap, storage.MaxAp, (int)storage.ApGetTimer);
		}

		private void OnGradeChanged()
		{
			GlobalRankingStorage globalRankStorage = ModelManager.Instance.GlobalRankingStorage;
			HellRankingStorage hellRankingStorage = ModelManager.Instance.HellRankingStorage;

			// Each score is the grade plus the subgrade, as ints. For example, a standard 3+2=5
			// against an open hell 4+2=6 shows the hell grade. A tie, or hell mode not being open,
			// shows the standard grade.
			int stdScore = (int)globalRankStorage.UserLeagueGrade + (int)globalRankStorage.UserLeagueSubgrade;
			int hellScore = (int)hellRankingStorage.UserLeagueGrade + (int)hellRankingStorage.UserLeagueSubgrade;
			if (!ModelManager.Instance.AdventureLevelStorage.CurHellModeOpen)
			{
				hellScore = 0;
			}

			if (stdScore >= hellScore)
			{
				this.topBarView.RefreshPlateGrade(globalRankStorage.UserLeagueGrade.ToString(), globalRankStorage.UserLeagueSubgrade.ToString());
			}
			else
			{
				this.topBarView.RefreshPlateGrade(hellRankingStorage.UserLeagueGrade.ToString(), hellRankingStorage.UserLeagueSubgrade.ToString());
			}
		}

		private void OnRankingChanged()
		{
			GlobalRankingStorage globalRankStorage = ModelManager.Instance.GlobalRankingStorage;

			this.topBarView.RefreshPlateRanking(globalRankStorage.UserLeagueRanking);
		}

		private void OnLevelChanged()
		{
			int level = ModelManager.Instance.AdventureLevelStorage.CurLevel;
			float expRatio = ModelManager.Instance.AdventureLevelStorage.CurExpRatio;

			this.topBarView.RefreshPlateLevel(level);
			this.topBarView.RefreshPlateExpGauge(expRatio);
		}

		public void OnRubyButtonPressed()
		{
			EntityMetaData meta = new PopupEntityMetaData()
			{
				PressedPlus = "ruby2",
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			// The shop popup opens only from the callback after the money shop info loads. The
			// meta is built first and captured by the callback.
			PageInfoUtil.LoadShopInfo("money", delegate()
			{
				GUIController.Instance.OpenEntityShopPopup(meta);
			});
		}

		public void OnCrystalButtonPressed()
		{
			EntityMetaData meta = new PopupEntityMetaData()
			{
				PressedPlus = "crystal",
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			
			PageInfoUtil.LoadShopInfo("cash", delegate()
			{
				// If hot deals are not hidden, the package info is loaded first. The first
				// callback opens the shop and then the package popup, and the second opens the
				// shop alone.
				if(!ModelManager.Instance.HotDealStorage.IsHiddenHotDeal())
				{
					PageInfoUtil.LoadHotdealPackageInfo(delegate()
					{
						GUIController.Instance.OpenEntityShopPopup(meta);
						OpenPackagePopup();
					}, delegate()
					{
						GUIController.Instance.OpenEntityShopPopup(meta);
					}, false);
				}
				else
				{
					GUIController.Instance.OpenEntityShopPopup(meta);
				}
			});
		}

		private void OpenPackagePopup ()
		{
			HotDealStorage hotdealStorage = ModelManager.Instance.HotDealStorage;
			if(hotdealStorage != null)
			{
				// The last-modified date is refreshed before the popup opens. HiddenAction passes
				// the popup's checkbox state on to HiddenHotdeal.
				ModelManager.Instance.HotDealStorage.RefreshLastModDate();
				GUIController.Instance.OpenEntityPopup(
				"Popup/HotDealPopup/HotDealPopupPanel",
				new HotDealPopupEntityMetaData()
				{
					Title = TextManager.Instance["Hotdeal.Popup.Title"],
					Message = TextManager.Instance["Hotdeal.Popup.Contents"],
					Packages = hotdealStorage.HotDealPackages,
					ShowHiddenBox = true,
					HiddenAction = delegate(bool isActive)
					{
						hotdealStorage.HiddenHotdeal(isActive);
					}
				});
			}
		}

		public void OnApBuyButtonPressed()
		{
			EntityMetaData meta = new PopupEntityMetaData()
			{
				PressedPlus = "coin",
				SoundType = SoundType.NORMAL_POPUP.ToString()
			};
			PageInfoUtil.LoadShopInfo("ap", delegate()
			{
				GUIController.Instance.OpenEntityShopPopup(meta);
			});
		}

		public void OnLevelPlateButtonPressed()
		{
			UserDataStorage userData = ModelManager.Instance.UserDataStorage;
			GlobalRankingStorage globalRankStorage = ModelManager.Instance.GlobalRankingStorage;
			HellRankingStorage hellRankingStorage = ModelManager.Instance.HellRankingStorage;
			InventoryStorage inventoryStorage = ModelManager.Instance.InventoryStorage;
			AdventureLevelStorage adventureStorage = ModelManager.Instance.AdventureLevelStorage;

			ArrayList rewardItems = new ArrayList();
			// Each upcoming reward becomes a Hashtable with "skin_name" and "amount" keys for the
			// popup.
			foreach (AdventureLevelStorage.AdventureLevelUpReward reward in adventureStorage.NextRewards)
			{
				rewardItems.Add(new Hashtable()
				{
					{ "skin_name", reward.SkinName },
					{ "amount", reward.Amount }
				});
			}

			List<LevelBoostItemEntityMetaData> boostItems = new List<LevelBoostItemEntityMetaData>();
			// Score boost is always the first row, and the rows below are added only when their
			// condition holds. The list is then padded with blank rows up to this minimum: score
			// boost plus hell mode gives 2 rows, so four blanks are added, while 6 or more rows
			// get no padding.
			int minBoostList = 6;
			boostItems.Add(new LevelBoostItemEntityMetaData()
			{
				BoostTitle = TextManager.Instance["AdventureLevel.ScoreBoost.Title"],
				BoostValue = string.Format(TextManager.Instance["AdventureLevel.ScoreBoost.Value"], adventureStorage.CurScoreBoost)
			});
			// The inventory row appears only when either cap is above 100.
			if (inventoryStorage.MaxActor > 100 || inventoryStorage.MaxWeapon > 100)
			{
				boostItems.Add(new LevelBoostItemEntityMetaData()
				{
					BoostTitle = TextManager.Instance["AdventureLevel.InventoryExpand.Title"],
					BoostValue = string.Format(TextManager.Instance["AdventureLevel.InventoryExpand.Value"], inventoryStorage.MaxActor, inventoryStorage.MaxWeapon)
				});
			}
			if (adventureStorage.CurBerserkSlotAdd != 0)
			{
				boostItems.Add(new LevelBoostItemEntityMetaData()
				{
					BoostTitle = TextManager.Instance["AdventureLevel.BerserkSlotAdd.Title"],
					BoostValue = string.Format(TextManager.Instance["AdventureLevel.BerserkSlotAdd.Value"], adventureStorage.CurBerserkSlotAdd)
				});
			}
			if (adventureStorage.CurHellModeOpen)
			{
				boostItems.Add(new LevelBoostItemEntityMetaData()
				{
					BoostTitle = TextManager.Instance["AdventureLevel.HellModeOpen.Title"],
					BoostValue = string.Empty
				});
			}
			if (adventureStorage.CurStoryResurrect)
			{
				boostItems.Add(new LevelBoostItemEntityMetaData()
				{
					BoostTitle = TextManager.Instance["AdventureLevel.StoryResurrect.Title"],
					BoostValue = string.Empty
				});
			}
			if (adventureStorage.CurDamageBoost != 0)
			{
				boostItems.Add(new LevelBoostItemEntityMetaData()
				{
					BoostTitle = TextManager.Instance["AdventureLevel.DamageBoost.Title"],
					BoostValue = string.Format(TextManager.Instance["AdventureLevel.DamageBoost.Value"], adventureStorage.CurDamageBoost)
				});
			}
			while (boostItems.Count < minBoostList)
			{
				boostItems.Add(new LevelBoostItemEntityMetaData()
				{
					BoostTitle = string.Empty,
					BoostValue = string.Empty
				});
			}

			List<SlotModel> slots = ModelManager.Instance.InventoryStorage.SlotList;
			int typicalSlot = ModelManager.Instance.UserDataStorage.Typical_Slot;
			// The leader is the actor in the slot at index Typical_Slot. That index must be within
			// SlotList, and the slot must hold an ActorModel.
			string leaderId = slots[typicalSlot].ActorModel.Id;
			string leaderSkinName = ModelManager.Instance.LocalDataStorage.GetSkinNameById(leaderId);

			GUIController.Instance.OpenEntityPopup(
				"Popup/LevelPopup/LevelInfoPopupPanel",
				new LevelInfoPopupEntityMetaData()
				{
					NickName = userData.Nickname,
					GlobalRankingMainGrade = globalRankStorage.UserLeagueGrade.ToString(),
					GlobalRankingSubGrade = globalRankStorage.UserLeagueSubgrade.ToString(),
					GlobalRanking = globalRankStorage.UserLeagueRanking,
					WeeklyScore = userData.Score,
					HellRankingMainGrade = hellRankingStorage.UserLeagueGrade.ToString(),
					HellRankingSubGrade = hellRankingStorage.UserLeagueSubgrade.ToString(),
					HellRanking = hellRankingStorage.UserLeagueRanking,
					HellWeeklyScore = userData.HellScore,
					RewardItems = rewardItems,
					AdventureLevel = adventureStorage.CurLevel,
					CurExpRatio = adventureStorage.CurExpRatio,
					BoostItems = boostItems,
					LeaderSkinName = leaderSkinName,
					SoundType = SoundType.NORMAL_POPUP.ToString()
				});
		}
	}
}
