/*
 * Vibrates the device on apply, but only when the vibration setting is on.
 */
using UnityEngine;

using Telreto.FxR;

public class ActionEffectVibration : ActionBase 
{
	protected override void ProcessApplying()
	{
		if (ModelManager.Instance.SettingStorage.Vibration)
		{
			Handheld.Vibrate();
		}
	}
}
