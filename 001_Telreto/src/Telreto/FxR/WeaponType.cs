/*
 * Weapon classes, with None at -1 so that Dagger starts at zero.
 */
namespace Telreto.FxR
{
	public enum WeaponType
	{
		None = -1,
		Dagger = 0,
		Onehanded,
		Twohanded,
		Spear,
		Blunt,
		Bow,
		Crossbow,
		Wand,
		Staff 
	}
}
