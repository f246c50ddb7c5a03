/*
 * Two locales named by language and region code, Korean and Japanese.
 */
using Telreto.FxR.Locale;

namespace Telreto.FxR.Locale
{
	public enum LocaleType{
		ko_KR,
		ja_JP
	}
}
