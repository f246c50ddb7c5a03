/*
 * Schedules and cancels local notifications through NotificationBinding. Every scheduling or
 * cancelling call first passes the Android reboot-reschedule setting from the ApiManager key-value
 * cache to the native side.
 */
using System;
using System.Collections;

using UnityEngine;

using Telreto;


public class NotificationManager
{
    /// <summary>
    /// The offsets are added to the local time now, and fractions carry through: an addHour of 1.5
    /// fires 90 minutes from now.
    /// </summary>
    public static void ScheduleNotification( int id, string body, float addHour, float addMinute, float addSecond )
    {
        DateTime now = DateTime.Now;
        now = now.AddHours ( addHour );
        now = now.AddMinutes( addMinute );
        now = now.AddSeconds( addSecond );
        ScheduleNotification( id, body, now );
    }


	public static void ScheduleNotification( int id, string body, DateTime fireDate )
	{
		AndroidReschedulerConfig();
		// The title is fixed, and body is sent as both the body and the ticker text.
		NotificationBinding.ScheduleNotification( id, "FxR2", body, body, fireDate );
	}
	

	public static void CancelAllNotification()
	{
		AndroidReschedulerConfig();
		NotificationBinding.CancelAllNotification();
	}
	
	
	public static void CancelNotification( int id )
	{
		AndroidReschedulerConfig();
		NotificationBinding.CancelNotification( id );
	}


    /// <summary>
    /// Calls SetRebootScheduler only when both the cache entry and its key are present. Exactly "Y"
    /// enables it, and any other value disables it.
    /// </summary>
    private static void AndroidReschedulerConfig()
    {
        var keyValueCache = Telreto.FxR.Api.ApiManager.Instance.Cache;
        if ( keyValueCache.ContainsKey( "config_local_push" ) )
        {
            var resultConfig = keyValueCache[ "config_local_push" ] as Hashtable;
            if ( resultConfig.ContainsKey( "android_reboot_reschedule" ) )
            {
                var strRebootSchedule = resultConfig[ "android_reboot_reschedule" ] as string;
                var boolRebootSchedule = strRebootSchedule == "Y" ? true : false;

                NotificationBinding.SetRebootScheduler( boolRebootSchedule );
            }
        }
    }
}
