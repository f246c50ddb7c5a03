/*
 * Serializable list of per-locale booleans. GetLocaleBool returns the value stored for the
 * requested locale. Without a match it logs and falls back to the first entry, and an empty list
 * gives false after a log message.
 */
using System;
using System.Collections.Generic;
using Telreto.FxR.Locale;
using UnityEngine;

namespace Telreto.FxR
{
    [Serializable]
	public class LocaleBool
	{
		[Serializable]
        private class LocaleValue
        {
            [SerializeField]
			private LocaleType localeType;
            [SerializeField]
			private bool value;
            
            public LocaleType LocaleType
            {
                get
                {
                    return localeType;
                }
            }

            public bool Value
            {
                get
                {
                    return this.value;
                }
            }
        }

        [SerializeField]
        private List<LocaleValue> localeValue = new List<LocaleValue>();
        public bool GetLocaleBool(LocaleType localeType)
        {
        	// Find returns the first match, so only the earliest entry counts when a locale is
        	// listed twice.
        	var localeBoolType = this.localeValue.Find(lv => lv.LocaleType == localeType);
			
			if (localeBoolType != null) {
				return localeBoolType.Value;
			} else {
				if (localeValue.Count > 0) {
					Debug.Log(string.Format("Not find LocaleValue(locale:{0}). Use default value(locale:{1})", localeType, localeValue[0].LocaleType));
					return localeValue[0].Value;
				} else {
					Debug.Log("Emtpy LocaleValue List");
				}
			}

			return false;
        }

	}
}
