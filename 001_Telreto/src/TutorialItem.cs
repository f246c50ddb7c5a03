/*
 * Plain data record for one tutorial entry, with no logic of its own; its public fields hold the
 * settings and defaults.
 */
using UnityEngine;
using Telreto.FxR.GUI;

/// <summary>
/// Lets Unity save these public fields and show them in the inspector wherever this class is used
/// as a field.
/// </summary>
[System.Serializable]
public class TutorialItem
{
	public bool shouldBlockInput = false;
	public bool shouldStopTime = false;
	public bool shouldSaveProgress = false;
	public int showOnMeters = 0;
	public int showOnStage = 0;
	public IngameInputCondition OutCondition;
	public Vector2 toolTipPosition;
	public Vector2 arrowPosition;
	public TooltipEntityMetadata.ArrowDirection toolTipArrow;
	public string potrait = "Hero_047";
	public float duration = -1;
	public string textKey;
}
