/*
 * Turns one story entry, delivered as a Hashtable whose numbers arrive boxed as double, into a
 * serializable model holding title, entry cost, objectives, dialogs, rewards and enemy overrides.
 * Init fills the fields key by key and skips absent keys, building DialogInfo and RewardItem
 * objects from nested lists. The enum-typed properties keep only names and parse them on each
 * read. The unlock, clear and played flags are never read from the hashtable and change only
 * through the three Set methods, while GetOverridedEnemySlotName consults the override table that
 * Init built.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{
    /// <summary>
    /// Holds one line of a story dialog: the speaker's portrait id and the text key. A null
    /// hashtable leaves both null, and because of the as casts a missing or non-string entry also
    /// gives null instead of throwing.
    /// </summary>
    [Serializable]
	public class DialogInfo
	{
		[SerializeField]
		private string potrait;
		[SerializeField]
        private string textKey;

		public DialogInfo(Hashtable info)
		{
			if (info != null)
			{
				potrait = info["speaker_id"] as string;
				textKey = info["dialog"] as string;
			}
		}

		public string Potrait
		{
			get { return potrait; }
			set { potrait = value; }
		}

		public string TextKey
		{
			get { return textKey; }
			set { textKey = value; }
		}
	}

	public class StoryModel : ModelBase
	{
		/// <summary>
		/// One reward a story can grant. Fields are written only through the constructor and
		/// SetItem; Name and Description rebuild their text keys from Type and Id on every read.
		/// </summary>
		[Serializable]
		public class RewardItem
		{
			[SerializeField]
			private string id;
			[SerializeField]
			private string type;
			[SerializeField]
			private int amount;
			[SerializeField]
			private string skinName;

			public RewardItem(string rewardId, string rewardType, int rewardAmount, string rewardSkinName)
			{
				SetItem(rewardId, rewardType, rewardAmount, rewardSkinName);
			}

			public string Id
			{
				get { return id; }
			}

			public string Type
			{
				get { return type; }
			}

			public int Amount
			{
				get { return amount; }
			}

			public string SkinName
			{
				get { return skinName; }
			}

			public string Name
			{
				// Each type has its own key pattern: for Id "A1" a weapon reads "Weapon.A1.Name"
				// and a booster reads "StoryModeResult.ItemName.booster.A1". Any other type, null
				// included, returns an empty string without a lookup.
				get
				{
					if (Type == "trophy")
					{
						return TextManager.Instance[id + ".Name"];
					}
					else if (Type == "weapon")
					{
						return TextManager.Instance["Weapon." + id + ".Name"];
					}
					else if (Type == "character")
					{
						return TextManager.Instance["Hero." + id + ".Name"];
					}
					else if (Type == "booster")
					{
						return TextManager.Instance["StoryModeResult.ItemName." + Type + "." + id];
					}
					else if (Type == "others")
					{
                        return TextManager.Instance["StoryModeResult.ItemName." + Type + "." + id];
					}
					return string.Empty;
				}
			}

			public string Description
			{
				// Booster and others share one pattern here, "Items.<id>.Description", while Name
				// keeps them apart by putting the type in the key; unknown types return an empty
				// string.
				get
				{
					if (Type == "trophy")
					{
						return TextManager.Instance[id + ".Description"];
					}
					else if (Type == "weapon")
					{
						return TextManager.Instance["Weapon." + id + ".Description"];
					}
					else if (Type == "character")
					{
						return TextManager.Instance["Hero." + id + ".Description"];
					}
					else if (Type == "booster" || Type == "others")
					{
                        return TextManager.Instance["Items." + id + ".Description"];
                    }
					return string.Empty;
				}
			}

			/// <summary>
			/// Overwrites all four fields together; the constructor relies on it.
			/// </summary>
			public void SetItem(string rewardId, string rewardType, int rewardAmount, string rewardSkinName)
			{
				id = rewardId;
				type = rewardType;
				amount = rewardAmount;
				skinName = rewardSkinName;
			}
		}

		[SerializeField]
		private string storyId;
		[SerializeField]
		private StoryType storyType;
		[SerializeField]
		private string title;
        [SerializeField]
		private string desc;
		[SerializeField]
		private double timeStampDuedate;

		[SerializeField]
		private string restrictionName;
		/// <summary>
		/// Filled only from the restriction object in Init, which appends without clearing, as it
		/// also does for the dialog and reward lists.
		/// </summary>
		[SerializeField]
		private List<string> restrictionValues = new List<string>();

		[SerializeField]
		private string clearTypeName;
		[SerializeField]
		private int clearTarget;

		[SerializeField]
		private string penaltyTypeName;
		[SerializeField]
		private int penaltyTarget;

		[SerializeField]
		private int entranceAp;
		[SerializeField]
		private int entranceMoney;

		[SerializeField]
		private string ownerId;
		[SerializeField]
		private int order;

		[SerializeField]
		private List<DialogInfo> startDialogList = new List<DialogInfo>();
		[SerializeField]
		private List<DialogInfo> successDialogList = new List<DialogInfo>();
		[SerializeField]
		private List<DialogInfo> failedDialogList = new List<DialogInfo>();

		[SerializeField]
		private string restrictionText;
		[SerializeField]
		private string clearText;
        [SerializeField]
		private string penaltyText;
		[SerializeField]
		private string clearFullText;
		[SerializeField]
		private string penaltyFullText;
		[SerializeField]
		private bool isUnlocked;
		[SerializeField]
		private bool isCleared;
		/// <summary>
		/// Starts true and stays so until SetPlayed changes it; Init never touches it.
		/// </summary>
		[SerializeField]
		private bool isPlayed = true;
        [SerializeField]
		private string mapThemeName;
		/// <summary>
		/// Kept positive: Init stores 1.0 when the key is missing or its value is zero or negative,
		/// so 0.5 stays 0.5 but -2 becomes 1.0.
		/// </summary>
		[SerializeField]
		private double enemyHpWeight = 1;

		/// <summary>
		/// Maps an enemy type substring to the slot name that replaces it; Init logs and skips
		/// empty or repeated types, so keys here are non-empty and unique.
		/// </summary>
		[SerializeField]
		private Dictionary<string, string> enemyOverrideDic = new Dictionary<string, string>();

		[SerializeField]
		private string stageId;

		[SerializeField]
		private List<RewardItem> rewardItems = new List<RewardItem>();

		public string Id
		{
			get { return storyId; }
		}
		public StoryType Type
		{
			get { return storyType; }
		}
		public string Title
		{
			get { return title; }
		}
		public string Description
		{
			get { return desc; }
		}

		public double TimeStampDuedate
		{
			get { return timeStampDuedate; }
		}

		/// <summary>
		/// A null or empty name means no restriction. Otherwise the name is parsed on every read
		/// with case-sensitive Enum.Parse, which throws ArgumentException if it matches no member.
		/// </summary>
		public IngameRestrictionType RestrictionType
		{
			get
			{
				if (string.IsNullOrEmpty(restrictionName))
				{
					return IngameRestrictionType.None;
				}

				return (IngameRestrictionType)Enum.Parse(typeof(IngameRestrictionType), restrictionName);
			}
			private set
			{
				restrictionName = value.ToString();
			}
		}

		public List<string> RestrictionValues
		{
			get { return restrictionValues; }
		}

		/// <summary>
		/// Has no empty guard, unlike PenaltyType: if no clear object set clearTypeName, Enum.Parse
		/// receives null and throws ArgumentNullException.
		/// </summary>
		public QuestObjectiveType ClearType
		{
			get { return (QuestObjectiveType)Enum.Parse(typeof(QuestObjectiveType), clearTypeName); }
			private set { clearTypeName = value.ToString(); }
		}

		public int ClearTarget
		{
			get { return clearTarget; }
		}

		public QuestObjectiveType PenaltyType
		{
			// An absent penalty reads as QuestObjectiveType.Unknown instead of throwing.
			get
			{
				if (string.IsNullOrEmpty(penaltyTypeName))
				{
					return QuestObjectiveType.Unknown;
				}

				return (QuestObjectiveType)Enum.Parse(typeof(QuestObjectiveType), penaltyTypeName);
			}
			private set { penaltyTypeName = value.ToString(); }
		}

		public int PenaltyTarget
		{
			get { return penaltyTarget; }
		}

		public int EntranceAp
		{
			get { return entranceAp; }
		}

		public int EntranceMoney
		{
			get { return entranceMoney; }
		}

		public string OwnerId
		{
			get { return ownerId; }
		}

		public int Order
		{
			get { return order; }
		}

		public string RestrictionText
		{
			get { return restrictionText; }
		}

		public string ClearText
		{
			get { return clearText; }
		}

		public string PenaltyText
		{
			get { return penaltyText; }
		}

		public string ClearFullText
		{
			get { return clearFullText; }
		}

		public string PenaltyFullText
		{
			get { return penaltyFullText; }
		}

		public List<DialogInfo> StartDialogList
		{
			get { return startDialogList; }
		}

		public List<DialogInfo> SuccessDialogList
		{
			get { return successDialogList; }
		}

		public List<DialogInfo> FailedDialogList
		{
			get { return failedDialogList; }
		}

		public bool IsUnlocked
		{
			get { return isUnlocked; }
		}

		public bool IsCleared
		{
			get { return isCleared; }
		}

		public bool IsPlayed
		{
			get { return isPlayed; }
		}

		public string MapThemeName
		{
			get { return mapThemeName; }
		}

		/// <summary>
		/// Appends the file extension to the stage id, so stage "S1" gives "S1.json"; with no
		/// stage_id the result is just ".json".
		/// </summary>
		public string StageName
		{
			get { return stageId + ".json"; }
		}

		public double EnemyHpWeight
		{
			get { return enemyHpWeight; }
		}

		/// <summary>
		/// Returns the live list, so a caller that modifies it changes this model.
		/// </summary>
		public List<RewardItem> AllRatioRewardItems
		{
			get { return rewardItems; }
		}

		/// <summary>
		/// Treats rewards as equal when Id and Amount match, ignoring Type and SkinName, so a
		/// weapon and a trophy sharing id and amount compare equal. The hash XORs the same two
		/// parts, which keeps equal items on equal hashes.
		/// </summary>
		private class RewardItemComparer : System.Collections.Generic.IEqualityComparer<RewardItem>
		{
			public bool Equals(RewardItem lh, RewardItem rh)
			{
				if (object.ReferenceEquals(lh, rh)) return true;
				if (object.ReferenceEquals(lh, null) ||
					object.ReferenceEquals(rh, null)) return false;

				return lh.Id == rh.Id &&
					   lh.Amount == rh.Amount;
			}

			public int GetHashCode(RewardItem item)
			{
				if (object.ReferenceEquals(item, null)) return 0;

				// NOTE: Id 와 Amount 를 비교한다
				int hashId = item.Id == null ? 0 : item.Id.GetHashCode();
				int hashPercent = item.Amount.GetHashCode();

				return hashId ^ hashPercent;
			}
		}

		/// <summary>
		/// Each key is optional and only present keys overwrite fields, but info itself must not be
		/// null. Numbers must be boxed doubles: the (int)(double) casts throw InvalidCastException
		/// for other boxed types and truncate fractions, so 2.9 becomes 2.
		/// </summary>
		public override void Init(Hashtable info)
		{
			base.Init(info);

			if (info["story_id"] != null)
			{
				storyId = info["story_id"] as string;
			}

			if (info["owner_id"] != null)
			{
				ownerId = info["owner_id"] as string;
			}

			if (info["title"] != null)
			{
				title = info["title"] as string;
			}

			if (info["desc"] != null)
			{
				desc = info["desc"] as string;
			}

			if (info["due_date"] != null)
			{
				timeStampDuedate = (double)info["due_date"];
			}

			if (info["restriction_type"] != null)
			{
				restrictionName = info["restriction_type"] as string;
			}

			if (info["restriction_text"] != null)
			{
				restrictionText = info["restriction_text"] as string;
			}

			if (info["story_type"] != null)
			{
				// The name must match a StoryType member exactly or Enum.Parse throws; a
				// non-string value passes null and throws too.
				storyType = (StoryType)Enum.Parse(typeof(StoryType), info["story_type"] as string);
			}

			if (info["enemy_hp_weight"] != null)
			{
				enemyHpWeight = (double)info["enemy_hp_weight"];
                if (enemyHpWeight <= 0)
				{
					enemyHpWeight = 1.0;
				}
			}
			else
			{
				enemyHpWeight = 1.0;
			}

			// Read after restriction_type, so when both are present this type wins. A restriction
			// object without a string type sets restrictionName to null, which reads as no
			// restriction, and no values are collected.
			if (info["restriction"] != null)
			{
				Hashtable restriction = info["restriction"] as Hashtable;

				restrictionName = restriction["type"] as string;

				ArrayList restrictionValueIdList = restriction["value"] as ArrayList;

				if (restrictionValueIdList != null && !string.IsNullOrEmpty(restrictionName))
				{
					foreach (object valueObject in restrictionValueIdList)
					{
						string valueId = valueObject as string;
						// Non-string entries are dropped rather than stored as null.
						if (valueId == null)
						{
							continue;
						}

						restrictionValues.Add(valueObject as string);
					}
				}
			}

			if (info["clear"] != null)
			{
				Hashtable clear = info["clear"] as Hashtable;

				clearTypeName = clear["type"] as string;
				// The value must be present: unboxing a missing entry throws
				// NullReferenceException.
				clearTarget = (int)(double)clear["value"];
			}

			// Runs after the clear object so the formatted text sees the target: "Defeat {0} foes"
			// with value 30 gives "Defeat 30 foes". Without a clear object the target stays 0, and
			// a placeholder index above 0 makes Format throw FormatException.
			if (info["clear_text"] != null)
			{
				clearText = info["clear_text"] as string;
				clearFullText = string.Format(clearText, clearTarget);
			}

			if (info["penalty"] != null)
			{
				Hashtable penalty = info["penalty"] as Hashtable;

				penaltyTypeName = penalty["type"] as string;
				penaltyTarget = (int)(double)penalty["value"];
			}

			// Same ordering as the clear text: the penalty object must be parsed first for
			// penaltyTarget to appear in the full text.
			if (info["penalty_text"] != null)
			{
				penaltyText = info["penalty_text"] as string;
				penaltyFullText = string.Format(penaltyText, penaltyTarget);
			}

			if (info["order"] != null)
			{
				order = (int)(double)info["order"];
			}

			// Every entry becomes a DialogInfo even if it is not a Hashtable; such entries carry a
			// null portrait and text key.
			if (info["start_dialog"] != null)
			{
				ArrayList startDialogInfoList = info["start_dialog"] as ArrayList;
				foreach (var item in startDialogInfoList)
				{
					DialogInfo dialogInfo = new DialogInfo(item as Hashtable);
					startDialogList.Add(dialogInfo);
				}
			}

			if (info["success_dialog"] != null)
			{
				ArrayList successDialogInfoList = info["success_dialog"] as ArrayList;
				foreach (var item in successDialogInfoList)
				{
					DialogInfo dialogInfo = new DialogInfo(item as Hashtable);
					successDialogList.Add(dialogInfo);
				}
			}

			if (info["fail_dialog"] != null)
			{
				ArrayList failedDialogInfoList = info["fail_dialog"] as ArrayList;
				foreach (var item in failedDialogInfoList)
				{
					DialogInfo dialogInfo = new DialogInfo(item as Hashtable);
					failedDialogList.Add(dialogInfo);
				}
			}

			// Ap and money are read independently; a missing one keeps its previous value, 0 on a
			// fresh model.
			if (info["entrance_fee"] != null)
			{
				Hashtable ingredientHash = info["entrance_fee"] as Hashtable;

				if (ingredientHash["ap"] != null)
				{
					entranceAp = (int)(double)ingredientHash["ap"];
				}

				if (ingredientHash["money"] != null)
				{
					entranceMoney = (int)(double)ingredientHash["money"];
				}
			}

			// Every reward entry must carry a numeric amount. The skin name is looked up in local
			// storage by reward id for each item, so rewards with the same id get the same skin
			// name.
			if (info["reward_list"] != null)
			{
				ArrayList rewardItemList = info["reward_list"] as ArrayList;
				foreach (var item in rewardItemList)
				{
					Hashtable rewardItemData = item as Hashtable;

					string rewardId = rewardItemData["id"] as string;
					string rewardType = rewardItemData["type"] as string;
					int amount = (int)(double)rewardItemData["amount"];

					// NOTE: 스킨 이름 찾기
					string skinName = ModelManager.Instance.LocalDataStorage.GetSkinNameById(rewardId);

					rewardItems.Add(new RewardItem(rewardId, rewardType, amount, skinName));
				}
			}

			if (info["theme_id"] != null)
			{
				mapThemeName = info["theme_id"] as string;
			}

			// Only the first entry for a type is kept. An empty type and a repeated type both log
			// the duplicate message, an empty target id logs its own message, and either way the
			// entry is skipped and the loop goes on.
			if(info["enemy_override"] != null)
			{
				ArrayList overrideArray = info["enemy_override"] as ArrayList;

				foreach(var item in overrideArray)
				{
					Hashtable overrideInfo = item as Hashtable;

					string type = overrideInfo["type"] as string;
					string targetId = overrideInfo["id"] as string;

					if(string.IsNullOrEmpty(type) || enemyOverrideDic.ContainsKey(type))
					{
						Debug.LogError("Error : Duplicate Enemy override type");
					}
					else if(string.IsNullOrEmpty(targetId))
					{
						Debug.LogError("Error : Enemy override value null");
					}
					else
					{
						enemyOverrideDic.Add(type, targetId);
					}
				}
			}

			if (info["stage_id"] != null)
			{
				stageId = info["stage_id"] as string;
			}
		}

		/// <summary>
		/// True when some override key occurs in the skin name, under the same Barrier exception as
		/// the lookup.
		/// </summary>
		public bool IsOverridedEnemy(string skinName)
		{
			return GetOverridedEnemySlotName(skinName) != null;
		}

		/// <summary>
		/// Matches keys as case-sensitive substrings of the skin name and returns the slot of the
		/// first key found while enumerating the dictionary, so overlapping keys depend on that
		/// order. A Barrier match on a name containing Unbreakable, such as "Barrier_Unbreakable",
		/// ends the search with null even if another key would match. A null skinName throws once
		/// any key exists.
		/// </summary>
		public string GetOverridedEnemySlotName(string skinName)
		{
			foreach (var enemyType in enemyOverrideDic.Keys)
			{
				if (skinName.Contains(enemyType))
				{
					if (enemyType == "Barrier" && skinName.Contains("Unbreakable"))
					{
						return null;
					}

					return enemyOverrideDic[enemyType];
				}
			}
			return null;
		}

		/// <summary>
		/// These three setters are the only way the progress flags change after construction.
		/// </summary>
		public void SetUnlocked (bool unlocked)
		{
			this.isUnlocked = unlocked;
		}

		public void SetCleared (bool cleared)
		{
			this.isCleared = cleared;
		}

		public void SetPlayed( bool played )
		{
			this.isPlayed = played;
		}
	}
}
