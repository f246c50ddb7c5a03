/*
 * Loads option definitions from options.json into a dictionary keyed by bare option id, and works
 * out which options an actor and weapon pairing ends up with. Lookups accept ids with or without
 * the "Option_" prefix, which is stripped before the dictionary is consulted; unknown ids yield a
 * default OptionInfo. The two public list builders share one routine. It keeps valid options, then
 * drops the weaker side of each same-category actor/weapon pair. The two builders differ only in
 * whether weapon options become candidates at all. OptionInfo holds one parsed entry and re-adds
 * the prefix in OptionID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	public class OptionStorage : StorageBase
	{
		private const string OPTION_JSON_FILE_NAME = "options.json";

		Dictionary<string, OptionInfo> optionDic;


		public OptionStorage() : base()
		{
		}

		public override void Init ()
		{
			base.Init ();

			optionDic = new Dictionary<string, OptionInfo>();

			string optionJsonString = ResourceManager.Instance.LoadDataTextResource (OPTION_JSON_FILE_NAME, false);
			
			// An empty resource leaves the dictionary empty. Otherwise the text must decode to a
			// JSON object mapping each id to its entry.
			if (!optionJsonString.Equals (string.Empty)) 
			{
				Hashtable optionHash = MiniJSON.jsonDecode(optionJsonString) as Hashtable;
				
				foreach(string optionId in optionHash.Keys)
				{
					if(!checkOptionIDValidation(optionId)) {  continue; } 

					Hashtable optionInfoHash = optionHash[optionId] as Hashtable;

					// The keys come from a Hashtable, so they are unique and Add never meets a
					// duplicate.
					optionDic.Add(optionId, new OptionInfo(optionId, optionInfoHash));
				}
			}
		}

		public bool IsValidOption(string id)
		{
			if(optionDic == null) return false;
			// Returns false before Init has built the dictionary. Replace removes every "Option_"
			// occurrence, so "Option_Crit" looks up "Crit".
			return optionDic.ContainsKey(id.Replace("Option_", string.Empty));
		}

		public OptionInfo GetInfo(string optionId) {
			if(IsValidOption(optionId)) { 
				return optionDic[optionId.Replace("Option_", string.Empty)]; 
			}

			// Unknown ids get a fresh default with an empty Category and Level 1, so the level
			// comparisons in CollapsedOptionListWithCondition still run on them.
			return new OptionInfo();
		}

		public List<string> UsableOptionList(ActorModel actorModel, WeaponModel weaponModel)
		{
			return CollapsedOptionListWithCondition(actorModel, weaponModel, () => 
			{
				// Weapon options count only when the actor's prefer equals the weapon type.
				// Otherwise the result is just the actor's valid options, because no weapon
				// candidates exist to remove actor options.
				return actorModel.prefer == weaponModel.type;
			});
		}

		public List<string> IntersectOptionList(ActorModel actorMode, WeaponModel weaponModel)
		{
			return CollapsedOptionListWithCondition(actorMode, weaponModel, () =>
            {
                // Weapon options are always candidates, even when the types differ.
                return true;
            });
		}

		private List<string> CollapsedOptionListWithCondition(ActorModel actorModel, WeaponModel weaponModel, Func<bool> condition) {
			// 캐릭터 모델 없는 경우
			if(actorModel == null) {
				return new List<string>();
			}

			// 무기 모델이 없는 경우
			if(weaponModel == null) {
				// With no weapon, the actor's OptionList is returned as given, without the
				// validity filter applied below.
				return actorModel.OptionList;
			}

			// 옵션 최종 목록
			List<string> resultOptionIdList = new List<string>();

			// 캐릭터 옵션 리스트
			List<string> actorOptionIdList = new List<string>();

			// 옵션 후보: 무기에서 올 수 있는 옵션 리스트
			List<string> weaponOptionIdList = new List<string>();
			
			// 캐릭터의 옵션 중 유효한 옵션을
			// 캐릭터 옵션 리스트에 추가
			foreach(string option in actorModel.OptionList) {
				if(IsValidOption(option)) {
					actorOptionIdList.Add(option);
				}
			}

			// 조건을 만족할 경우
			// 유효한 옵션을 무기의 유효한 옵션목록에 추가.
			if(condition()) {
				foreach(string option in weaponModel.OptionList) {
					if(IsValidOption(option)) {
						weaponOptionIdList.Add(option);
					}
				}
			}

			// 캐릭터의 옵션과 무기의 옵션의 유효한 옵션을 비교해
			// 최종적으로 적용가능한 목록 구하기
			foreach(string actorOptionId in actorModel.OptionList) {
				// The pairwise pass walks the full option lists, not the filtered ones, and
				// removals affect only the filtered lists. Ties go to the actor: an equal Level
				// drops the weapon option.
				OptionInfo actorOptionInfo = GetInfo(actorOptionId);
				
				foreach (string weaponOptionId in weaponModel.OptionList) {
					OptionInfo weaponOptionInfo = GetInfo(weaponOptionId);
					
					// 캐릭터의 타입과 무기의 타입이 같을 경우
					// 무기에만 주어지는 보너스가 필요하여, 일부 옵션 제거 과정을 구분
					if(actorModel.prefer == weaponModel.type) {
						if(actorOptionInfo.Category == weaponOptionInfo.Category) {
							if(actorOptionInfo.Level >= weaponOptionInfo.Level) {
								if(weaponOptionIdList.Contains(weaponOptionId)) {
									weaponOptionIdList.Remove(weaponOptionId);
								}
							}
							else {
								// The actor option is dropped here when the types match. When the
								// types differ, it is dropped only if the condition kept the
								// stronger weapon option.
								if(actorOptionIdList.Contains(actorOptionId)) {
									actorOptionIdList.Remove(actorOptionId);
								}
							}
						}
					}
					// 캐릭터의 타입과 무기의 타입이 다를 경우,
					// 같은 옵션이면 높레벨만 살아남는 구조.
					else {
						if(actorOptionInfo.Category == weaponOptionInfo.Category) {
							if(actorOptionInfo.Level >= weaponOptionInfo.Level) {
								if(weaponOptionIdList.Contains(weaponOptionId)) {
									weaponOptionIdList.Remove(weaponOptionId);
								}
							}
							else if(weaponOptionIdList.Contains(weaponOptionId)) {
								// Removals depend on order. Take actor X (Crit 5) and Y (Crit 1)
								// against weapon W (Crit 3) with different types. X removes W
								// first, so Y no longer finds W in the list and survives, and the
								// result is X and Y.
								actorOptionIdList.Remove(actorOptionId);
							}
						}
					}
				}
			}

			// Actor options come first in the result, followed by the surviving weapon options.
			resultOptionIdList.AddRange(actorOptionIdList);
			resultOptionIdList.AddRange(weaponOptionIdList);

			return resultOptionIdList;
		}

		private bool checkOptionIDValidation(string optionID) {
			return true;
		}
	}
	
	//--------------------------------------------------
	// 옵션 정보 데이타 자체가 작지 않아 별도 클래스로 
	// 구현함. 오직 OptionStorage 클래스만에서 관리함.
	//--------------------------------------------------
	public class OptionInfo
	{
		private string id;
		private float optionValue;
		private string name;
		private string description;
		private int level;
		private string category;
		private string iconSpriteName;
		private string iconBigSpriteName;

		public OptionInfo() {
			this.id = string.Empty;
			this.optionValue = 0f;
			this.name = string.Empty;
			this.description = string.Empty;
			this.level = 1;
			this.category = string.Empty;
			this.iconSpriteName = string.Empty;
			this.iconBigSpriteName = string.Empty;
		}

		public OptionInfo(string id, Hashtable infoTable) {
			SetInfo(id, infoTable);
		}

		public string OptionID {
			get { return "Option_" + id;} 
		}

		public float OptionValue {
			get { return optionValue; }
		}

		public string Name {
			get { return name; }
		}

		public string Description {
			get { return description; }
		}

		public int Level {
			get { return level; }
		}

		public string Category {
			get { return category; }
		}

		public string IconSpriteName {
			get { return iconSpriteName; }
		}

		public string IconBigSpriteName {
			get { return iconBigSpriteName; }
		}

		public void SetInfo(string id, Hashtable infoTable) {
			// A null table returns before any field is set. Through the Hashtable constructor that
			// leaves the strings null and level 0, unlike the parameterless defaults.
			if(infoTable == null) return;

			this.id = id;

			if(infoTable.ContainsKey("Value")) {
				// Numbers are unboxed as double and then narrowed, so the decoder must produce
				// doubles; a Level of 2.9 becomes 2.
				optionValue = (float)((double)infoTable["Value"]);
			}

			if(infoTable.ContainsKey("Name")) {
				name = (string)infoTable["Name"];
			}

            if (infoTable.ContainsKey("Description")) {
				description = (string)infoTable["Description"];
			}

            if (infoTable.ContainsKey("Category")) {
				category = (string)infoTable["Category"];
			}

            if (infoTable.ContainsKey("Level")) {
				level = (int)((double)infoTable["Level"]);
			}

            if (infoTable.ContainsKey("IconName")) {
                iconSpriteName = (string)infoTable["IconName"];
            }

            if (infoTable.ContainsKey("BigIconName")) {
                iconBigSpriteName = (string)infoTable["BigIconName"];
            }


			// Levels below 1, including a 0.7 truncated to 0, are raised to 1.
			if(level < 1f) {
				level = 1;
			}
		}

		public override string ToString ()
		{
			return string.Format ("[OptionInfo: ID={0}, OptionValue={1}, Name={2}]", OptionID, OptionValue, Name);
		}
	}
}
