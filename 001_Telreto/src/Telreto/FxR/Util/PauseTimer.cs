/*
 * Records the Unix time from TimeUtil on pause. On resume, if more than _invokeTime has passed
 * since a recorded pause, it sends _methodName to _target through SendMessage.
 */
using UnityEngine;

namespace Telreto.FxR.Util
{
	public class PauseTimer : MonoBehaviour
	{
        [SerializeField] private GameObject _target;
		[SerializeField] private string     _methodName;
		[SerializeField] private double     _invokeTime;
		[SerializeField] private double     _pausedTime;


		public void OnApplicationPause( bool pause )
		{
			var unixTime = TimeUtil.UnixTimeNow();

			if ( pause )
			{
				_pausedTime = unixTime;
			}
			else if ( _pausedTime > 0 && unixTime - _pausedTime > _invokeTime )
			{
				_target.SendMessage( _methodName );
			}
		}
	}
}
