/*
 * Turns a SlotModel into keyed settings for an actor and pushes them into the actor's child
 * components. ApplyModelInfo fills four lookup tables (strings, floats, string lists and string
 * maps) under paths such as "Actor/Speed" or "Weapon/SkinNameList". For enemies it also derives
 * vulnerable points. It then has the bone system, animations and actions load from this object
 * through the Get accessors, and finally sets HP, score and one-kill bonus on the actor. While the
 * object is inactive, the model is only stored, and a later call with the same model applies it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
		public class SlotToActor : MonoBehaviour
		{
				private SlotModel slotModelToUse;
				/// <summary>
				/// True when a model was stored while inactive, so the early-exit check lets the
				/// next call with that model through.
				/// </summary>
				private bool shouldChangedButNotApplied;
				public SlotModel SlotModelToUse { get { return this.slotModelToUse; } }
				readonly private Dictionary <string, Dictionary<string,string>> dictionaryDictionary
						= new Dictionary<string, Dictionary<string, string>> ();
				readonly private Dictionary <string, List<string>> dictionaryList
						= new Dictionary<string, List<string>> ();
				readonly private Dictionary <string, string> stringDictionary
						= new Dictionary<string, string> ();
				readonly private Dictionary <string, float> floatDictionary
						= new Dictionary<string, float> ();

				#region Public Functions

				public void ApplyModelInfo (SlotModel slotModelToUse)
				{
						// A second call with the same model that was already applied does nothing.
						if ((slotModelToUse != null) && (this.slotModelToUse == slotModelToUse) && (shouldChangedButNotApplied == false))
						{
								return;
						}
						this.slotModelToUse = slotModelToUse;
						shouldChangedButNotApplied = false;

						if (gameObject.activeInHierarchy == false)
						{
								shouldChangedButNotApplied = true;
								return;
						}
						SetDictionary (slotModelToUse);
						// Only models whose Id contains "Enemy" get vulnerable points; the list is
						// cleared first so repeated applies do not pile up entries.
						if ((slotModelToUse.Id != null) && (slotModelToUse.Id.Contains ("Enemy") == true))
						{
								List <string> optionListToUse = new List<string> ();
								ObjectActorInteractive interactiveAgent = GetComponentInChildren <ObjectActorInteractive> ();
								interactiveAgent.VulnerablePointList.Clear ();
								// Picks the actor's option list; if there is none, the loop below
								// has nothing to add.
								foreach (KeyValuePair<string, List<string>> dictionaryPair in dictionaryList)
								{
										if (dictionaryPair.Key == "Actor/OptionList")
										{
												optionListToUse = dictionaryPair.Value;
												break;
										}
								}
								foreach (string optionToProcess in optionListToUse)
								{
										string optionToProcessLocal = optionToProcess;

										// Each elemental option adds the element it is weak to:
										// Fire to Water, Water to Nature, Nature to Fire, Light to
										// Dark and Dark to Light. Any other option is copied as it
										// is. Matching uses Contains, tested in this order.
										if (optionToProcessLocal.Contains ("Option_Fire"))
										{
												interactiveAgent.VulnerablePointList.Add ("Option_Water");
										}
										else if (optionToProcessLocal.Contains ("Option_Water"))
										{
												interactiveAgent.VulnerablePointList.Add ("Option_Nature");
										}
										else if (optionToProcessLocal.Contains ("Option_Nature"))
										{
												interactiveAgent.VulnerablePointList.Add ("Option_Fire");
										}
										else if (optionToProcessLocal.Contains ("Option_Light"))
										{
												interactiveAgent.VulnerablePointList.Add ("Option_Dark");
										}
										else if (optionToProcessLocal.Contains ("Option_Dark"))
										{
												interactiveAgent.VulnerablePointList.Add ("Option_Light");
										}
										else
										{
												interactiveAgent.VulnerablePointList.Add (optionToProcessLocal);
										}
								}
						}
						// These loads come after SetDictionary because the components read their
						// settings back through the Get accessors on this object.
						ObjectBoneSystem boneSystem = GetComponentInChildren <ObjectBoneSystem> ();
						if (boneSystem != null)
						{
								boneSystem.LoadResources (this);
						}
						ObjectAnimation [] animationList = GetComponentsInChildren <ObjectAnimation> ();
						foreach (ObjectAnimation animationToProcess in animationList)
						{
								if (animationToProcess != null)
								{
										animationToProcess.LoadResource (this);
								}
						}
						ActionBase [] actionList = GetComponentsInChildren <ActionBase> ();
						foreach (ActionBase actionToProcess in actionList)
						{
								if (actionToProcess != null)
								{
										actionToProcess.LoadSettings (this);
								}
						}
						ObjectActor actorComponent = GetComponentInChildren <ObjectActor> ();
						if (actorComponent != null)
						{
								// The original and current max HP are both set from Life before
								// Reset, so Reset works from the new values.
								actorComponent.OriginalMaxHP = actorComponent.MaxHP = slotModelToUse.ActorModel.Life;
								actorComponent.GivingScore = slotModelToUse.ActorModel.GivingScore;
								actorComponent.OnekillBonus = ModelManager.Instance.RankDataStorage.GetOneKillBonus (slotModelToUse.ActorModel.Rank);
								actorComponent.Reset ();
						}
				}

				/// <summary>
				/// All four tables are cleared first because Dictionary.Add throws on a key that
				/// already exists.
				/// </summary>
				private void SetDictionary (SlotModel slotModelToUse)
				{
						dictionaryList.Clear ();
						dictionaryDictionary.Clear ();
						stringDictionary.Clear ();
						floatDictionary.Clear ();
						if (slotModelToUse.ActorModel != null)
						{
								stringDictionary.Add ("Actor/SkinName", slotModelToUse.ActorModel.skinName);
								stringDictionary.Add ("Actor/Pivot", slotModelToUse.ActorModel.pivot);
								stringDictionary.Add ("Actor/HitParticle", slotModelToUse.ActorModel.hitParticle);
								if (slotModelToUse.ActorModel.Rank == "S")
								{
										// The aura entry exists only for rank "S"; for other ranks
										// GetDictionaryString returns null for it.
										stringDictionary.Add ("Actor/AuraEffectName", "Hero_S");
								}
								stringDictionary.Add ("Actor/AttackSoundName", slotModelToUse.ActorModel.attackSoundName);
								stringDictionary.Add ("Actor/BerserkSoundName", slotModelToUse.ActorModel.berserkSoundName);
								stringDictionary.Add ("Actor/QuoteSoundName", slotModelToUse.ActorModel.quoteSoundName);
								stringDictionary.Add ("Actor/JumpSoundName", slotModelToUse.ActorModel.jumpSoundName);
								stringDictionary.Add ("Actor/DieSoundName", slotModelToUse.ActorModel.dieSoundName);
								floatDictionary.Add ("Actor/Speed", slotModelToUse.ActorModel.Speed);
								floatDictionary.Add ("Actor/Attack", slotModelToUse.ActorModel.Attack);
								floatDictionary.Add ("Actor/Life", slotModelToUse.ActorModel.Life);
								List <string> optionListToUse = new List<string> ();
								// The options are copied into a new list, so later changes to the
								// table do not touch the model's list.
								foreach (string option in slotModelToUse.ActorModel.OptionList)
								{
										optionListToUse.Add (option);
								}
								dictionaryList.Add ("Actor/OptionList", optionListToUse);
						}
						Dictionary <string, string> skinDictionaryToUse = new Dictionary<string, string> ();
						// Without a weapon, the left hand takes the actor's skins and the right
						// hand is empty. No Weapon/ strings, floats or option list are added, so
						// their getters return null or 0.
						if (slotModelToUse.WeaponModel == null)
						{
								skinDictionaryToUse.Add ("handL_in", slotModelToUse.ActorModel.handL_in);
								skinDictionaryToUse.Add ("handL_out", slotModelToUse.ActorModel.handL_out);
								skinDictionaryToUse.Add ("handR_in", string.Empty);
								skinDictionaryToUse.Add ("handR_out", string.Empty);
								dictionaryDictionary.Add ("Weapon/SkinNameList", skinDictionaryToUse);
								return;
						}
						// For these weapon types, or a right hand of "Blunt_1", the left hand
						// keeps the actor's skins; otherwise the weapon supplies both hands.
						if ((slotModelToUse.WeaponModel.type == WeaponType.Onehanded) ||
								(slotModelToUse.WeaponModel.type == WeaponType.Wand) ||
								(slotModelToUse.WeaponModel.type == WeaponType.None) ||
								(slotModelToUse.WeaponModel.type == WeaponType.Staff) ||
								(slotModelToUse.WeaponModel.handR_in.Equals ("Blunt_1")))
						{
								skinDictionaryToUse.Add ("handL_in", slotModelToUse.ActorModel.handL_in);
								skinDictionaryToUse.Add ("handL_out", slotModelToUse.ActorModel.handL_out);
						}
						else
						{
								skinDictionaryToUse.Add ("handL_in", slotModelToUse.WeaponModel.handL_in);
								skinDictionaryToUse.Add ("handL_out", slotModelToUse.WeaponModel.handL_out);
						}
						skinDictionaryToUse.Add ("handR_in", slotModelToUse.WeaponModel.handR_in);
						skinDictionaryToUse.Add ("handR_out", slotModelToUse.WeaponModel.handR_out);
						dictionaryDictionary.Add ("Weapon/SkinNameList", skinDictionaryToUse);
						stringDictionary.Add ("Weapon/RunAniName", slotModelToUse.WeaponModel.runAniName);
						stringDictionary.Add ("Weapon/IdleAniName", slotModelToUse.WeaponModel.idleAniName);
						stringDictionary.Add ("Weapon/AttackAniName", slotModelToUse.WeaponModel.attackAniName);
						stringDictionary.Add ("Weapon/PrefabName", slotModelToUse.WeaponModel.prefabName);
						stringDictionary.Add ("Weapon/AttackEffectName", slotModelToUse.WeaponModel.attackEffectName);
						stringDictionary.Add ("Weapon/AttackSoundName", slotModelToUse.WeaponModel.attackSoundName);
						floatDictionary.Add ("Weapon/Range", slotModelToUse.WeaponModel.Range);
						floatDictionary.Add ("Weapon/Critical", slotModelToUse.WeaponModel.Critical);
						floatDictionary.Add ("Weapon/Cooltime", slotModelToUse.WeaponModel.Cooltime);
						if (slotModelToUse.WeaponModel.type == WeaponType.Crossbow)
						{
								// The DoubleSpeed key is set only for crossbows; other weapons
								// read 0 from GetDictionaryFloat.
								floatDictionary.Add ("Weapon/DoubleSpeed", 1f);
						}

						List <string> optionList = new List<string> ();
						foreach(string option in slotModelToUse.ActiveOptionList)
						{
							optionList.Add (option);
						}
						dictionaryList.Add ("Weapon/OptionList", optionList);

						// The combined attack is weapon + actor + bonus; for example 10 + 5 + 2
						// gives 17.
						floatDictionary.Add("Actor+Weapon/Attack", 
							slotModelToUse.WeaponModel.Attack + 
							slotModelToUse.ActorModel.Attack + 
							slotModelToUse.BonusAttack);

						// Close-range weapons get a vertical range of 2, and all others 1.
						if(slotModelToUse.WeaponModel.IsCloseRange) {
							floatDictionary.Add("Weapon/Range_Y", 2);
						} else {
							floatDictionary.Add("Weapon/Range_Y", 1);
						}

				}

				/// <summary>
				/// A missing path returns null here and in the string and map getters.
				/// </summary>
				public List <string> GetDictionaryList (string path)
				{
						if (dictionaryList.ContainsKey (path))
						{
								return dictionaryList [path];
						}
						return null;
				}
				
				public string GetDictionaryString (string path)
				{
						if (stringDictionary.ContainsKey (path))
						{
								return stringDictionary [path];
						}
						return null;
				}
				
				/// <summary>
				/// A missing path returns 0, which looks the same as a stored 0.
				/// </summary>
				public float GetDictionaryFloat (string path)
				{
						if (floatDictionary.ContainsKey (path))
						{
								return floatDictionary [path];
						}
						return 0;
				}
				
				public Dictionary <string, string> GetDictionaryDictionary (string path)
				{
						if (dictionaryDictionary.ContainsKey (path))
						{
								return dictionaryDictionary [path];
						}
						return null;
				}
				#endregion
		}
}
