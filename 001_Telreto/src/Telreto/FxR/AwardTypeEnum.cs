/*
 * Award kinds, from images and text to currencies, items and trophies, numbered in order from
 * Image = 0.
 */
namespace Telreto.FxR
{
    public enum AwardTypeEnum
    {
        Image,
        Text,
        Ap,
        Money,
        /// <summary>
        /// 결정.
        /// </summary>
        Cash,
        Weapon,
        Character,
        Gotcha_ticket,
        Berserk,
        /// <summary>
        /// 부활.
        /// </summary>
        Revival,
        Present_point,
        Etc,
        yg_win_13_ticket,
        /// <summary>
        /// 자석.
        /// </summary>
        Magnet,
        Rubyplus,
        Shield,
        Booster,
        Trophy,
        /// <summary>
        /// None is the last member and so equals 18; a default-initialized value is Image, not
        /// None.
        /// </summary>
        None,
    }
}
