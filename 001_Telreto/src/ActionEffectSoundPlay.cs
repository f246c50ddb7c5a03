/*
 * Plays a sound effect when the action applies, and can take the sound name from the slot's
 * dictionary. LoadSettings resolves the name and preloads it, and PlaySound then plays that name.
 */
using UnityEngine;
using Telreto.FxR;

public class ActionEffectSoundPlay : ActionBase 
{
	[SerializeField] protected bool isSequential = false;

	[SerializeField] protected string soundLookupName = string.Empty;	// Use at actor influencing effect.
	[SerializeField] protected string soundName = string.Empty;			// Use at actor neglecting effect.

	[SerializeField] private float volume = 1f;
	[SerializeField] private int layer = -1;

	#region LOAD_INVOKE
	public override void LoadSettings(SlotToActor slotToActor)
	{
		base.LoadSettings(slotToActor);
		if (slotToActor != null)
		{
			string slotTypeName = slotToActor.GetDictionaryString( soundLookupName );
			// An empty lookup result keeps the serialized soundName as the fallback.
			if ( string.IsNullOrEmpty( slotTypeName ) == false )
			{
				soundName = slotTypeName;
			}
		}
		if (SoundController.Instance != null)
		{
			SoundController.Instance.LoadSound( soundName );
		}
	}
	#endregion // LOAD_INVOKE

	protected override void ProcessApplying()
	{
		PlaySound();
	}

	public void PlaySound()
	{
		// Only the non-sequential path passes volume and layer; PlayEffect gets just the name.
		if (!isSequential)
		{
			SoundController.Instance.PlayEffectIndependant(soundName, volume, layer);
		}
		else
		{
			SoundController.Instance.PlayEffect(soundName);
		}
	}
}
