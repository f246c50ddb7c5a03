/*
 * Drives the API cache component directly. Apply takes a data table, an optional update table
 * keyed by dotted paths and an optional delete list. Register ties a callback to top-level keys.
 * Each test builds its tables with Table, then checks what GetData and the indexer return and
 * which callbacks ran, as recorded in told.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.Common;
using UnityEngine;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>How the API cache takes in a server answer (data, update, del) and tells the storages.</summary>
	public class MemoryKeyValueCacheTests : IDisposable
	{
		readonly MemoryKeyValueCache cache;
		/// <summary>
		/// Holds one entry per callback run: the storage's name, then the value its key had before
		/// and after the Apply that changed it.
		/// </summary>
		readonly List<Tuple<string, object, object>> told = new List<Tuple<string, object, object>>();

		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own cache object.
		/// PlayerLoop is reset before the object is made and again in Dispose.
		/// </summary>
		public MemoryKeyValueCacheTests()
		{
			PlayerLoop.Reset();
			cache = new GameObject("ApiCache").AddComponent<MemoryKeyValueCache>();
		}

		public void Dispose()
		{
			PlayerLoop.Reset();
		}

		static Hashtable Table(params object[] keysAndValues)
		{
			Hashtable table = new Hashtable();
			// Arguments go key, then value. An odd count throws IndexOutOfRangeException when the
			// last key is read, and a repeated key keeps its later value.
			for (int i = 0; i < keysAndValues.Length; i += 2) table[keysAndValues[i]] = keysAndValues[i + 1];
			return table;
		}

		[Fact]
		public void Apply_ReplacesDataThenFollowsDottedUpdateAndDeletePaths()
		{
			cache.Apply(Table("user", Table("gold", 1.0, "gem", 2.0), "stage", 1.0));
			cache.Apply(Table("stage", 3.0),
				Table("user.gold", 10.0, "quest.daily.count", 1.0, "stage.level", 5.0),
				new ArrayList { "user.gem" });

			Hashtable user = cache.GetData<Hashtable>("user");
			Assert.Equal(10.0, user["gold"]);
			Assert.False(user.ContainsKey("gem"));
			// Missing tables on the way are made; a path through a value that is no table is skipped.
			Assert.Equal(1.0, ((Hashtable)cache.GetData<Hashtable>("quest")["daily"])["count"]);
			// The data part replaced stage 1.0 with 3.0 before the updates ran, so stage.level met
			// that number and stage keeps 3.0.
			Assert.Equal(3.0, cache["stage"]);
		}

		void OnUserChanged(Hashtable previous, Hashtable changed)
		{
			told.Add(Tuple.Create("user", previous["user"], changed["user"]));
		}

		void OnShopChanged(Hashtable previous, Hashtable changed)
		{
			told.Add(Tuple.Create("shop", previous["shop_item"], changed["shop_item"]));
		}

		[Fact]
		public void Apply_TellsOnlyTheStoragesWhoseKeysChanged()
		{
			Hashtable oldUser = Table("gold", 1.0);
			Hashtable newUser = Table("gold", 2.0);
			cache.Apply(Table("user", oldUser, "shop_item", Table("sale", false)));
			cache.Register(OnUserChanged, "user", "items");
			cache.Register(OnShopChanged, "shop_item");

			cache.Apply(Table("user", newUser));
			cache.Apply(new Hashtable(), Table("shop_item.sale", true), null);
			// The storages unregister with a new delegate of the same method.
			cache.Unregister(OnUserChanged);
			cache.Apply(Table("user", oldUser));

			// Two calls are expected: the user swap to newUser and the shop_item.sale update. The
			// first Apply ran before Register, and the last one after Unregister.
			Assert.Equal(2, told.Count);
			Assert.Equal(Tuple.Create("user", (object)oldUser, (object)newUser), told[0]);
			Assert.Equal("shop", told[1].Item1);
			Assert.Equal(true, ((Hashtable)told[1].Item3)["sale"]);
		}
	}
}
