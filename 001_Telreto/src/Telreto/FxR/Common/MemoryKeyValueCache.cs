/*
 * Holds a tree of Hashtables in memory and tells subscribers when top-level keys change. Apply
 * replaces whole top-level entries, then sets or removes nested values addressed by dot-separated
 * key paths. For each top-level key it touches, it records the value from before and the new
 * value. Distribute then calls each registered callback that watches any changed top-level key and
 * passes it both tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telreto.FxR.Common
{
	/// <summary>
	/// Caches values in memory.
	/// </summary>
	public class MemoryKeyValueCache : MonoBehaviour
	{
		public delegate void DataChanged(Hashtable previous, Hashtable changed);

		private readonly Hashtable						_currentData				= new Hashtable();
		private readonly Hashtable						_previousData				= new Hashtable();
		private readonly Hashtable						_changedData				= new Hashtable();

		/// <summary>
		/// Maps each callback to the top-level keys it watches. Dictionary.Add throws if the same
		/// delegate is registered twice.
		/// </summary>
		private Dictionary<DataChanged, List<string>>	_subscriptionItemTable	= new Dictionary<DataChanged, List<string>>();

		public object this[string key]
		{
			get
			{
				return _currentData[key];
			}
		}

		public bool ContainsKey(string key)
		{
			return _currentData.ContainsKey(key);
		}

		/// <summary>
		/// Clear and Remove change data without notifying any subscriber.
		/// </summary>
		public void Clear()
		{
			_currentData.Clear();
		}

		public void Remove(string key)
		{
			_currentData.Remove(key);
		}

		public void Register(DataChanged dataChanged, params string[] subscriptionItems)
		{
			Register(dataChanged, new List<string>(subscriptionItems));
		}

		public void Register(DataChanged dataChanged, List<string> subscriptionItems)
		{
			_subscriptionItemTable.Add(dataChanged, subscriptionItems);
		}

		public void Unregister(DataChanged dataChanged)
		{
			_subscriptionItemTable.Remove(dataChanged);
		}

		private void UpdateByKeyPath(string[] keyPathComps, Action<Hashtable> updateFunc)
		{
			var firstComp = keyPathComps.First();

			// A top-level key is recorded only the first time this Apply touches it, so several
			// paths under one key keep the value from before the whole batch. The deep copy stops
			// later nested edits from changing that recorded value.
			if (_previousData.Contains(firstComp) == false) {
				_previousData[firstComp] = DeepCopy(this.GetData<object>(firstComp));
				_changedData[firstComp] = this.GetData<object>(firstComp);
			}
			
			var current = _currentData;
			
			// Walks every component but the last and creates missing Hashtables on the way. For
			// "a.b.c" it descends into a, then b, and the change applies to key c there. If a
			// value on the path isn't a Hashtable, the walk stops and the update is skipped.
			for(var i = 0; i < keyPathComps.Length - 1; ++i) {
				if (current.Contains(keyPathComps[i]) == false) {
					current[keyPathComps[i]] = new Hashtable();
				}
				
				current = current[keyPathComps[i]] as Hashtable;
				
				if (current == null) {
					break;
				}
			}

			if (current != null)
			{
				updateFunc(current);
			}

			_changedData[firstComp] = this.GetData<object>(firstComp);
		}

		private static object DeepCopy(object value)
		{
			var table = value as Hashtable;
			if (table == null) {
				return value;
			}

			var copy = new Hashtable();
			foreach (DictionaryEntry entry in table) {
				copy[entry.Key] = DeepCopy(entry.Value);
			}
			return copy;
		}

		public void Apply(Hashtable data, Hashtable update, ArrayList delete)
		{
			// Clearing here limits the tables passed to subscribers to the keys of this call.
			_previousData.Clear();
			_changedData.Clear();

			foreach (var key in data.Keys)
			{
				// This stores a reference to the old value, or null when the key was absent.
				_previousData[key] = this.GetData<object>(key);
				_changedData[key] = data[key];
				_currentData[key] = data[key];
			}
			
			if (update != null) {
				foreach (var keyPath in update.Keys)
				{
					var updateKeyPath = keyPath as string;
					
					if (updateKeyPath == null) {
						continue;
					}
					
					var comps = updateKeyPath.Split('.');
					UpdateByKeyPath(comps, hashtable => hashtable[comps.Last()] = update[keyPath]);
				}
			}
			
			if (delete != null) {
				foreach(var keyPath in delete)
				{
					var deleteKeyPath = keyPath as string;

					if (deleteKeyPath == null) {
						continue;
					}

					var comps = deleteKeyPath.Split('.');
					UpdateByKeyPath(comps, hashtable => hashtable.Remove(comps.Last()));
				}
			}

			Distribute(_previousData, _changedData);
		}
		
		public void Apply(Hashtable data)
		{
			this.Apply(data, null, null);
		}

		public T GetData<T>(object key) where T : class
		{
			if (!_currentData.ContainsKey(key))
			{
				return null;
			}

			return _currentData[key] as T;
		}

		private void Distribute(Hashtable previous, Hashtable changed)
		{
			foreach (var kv in _subscriptionItemTable)
			{
				// A callback runs at most once per Apply, even when several of its keys changed.
				if (kv.Value.Any(param => changed.ContainsKey(param)))
				{
					kv.Key(previous, changed);
				}
			}
		}
	}
}
