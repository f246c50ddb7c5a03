/*
 * Groups fixed fallback stats for weapons and actors as compile-time constants; actor attack and
 * critical default to zero.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public class DefaultValues
	{
		public static class DefaultWeapon
		{
			public const float Attack = 10f;
			public const float Speed = 0.28f;
			public const float Range = 1f;
			public const float Critical = 20f;
		}

		public static class DefaultActor
		{
			public const float Attack = 0;
			public const float Speed = 100f;
			public const float Range = 1f;
			public const float Critical = 0;
		}
	}
}
