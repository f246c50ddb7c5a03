using System;

namespace Telreto.FxR
{
	/// <summary>
	/// Unix time in seconds (with fraction), in UTC: the clock at start plus the time the frames have run,
	/// as on a device the clock moves with the frames.
	/// </summary>
	public static class TimeUtil
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private static readonly double StartTime = (DateTime.UtcNow - UnixEpoch).TotalSeconds;

		public static double UnixTimeNow()
		{
			return StartTime + UnityEngine.Time.realtimeSinceStartup;
		}

		public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
		{
			return UnixEpoch.AddSeconds(unixTimeStamp);
		}
	}
}
