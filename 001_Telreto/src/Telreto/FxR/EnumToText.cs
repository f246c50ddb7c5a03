/*
 * Turns enums into display text by building text keys and looking them up in TextManager, and maps
 * award types to sprite names.
 */
using System;

namespace Telreto.FxR
{
	/// <summary>
	/// If you want a string that matches an enum,
	/// always use this utility function!
	/// </summary>
	public static class EnumToText
	{
		/// <summary>
		/// The key is "Message.ItemType." followed by the enum name passed through
		/// StringUtil.ToUpperStart.
		/// </summary>
		public static string AwardTypeToString(AwardTypeEnum type)
		{
			return TextManager.Instance[
				string.Format("Message.ItemType.{0}", StringUtil.ToUpperStart(type.ToString()))];
		}

		/// <summary>
		/// Chooses a counter-word key by category. Ap, Gotcha_ticket and Image share the Ticket
		/// key, Character uses Men, Present_point uses Point, and every other type uses Default.
		/// </summary>
		public static string EaTypeToString(AwardTypeEnum type)
		{
			switch (type)
			{
				case AwardTypeEnum.Ap:
				case AwardTypeEnum.Gotcha_ticket:
				case AwardTypeEnum.Image:
				{
					return TextManager.Instance[
							string.Format("Message.ItemEa.Ticket", StringUtil.ToUpperStart(type.ToString()))];
				}

				case AwardTypeEnum.Character:
				{
					return TextManager.Instance[
						string.Format("Message.ItemEa.Men", StringUtil.ToUpperStart(type.ToString()))];
				}

				case AwardTypeEnum.Present_point:
				{
					return TextManager.Instance[
						string.Format("Message.ItemEa.Point", StringUtil.ToUpperStart(type.ToString()))];
				}

				default:
				{
					return TextManager.Instance[
						string.Format("Message.ItemEa.Default", StringUtil.ToUpperStart(type.ToString()))];
				}
			}
		}

		public static string WeaponTypeToString(WeaponType type)
		{
			return TextManager.Instance[string.Format("WeaponType.{0}", StringUtil.ToUpperStart(type.ToString()))];
		}

		public static string PriceTypeToString(ShopStorage.PriceType type)
		{
			switch (type)
			{
				// RealMoney yields an empty string. Any other price type is parsed by name into
				// AwardTypeEnum, falling back to None when the name does not match, and then sent
				// through the award-type lookup.
				case ShopStorage.PriceType.RealMoney:
					return string.Empty;
				default:
					return AwardTypeToString(EnumParser.Parse<AwardTypeEnum>(type.ToString(), AwardTypeEnum.None));
			}
		}

		public static string MatchSpriteName(AwardTypeEnum type)
		{
			return MatchSpriteName(type.ToString().ToLower());
		}

		/// <summary>
		/// Matching ignores case because the input is lowered. "cash" resolves to the user's
		/// current crystal sprite name, and unknown types return null, so callers must handle null.
		/// </summary>
		public static string MatchSpriteName(string type)
		{
			switch (type.ToLower())
			{
				case "money": return "common_ruby";
				case "cash": return ModelManager.Instance.UserDataStorage.CrystalType;
				case "ap": return "common_ap";
				default: return null;
			}
		}
	}
}
