/*
 * Runs the in-game tutorial as a coroutine that walks the serialized tutorialItems in order. Each
 * item is shown as a tooltip once its stage and distance are reached, and it can pause time and
 * restrict input until a required input arrives. Init decides lazily, on the first read of
 * IsTutorial or the first write of IsOutConditionInputMet, whether to start the tutorial or open
 * all input. Other code reports the required input by setting IsOutConditionInputMet to true.
 */
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    protected static string lookupName = "TutorialController"; // This should match gameobject name
	
	private static TutorialController instance;
    public static TutorialController Instance
    {
        get
        {
            if(instance == null)
			{
				GameObject responseObject = GameObject.Find(lookupName);
				if(responseObject == null)
					return null;
				
				instance = responseObject.GetComponent<TutorialController>();
                return instance;
			}
	        else
			{
				return instance;
			}
        }
    }
    void Awake()
    {
        gameObject.name = lookupName;
    }

    void OnDestroy()
    {
        instance = null;
    }
	
    private bool isInited;
	
	[SerializeField]
	private Transform targetRoot;
	[SerializeField]
	private GameObject dialogueObject;
	
	bool isTutorial;
	bool isOutConditionInputMet;
	
    [SerializeField]
    private List<TutorialItem> tutorialItems = new List<TutorialItem>();
	
	public bool IsTutorial
	{
		get
		{
			Init();
			return isTutorial;
		}
	}
	public bool IsOutConditionInputMet
	{
		// Setting this to true releases the current item's input wait; the property has no getter.
		set
		{
			Init();
			isOutConditionInputMet = value;
		}
	}
	
    public void ProcessTutorial()
    {
        StartCoroutine(ProcessTutorialCoroutine());
    }
    IEnumerator ProcessTutorialCoroutine()
    {
		isTutorial = true;
        yield return null;

        for(int i = 0; i < tutorialItems.Count; i++)
        {
			// Input is closed at the start of every item, including items skipped by the stage
			// check; the reset after the loop opens it again.
			InputController.Instance.PossibleInput = IngameInputCondition.NONE;
			isOutConditionInputMet = true;
			TutorialItem currentTutorialItem = tutorialItems[i];

			// An item shows when its showOnStage is at most the current stage plus one, e.g. at
			// stage 0 the items with showOnStage 0 or 1 run.
			if(currentTutorialItem.showOnStage <= ScoreController.Instance.ScoreModel.Stage+1)
			{
				while(ScoreController.Instance.ScoreModel.Distance < currentTutorialItem.showOnMeters)
				{
					yield return null;
				}

				if(currentTutorialItem.shouldStopTime)
					Time.timeScale = 0;
				else
					Time.timeScale = 1;
				
				if(currentTutorialItem.shouldBlockInput)
				{
					// With input blocked, only the item's OutCondition is allowed, and the flag is
					// cleared so the wait below holds until the flag is set.
					InputController.Instance.PossibleInput = currentTutorialItem.OutCondition;
					isOutConditionInputMet = false;
				}
				else
				{
					InputController.Instance.PossibleInput = IngameInputCondition.ALL;
					isOutConditionInputMet = true;
				}
				
				string message = TextManager.Instance[currentTutorialItem.textKey];
				if(dialogueObject != null)
				{
                    dialogueObject.SetActive(true);
					TooltipView toolTipView = dialogueObject.GetComponentInChildren<TooltipView>();

					if(currentTutorialItem.toolTipArrow == TooltipEntityMetadata.ArrowDirection.NONE)
					{
						toolTipView.SetArrow(false);
	                    toolTipView.InitTooltip(message);
	                    toolTipView.SetPortrait(currentTutorialItem.potrait, true);
					}
					else
					{
						toolTipView.SetArrow(true);
	                    toolTipView.InitTooltip(message, currentTutorialItem.toolTipArrow, currentTutorialItem.arrowPosition);
					}
				}

				// Real time is used, so the display duration still passes while timeScale is 0.
				float realTimePassed = 0f;
				float previousRealTime = Time.realtimeSinceStartup;
				
				while(realTimePassed < currentTutorialItem.duration)
				{
					realTimePassed += Time.realtimeSinceStartup - previousRealTime;
					previousRealTime = Time.realtimeSinceStartup;
					yield return null;
				}
				
				while(!isOutConditionInputMet && currentTutorialItem.OutCondition != IngameInputCondition.NONE)
				{
					// InputController is polled explicitly each frame while waiting; the loop is
					// skipped when the item's OutCondition is NONE.
					InputController.Instance.CheckKeyboardInput();
					InputController.Instance.CheckScreenInput();
					yield return null;
				}
				
				Time.timeScale = 1;
				InputController.Instance.PossibleInput = IngameInputCondition.ALL;
				isOutConditionInputMet = true;
			}
        }
		
		isTutorial = false;
		InputController.Instance.PossibleInput = IngameInputCondition.ALL;
        if(dialogueObject != null)
            dialogueObject.SetActive(false);
		TileController.Instance.ResetAfterTutorial();
    }


    void Init()
    {
        if(isInited)
        {
            return;
        }
        isInited = true;

        // The tutorial starts only when TutorialManager.Instance and the user data storage both
        // exist, the tutorial is not marked completed and the user is not a guest; if either is
        // missing, neither branch runs.
        if(TutorialManager.Instance != null && ModelManager.Instance.UserDataStorage != null)
		{
	        if(!TutorialManager.Instance.IsIngameTutorialCompleted() && !ModelManager.Instance.UserDataStorage.isGuest)
			{
				ProcessTutorial();
			}
			else 
			{
				SetNonTutorialCondition();
			}
		}
    }
	
	public void SetNonTutorialCondition()
	{
		InputController.Instance.PossibleInput = IngameInputCondition.ALL;
		isOutConditionInputMet = true;
	}
}
