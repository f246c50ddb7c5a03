/*
 * Builds a party-bonus table from local data for party sizes 2 to 4, keyed by party id, adds
 * display names from text data, and works out which bonuses the current slot lineup activates.
 * Assigning PartyList rebuilds the table and then recomputes the active bonuses, keeping one
 * PartyModel per bonus type. Init registers for cached "item_book" data, and each change rebuilds
 * the list of collected parties. Cycle, Multiplied and Plus return neutral values when a type is
 * inactive. partyIds holds the same ids as the table and can be re-sorted for display.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;

namespace Telreto.FxR
{
	public class PartyStorage : StorageBase
	{
		#region classes
		/// <summary>
		/// One bonus definition; numeric fields arrive as doubles and are cast down, and any key
		/// that is absent leaves that field at zero.
		/// </summary>
		[System.Serializable]
		public class PartyModel
		{
			private int activeCount;
			private float cycle;
			private float multiplied;
			private int plus;

            private string partyName;

			private PartyBonusType gotBonus = PartyBonusType.NONE;
			private ArrayList members = new ArrayList();
			
			public PartyModel(Hashtable partyCheckList, int member)
            {
				// NONE is passed as the fallback for a Bonus value that is missing or cannot be
				// parsed.
				gotBonus = EnumParser.Parse<PartyBonusType>(partyCheckList["Bonus"] as string, PartyBonusType.NONE);

				if(partyCheckList.ContainsKey("Member"))
					members = partyCheckList["Member"] as ArrayList;
				
				if(partyCheckList.ContainsKey("Cycle"))
					cycle 		= (float)((double)partyCheckList["Cycle"]);

				if(partyCheckList.ContainsKey("Multiply"))
					multiplied 	= (float)((double)partyCheckList["Multiply"]);

				if(partyCheckList.ContainsKey("Plus"))
					plus 		= (int)((double)partyCheckList["Plus"]);
				
				// activeCount is the party size the entry was read under in GetPartyList (2 to 4),
				// not a value taken from the hashtable.
				activeCount = member;
            }

			public int 	ActiveCount	{ get{ return activeCount; } }
			public PartyBonusType	BonusType	{ get{ return gotBonus; } }
			public float	Cycle		{ get{ return cycle; } }
			public float 	Multiplied	{ get{ return multiplied; } }
			public int		Plus		{ get{ return plus; } }
			public ArrayList Members { get { return members; } }

            public string PartyName { 
                get { return partyName; }
                set { partyName = value; }
            }


            /// <summary>
            /// False as soon as any member id is unknown to the guidebook; with no
            /// GuidebookStorage, or with no members, the result is true.
            /// </summary>
            public bool isVerified()
            {
                foreach (var item in Members)
                {
                    if (ModelManager.Instance.GuidebookStorage != null)
                        if (!ModelManager.Instance.GuidebookStorage.isExistActor(item as string))
                            return false;
                }

                return true;
            }
        }
		
		public enum PartyBonusType
		{
			PartyAttack,
			AttackRaise,
			AttackBonus,
			CriticalRaise,
			CooltimeDecrease,
			RangeIncrease,
			BerserkScoreBonus,
			KillScoreBonus,
			GainExpensiveRuby,
			BerserkRubyBonus,
			AllBerserk,
			AllSlime,
			AllMinion,
			AllMultileg,
			AllChampion,
			AllBarrier,
			AllStep,
			NONE,
		}

		#endregion
		/// <summary>
		/// Recreates the list if it is null, so the count is never read from a null reference.
		/// </summary>
		public int 		CollectedPartySize	
		{ 
			get{ 
				if(collectedPartyList != null)
					return collectedPartyList.Count;
				else
				{
					collectedPartyList = new ArrayList();
					return collectedPartyList.Count;
				}
			} 
		}
		public Dictionary<string, PartyModel> PartyBonusDictionary{ get{ return partyBonusDic; } }
		public int	 	PartyListSize		
		{ 
			get{
							if (partyBonusDic != null)
								return partyBonusDic.Count;
							else
							{
								partyBonusDic = new Dictionary<string, PartyModel>();
								return partyBonusDic.Count;
							}
						} 
		}

		/// <summary>
		/// Holds the same ids as partyBonusDic in load order until SortByName or SortByHave
		/// reorders them.
		/// </summary>
		public List<string> PartyIds { get { return partyIds; } }
		
		#region Public Methods
		[System.NonSerialized]
		public int savedPartySortId;

		ArrayList collectedPartyList = new ArrayList();

		public bool IsActivatedParty(PartyBonusType type)
		{
			return activatedParties.ContainsKey(type);
		}
		private List<SlotModel> partyList;
		
		private Dictionary<string, PartyModel> 				partyBonusDic		= new Dictionary<string, PartyModel>();
        private List<string> partyIds = new List<string>();
		
		private Dictionary<PartyBonusType, PartyModel> 		activatedParties 	= new Dictionary<PartyBonusType, PartyModel>();
		private string 										activatedPartyName;

		/// <summary>
		/// Write-only: GetPartyList must run before StartPartyCheck, because the check iterates the
		/// table it rebuilds. Because the rebuild clears the table, it also brings back any parties
		/// that PartyVerifying had removed.
		/// </summary>
		public List<SlotModel> PartyList
		{
			set
			{
				partyList = value;
				GetPartyList();
				StartPartyCheck();
			}
		}

		public string ActivatedPartyName
		{
			get{return activatedPartyName; }
		}

		/// <summary>
		/// Counts as initialised once any party entry has been loaded, so an empty local bonus
		/// table keeps it false.
		/// </summary>
		public bool isInited
        {
			get
			{
				return partyBonusDic.Count != 0; 
			}
		}

		#endregion

		#region party Information
		
		/// <summary>
		/// An inactive type gives a neutral factor, so Multiplied(AttackRaise) returning 1 leaves a
		/// value unchanged when it is multiplied by the result.
		/// </summary>
		public float Cycle(PartyBonusType type)
		{
			if(IsActivatedParty(type))
				return activatedParties[type].Cycle;
			return 1f;
		}
		
		public float Multiplied(PartyBonusType type)
		{
			if(IsActivatedParty(type))
				return activatedParties[type].Multiplied;
			return 1f;
		}
		
		public int Plus(PartyBonusType type)
		{
			if(IsActivatedParty(type))
				return activatedParties[type].Plus;
			return 0;
		}
		
		#endregion
		
		public override void Init()
		{
			base.Init();
			// Registers OnApiDataChanged for "item_book" updates; OnDestroy removes the
			// registration.
			var cache = ApiManager.Instance.Cache;
			cache.Register(OnApiDataChanged, "item_book");
			
			Debug.Log("PartyStorage => Init)");
		}
		
		public void OnDestroy()
		{
            if(ApiManager.Instance != null && ApiManager.Instance.Cache != null){
				//參조할 ApiManager가 없는 상황이라면 패스합니다.
			    ApiManager.Instance.Cache.Unregister(OnApiDataChanged);
            }
		}

		public void GetPartyList()
		{
            partyBonusDic.Clear();
            partyIds.Clear();

            // Sizes 2, 3 and 4 in turn. Each bonus list holds hashtables keyed by party id, and
            // the first occurrence of an id wins, so an id repeated under a larger size keeps its
            // smaller-size entry.
            for (int i=2; i<5; i++)
            {
				ArrayList partyBonusList  = ModelManager.Instance.LocalDataStorage.GetPartyBonusInfo(i.ToString());
                ArrayList partynames = TextManager.Instance.GetValue<ArrayList>("PartyNames." + i.ToString());

                if (partyBonusList != null && partyBonusList.Count > 0)
                {                    
					foreach(var block in partyBonusList)
                    {
                        foreach (var partyId in (block as Hashtable).Keys)
                        {
							Hashtable party = (block as Hashtable)[partyId] as Hashtable;

							if (!partyBonusDic.ContainsKey(partyId as string))
							{
								partyBonusDic.Add(partyId as string, new PartyModel(party, i));
                                partyIds.Add(partyId as string);
                            }
                        }
                    }
                    
                    // A size with bonus data but no name list keeps its entries without names.
                    if (partynames != null)
                    foreach (var block in partynames)
                    {
                        foreach (var partyId in (block as Hashtable).Keys)
                        {
							Hashtable party = (block as Hashtable)[partyId] as Hashtable;

                            // Names are attached only to ids already in the table and are read
                            // only for sizes that have bonus data.
                            if (partyBonusDic.ContainsKey(partyId as string))
                            {
                                partyBonusDic[partyId as string].PartyName = party["Name"] as string;
                            }
                        }
                    }
                }
            }            
		}

		/// <summary>
		/// Starts from nothing on every call. A party counts when ModelUtil.SlotModelContain
		/// accepts its members for the lineup; the first such party of a type is added and later
		/// ones replace it only under the rules in the switch.
		/// </summary>
		private void StartPartyCheck()
		{
			activatedPartyName = null;
			activatedParties.Clear();

			foreach(KeyValuePair<string, PartyModel> partyPair in partyBonusDic)
			{
				var party = partyPair.Value;
								
				if(ModelUtil.SlotModelContain(partyList, party.Members))
				{
					if(activatedParties.ContainsKey(party.BonusType))
					{
						// AttackBonus keeps the higher Plus, the multiplier types keep the higher
						// Multiplied, CooltimeDecrease keeps the lower Multiplied and PartyAttack
						// keeps the lower Cycle; for example AttackRaise parties at 1.1 and 1.2
						// leave 1.2 active. Other types keep the first match, and
						// activatedPartyName ends up as the last party added or replaced.
						switch(party.BonusType)
						{
							case PartyBonusType.AttackBonus:
								if(activatedParties[party.BonusType].Plus < party.Plus)
								{
									activatedPartyName = partyPair.Key;
									activatedParties[party.BonusType] = party;
								}
							break;
							case PartyBonusType.AttackRaise:
							case PartyBonusType.CriticalRaise:
							case PartyBonusType.RangeIncrease:
							case PartyBonusType.BerserkScoreBonus:
							case PartyBonusType.KillScoreBonus:
							case PartyBonusType.GainExpensiveRuby:
								if(activatedParties[party.BonusType].Multiplied < party.Multiplied)
								{
									activatedPartyName = partyPair.Key;
									activatedParties[party.BonusType] = party;
								}
							break;
							case PartyBonusType.CooltimeDecrease:
								if(activatedParties[party.BonusType].Multiplied > party.Multiplied)
								{
									activatedPartyName = partyPair.Key;
									activatedParties[party.BonusType] = party;
								}
							break;
							case PartyBonusType.PartyAttack:
								if(activatedParties[party.BonusType].Cycle > party.Cycle)
								{
									activatedPartyName = partyPair.Key;
									activatedParties[party.BonusType] = party;
								}
							break;
						}
					}
					else
					{
						activatedPartyName = partyPair.Key;
						activatedParties.Add(party.BonusType, party);
					}
				}
			}
		}

		public void PartyVerifying()
        {
            // Ids are gathered first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException.
            var deleteList = new List<string>();
            foreach (var partyItem in this.partyBonusDic)
            {
				if(!partyItem.Value.isVerified())
                {
                    deleteList.Add(partyItem.Key);
                }
            }

            foreach (var partyName in deleteList)
            {
                this.partyBonusDic.Remove(partyName);
                this.partyIds.Remove(partyName);
            }
        }

		public bool IsCollected(string partyName)
		{
			return collectedPartyList.Contains(partyName);
		}

		/// <summary>
		/// Returns one entry per known party id, holding ModelUtil.SlotModelCompare's result for
		/// that party's members.
		/// </summary>
		public Dictionary<string,List<bool>> PartyCheck(List<SlotModel> slotlist)
		{
			Dictionary<string, List<bool>> tmpDic = new Dictionary<string, List<bool>>();

			foreach(KeyValuePair<string, PartyModel> partyPair in partyBonusDic)
			{
				var party = partyPair.Value;
				tmpDic.Add(partyPair.Key, ModelUtil.SlotModelCompare(slotlist, party.Members));
			}
			return tmpDic;
		}

		private void OnApiDataChanged(Hashtable prev, Hashtable changed)
		{
			if (changed.ContainsKey("item_book"))
			{
				var itembook = changed["item_book"] as Hashtable;
				ArrayList parties= itembook["parties"] as ArrayList;

                // The table is built first if it is empty, because only ids present in it are kept
                // as collected.
                if (!ModelManager.Instance.PartyStorage.isInited)
                    ModelManager.Instance.PartyStorage.GetPartyList();

				// The collected list is replaced on each update, skipping empty names and ids that
				// the table does not know.
				collectedPartyList.Clear();
                foreach (var partyName in parties)
                {
                    if (!string.IsNullOrEmpty(partyName as string))
                    {
                        if (partyBonusDic.ContainsKey(partyName as string))
                        {
                            collectedPartyList.Add(partyName as string);
                        }
                    }
                }
			}
		}

        public void SortByName()
        {
            partyIds.Sort(SortByName);
        }

        public void SortByHave()
        {
            partyIds.Sort(SortByHave);
        }

        private int SortByName(string prevId, string nextId)
        {
            return SortByLength(prevId, nextId, NameComparer);
        }

        /// <summary>
        /// Larger parties sort first: a 4-member and a 2-member party give A=4, B=2 and return -1,
        /// so the 4-member party comes first. Equal sizes defer to otherComparer.
        /// </summary>
        private int SortByLength(string prevId, string nextId, Func<string, string, int> otherComparer)
        {
            var A = partyBonusDic[prevId].Members.Count;
            var B = partyBonusDic[nextId].Members.Count;

            if (A < B)
            {
                return 1;
            }
            else if (A == B)
            {
                if (null != otherComparer)
                {
                    return otherComparer(prevId, nextId);
                }
                else
                    return 0;
            }
            else
            {
                return -1;
            }
        }

        private int SortByHave(string prevId, string nextId)
        {
            return SortByLength(prevId, nextId, HaveComparer);
        }

        private int NameComparer(string prev, string next)
        {
            // string.Compare places a null name before any non-null name.
            return string.Compare(partyBonusDic[prev].PartyName, partyBonusDic[next].PartyName);
        }

	    /// <summary>
	    /// Compares how many members each party lacks in the inventory, and the one lacking fewer
	    /// comes first: missing 1 against missing 3 returns -2. Ties fall back to SortByName.
	    /// </summary>
	    private int HaveComparer(string prev, string next)
	    {
	        var slotSize1 = partyBonusDic[prev].Members.Count;
	        var slotSize2 = partyBonusDic[next].Members.Count;

	        foreach (var actor in partyBonusDic[prev].Members)
	        {
	            if (ModelManager.Instance.InventoryStorage.ExistActor(actor as string))
	            {
	                slotSize1--;
	            }
	        }

	        foreach (var actor in partyBonusDic[next].Members)
	        {
	            if (ModelManager.Instance.InventoryStorage.ExistActor(actor as string))
	            {
	                slotSize2--;
	            }
	        }
	        if (slotSize1 - slotSize2 != 0)
	        {
	            return slotSize1 - slotSize2;
	        }

	        return SortByName(prev, next);
	    }

	}
}
