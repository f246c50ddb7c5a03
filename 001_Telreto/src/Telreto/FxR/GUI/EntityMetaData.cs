/*
 * Holds key-value metadata that Unity serializes as a list and the code reads as a dictionary.
 * Init copies the serialized pairs into the dictionary, with later duplicate keys overwriting
 * earlier ones, then empties the list; IsInitialized checks for that empty list. The indexer
 * returns null for missing keys instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Telreto.FxR.GUI
{
	[Serializable]
	public class KeyValueItem
	{
		public string Key;
		public string Value;
	}

	[Serializable]
	public class EntityMetaData : IEnumerable
	{
		[UnityEngine.SerializeField]
		private List<KeyValueItem> _keyValueList = new List<KeyValueItem>();
		private readonly Dictionary<string, object> _dictionary = new Dictionary<string, object>();

		public Dictionary<string, object> Dictionary { get { return _dictionary; } }
		public bool IsInitialized { get { return _keyValueList.Count == 0; } }

		public object this[string key]
		{
			get
			{
				if (_dictionary.ContainsKey(key))
					return _dictionary[key];

				return null;
			}
			set { _dictionary[key] = value; }
		}

		public void Init()
		{
			foreach (KeyValueItem item in _keyValueList)
				_dictionary[item.Key] = item.Value;

			_keyValueList.Clear();
		}

		public void Add(string key, object obj)
		{
			this[key] = obj;
		}

		public IEnumerator GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}
	}
}
