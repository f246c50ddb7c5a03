using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	/// <summary>
	/// Localized text table. It is the plain-text resource TEXT_TABLE_NAME, read through
	/// ResourceManager.LoadContentsTextResource (a downloaded plain-text bundle first, else
	/// Resources "Texts/" + LocalizationManager.GetTextPath() + "/texts"), a JSON object whose
	/// nested objects are reached by dotted keys: "Settings.UserId" is table["Settings"]["UserId"].
	/// </summary>
	public class TextManager
	{
		public const string TEXT_TABLE_NAME = "texts";

		private static TextManager instance;
		public static TextManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new TextManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Loaded on the first lookup after creation or Reset.
		/// </summary>
		private Hashtable table;

		/// <summary>
		/// A key that leads to no string gives the key itself back.
		/// </summary>
		public string this[string key]
		{
			get
			{
				string text = GetValue<string>(key);
				return text != null ? text : key;
			}
		}

		/// <summary>
		/// The value at the dotted key (a string, Hashtable or ArrayList as decoded), or null when
		/// it is missing or of another type.
		/// </summary>
		public T GetValue<T>(string key) where T : class
		{
			if (key == null)
			{
				return null;
			}

			if (table == null)
			{
				Load();
			}

			object node = table;
			foreach (string part in key.Split('.'))
			{
				Hashtable parent = node as Hashtable;
				if (parent == null)
				{
					return null;
				}
				node = parent[part];
			}
			return node as T;
		}

		/// <summary>
		/// Drops the table so the next lookup reads it again, e.g. after a new plain-text bundle
		/// has been downloaded.
		/// </summary>
		public void Reset()
		{
			table = null;
		}

		private void Load()
		{
			List<string> texts = ResourceManager.Instance.LoadContentsTextResource(new List<string> { TEXT_TABLE_NAME });
			if (texts.Count > 0)
			{
				table = MiniJSON.jsonDecode(texts[0]) as Hashtable;
			}

			if (table == null)
			{
				Debug.Log("TextManager => No text table: " + TEXT_TABLE_NAME);
				table = new Hashtable();
			}
		}
	}
}
