/*
 * On Init, deactivates every child LocaleTag object that does not list the current locale; objects
 * that match keep their current active state.
 */
using UnityEngine;
using Telreto.FxR.Locale;

namespace Telreto.FxR.GUI
{
	public class LocaleController : ControllerBase
	{
		public override void Init(EntityMetaData metaData)
		{
			base.Init(metaData);

			LocaleTag[] tags = GetComponentsInChildren<LocaleTag>();
			LocaleType localeType = GetLocaleType();
			foreach (LocaleTag tag in tags)
			{
				bool hasLocale = tag.HasLocaleType(localeType);

				if (!hasLocale)
					tag.gameObject.SetActive(false);
			}
		}

		public LocaleType GetLocaleType()
		{
			return LocalizationManager.Instance.LocaleType;
		}

		public bool IsKakaoUsedLocale()
		{
			return LocalizationManager.Instance.UseKakaoLocale();
		}
	}
}
