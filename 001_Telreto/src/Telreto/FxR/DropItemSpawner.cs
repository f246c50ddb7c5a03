/*
 * Chooses and spawns drops for four drop types. Each type has a weighted item list and a list of
 * speed vectors, and types that are not matched fall to the box lists. SpawnObjectRandom rolls a
 * name from the weights and passes it to SpawnObject, which creates the actor through
 * ObjectController. Names containing "Enemy_" also get a random SlotModel from enemySlot applied.
 * Init, called lazily from the entry points, copies the serialized speed carriers into runtime
 * lists once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR
{
	public class DropItemSpawner : MonoBehaviour
	{
		[SerializeField]
		private EnemySlot enemySlot;

		private bool isInited;

		[SerializeField]
		private ListVector2Carrier FrontSpeedModification = new ListVector2Carrier();
		[SerializeField]
		private List<SpawnItemSet> FrontItemNameList = new List<SpawnItemSet>();
		[SerializeField]
		private ListVector2Carrier BackSpeedModification = new ListVector2Carrier();
		[SerializeField]
		private List<SpawnItemSet> BackItemNameList = new List<SpawnItemSet>();
		[SerializeField]
		private ListVector2Carrier BoxSpeedModification = new ListVector2Carrier();		
		[SerializeField]
		private List<SpawnItemSet> BoxItemNameList = new List<SpawnItemSet>();
		[SerializeField]
		private ListVector2Carrier TotemSpeedModification = new ListVector2Carrier();
		[SerializeField]
		private List<SpawnItemSet> TotemItemNameList = new List<SpawnItemSet>();

		/// <summary>
		/// Filled once by Init. SpeedModification returns these list instances themselves, so a
		/// caller that edits a returned list changes every later result.
		/// </summary>
		private List<Vector2> frontSpeedModifierList = new List<Vector2>();
		private List<Vector2> backSpeedModifierList = new List<Vector2>();
		private List<Vector2> boxSpeedModifierList = new List<Vector2>();
		private List<Vector2> totemSpeedModifierList = new List<Vector2>();

		/// <summary>
		/// Checked with Contains, so the marker can appear anywhere in a drop name.
		/// </summary>
		private string enemyString = "Enemy_";

		[System.Serializable]
		private class SpawnItemSet
		{
			public enum ItemName
			{
				Ruby_1,
				Ruby_2,
				Ruby_3,
				Item_Berserk,
				Item_Resurrect,
				Item_Magnet,
				Story_Objective,
				Totem_Attack_Straight,
			}

			[SerializeField]
			private ItemName dropItemName;
			[SerializeField]
			private float percentage;
			[SerializeField]
			private bool onlyForStory;

			public ItemName DropItemName { get { return dropItemName; } }

			/// <summary>
			/// While the hero effect is active, the Ruby_2 and Ruby_3 weights are multiplied by the
			/// party bonus. With weights 50, 30 and 20 and a multiplier of 2 on the 30, the list
			/// becomes 50, 60 and 20, so that entry rises from 30% to 60/130.
			/// </summary>
			public float Percentage 
			{ 
				get 
				{
					if (HeroController.Instance.HeroEffect.IsGainExpensiveRuby == true)
					{
						if (dropItemName == ItemName.Ruby_2 || dropItemName == ItemName.Ruby_3)
						{
							return percentage * ModelManager.Instance.PartyStorage.Multiplied(PartyStorage.PartyBonusType.GainExpensiveRuby);
						}
					}
					
					return percentage;
				}
			}

			public bool OnlyForStory { get { return onlyForStory; } }
		}
		
		void Start()
		{
		}

		/// <summary>
		/// The guard matters because a second pass would append the vectors again and duplicate
		/// every entry.
		/// </summary>
		private void Init()
		{
			if (isInited == true)
			{
				return;
			}

			isInited = true;

			foreach (Vector2 vector in FrontSpeedModification.value)
			{
				frontSpeedModifierList.Add (vector);
			}

			foreach (Vector2 vector in BackSpeedModification.value)
			{
				backSpeedModifierList.Add (vector);
			}

			foreach (Vector2 vector in BoxSpeedModification.value)
			{
				boxSpeedModifierList.Add (vector);
			}

			foreach (Vector2 vector in TotemSpeedModification.value)
			{
				totemSpeedModifierList.Add (vector);
			}
		}

		/// <summary>
		/// Backward, frontward and totem have their own lists; any other type gets the box list.
		/// </summary>
		public List<Vector2> SpeedModification(DropItemType dropItemType)
		{
			Init();

			if (dropItemType == DropItemType.BACKWARD)
			{
				return backSpeedModifierList;
			}
			else if (dropItemType == DropItemType.FRONTWARD)
			{
				return frontSpeedModifierList;
			}
			else if (dropItemType == DropItemType.TOTEM)
			{
				return totemSpeedModifierList;
			}
			else
			{
				return boxSpeedModifierList;
			}
		}

		public ObjectActor SpawnObjectRandom(DropItemType dropItemType)
		{
			Init();

			List<SpawnItemSet> fromList = null;
			if (dropItemType == DropItemType.BACKWARD)
			{
				fromList = BackItemNameList;
			}
			else if (dropItemType == DropItemType.FRONTWARD)
			{
				fromList = FrontItemNameList;
			}
			else if (dropItemType == DropItemType.TOTEM)
			{
				fromList = TotemItemNameList;
			}
			else
			{
				fromList = BoxItemNameList;
			}

			return SpawnObject(GetRandomItem(fromList));
		}

		/// <summary>
		/// Same weighted roll as SpawnObjectRandom without spawning anything; it can return an
		/// empty string.
		/// </summary>
		public string GetObjectRandomName(DropItemType dropItemType)
		{
			Init();
			
			List<SpawnItemSet> fromList = null;
			if (dropItemType == DropItemType.BACKWARD)
			{
				fromList = BackItemNameList;
			}
			else if (dropItemType == DropItemType.FRONTWARD)
			{
				fromList = FrontItemNameList;
			}
			else if (dropItemType == DropItemType.TOTEM)
			{
				fromList = TotemItemNameList;
			}
			else
			{
				fromList = BoxItemNameList;
			}
			
			return GetRandomItem(fromList);
		}

		/// <summary>
		/// An empty name from a failed roll contains no "Enemy_" and goes to the item branch
		/// unchanged. For enemies, a null result from the controller is returned before any model
		/// is applied.
		/// </summary>
		public ObjectActor SpawnObject(string objectToDrop)
		{
			// for enemy
			if (objectToDrop.Contains (enemyString) == true)
			{
				ObjectActor spawnedCharacter = ObjectController.Instance.AddObjectActor(objectToDrop);
				if (spawnedCharacter == null)
				{
					return null;
				}

				// An enemy without a dictionary entry keeps its default setup. Otherwise the
				// integer Random.Range excludes its upper bound, so each model in the list is
				// equally likely.
				if (enemySlot.EnemyInfoDictionary.ContainsKey(objectToDrop) == true)
				{
					List<SlotModel> list = enemySlot.EnemyInfoDictionary[objectToDrop];
					SlotModel model = list[Random.Range(0, list.Count)];

					SlotToActor slotToActor = spawnedCharacter.GetComponent<SlotToActor>();
					if (slotToActor != null)
					{
						slotToActor.ApplyModelInfo(model);
					}
				}

				return spawnedCharacter;
			}
			else 
			{
				ObjectActor item = ObjectController.Instance.AddObjectActor(objectToDrop);
				return item;
			}
		}

		///////////////////////

		private string GetRandomItem(List<SpawnItemSet> itemSet)
		{
			if (itemSet == null || itemSet.Count == 0)
			{
				return string.Empty;
			}

			List<float> checkPoints = new List<float>();
			float totalPercentage = 0f;
			float currentCheckPoint = 0;
			
			foreach (SpawnItemSet set in itemSet)
			{
				totalPercentage += set.Percentage;
			}

			foreach (SpawnItemSet set in itemSet)
			{
				checkPoints.Add(currentCheckPoint + set.Percentage / totalPercentage);
				currentCheckPoint += set.Percentage / totalPercentage;
			}
		
			float random = Random.Range(0f, 1f);		
			// If a story-only entry is hit outside story mode, the loop goes on. The next
			// threshold is at least as high, so the following entry is returned instead, or an
			// empty string if there is none.
			for (int i = 0; i < checkPoints.Count && i < itemSet.Count; i++)
			{
				if (random <= checkPoints[i])
				{
					if (itemSet[i].OnlyForStory)
					{
						if (ModelManager.Instance.SettingStorage.StoryModeActive)
						{
							return itemSet[i].DropItemName.ToString();
						}
					}
					else
					{
						return itemSet[i].DropItemName.ToString();
					}
				}
			}
			
			return string.Empty;
		}

		private string GetRandomItemHellBox(List<SpawnItemSet> itemSet)
		{
			if (itemSet == null || itemSet.Count == 0)
			{
				return string.Empty;
			}
			
			List<float> checkPoints = new List<float>();
			checkPoints.Add(0f);
			checkPoints.Add(0.3f);
			checkPoints.Add(1f);
			
			float random = Random.Range(0f, 1f);		
			for (int i = 0; i < checkPoints.Count && i < itemSet.Count; i++)
			{
				if (random <= checkPoints[i])
				{
					return itemSet[i].DropItemName.ToString();
				}
			}
			
			return string.Empty;
		}
	}
}
