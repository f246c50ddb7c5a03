/*
 * In-memory key-value store with a PlayerPrefs-like API, held as a serialized list of KeyValue
 * pairs so entries can also be set on the component. Each lookup is a linear search that stops at
 * the first matching key. SetString updates that entry or appends a new one, so keys added through
 * these methods stay unique. Ints and floats are stored as their ToString text and parsed back on
 * read, and an absent key reads as 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Telreto.FxR.Util
{
    public class DummyPlayerPrefs : MonoBehaviour
    {
        [Serializable]
        public class KeyValue
        {
            public string key;
            public string value;
        }

        public List<KeyValue> Prefs = new List<KeyValue>();

        #region private properties
        private static DummyPlayerPrefs instance;
        #endregion

        #region public properties
        protected static string lookupName = "DummyPlayerPrefs"; // or prefab name
        /// <summary>
        /// A failed lookup is not remembered, so each access while the instance is null searches
        /// the scene again.
        /// </summary>
        public static DummyPlayerPrefs Instance {
            get {
                // if we aren't initialized yet, do so
                if (instance == null) {
                    // check if the game object exists in the scene
                    GameObject go = GameObject.Find(lookupName);
                    if (go != null)
                    {
                        instance = go.GetComponent<DummyPlayerPrefs>();
                    }

                    return instance;
                }

                return instance;
            }
        }

        public static bool Enabled
        {
            get
            {
                // False when no object named lookupName has this component, or when that component
                // is disabled.
                return Instance != null && Instance.enabled;
            }
        }
        #endregion

        void Awake()
        {
            DontDestroyOnLoad(this);
        }

        public void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public int GetInt(string key)
        {
            string str = GetString(key);

            // Stored text that isn't an integer makes int.Parse throw; only a missing key gives 0.
            if (str != null)
                return int.Parse(str);

            return 0;
        }

        public void SetFloat(string key, float value)
        {
            SetString(key, value.ToString());
        }

        public float GetFloat(string key)
        {
            string str = GetString(key);

            // float.ToString and float.Parse both use the current culture, so a stored value is
            // read back in the culture that is current at read time.
            if (str != null)
                return float.Parse(str);

            return 0f;
        }
        
        public void SetString(string key, string value)
        {
            KeyValue keyValue = Prefs.Find(item => item.key == key);

            if (keyValue != null)
            {
                keyValue.value = value;

                return;
            }

            keyValue = new KeyValue
            {
                key = key,
                value = value
            };

            Prefs.Add(keyValue);
        }

        public string GetString(string key)
        {
            KeyValue keyValue = Prefs.Find(item => item.key == key);

            if (keyValue != null)
                return keyValue.value;

            return null;
        }

        public bool HasKey(string key)
        {
            KeyValue keyValue = Prefs.Find(item => item.key == key);

            return keyValue != null;
        }

        public void DeleteKey(string key)
        {
            KeyValue keyValue = Prefs.Find(item => item.key == key);

            if (keyValue == null)
                return;

            Prefs.Remove(keyValue);
        }

        public void DeleteAll()
        {
            Prefs.Clear();
        }
    }
}
