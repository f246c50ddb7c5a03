/*
 * Static wrappers that forward notification calls by name to static methods of one Android Java
 * class, through Unity's AndroidJavaClass. Each call opens its own class handle in a using block,
 * so the handle is disposed right after the call.
 */
using System;

using UnityEngine;


public class NotificationBinding
{
    /// <summary>
    /// Fully qualified Java class name. Each CallStatic below resolves its method by string name on
    /// this class.
    /// </summary>
    private const string CLASS_NAME = "com.telreto.notification.UnityNotification";
	
	
	public static void SetRebootScheduler( bool enable )
	{
		using ( AndroidJavaClass jc = new AndroidJavaClass( CLASS_NAME ) )
		{
			jc.CallStatic( "SetRebootScheduler", enable );
		}
	}
	
	
	public static void ScheduleNotification( int    id
	                                       , string title
	                                       , string body
	                                       , string ticker
	                                       , DateTime fireDate
	                                       )
	{
		using ( AndroidJavaClass jc = new AndroidJavaClass( CLASS_NAME ) )
        {
            // The Java side gets the fire time as milliseconds since the Unix epoch in UTC. A
            // local time is converted first. For example, 1970-01-01 00:00:01 UTC becomes 1000.
            long unixTime = (long)fireDate.ToUniversalTime().Subtract( new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ) ).TotalMilliseconds;
            
            jc.CallStatic( "ScheduleNotification", id, title, body, ticker, unixTime );
        }
	}
	
	
	public static void CancelNotification( int id )
	{
		using ( AndroidJavaClass jc = new AndroidJavaClass( CLASS_NAME ) )
		{
			jc.CallStatic( "CancelNotification", id );
		}
	}
	
	
	public static void CancelAllNotification()
	{
		using ( AndroidJavaClass jc = new AndroidJavaClass( CLASS_NAME ) )
		{
			jc.CallStatic( "CancelAllNotification" );
		}
	}
	
	
	public static void Notify( int id, string title, string body, string ticker )
	{
		using ( AndroidJavaClass jc = new AndroidJavaClass( CLASS_NAME ) )
		{
			jc.CallStatic( "Notify", id, title, body, ticker );
		}
	}
}
