/*
 * Plays the configured sound effect once through SoundController when the object starts.
 */
using Telreto.FxR;

namespace Telreto.FxR
{
	public class StartPlaySoundEffect : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private SoundType soundType;

		private void Start()
		{
			SoundController.Instance.PlayEffect(soundType);
		}
	}
}
