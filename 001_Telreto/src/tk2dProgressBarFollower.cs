/*
 * Slides this object along local x to follow a tk2d progress bar's value, hiding the particle when
 * the bar is full.
 */
using UnityEngine;

public class tk2dProgressBarFollower : MonoBehaviour
{
	[SerializeField]
	private tk2dUIProgressBar targetProgressBar;

	[SerializeField]
	private Transform particleToUse;

	[SerializeField]
	private float leftStopper;

	[SerializeField]
	private float left;

	[SerializeField]
	private float right;

	private void Update()
	{
		if (targetProgressBar.Value == 1f)
		{
			particleToUse.gameObject.SetActive(false);
			return;
		}
		particleToUse.gameObject.SetActive(true);
		// For example, Value 0.1 with left 0 and right 10 gives x 1, which is then raised to
		// leftStopper if it falls below it.
		base.transform.localPosition = new Vector3(Mathf.Clamp(Mathf.Lerp(left, right, targetProgressBar.Value), leftStopper, right), base.transform.localPosition.y, base.transform.localPosition.z);
	}
}
