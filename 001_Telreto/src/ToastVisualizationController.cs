/*
 * Shows short toast messages that slide in and out one at a time, and generates them from in-game
 * quest progress. PrepareQuestInfo builds one entry for each in-game objective of each activated
 * quest. UpdateQuestInfo compares new progress with those entries and queues a toast when a 25, 50
 * or 75 percent milestone is crossed or when the quest succeeds. Queued texts wait in toastList
 * until Update sees no animation running and starts AnimationCoroutine, which clears isActive when
 * it is done.
 */
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Telreto.FxR;
using UnityEngine;

public class ToastVisualizationController : MonoBehaviour
{
    protected static string lookupName = "VisualizationController"; // This should match gameobject name
	
	private static ToastVisualizationController instance;

    public static ToastVisualizationController Instance
    {
        get
        {
            if(instance == null)
			{
				GameObject responseObject = GameObject.Find(lookupName);
				if(responseObject == null)
					return null;
				
				instance = responseObject.GetComponent<ToastVisualizationController>();
                return instance;
			}
	        else
			{
				return instance;
			}
        }
    }
	
	[SerializeField]
	GameObject toast;
	[SerializeField]
	BaseLabelAdapter label;
	bool isInited;
	bool isActive;
	
	// Toast Quest List
	[SerializeField]
    List<ingameActiveQuest> activeQuestList = new List<ingameActiveQuest>();
	/// <summary>
	/// Holds quest ids that have already produced a completion toast or were complete at start;
	/// entries that share an id stop toasting once that id is listed.
	/// </summary>
	List<string> completeQuestId = new List<string>();
	
    public struct ingameActiveQuest
    {
        public string questDescription;
        public QuestObjectiveType questObjectiveType;
        public int questObjectiveTarget;
        public QuestContainer.QuestObjectOrder questObjectiveOrder;
        public bool isQuestAvail;
        public int previousQuestProgress;
        public QuestContainer questContainer;
        //Display-specific
        public string shortQuestString;
    }

	[SerializeField]
	float downDuration = 0.5f;
	[SerializeField]
	float stayDuration = 2f;
	[SerializeField]
	float upDuration = 0.5f;
	
	Queue<string> toastList = new Queue<string>();
	
    // Use this for initialization
    void Start()
    {
		PrepareQuestInfo();
		// On this first pass the value and increment are both 0, so no milestone toast can fire;
		// the pass mainly records quests that are already completed.
		UpdateQuestInfo(QuestObjectiveType.Unknown, true, 0, 0);
    }
	
