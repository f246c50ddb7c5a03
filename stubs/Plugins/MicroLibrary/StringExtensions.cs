// Stand-in for MicroLibrary's string extensions: ToUpperStart upper-cases the first letter.
namespace MicroLibrary
{
	public static class StringExtensions
	{
		/// <summary>
		/// "gotcha_ticket" gives "Gotcha_ticket"; the rest is left as it is. A null string throws.
		/// </summary>
		public static string ToUpperStart(this string text)
		{
			if (text.Length == 0)
			{
				return text;
			}
			return char.ToUpperInvariant(text[0]) + text.Substring(1);
		}
	}
}
