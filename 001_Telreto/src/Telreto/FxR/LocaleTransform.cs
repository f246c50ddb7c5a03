using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	using Locale;

	[Serializable]
	public class LocaleTransform
	{		
		/// <summary>
		/// Transform object for one locale.
		/// </summary>
		[Serializable]
        private class LocaleValue
        {	
			/// <summary>
			/// The locale type.
			/// </summary>
            [SerializeField]
			private LocaleType localeType;

			/// <summary>
			/// The transform.
			/// </summary>
            [SerializeField]
			private Transform value;
            
            public LocaleType LocaleType
            {
                get
                {
                    return localeType;
                }
            }

			/// <summary>
			/// The code is the enum member name.
			/// </summary>
			public string LocaleCode
			{
				get
				{
					return localeType.ToString();
				}
			}

            public Transform Value
            {
                get
                {
                    return this.value;
                }
            }
        }

		/// <summary>
		/// Transform table for each Locale Type.
		/// </summary>
        [SerializeField]
        private List<LocaleValue> localeValue;

		/// <summary>
		/// Gets the transform of LocaleType.
		/// </summary>
		/// <returns>The locale transform.</returns>
		/// <param name="localeType">Locale type.</param>
        public Transform GetLocaleTransform(LocaleType localeType)
        {
        	// The first entry matching the locale wins. Otherwise the first list entry serves as
        	// the default and a message is logged.
        	var localeLabel = localeValue.Find(lv => lv.LocaleType == localeType);
			
			if (localeLabel != null) {
				return localeLabel.Value;
			} else {
				if (localeValue.Count > 0) {
					Debug.Log(string.Format("Not find LocaleValue(locale:{0}). Use default value(locale:{1})", localeType, localeValue[0].LocaleType));
					return localeValue[0].Value;
				} else {
					Debug.Log("Emtpy LocaleValue List");
				}
			}

			// Only reached when the list is empty.
			return null;
        }

	}
}
