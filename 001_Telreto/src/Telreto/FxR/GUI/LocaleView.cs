/*
 * Base view that lets an object be shown only when it fits the current locale, using the
 * LocaleController fetched in Init. Init must therefore run before either helper. An object
 * outside the locale is always deactivated whatever show says, and a GameObject without a
 * LocaleTag simply follows show.
 */
using Telreto.FxR.Locale;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LocaleView : ViewBase
	{
		protected LocaleController localeController;

		public override void Init()
		{
			base.Init();
			localeController = controller.GetComponent<LocaleController>();
		}

		protected void SetVisibilityWithLocale(LocaleTag target, bool show)
		{
			if (target == null)
			{
				return;
			}

			if (!target.HasLocaleType(localeController.GetLocaleType()))
			{
				target.gameObject.SetActive(false);
				return;
			}

			target.gameObject.SetActive(show);
		}

		protected void SetVisibilityWithLocale(GameObject target, bool show)
		{
			if (target == null)
			{
				return;
			}

			var localeTag = target.GetComponent<LocaleTag>();

			if (localeTag != null && !localeTag.HasLocaleType(localeController.GetLocaleType()))
			{
				target.SetActive(false);
				return;
			}

			target.SetActive(show);
		}
	}
}
