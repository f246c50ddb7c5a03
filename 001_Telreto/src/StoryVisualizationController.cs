/*
 * Drives the story-mode HUD: the clear and penalty labels with their icons, a reward progress
 * slider, timed dialog popups with a portrait and a mark, and the win or lose result card.
 * StoryModeController pushes progress through the Visualiztion, Effect and UpdateRewardProgress
 * methods, and CallDialogs starts dialogs. Init runs once, hides the dialog and both result cards,
 * and caches the selected story model. The public label methods call Init first, so they work even
 * before Start has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Telreto.FxR;
using Telreto.FxR.GUI;
using UnityEngine;

public class StoryVisualizationController : MonoBehaviour
{
    protected static string lookupName = "VisualizationController"; // This should match gameobject name
	
	private static StoryVisualizationController instance;
	bool isInited = false;
    /// <summary>
    /// Uses the same lazy lookup by name as the other controllers, and OnDestroy clears the cache.
    /// </summary>
    public static StoryVisualizationController Instance
    {
        get
        {
            if(instance == null)
			{
				GameObject responseObject = GameObject.Find(lookupName);
				if(responseObject == null)
					return null;
				
				instance = responseObject.GetComponent<StoryVisualizationController>();
                return instance;
			}
	        else
			{
				return instance;
			}
        }
    }
	
    void Start()
    {
		// Story mode
		if(ModelManager.Instance.SettingStorage.StoryModeActive)
			PrepareStoryInfo();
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
		// isInited makes repeated calls from PrepareStoryInfo and the label methods do the setup
		// only once; the story model is cached only when story mode is active.
		if(isInited)
			return;
		
		isInited = true;
		
		SettingDialogObject(false);
		SettingResultCard(false, false);
		MarkSetting();
		
		if(ModelManager.Instance.SettingStorage.StoryModeActive)
		{
			selectedStoryModel = ModelManager.Instance.StoryStorage.SelectedStoryModel;
		}
	}
	
	private void PrepareStoryInfo()
	{
		// Fills both labels with the model's targets and zero progress, hides the arrow and sets
		// the localized result texts; Start calls it only in story mode.
		Init();
		
		penaltyLabel.text = string.Format(selectedStoryModel.PenaltyText, selectedStoryModel.PenaltyTarget, 0);
		clearLabel.text = string.Format(selectedStoryModel.ClearText, selectedStoryModel.ClearTarget, 0);
		arrow.gameObject.SetActive(false);
		
		resultWinLabel.text = TextManager.Instance["Ingame.ResultWin"];
		resultLoseLabel.text = TextManager.Instance["Ingame.ResultLose"];
	}
	
	StoryModel selectedStoryModel;
	
    [SerializeField]
    private GameObject dialogObject; // dialog object root
    [SerializeField]
    private BaseLabelAdapter label; // dialog label
    [SerializeField]
    private List<GameObject> markList; // dialog mark List
    [SerializeField]
    private BaseTextureAdapter leftPotrait; // dialoguer potrait
    [SerializeField]
    private BaseLabelAdapter penaltyLabel; // panel label
    [SerializeField]
    private BaseLabelAdapter clearLabel; // panel label
    [SerializeField]
    private BaseLabelAdapter resultWinLabel; // result panel label
    [SerializeField]
    private BaseLabelAdapter resultLoseLabel; // result panel label
	[SerializeField]
	private GameObject winResultCardObject; // Endroll object
	[SerializeField]
	private GameObject loseResultcardObject; // Endroll object
	[SerializeField]
	private tk2dUIProgressBar rewardBoxSlider; // Normal value
	[SerializeField]
	private BaseSpriteAdapter arrow;
	[SerializeField]
	private BaseSpriteAdapter clearIcon;
	[SerializeField]
	private BaseSpriteAdapter penaltyIcon;
	
    Color red = new Color(255, 0, 0, 255);

    public void CallDialogs(List<DialogInfo> dialogList, bool timeStop)
    {
		StartCoroutine(Dialog(dialogList, timeStop));
        
    }

    private IEnumerator Dialog(List<DialogInfo> dialogList, bool timeStop)
    {
		while(ScoreController.Instance.ScoreModel.Distance < 20f)// 초반에는 좀 안뜨도록.
		{
			yield return null;
		}

		
        // Each entry is shown in turn for two seconds, and the dialog is hidden after the last
        // one.
        foreach (DialogInfo tmpdialog in dialogList)
        {
            label.text = tmpdialog.TextKey;
            // All marks are hidden first so that exactly one shows: a text containing '!' gets
            // mark 0 even if it also contains '?', a text with only '?' gets mark 2, and any other
            // text gets mark 1.
            MarkSetting();
            if (tmpdialog.TextKey.Contains("!"))
            {
                markList[0].SetActive(true);
            }
            else if (tmpdialog.TextKey.Contains("?"))
            {
                markList[2].SetActive(true);
            }
            else
            {
                markList[1].SetActive(true);
            }

            leftPotrait.mainTexture = ResourceManager.Instance.LoadThumbResource(tmpdialog.Potrait);
            SettingDialogObject(true);
            SoundController.Instance.PlayEffect("System/System_23");

            if (timeStop)
            {
                Time.timeScale = 0f;
            }
			// Elapsed time is summed from realtimeSinceStartup, so the two seconds still pass
			// while timeScale is 0.
			float realTimePassed = 0f;
			float previousRealTime = Time.realtimeSinceStartup;
			
			while(realTimePassed < 2f)
			{
				realTimePassed += Time.realtimeSinceStartup - previousRealTime;
				previousRealTime = Time.realtimeSinceStartup;
				yield return null;
			}
        }
        SettingDialogObject(false);
    }

    public void VisualiztionPenaltyType(int value, bool penaltyOn)
    {
		Init();
		
		if(penaltyOn)
			penaltyLabel.text = selectedStoryModel.PenaltyFullText + " " +TextManager.Instance["Ingame.StoryFail"];
		else
		{
			// Shows how many penalties remain, e.g. a target of 3 with a value of 1 shows 2.
			int penaltyToshow = selectedStoryModel.PenaltyTarget - value;
        	penaltyLabel.text = string.Format(selectedStoryModel.PenaltyText, penaltyToshow);
		}
    }
	
    public void PenaltyEffect()
    {
        SettingLabelColor(penaltyLabel);
    }

    public void VisualiztionClearType(int value)
    {
		Init();
		
		// Shows the remaining count in the same way, e.g. a target of 10 with a value of 4 shows
		// 6.
		int clearToShow = selectedStoryModel.ClearTarget - value;
		
        clearLabel.text = string.Format(selectedStoryModel.ClearText, clearToShow);
    }

    public void ClearEffect()
    {
        SettingLabelColor(clearLabel);
    }
	
	public void HideStoryInfo()
	{
		penaltyLabel.gameObject.SetActive(false);
		clearLabel.gameObject.SetActive(false);
		clearIcon.gameObject.SetActive(false);
		penaltyIcon.gameObject.SetActive(false);
	}
	
	public void SettingDialogObject(bool setting)
	{
		dialogObject.SetActive(setting);
	}
	
	public void SettingResultCard(bool setting, bool didWin)
	{
		// Each card is active only when setting is true and the outcome matches, so passing false
		// hides both cards; the sound and the tween run only for a card that ends up active.
		winResultCardObject.SetActive(setting && didWin);
		
		if(winResultCardObject.activeSelf)
		{
			SoundController.Instance.PlayEffect("System/System_25");
			winResultCardObject.GetComponentInChildren<TelretoTween>().OnCall();
		}
		
		loseResultcardObject.SetActive(setting && !didWin);
		
		if(loseResultcardObject.activeSelf)
		{
			SoundController.Instance.PlayEffect("System/System_24");
			loseResultcardObject.GetComponentInChildren<TelretoTween>().OnCall();
		}
	}
	
	public void UpdateRewardProgress(float value, bool withTween)
	{
		if(withTween)
		{
			// Any running tween on the slider is killed first so a new target does not compete
			// with an older one; negative values are clamped to 0, and the tween lasts 0.3
			// seconds.
			HOTween.Kill(rewardBoxSlider);
			HOTween.To(rewardBoxSlider, 0.3f, new TweenParms().Prop("Value", Mathf.Max(value, 0)));
		}
		else
			rewardBoxSlider.Value = Mathf.Max(value, 0);
	}
	
	public void HideRewardProgress()
	{
		rewardBoxSlider.gameObject.SetActive(false);
	}
	
    private void SettingLabelColor(BaseLabelAdapter label)
    {
		// The colour is assigned only when it differs, so repeated effect calls leave the label
		// unchanged.
		if(label.color != red)
        	label.color = red;
    }

    private void MarkSetting()
    {
        foreach(GameObject tmpMark in markList)
        {
            tmpMark.SetActive(false);
        }
    }
}
