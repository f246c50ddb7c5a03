/*
 * Holds one weapon's data in two layers. The first layer is server values passed to Init: attack,
 * cooldown, critical rate, prices, experience and options. The second is client presentation data
 * read from LocalDataStorage by id: skin names, prefab, animation, effect and sound names, range,
 * type and multipliers. Init fills the server layer after the base class has run, then calls
 * LoadClientData with the Id the base class holds. The level, range and melee flags read these
 * fields, and GetKeyImageFromID repeats the skin selection for an id without building a model.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{
	public class WeaponModel : IngredientModel
	{
		/// <summary>
		/// The four hand skin names; LoadClientData copies one of them into keyImageValue according
		/// to keyImageIndex.
		/// </summary>
		[System.NonSerialized]	public string		handR_in = string.Empty;
		[System.NonSerialized]	public string		handR_out = string.Empty;
		[System.NonSerialized]	public string		handL_in = string.Empty;
		[System.NonSerialized]	public string		handL_out = string.Empty;
		[System.NonSerialized]	public string		prefabName = "Attack_Near";
		/// <summary>
		/// Selects which skin becomes keyImageValue: 1 handR_in, 2 handR_out, 3 handL_in, 4
		/// handL_out; any other value leaves it empty.
		/// </summary>
		[System.NonSerialized]	public int			keyImageIndex = 1;
		[System.NonSerialized]	public string		keyImageValue = string.Empty;
		[System.NonSerialized]	public string		runAniName = "Run_1";
		[System.NonSerialized]	public string		idleAniName = "Idle_1";
		[System.NonSerialized]	public string		attackAniName = "Attack_1";
		[System.NonSerialized]	public string		attackEffectName = "Effect_1";
		[System.NonSerialized]	public string		attackSoundName = "Attack_1";
		[System.NonSerialized]	public WeaponType	type = WeaponType.None;
		[System.NonSerialized]	public float			Range = 10.0f;
		[System.NonSerialized]	public int			ExpForLevelup = 0;	/// 다음 레벨 업 경험치

		/// <summary>
		/// Unlike the NonSerialized fields above, these three stats and OptionList are public
		/// fields that Unity serializes.
		/// </summary>
		public 	float		Attack = 0.0f;
		public float		Cooltime = 1.0f;
		public float		Critical = 0.0f;


		private bool weaponLevelChanged = false;
		public bool WeaponLevelChanged
		{
			get { return weaponLevelChanged; }
			set { weaponLevelChanged = value; }
		}
		private TemporalWeaponInfo prevWeaponModel;
		public TemporalWeaponInfo PrevWeaponModel
		{
			get { return prevWeaponModel; }
			set { prevWeaponModel = value; }
		}

		/// <summary>
		/// ExpForLevelup defaults to 0, so a weapon whose data has no lv_up_exp counts as max
		/// level.
		/// </summary>
		public bool					isMaxLevel			{ get { return (ExpForLevelup == 0 ) ? true : false; } }
		/// <summary>
		/// Close range covers None, whatever value is WeaponType's default, and the four melee
		/// kinds; every other type counts as ranged. This looks only at type while IsMeleeAttack
		/// looks only at prefabName, so the two can disagree.
		/// </summary>
		public bool					IsCloseRange 		{ get { return (type == WeaponType.None || type == default(WeaponType) || type == WeaponType.Onehanded || type == WeaponType.Twohanded || type == WeaponType.Spear || type == WeaponType.Blunt ) ? true : false; } }
		public List<string>			OptionList			= new List<string>();
		[System.NonSerialized]				public int			Exp					= 0;						/// 현재 경험치
		[System.NonSerialized]				public int			Price				= 100;						/// 구입 비용
		[System.NonSerialized]				public int			Train_Price 		= 0;						/// 수련 가격

		public override string ToString()
		{
			return string.Format("[WeaponModel] InventoryKey: {0} Id: {1} Rank: {2} Price: {3}", InventoryKey, Id, Rank, Price );
		}

		public bool IsMeleeAttack
		{
			get { 
				// True for the default prefab name or for client data that sets the same name.
				bool result = prefabName == "Attack_Near" ? true : false;
				return result;
			}
		}


		/// <summary>
		/// (in JSON file) "Weapon.id.Name"
		/// </summary>
		public override string GetName()
		{
			string key = string.Format("Weapon.{0}.Name", Id);
			// The key is built from Id, e.g. Id "sword01" gives "Weapon.sword01.Name", which is
			// then looked up in TextManager.
			return TextManager.Instance[key];
		}

		public override string GetSkinName()
		{
			return keyImageValue;
		}

		public override void Init(Hashtable info)
		{
			// base.Init runs first; LoadClientData at the end uses whatever Id the base class then
			// holds.
			base.Init(info);
			OptionStorage optionStorage = ModelManager.Instance.OptionStorage;

			if (info != null) { 
				// Each number must be a boxed double, which is then narrowed; the int casts drop
				// the fraction, e.g. 12.9 becomes 12.
				if (info.ContainsKey("attack")) 	{ Attack		= (float)((double)info["attack"]); }
				if (info.ContainsKey("train_price")){ Train_Price	= (int)((double)info["train_price"]); }
				if (info.ContainsKey("cooltime")) 	{ Cooltime		= (float)((double)info["cooltime"]); }
				if (info.ContainsKey("critical")) 	{ Critical		= (float)((double)info["critical"]); } // 무기의 치명타 확률
				if (info.ContainsKey("price"))		{ Price			= (int)((double)info["price"]); }

				// Option ids are kept only if OptionStorage accepts them, and only when both the
				// list and the storage exist; OptionList is appended to and never cleared, so a
				// second Init adds to the options already held.
				if (info.ContainsKey("options"))
				{
					ArrayList tArr = info["options"] as ArrayList;

					if(tArr != null && optionStorage != null)
					{
						foreach (string value in tArr)
						{
							if(optionStorage.IsValidOption(value))
							{
								OptionList.Add(value);
							}
						}
					}
				}
				if (info.ContainsKey("lv_up_exp"))	{ ExpForLevelup	= (int)((double)info["lv_up_exp"]); }
				if (info.ContainsKey("exp")) 		{ Exp = (int)((double)info["exp"]); }
			}


			// Runs even when info is null, so a model built without server data still picks up
			// client data when Id is set.
			LoadClientData(Id);
		}

		/// <summary>
		/// Load Client Data
		/// </summary>
		/// <param name="id"></param>
		public void LoadClientData(string id)
		{
			// A null or empty id skips the lookup and keeps all client defaults.
			if(id == null || id == string.Empty)
			{
				return;
			}

			if(ModelManager.Instance.LocalDataStorage != null)
			{
				Hashtable info = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(id);

				if(info != null)
				{
					// Read before SkinNameList because each skin branch checks keyImageIndex; if
					// KeyImage is absent, the default of 1 picks handR_in.
					if(info.ContainsKey("KeyImage"))
					{ 
						keyImageIndex	= (int)((double)info["KeyImage"]); 
					}
					
					if(info.ContainsKey("SkinNameList"))	
					{
						Hashtable tInfo = info["SkinNameList"] as Hashtable;
						if (tInfo != null)
						{
							if(tInfo.ContainsKey("handR_in"))
							{
								handR_in = tInfo["handR_in"] as string;
								// Example: KeyImage 2 with a SkinNameList holding handR_out makes
								// keyImageValue that handR_out name, which GetSkinName then
								// returns.
								if(keyImageIndex == 1) { keyImageValue = handR_in; }
							}
							if(tInfo.ContainsKey("handR_out"))
							{
								handR_out = tInfo["handR_out"] as string;
								if(keyImageIndex == 2) { keyImageValue = handR_out; }
							}
							if(tInfo.ContainsKey("handL_in"))
							{
								handL_in = tInfo["handL_in"] as string;
								if(keyImageIndex == 3) { keyImageValue = handL_in; }
							}
							if(tInfo.ContainsKey("handL_out"))
							{
								handL_out = tInfo["handL_out"] as string;
								if(keyImageIndex == 4) { keyImageValue = handL_out; }
							}
						}
					}
					if(info.ContainsKey("PrefabName"))
					{
						prefabName = info["PrefabName"]as string;
					}
					if(info.ContainsKey("RunAniName"))
					{
						runAniName = info["RunAniName"] as string;
					}
					if(info.ContainsKey("IdleAniName"))
					{
						idleAniName = info["IdleAniName"] as string;
					}
					if(info.ContainsKey("AttackAniName"))
					{
						attackAniName = info["AttackAniName"] as string;
					}
					if(info.ContainsKey("AttackEffectName"))
					{
						attackEffectName = info["AttackEffectName"] as string;
					}
					if(info.ContainsKey("AttackSoundName"))
					{
						attackSoundName = info["AttackSoundName"] as string;
					}
					if(info.ContainsKey("Range"))
					{
						Range = (float)((double)info["Range"]);
					}
					if(info.ContainsKey("Type"))
					{
						type = EnumParser.Parse<WeaponType>(info["Type"] as string, WeaponType.None);
					}
					if(info.ContainsKey("ExpMultiplier"))
					{
						ExpMultiplier = (double)info["ExpMultiplier"];
					}
					if(info.ContainsKey("PriceMultiplier"))
					{
						PriceMultiplier = (double)info["PriceMultiplier"];
					}
					
				}

			}


		}

		/// <summary>
		/// Same selection as LoadClientData, but static and without touching any model; here
		/// keyImageIndex starts at 0, so data without KeyImage yields an empty string rather than
		/// handR_in.
		/// </summary>
		static public string GetKeyImageFromID(string id)
		{
			if(id == null || id == string.Empty)
			{
				return string.Empty;
			}


			if(ModelManager.Instance.LocalDataStorage != null)
			{
				Hashtable info = ModelManager.Instance.LocalDataStorage.GetWeaponInfo(id);
				
				if(info != null)
				{
					int	keyImageIndex = 0;
					string value = string.Empty;

					if(info.ContainsKey("KeyImage"))
					{ 
						keyImageIndex	= (int)((double)info["KeyImage"]); 
					}
					
					if(info.ContainsKey("SkinNameList"))	
					{
						Hashtable tInfo = info["SkinNameList"] as Hashtable;
						if (tInfo != null)
						{
							// Example: KeyImage 3 returns the handL_in name; an index whose
							// matching skin key is absent returns empty.
							if(tInfo.ContainsKey("handR_in")) { if(keyImageIndex == 1) { value = tInfo["handR_in"] as string; } }
							if(tInfo.ContainsKey("handR_out")){ if(keyImageIndex == 2) { value = tInfo["handR_out"] as string; } }
							if(tInfo.ContainsKey("handL_in")) { if(keyImageIndex == 3) { value = tInfo["handL_in"] as string; } }
							if(tInfo.ContainsKey("handL_out")){ if(keyImageIndex == 4) { value = tInfo["handL_out"] as string; } }
						}
					}
					return value;
				}
				
			}



			return string.Empty;
		}
	}
}
