/*
 * Describes a trophy held as an ingredient, merging the server's amount and capacity with level,
 * rank, rank-up flag and skin name read from local storage. Init applies base data, then server
 * data, then client data keyed by Id. A separate selected count, reset whenever Count is assigned,
 * scales the experience the trophy contributes.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
	public class TrophyModel : IngredientModel
	{
		[SerializeField]
		private int capacity;
		[SerializeField]
		private int count;

		[SerializeField]
		private bool onlyLevelUp;

		public string SkinName;
		private int selectedCount;

		public int Count
		{
			get { return count; }
			set 
			{
                this.count = value;
				// Assigning a new count clears any selection; LoadServerData writes the field
				// directly and so keeps the selection.
				this.selectedCount = 0;
			}
		}

		public int SelectedCount
		{
			get { return selectedCount ; }
			set { selectedCount = value; }
		}

		/// <summary>
		/// True only on exact equality, so a count above capacity reads as false.
		/// </summary>
		public bool isMaxCount
		{
			get
			{
				if (this.count == this.capacity)
				{
					return true;
				}

				return false;
			}
		}

		public bool OnlyLevelUp
		{
			get { return onlyLevelUp; }
		}

		public override int IngredientExp 
		{
			get
			{
                // Per-unit experience times the selection: 50 with 3 selected gives 150, and
                // nothing selected gives 0.
                return this.ingredientExp * selectedCount;
            }
		}

		public override void Init(Hashtable info)
		{
			base.Init(info);

			LoadServerData(info);
            LoadClientData(this.Id);
		}

		public void LoadServerData(Hashtable info)
		{
			if (info != null)
			{
				// NOTE : holderInfo 에는 서버에서 내려오는 데이터만 들어있음. 수량과 정원.
				if (info.ContainsKey("amount"))
				{
					this.count = (int)(double)info["amount"];
				}
				if (info.ContainsKey("capacity"))
				{
					this.capacity = (int)(double)info["capacity"];
				}
			}
		}

		public override string GetName()
		{
			string text = string.Format("{0}.Name", Id);
			return TextManager.Instance[text];
		}

		public override string GetSkinName()
		{
            return SkinName;
		}

        /// <summary>
        /// Skips null or empty ids. ForRankup "Y" clears onlyLevelUp, "N" sets it and any other
        /// value leaves it; SkinName becomes the id only when local storage has an entry for it.
        /// </summary>
        public void LoadClientData(string id)
		{
			if (id == null || id == string.Empty)
			{
				return;
			}

			if (ModelManager.Instance.LocalDataStorage != null)
			{
				// NOTE : trophyInfo 에는 클라이언트에 있는 정보(레벨, 등급, 레벨업 가능여부, 스킨명)
				Hashtable trophyInfo = ModelManager.Instance.LocalDataStorage.GetTrophyInfo(id);
				if (trophyInfo != null)
				{
					if (trophyInfo.ContainsKey("Level"))
					{
						this.Level = (int)(double)trophyInfo["Level"];
					}
					if (trophyInfo.ContainsKey("Rank"))
					{
						this.Rank = trophyInfo["Rank"] as string;
					}
					if (trophyInfo.ContainsKey("ForRankup"))
					{
						string rankUpCheck = trophyInfo["ForRankup"] as string;
						if (rankUpCheck == "Y")
						{
							this.onlyLevelUp = false;
						}
						else if (rankUpCheck == "N")
						{
							this.onlyLevelUp = true;
						}
					}
					this.SkinName = id;
				}
			}
		}
	}
}
