/*
 * ApplyAmbient starts every listed color setter animating from the stage's current ambient color
 * to its target. The animation is spread over the stage time left, so a duration of 60 with 45
 * passed gives 15.
 */
using UnityEngine;

// ステージの環境色に合わせて背景の色を変える
public class BackgroundColor : MonoBehaviour
{
	[SerializeField]
	private System.Collections.Generic.List<VertextColorSetter>	backgroundColors = new System.Collections.Generic.List<VertextColorSetter>();

	public void ApplyAmbient()
	{
		// ステージの残り時間をかけて色を変える
		float remainingTime = StageController.Instance.Duration - StageController.Instance.Passed;
		foreach(VertextColorSetter colorSetter in this.backgroundColors)
		{
			colorSetter.AnimateColor(StageController.Instance.CurrentAmbientColor, StageController.Instance.TargetAmbientColor, remainingTime);
		}
	}
}
