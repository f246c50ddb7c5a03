using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
	using Locale;

	/// <summary>
	/// Locale UILabel2.
	/// </summary>
    [Serializable]
	public class LocaleUILabel2
	{
        /// <summary>
		/// The locale label.
		/// </summary>
		[Serializable]
        private class LocaleLabel
        {
			/// <summary>
			/// The locale type.
			/// </summary>
            [SerializeField]
			private LocaleType localeType;

			/// <summary>
			/// The label.
			/// </summary>
            [SerializeField]
			private UILabel2 label;
            
			// Accessor of variables
            public LocaleType LocaleType
            {
                get
                {
                    return localeType;
                }
            }

            public UILabel2 Label
            {
                get
                {
                    return this.label;
                }
            }
        }

        /// <summary>
		/// The locale label.
		/// </summary>
        [SerializeField]
        private List<LocaleLabel> localeLabel;

        /// <summary>
		/// Set text in all language.
		/// </summary>
		/// <param name="text">Text.</param>
        public void SetTextAllLocale(string text)
        {
        	// Sets the same text on every label regardless of locale.
        	foreach (var uiLabel in this.localeLabel)
        	{
        		uiLabel.Label.text = text;
        	}
        }

        /// <summary>
		/// Sets the locale label text.
		/// </summary>
		/// <param name="text">Text.</param>
		/// <param name="localeType">Locale Type.</param>
        public void SetTextWithLocaleCode(string text, LocaleType localeType)
        {
        	// Because of the fallback, a missing locale writes into the first entry's label.
        	var uiLabel = this.GetLocaleLabel(localeType);
        	
			if (uiLabel != null)
			{
				uiLabel.text = text;
			}
        }

        /// <summary>
		/// Gets the locale label.
		/// </summary>
		/// <returns>The locale label.</returns>
		/// <param name="localeType">Locale type.</param>
        public UILabel2 GetLocaleLabel(LocaleType localeType)
        {
        	// The first matching locale wins. Otherwise the first label is the default; null is
        	// returned only for an empty list.
        	var localeLabel = this.localeLabel.Find(lv => lv.LocaleType == localeType);
			
			if (localeLabel != null) {
				return localeLabel.Label;
			} else {
				if (this.localeLabel.Count > 0) {
					Debug.Log(string.Format("Not find LocaleValue(locale:{0}). Use default value(locale:{1})", localeType, this.localeLabel[0].LocaleType));
					return this.localeLabel[0].Label;
				} else {
					Debug.Log("Emtpy LocaleValue List");
				}
			}

			return null;
        }

        /// <summary>
		/// Sets the locale label active only.
		/// </summary>
		/// <param name="localeType">Locale type.</param>
		/// <param name="isActive">If set to <c>true</c> is active.</param>
        public void SetActiveOnly(LocaleType localeType, bool isActive)
        {
        	// Only labels of the given locale take isActive. All others are deactivated, even when
        	// isActive is true.
        	foreach(var localeLabel in localeLabel)
        	{
        		if (localeLabel.LocaleType == localeType)
        		{
        			localeLabel.Label.gameObject.SetActive(isActive);
        		}
        		else
        		{
        			localeLabel.Label.gameObject.SetActive(false);
        		}
        	}
        }
	}
}
