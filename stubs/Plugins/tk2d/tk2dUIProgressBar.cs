// Stand-in for 2D Toolkit's tk2dUIProgressBar (a progress bar): keeps the value in 0..1; draws
// nothing.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
	[SerializeField]
	private float percent;

	public float Value
	{
		get { return percent; }
		set { percent = Mathf.Clamp01(value); }
	}
}
