/*
 * Turns one reward entry into a typed award. Init reads product_type and sets the award type. For
 * characters and weapons it builds child GameObjects carrying their own model components under
 * this object, while the other reward kinds keep only an amount. Callers then read the award
 * through the properties and use IsActor to pick out character rewards.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
	/// <summary>
	/// 월드 탐험 보상 모델 클래스
	/// slot, weapon, amount 등의 상품 정보들을 보유하고 있다
	/// </summary>
	public class WorldAwardModel : ModelBase
	{
		/// <summary>
		/// Ap and None have no case in Init, which never assigns them.
		/// </summary>
		public enum AwardType
		{
			Ap ,
			Money,
			Cash,
			Weapon,
			Character,
			Gotcha_ticket,
			Berserk,
			Revival,
			None,
		}

		[SerializeField]	private SlotModel 		slot;
		[SerializeField]	private WeaponModel 	weapon;
		[SerializeField]	private int				amount;
		[SerializeField]	private AwardType		awardType;

		/// <summary> 상품 초기화시에 사용되는  오브젝트 부모 </summary>
		[SerializeField]	private Transform		modelParent;


		//--------------------------------------------------------------------------------------------------
		#region Properties
		//--------------------------------------------------------------------------------------------------

		public SlotModel Slot
		{
			get{ return slot; }
		}

		public WeaponModel Weapon
		{
			get{ return weapon; }
		}

		public int Amount
		{
			get { return amount; }
		}

		public AwardType Type
		{
			get {	return awardType;	}
		}

		#endregion
		//--------------------------------------------------------------------------------------------------
		
		//--------------------------------------------------------------------------------------------------
		#region Init Methods
		//--------------------------------------------------------------------------------------------------

		public override void Init(Hashtable info)
		{
			base.Init(info);

			// Set before the switch so every model created below is parented under this award's
			// transform.
			this.modelParent = transform;

			//product_type에 맞는 모델 클래스 생성 및 초기화
			if(info != null && info.ContainsKey("product_type"))
			{
				string typeString = info["product_type"] as string;

				// Matching ignores case, e.g. "Weapon" selects the weapon case; an unrecognized
				// type leaves awardType and amount as they were.
				switch(typeString.ToLower())
				{
					case "character":
						awardType = AwardType.Character;
						
						if(info.ContainsKey("product_info"))
						{
							// GenerateSlotModel returns a SlotModel whose object already holds the
							// actor and the weapon; here that object is moved under this award.
							slot = GenerateSlotModel(info["product_info"] as Hashtable);
							slot.transform.parent = this.modelParent;
							slot.name = "SlotModel";
						}
						
						// inven_id goes on the slot's actor, not on the slot, and relies on
						// product_info having built slot above.
						if(info.ContainsKey("inven_id"))
							slot.ActorModel.InventoryKey = info["inven_id"] as string;
						
						if(info.ContainsKey("amount"))
							amount = (int)((double)info["amount"]);
						
						break;


					case "weapon":
						awardType = AwardType.Weapon;

						if(info.ContainsKey("product_info"))
						{
							WeaponModel weaponModel = new GameObject().AddComponent<WeaponModel>();
							weaponModel.transform.parent = this.modelParent;
							weaponModel.name = "WeaponModel";
							weapon = weaponModel;
							// Init runs after parenting; WeaponModel.Init also loads client data
							// for the weapon's Id.
							weapon.Init(info["product_info"] as Hashtable);
						}
						
						if(info.ContainsKey("inven_id"))
							weapon.InventoryKey = info["inven_id"] as string;
						
						if(info.ContainsKey("amount"))
							amount = (int)((double)info["amount"]);
						
						break;


					case "money":
						awardType = AwardType.Money;

						// For money, cash, gotcha_ticket, revival and berserk the amount key is
						// read without a ContainsKey check, so those entries must carry it.
						amount = (int)((double)info["amount"]);
						
						break;

					case "cash":
						awardType = AwardType.Cash;

						amount = (int)((double)info["amount"]);
						
						break;

					case "gotcha_ticket":
						awardType = AwardType.Gotcha_ticket;
						
						amount = (int)((double)info["amount"]);
						
						break;

					case "revival":
						awardType = AwardType.Revival;
						
						amount = (int)((double)info["amount"]);
						
						break;

					case "berserk":
						awardType = AwardType.Berserk;
						
						amount = (int)((double)info["amount"]);
						
						break;
				}
				
			}
		}

		/// <summary>
		/// ActorModel, WeaponModel, SlotModel 이렇게 3가지 모델을 생성한다
		/// </summary>
		private SlotModel GenerateSlotModel(Hashtable infoForModel)
		{
			//create ActorModel
			GameObject actorGameObject = new GameObject("ActorModel");
			// The actor is the only one of the three parts initialized from the reward data.
			ActorModel actorModel = actorGameObject.AddComponent<ActorModel>();
			
			if(actorModel != null)
				actorModel.Init(infoForModel);


			//create WeaponModel
			GameObject weaponGameObject = new GameObject("WeaponModel");
			WeaponModel weaponModel = weaponGameObject.AddComponent<WeaponModel>();
			
			// Init(null) skips the server block of WeaponModel.Init, so this weapon keeps its
			// default stats.
			if(weaponModel != null)
				weaponModel.Init(null);

			
			//create SlotModel
			GameObject slotGameObject = new GameObject("SlotModel");
			SlotModel slotModel = slotGameObject.AddComponent<SlotModel>();

			slotModel.ActorModel = actorModel;
			slotModel.WeaponModel = weaponModel;

			// Both parts become children of the slot object, so moving the slot under the award
			// moves all three.
			slotModel.ActorModel.transform.parent = slotModel.transform;
			slotModel.WeaponModel.transform.parent = slotModel.transform;


			return slotModel;
		}
		#endregion
		//--------------------------------------------------------------------------------------------------

		public bool IsActor()
		{
			// True only for Character awards.
			if(awardType == AwardType.Character)
			{
				return true;
			}

			return false;
		}

	}

}
