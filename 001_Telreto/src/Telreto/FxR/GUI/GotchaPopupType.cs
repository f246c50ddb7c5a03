/*
 * Five gotcha popup kinds, from INFO (zero) to RANK_UP (four).
 */
namespace Telreto.FxR.GUI
{
	public enum GotchaPopupType
	{
		INFO,
		GOTCHA,
		UPGRADE,
		GOTCHA_COMPOSE,
		RANK_UP
	}
}
