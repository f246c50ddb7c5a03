/*
 * Shows a filled sprite as a gauge only while the value lies strictly between empty and full.
 * Spawning resets it to full, which hides it.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class HUDGauge : HUD
	{
        [SerializeField] private tk2dFilledSprite slider = null;
        private float maxHeight = 210f;
		private bool isSlideEnabled = true;

		private void OnSpawned()
		{
			SetValue(1f);
		}

		public void SetValue(float hp)
		{
			// For example, 1.0 or 0.0 hides the slider, while 0.4 shows it with fillAmount 0.4.
			// The flag prevents redundant SetActive calls.
			if (hp >= 1.0f || hp <= 0.0f) {
				if (isSlideEnabled) {
					slider.gameObject.SetActive(false);
					isSlideEnabled = false;
				}
			} else {
				if (isSlideEnabled == false) {
					slider.gameObject.SetActive(true);
					isSlideEnabled = true;
				}
                slider.fillAmount = hp;
			}
		}
	}
}
