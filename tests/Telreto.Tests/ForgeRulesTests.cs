/*
 * Checks the inventory sort orders, the rank-up recipe lookup and the level-up result directly on
 * model components, with no Player run. The nested Managers fixture is built once for the class:
 * it clears each manager's static lookup, points TELRETO_RESOURCES at the repository's Resources,
 * instantiates the Essential prefab and runs one frame. Every test then reads tables through
 * ModelManager.Instance. Dispose undoes the setup so that a later fixture finds fresh managers and
 * the earlier environment value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Telreto.FxR;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Telreto.Tests
{
	/// <summary>
	/// The rules the inventory and the forge rest on, against the game's own local tables (Resources/Texts/ja_JP):
	/// the inventory orders, the rank-up recipe lookup and the level-up cost. The persistent managers are the
	/// Essential prefab's, woken once as a scene does.
	/// </summary>
	public class ForgeRulesTests : IClassFixture<ForgeRulesTests.Managers>
	{
		/// <summary>The Essential prefab's managers, once for the class (the game finds ModelManager once).</summary>
		public sealed class Managers : IDisposable
		{
			/// <summary>
			/// Read when the field is initialised, which happens before the constructor body
			/// changes the variable, so Dispose can put back the value the process had before.
			/// </summary>
			readonly string savedResources = Environment.GetEnvironmentVariable("TELRETO_RESOURCES");

			/// <summary>
			/// The order matters here: stale static instances are cleared before the prefab is
			/// instantiated, so each manager binds to this prefab's objects; the resource path is
			/// set before the load that depends on it.
			/// </summary>
			public Managers()
			{
				PlayerLoop.Reset();
				ForgetManagers();
				Environment.SetEnvironmentVariable("TELRETO_RESOURCES", System.IO.Path.Combine(PlayerRun.Repository, "Resources"));
				Object.Instantiate(Resources.Load("Essential"));
				// One frame lets the freshly instantiated managers run their first-frame setup
				// before any test reads the tables.
				PlayerLoop.RunFrame();
			}

			public void Dispose()
			{
				PlayerLoop.Reset();
				ForgetManagers();
				// Clears the texts the managers loaded, so a later fixture using another resource
				// path does not see these tables.
				TextManager.Instance.Reset();
				Environment.SetEnvironmentVariable("TELRETO_RESOURCES", savedResources);
			}

			/// <summary>Each manager finds its scene object once a process; a new scene in the same process is found anew.</summary>
			static void ForgetManagers()
			{
				// Every type in the managers' assembly is scanned; only a type that declares both
				// private static fields, didFindBefore and instance, is reset, and any other type
				// is skipped.
				foreach (Type type in typeof(ModelManager).Assembly.GetTypes())
				{
					FieldInfo found = type.GetField("didFindBefore", BindingFlags.Static | BindingFlags.NonPublic);
					FieldInfo instance = type.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
					if (found == null || instance == null) continue;
					found.SetValue(null, false);
					instance.SetValue(null, null);
				}
			}
		}

		/// <summary>
		/// Builds a detached model on a new GameObject named after its inventory key; the numbers
		/// go into the init table as double.
		/// </summary>
		static T Model<T>(string key, string id, string rank, int level, int curExp, float attack) where T : IngredientModel
		{
			T model = new GameObject(key).AddComponent<T>();
			model.InventoryKey = key;
			model.Init(new Hashtable { { "id", id }, { "rank", rank }, { "lv", (double)level }, { "cur_exp", (double)curExp }, { "attack", (double)attack } });
			return model;
		}

		[Fact]
		public void InventoryOrders_NewestFirst_AndByAttackThenRank()
		{
			// Keys are chosen so that string order and number order differ: descending by string
			// would give 3, 2, 10, 1, while the expected 10, 3, 2, 1 shows the keys are compared
			// as numbers, largest (newest) first.
			ActorModel older = Model<ActorModel>("2", "Hero_001", "C", 1, 0, 10);
			ActorModel newer = Model<ActorModel>("10", "Hero_002", "C", 1, 0, 10);
			ActorModel strongerB = Model<ActorModel>("3", "Hero_003", "B", 1, 0, 10);
			ActorModel strongest = Model<ActorModel>("1", "Hero_001", "C", 1, 0, 30);

			List<ActorModel> list = new List<ActorModel> { older, strongest, newer, strongerB };
			list.Sort(Sorters.InventorySorters.SortByKey);
			Assert.Equal(new[] { "10", "3", "2", "1" }, list.ConvertAll(m => m.InventoryKey));

			// Attack 30 comes first; among the three with attack 10, the rank B model comes before
			// the two rank C ones.
			list.Sort(Sorters.InventorySorters.SortByAttack);
			Assert.Equal(strongest, list[0]);
			Assert.Equal(strongerB, list[1]);
		}

		[Fact]
		public void RecipeLookup_ByPreferredTypeAndRank()
		{
			RecipeStorage recipes = ModelManager.Instance.RecipeStorage;

			RecipeModel swordsman = recipes.GetRecipe(Model<ActorModel>("1", "Hero_001", "C", 5, 0, 0));
			RecipeModel bow = recipes.GetRecipe(Model<WeaponModel>("2", "Weapon_002", "C", 5, 0, 0));

			Assert.Equal("B", swordsman.NewRank);
			Assert.Equal(1, swordsman.IngredientList[0].Amount);
			Assert.Equal(2, bow.IngredientList[0].Amount);
			// A rank B character has no recipe, so the lookup returns null rather than throwing.
			Assert.Null(recipes.GetRecipe(Model<ActorModel>("3", "Hero_001", "B", 5, 0, 0)));
		}

		[Fact]
		public void LevelUpCost_FollowsEachLevelsFactor_AndStopsAtTheMaxLevel()
		{
			List<IngredientModel> oneIngredient = new List<IngredientModel> { Model<ActorModel>("9", "Hero_002", "C", 1, 0, 0) };

			// Level 1 with 95 experience plus one ingredient crosses into level 2, and the
			// expected commission is 15; level 4 with 395 experience reaches level 5 and is
			// reported as the maximum.
			IngredientModel.LevelUpResultInfo crossing = Model<ActorModel>("1", "Hero_001", "C", 1, 95, 0).GetIngredientResult(oneIngredient);
			IngredientModel.LevelUpResultInfo toMax = Model<ActorModel>("2", "Hero_001", "C", 4, 395, 0).GetIngredientResult(oneIngredient);

			Assert.Equal(2, crossing.Level);
			Assert.Equal(5 + 5 * 2, crossing.Commission);
			Assert.False(crossing.IsMaxLevel);
			Assert.Equal(5, toMax.Level);
			Assert.True(toMax.IsMaxLevel);
		}
	}
}
