/*
 * Static wrapper over Unity PlayerPrefs that stores every value as a string, with typed getters, a
 * list format joined by '|', and optional AES encryption. Before each string read or write it
 * makes sure a device key exists under USER_DID_KEY, seeding it from
 * SystemInfo.deviceUniqueIdentifier, and that stored value is the password passed to Crypto. Plain
 * calls neither encrypt nor decrypt, so a value written with encrypt set has to be read with
 * decrypt set. The two check methods tell encrypted text from plain text by comparing a stored
 * value with its decryption.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;


namespace Telreto.FxR.Util
{
    public class FxRPlayerPrefs
    {
        // 옛 experan의 preference key들을 이전하기 위해 key를 그대로 사용한 케이스가 있음.
        public const string STORY_HASH_CODE_KEY = "stroy_hash_code";
        public const string LAST_SELECT_PARTY_PARTY_KEY = "last_select_party_code";
        public const string USER_DID_KEY = "udid";

        public const string LOCKED_ACTOR_KEY = "locked_actor_inventory_keys";
        public const string LOCKED_WEAPON_KEY = "locked_weapon_inventory_keys";
        public const string LOCKED_TROPHY_KEY = "locked_trophy_inventory_keys";

        public const char LIST_SEPERATOR_CHAR = '|';

        static bool didRefreshaDefaultCryptoKey = false;


        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static int GetInt(string key)
        {
            // PlayerPrefs.GetString returns an empty string for a missing key, so a missing key
            // reads as 0, while non-numeric text makes Parse throw.
            if (FxRPlayerPrefs.GetString(key) == string.Empty)
                return 0;

            return Int32.Parse(FxRPlayerPrefs.GetString(key));
        }

        public static void SetFloat(string key, float value)
        {
            SetString(key, value.ToString());
        }

        public static float GetFloat(string key)
        {
            if (FxRPlayerPrefs.GetString(key) == string.Empty)
                return 0;

            return Single.Parse(FxRPlayerPrefs.GetString(key));
        }

        public static void SetDouble(string key, double value)
        {
            SetString(key, value.ToString());
        }

        public static double GetDouble(string key)
        {
            if (FxRPlayerPrefs.GetString(key) == string.Empty)
                return 0;

            return Double.Parse(FxRPlayerPrefs.GetString(key));
        }

        /// <summary>
        /// A value containing '|' comes back as several entries; a null or empty list is stored as
        /// an empty string.
        /// </summary>
        public static void SetStringList(string key, List<string> values)
        {
            StringBuilder builder = new StringBuilder();
            if (values != null)
            {
                foreach (string value in values)
                {
                    if (builder.Length > 0)
                        builder.Append(LIST_SEPERATOR_CHAR);
                    builder.Append(value);
                }
            }
            SetString(key, builder.ToString());
        }

        public static List<string> GetStringList(string key)
        {
            List<string> values = new List<string>();
            // A key holding an empty string gives a list with one empty entry, because Split on
            // empty text returns one element; a missing key gives an empty list.
            if (HasKey(key))
            {
                string savedStringListString = FxRPlayerPrefs.GetString(key);
                values.AddRange(savedStringListString.Split(LIST_SEPERATOR_CHAR));
            }
            return values;
        }

        public static void SetString(string key, long value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            FxRPlayerPrefs.SetString(key, value, false);
        }

        /// <summary>
        /// The flag makes the check run once per process, so a device key deleted later is not
        /// recreated here. It is set before SetString, so the nested call back into this method
        /// returns at once.
        /// </summary>
        static void RefreshaDefaultCryptoKey() {
            if (didRefreshaDefaultCryptoKey)
                return;
            didRefreshaDefaultCryptoKey = true;
            if (!FxRPlayerPrefs.HasKey(USER_DID_KEY))
                SetString(USER_DID_KEY, SystemInfo.deviceUniqueIdentifier);
        }

        public static void SetString(string key, string value, bool encrypt)
        {
            RefreshaDefaultCryptoKey();
            
            // Null or empty values are stored without encryption even when encrypt is set.
            if (!String.IsNullOrEmpty(value) && encrypt && FxRPlayerPrefs.HasKey(USER_DID_KEY))
                value = Crypto.EncryptStringAES(value, FxRPlayerPrefs.GetString(USER_DID_KEY));

            PlayerPrefs.SetString(key, value);
        }

        public static string GetString(string key)
        {
            return FxRPlayerPrefs.GetString(key, false);
        }

        public static string GetString(string key, bool decrypt)
        {
            RefreshaDefaultCryptoKey();
            string value = PlayerPrefs.GetString(key);

            if (!String.IsNullOrEmpty(value) && decrypt && FxRPlayerPrefs.HasKey(USER_DID_KEY))
                value = Crypto.DecryptStringAES(value, FxRPlayerPrefs.GetString(USER_DID_KEY));

            return value;
        }

        /// <summary>
        /// Returns true only when decryption succeeds and changes the text. Text equal to its own
        /// decryption returns false, and any exception deletes the key and returns false.
        /// </summary>
        public static bool CheckDecrytableAndDestroyIfCorrupted(string key)
        {
            try
            {
                RefreshaDefaultCryptoKey();
                var encrypted = PlayerPrefs.GetString(key);
                var decrypted = Crypto.DecryptStringAES(encrypted, FxRPlayerPrefs.GetString(USER_DID_KEY));

                if (encrypted == decrypted)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                PlayerPrefs.DeleteKey(key);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing key counts as decryptable; an exception from decryption propagates here, and
        /// nothing is deleted.
        /// </summary>
        public static bool IsDecryptable(string key)
        {
            RefreshaDefaultCryptoKey();
            if (PlayerPrefs.HasKey(key))
            {
                var encrypted = PlayerPrefs.GetString(key);
                var decrypted = Crypto.DecryptStringAES(encrypted, FxRPlayerPrefs.GetString(USER_DID_KEY));

                if (encrypted == decrypted)
                {
                    return false;
                }
            }
            return true;
        }


        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