	void Update()
	{
		if(!isActive && toastList.Count != 0)
		{
			isActive = true;
			StartCoroutine(AnimationCoroutine());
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
	
    private void Init()
	{
		if(isInited)
			return;
		
		isInited = true;
		
	}
	
	public void InputToast(string text)
	{
		toastList.Enqueue(text);
	}
	
	/// <summary>
	/// Slides the toast to local y -40 over downDuration, holds it, slides it back to y 0 over
	/// upDuration, and waits for that tween before freeing the slot; the stay time counts from the
	/// start of the down tween. WaitForSeconds follows scaled time, so a timeScale of 0 holds the
	/// toast in place.
	/// </summary>
	IEnumerator AnimationCoroutine()
	{
		Vector3 toastlocalpos = toast.transform.localPosition;
		toastlocalpos.y = -40f;
		
		label.text = toastList.Dequeue();
		
		HOTween.To(toast.transform, downDuration, new TweenParms().Prop("localPosition", new Vector3(toastlocalpos.x, toastlocalpos.y, toastlocalpos.z)));
		SoundController.Instance.PlayEffect("System/System_22");
		yield return new WaitForSeconds(stayDuration);
		HOTween.To(toast.transform, upDuration, new TweenParms().Prop("localPosition", new Vector3(toastlocalpos.x, 0, toastlocalpos.z)));
		yield return new WaitForSeconds(upDuration);
		isActive = false;
	}
	
    void PrepareQuestInfo()
    {
        Dictionary<string, QuestContainer> questToPrepare = ModelManager.Instance.QuestStorage.ActivatedQuestDictionary;

        int previousQuestProgress = 0;
        foreach(KeyValuePair<string, QuestContainer> entry in questToPrepare)
        {
            foreach(KeyValuePair<QuestObjectiveType, QuestContainer.QuestObjective> objective in entry.Value.Objective)
            {
                if(QuestContainer.IsForIngame(objective.Key))
                {
                    // Progress from earlier runs is carried over only when the objective keeps it
                    // after game over and the quest has a recorded value for it; otherwise
                    // counting restarts at 0.
                    if(entry.Value.QuestProgress.ContainsKey(objective.Key) && objective.Value.DontResetAfterGameOver)
                        previousQuestProgress = entry.Value.QuestProgress[objective.Key].Value;
                    else
                        previousQuestProgress = 0;
                    
                    ingameActiveQuest newActiveQuest = new ingameActiveQuest
                    {
                        questDescription = entry.Value.Description,
                        questObjectiveType = objective.Key,
                        questObjectiveTarget = objective.Value.TargetValue,
                        questObjectiveOrder = objective.Value.order_type,
                        previousQuestProgress = previousQuestProgress,
						questContainer = entry.Value,
                        shortQuestString = TextManager.Instance["Ingame.Quest.ObjectType." + objective.Key.ToString()],
                        isQuestAvail = true
                    };
                    activeQuestList.Add(newActiveQuest);
                }
            }
        }
    }

    public void UpdateQuestInfo(QuestObjectiveType typeToUpdate, bool isFirst, int value, int increment)
    {
        int trueValue = 0;

        // foreach copies each struct entry, so nothing here changes the list; the only state kept
        // between calls is completeQuestId.
        foreach(ingameActiveQuest entry in activeQuestList)
        {
            if((typeToUpdate == entry.questObjectiveType || isFirst) && entry.isQuestAvail && entry.questContainer != null)
            {
                // Combo는 절대값을 쓴다.
                if(typeToUpdate != QuestObjectiveType.Combo)
                    trueValue = entry.previousQuestProgress + value;
                else
                    trueValue = value;
				
				// A milestone fires only when this call crosses it. With a target of 40, an
				// increment of 5 and a trueValue of 13, 13 ≥ 10 and 8 < 10, so the 25% toast is
				// queued. The else-if chain queues at most one milestone per call, the lowest one
				// crossed.
				if(trueValue >= entry.questObjectiveTarget * 0.25f && (trueValue - increment) < entry.questObjectiveTarget * 0.25f && !completeQuestId.Contains(entry.questContainer.Quest_id))
					InputToast(entry.shortQuestString + " 25% " + TextManager.Instance["Ingame.Quest.Completed"]);
				else if(trueValue >= entry.questObjectiveTarget * 0.5f && (trueValue - increment) < entry.questObjectiveTarget * 0.5f && !completeQuestId.Contains(entry.questContainer.Quest_id))
                    InputToast(entry.shortQuestString + " 50% " + TextManager.Instance["Ingame.Quest.Completed"]);
				else if(trueValue >= entry.questObjectiveTarget * 0.75f && (trueValue - increment) < entry.questObjectiveTarget * 0.75f && !completeQuestId.Contains(entry.questContainer.Quest_id))
                    InputToast(entry.shortQuestString + " 75% " + TextManager.Instance["Ingame.Quest.Completed"]);
				
                if(entry.questContainer.CheckSucceed(entry.questObjectiveType, trueValue) && !completeQuestId.Contains(entry.questContainer.Quest_id))
				{
                    InputToast(entry.shortQuestString + " " + TextManager.Instance["Ingame.Quest.Completed"]);
					completeQuestId.Add(entry.questContainer.Quest_id);
				}
            }

            // On the first pass this runs for every entry, regardless of the type check above, so
            // quests the container already reports as completed do not toast later.
            if(isFirst && entry.questContainer.ProgressCompleted)
                completeQuestId.Add(entry.questContainer.Quest_id);
        }
    }
}
