/*
 * Tracks story-mode progress toward the selected story model's clear and penalty targets, and
 * forwards each change to StoryVisualizationController for display. Start loads the model only
 * when story mode is active, so the properties and setters depend on that setting. Reaching the
 * clear target ends the game through PhaseController.
 */
using UnityEngine;
using Telreto.FxR;

public class StoryModeController : MonoBehaviour
{
	protected static string lookupName = "StoryModeController"; // This should match gameobject name
	
    private static StoryModeController instance;
    /// <summary>
    /// Found lazily by GameObject.Find on lookupName, which Awake assigns to this object; returns
    /// null when no such object exists, and OnDestroy clears the cache so the next scene looks it
    /// up again.
    /// </summary>
    public static StoryModeController Instance
    {
        get
        {
            if(instance == null)
			{
				GameObject responseObject = GameObject.Find(lookupName);
				if(responseObject == null)
					return null;
				
				instance = responseObject.GetComponent<StoryModeController>();
                return instance;
			}
	        else
			{
				return instance;
			}
        }
    }

	StoryModel selectedStoryModel;
	int currentClearValue;
	int currentPenaltyValue;
	
	public float CurrentClearNormalValue
	{
		get
		{
			// Fraction of the clear target reached, e.g. 4 of a target of 10 gives 0.4; this is
			// float division, so a zero target gives infinity or NaN rather than an exception.
			return (float)currentClearValue/(float)selectedStoryModel.ClearTarget;
		}
	}
	
	public float CurrentPenaltyNormalValue
	{
		get
		{
			return (float)currentPenaltyValue/(float)selectedStoryModel.PenaltyTarget;
		}
	}
	
	public bool IsCleared
	{
		get
		{
			return currentClearValue == selectedStoryModel.ClearTarget;
		}
	}
	
	void Start()
	{
		if(!ModelManager.Instance.SettingStorage.StoryModeActive)
			return;
		
		selectedStoryModel = ModelManager.Instance.StoryStorage.SelectedStoryModel;
		
		currentClearValue = 0;
		currentPenaltyValue = 0;
	}

    void Awake()
    {
        gameObject.name = lookupName;
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        instance = null;
    }
	
	public void SetClearValue(QuestObjectiveType clearType, int value)
	{
		
		// The call is ignored when IsNonPlayingStatusAvail is false, when the value is unchanged,
		// or when the type is not the model's clear type.
		if(!PhaseController.Instance.IsNonPlayingStatusAvail)
			return;
		
		if(currentClearValue == value)
			return;
		
		if(selectedStoryModel.ClearType != clearType)
			return;
		currentClearValue = value;
		
		// Distance progress is written to the slider directly, while other types tween it.
		StoryVisualizationController.Instance.UpdateRewardProgress(CurrentClearNormalValue, clearType != QuestObjectiveType.Distance);
		
		if(value < selectedStoryModel.ClearTarget)
			StoryVisualizationController.Instance.VisualiztionClearType(value);
		else if(value == selectedStoryModel.ClearTarget)
		{
			StoryVisualizationController.Instance.VisualiztionClearType(value);
			StoryVisualizationController.Instance.ClearEffect();
			
			// 목표 달성후 승리 연출 뜨기전에 혹시 페널티가 되는일이 없도록 일단 끝.
			PhaseController.Instance.SetGameOver();
		}
	}

	public void SetPenaltyValue(QuestObjectiveType penaltyType, int value)
	{
		if(!PhaseController.Instance.IsNonPlayingStatusAvail)
			return;
		
		if(currentPenaltyValue == value)
			return;		
	
		if(selectedStoryModel.PenaltyType != penaltyType)
			return;
		currentPenaltyValue = value;

		// Reaching or passing the penalty target colours the label and shows the fail text, but
		// this method does not end the game.
		if(value < selectedStoryModel.PenaltyTarget)
			StoryVisualizationController.Instance.VisualiztionPenaltyType(value, false);
		else
		{
			StoryVisualizationController.Instance.PenaltyEffect();
			StoryVisualizationController.Instance.VisualiztionPenaltyType(value , true);
		}
	}
}
