/*
 * Builds rank-up recipe components from local data and looks them up by ingredient. Each character
 * or weapon record becomes a child GameObject with a RecipeModel, parented under a serialized
 * container and kept in a matching list. GetRecipe searches the list that fits the ingredient's
 * exact runtime type. LoadRecipeList must run before any lookup; until then GetRecipe finds
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Telreto.FxR
{
	public class RecipeStorage : StorageBase {

		[SerializeField]
		GameObject characterParent;

		[SerializeField]
		GameObject weaponParent;

		List<RecipeModel> characterRecipeList = new List<RecipeModel>();
		List<RecipeModel> weaponRecipeList = new List<RecipeModel>();


		public RecipeStorage(){}

		public override void Init(){
			base.Init();
			
			Debug.Log("RecipeStorage => Init)");
		}

		public void LoadRecipeList(){
			LoadCharacterRecipeList();
			LoadWeaponRecipeList();
		}

		public void OnDestroy(){}
		
		/// <summary>
		/// Matches exact types only, so a subclass of ActorModel or WeaponModel returns null.
		/// Returns the first recipe whose Type equals the actor's prefer or the weapon's type and
		/// whose OldRank equals the current Rank.
		/// </summary>
		public RecipeModel GetRecipe(IngredientModel targetModel){
			if(targetModel.GetType() == typeof(ActorModel)){
				ActorModel actorModel = targetModel as ActorModel;
				return characterRecipeList.Find(rm => rm.Type == actorModel.prefer && rm.OldRank == actorModel.Rank);
			}else if(targetModel.GetType() == typeof(WeaponModel)){
				WeaponModel weaponModel = targetModel as WeaponModel;
				return weaponRecipeList.Find(rm => rm.Type == weaponModel.type && rm.OldRank == weaponModel.Rank);
			}else{
				return null;
			}
		}

		private void LoadCharacterRecipeList(){
			ArrayList characterData = ModelManager.Instance.LocalDataStorage.GetRankUpCharacter();
			// Names objects from 1, so the third record becomes CharcterRecipe_3.
			int count = 1;
			
			if(characterData != null){
				foreach(object data in characterData){
					GameObject recipeObject = new GameObject("CharcterRecipe_"+count);
					recipeObject.transform.parent = characterParent.transform;
					
					RecipeModel recipeModel = recipeObject.AddComponent<RecipeModel>();
					if(recipeModel != null){
						recipeModel.Init(data as Hashtable);
					}
					
					characterRecipeList.Add(recipeModel);
					count++;
				}
			}
		}
		
		public void LoadWeaponRecipeList(){
			ArrayList weaponData = ModelManager.Instance.LocalDataStorage.GetRankUpWeapon();
			int count = 1;
			
			if(weaponData != null){
				foreach(object data in weaponData){
					GameObject recipeObject = new GameObject("WeaponRecipe_"+count);
					recipeObject.transform.parent = weaponParent.transform;
					
					RecipeModel recipeModel = recipeObject.AddComponent<RecipeModel>();
					if(recipeModel != null){
						recipeModel.Init(data as Hashtable);
					}
					
					weaponRecipeList.Add(recipeModel);
					count++;
				}
			}
		}
	}
}
