using System;

namespace Telreto.FxR
{
	/// <summary>
	/// Unix time in seconds (with fraction), in UTC.
	/// </summary>
	public static class TimeUtil
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static double UnixTimeNow()
		{
			return (DateTime.UtcNow - UnixEpoch).TotalSeconds;
		}

		public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{
			return UnixEpoch.AddSeconds(unixTimeStamp);
		}
	}
}
