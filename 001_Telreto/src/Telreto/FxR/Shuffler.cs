using System.Collections.Generic;

namespace Telreto.FxR
{
	public static class Shuffler
	{
		/// <summary>
		/// Fisher-Yates shuffle of the list in place.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T temp = list[i];
				list[i] = list[j];
				list[j] = temp;
			}
		}
	}
}
