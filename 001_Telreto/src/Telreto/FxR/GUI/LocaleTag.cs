/*
 * Marks an object with the locales it belongs to, stored either as enum values or as strings; a
 * locale matches if it appears in either list.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR.Locale;

namespace Telreto.FxR.GUI
{
	public class LocaleTag : MonoBehaviour
	{
		[SerializeField]
		private List<string> tags;

		[SerializeField]
		private List<LocaleType> typeTag;

		public bool HasLocaleCode(string localeCode)
		{
			// Enum.Parse runs before either check and throws if localeCode is not a LocaleType
			// member name.
			var ut = (LocaleType)System.Enum.Parse(typeof(LocaleType), localeCode);
			if (tags.Contains(localeCode))
			{
				return true;
			}
			if (typeTag.Contains(ut))
			{
				return true;
			}
			return false;
		}

		public bool HasLocaleType(LocaleType localeType)
		{
			if (typeTag.Contains(localeType))
			{
				return true;
			}

			if (tags.Contains(localeType.ToString()))
			{
				return true;
			}

			return false;
		}
	}
}
