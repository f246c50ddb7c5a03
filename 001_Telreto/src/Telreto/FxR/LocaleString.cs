using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	using Locale;

	/// <summary>
	/// Locale string.
	/// Storge the string depends on locale type.
	/// </summary>
    [Serializable]
	public class LocaleString
	{
		/// <summary>
		/// Locale value.
		/// </summary>
		[Serializable]
        private class StringValue
        {
			/// <summary>
			/// The locale type.
			/// </summary>
            [SerializeField]
			private LocaleType localeType;

			/// <summary>
			/// The text.
			/// </summary>
            [SerializeField]
			private string text;
            
			// Accessor of variables
            public LocaleType LocaleType
            {
                get
                {
                    return localeType;
                }
            }

            public string Text
            {
                get
                {
                    return this.text;
                }
            }
        }

        /// <summary>
		/// The locale value
		/// </summary>
        [SerializeField]
        private List<StringValue> localeValue;

		/// <summary>
		/// Gets the string of locale.
		/// </summary>
		/// <returns>The localize string.</returns>
		/// <param name="localeType">Locale type.</param>
        public string GetLocaleString(LocaleType localeType)
        {
        	// The first entry matching the locale wins. Otherwise the first list entry serves as
        	// the default and a message is logged.
        	var localeLabel = localeValue.Find(lv => lv.LocaleType == localeType);
			
			if (localeLabel != null) {
				return localeLabel.Text;
			} else {
				if (localeValue.Count > 0) {
					Debug.Log(string.Format("Not find LocaleValue(locale:{0}). Use default value(locale:{1})", localeType, localeValue[0].LocaleType));
					return localeValue[0].Text;
				} else {
					Debug.Log("Emtpy LocaleValue List");
				}
			}

			// Only reached when the list is empty.
			return string.Empty;
        }
	}
}
