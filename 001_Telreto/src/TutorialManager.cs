/*
 * Plays tutorials tied to screens as they open and tracks which tutorials are finished. A screen
 * name goes to RefreshOpeningEntityName. It picks the first content for that screen that is not
 * yet complete and whose listed prerequisites are all complete, then starts a coroutine that runs
 * the content's sequences in order: waits on API cache results, overlay popups and tooltip
 * dialogs. When all sequences have run, or the user skips, the ids are saved locally in a
 * '|'-separated preference and sent to the server's "tutorial_clear" API. The server's reply fills
 * the list of confirmed completions. The same screen name is then checked again, so chained
 * tutorials play one after another.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.Util;
using Telreto.FxR.Common;
using Telreto.FxR.GUI;

public class TutorialManager : MonoBehaviour
{
    // 인게임 튜토리얼(상점튜토리얼 포함, 게임 상단에 나오는 FingerGuide 튜토리얼가 포함됨)의 아이디.
    public const string INGAME_TUTORIAL_ID = "Ingame_Common";

    /// <summary>
    /// The lookup by name runs only once. If the manager was not found then, later Instance calls
    /// return null without searching again.
    /// </summary>
    private static bool didFindBefore = false;
    private UIRoot root;

    [NonSerialized] // 문자열로 씀.
    protected new static string lookupName = "TutorialManager";
    private static string rootName = "UI Root (2D)";

    private static TutorialManager instance;
    public static TutorialManager Instance
    {
        get
        {
            // instance is set only here, from a GameObject named lookupName. Awake renames this
            // object to that name so the search can find it.
            if (instance == null && !didFindBefore)
            {
                GameObject obj = GameObject.Find(lookupName);
                if (obj != null)
                {
                    instance = obj.GetComponent<TutorialManager>();
                }
                if (instance == null) // if it still wasn't find, there wasn't a manager in the scene
                {
                    Debug.Log("Couldn't find GameObject: " + lookupName);
                }
                didFindBefore = true;
                return instance;
            }

            return instance;
        }
    }

    /// <summary>
    /// Awake renames the object before anything else, so that Instance can find it by name.
    /// </summary>
    private void Awake()
    {
        name = lookupName;
        GetRoot();
        Init();
    }

    private void GetRoot()
    {
        GameObject obj = GameObject.Find(rootName);
        if (obj != null)
        {
            root = obj.GetComponent<UIRoot>();
        }
    }

    private bool isInited = false;
    /// <summary>
    /// Can be called repeatedly because of the isInited guard. It appends child TutorialContents to
    /// the serialized tutorialContentsList and skips any already in the list.
    /// </summary>
    private void Init()
    {
        if (isInited)
        {
            return;
        }
        isInited = true;

        TutorialContents[] contents = gameObject.GetComponentsInChildren<TutorialContents>();
        foreach (TutorialContents item in contents)
        {
            if (tutorialContentsList.Contains(item))
            {
                continue;
            }
            tutorialContentsList.Add(item);
        }
    }

    public string TutorialEndingId
    {
        get
        {
            if (tutorialEnding != null)
            {
                return tutorialEnding.Id;
            }

            return null;
        }
    }

    private string currentEntityName = string.Empty;
    /// <summary>
    /// The entity name is kept so that the end of the playback coroutine and
    /// SkipCurrentTutorialContents can look again for tutorials on the same screen.
    /// </summary>
    public void RefreshOpeningEntityName(string entityName)
    {
        Init();
        currentEntityName = entityName;
        TutorialContents contents = FindOpeningTutorialContents(entityName);
        if (contents != null)
        {
            // PlayTutorialContents does not stop a coroutine that is already running, so nothing
            // new starts during playback.
            if (!IsPlayingTutorial)
            {
                PlayTutorialContents(contents);
            }
        }
    }

    public bool IsPlayingTutorial
    {
        get
        {
            return playingContents != null;
        }
    }

    /// <summary>
    /// Returns true whenever a tutorial is already playing, even if the given screen has no
    /// tutorial of its own.
    /// </summary>
    public bool HasPlayableTutorial(string entityName)
    {
        // 현재 튜토리얼 플레이 중일 때는 무시함.
        if (Instance.IsPlayingTutorial)
        {
            return true;
        }

        // 열리는 화면에 연결된 튜토리얼이 있음? 
        TutorialContents contents = FindOpeningTutorialContents(entityName);
        if (contents != null)
        {
            // 튜토리얼이 있다면 재생시킴.
            return true;
        }
        return false;
    }


    [SerializeField]
    private TutorialContents tutorialEnding;

    [SerializeField]
    private List<TutorialContents> tutorialContentsList;

    [SerializeField]
    private List<string> tutorialCompletionContentsIdList;

    [SerializeField]
    private Dictionary<string, bool> tutorialCompletionDictionary = new Dictionary<string, bool>();

    [SerializeField]
    List<TutorialGroup> tutorialGroups;

    [SerializeField]
    private string debugTutorialId;

    [SerializeField] // 튜토리얼을 재생 가능하게 만들어 줌. 저장 폴더를 지우는 식으로 꼼수좀 부림.
    private bool clearTutorial = false;

    /// <summary>
    /// A non-null value marks that playback is in progress, and IsPlayingTutorial reads it. It is
    /// cleared at the end of the coroutine or by StopCurrentTutorialContents.
    /// </summary>
    private TutorialContents playingContents;
    private bool isFailed = false;

    /// <summary>
    /// All sequence dialog texts are joined and put into the cache label before playback starts.
    /// The coroutine is started by name so StopCoroutine can stop it by the same string.
    /// </summary>
    private void PlayTutorialContents(TutorialContents contents)
    {
        playingContents = contents;

        if (playingContents != null)
        {

            string tutorialText = string.Empty;
            foreach (TutorialSequence item in playingContents.Sequences)
            {
                tutorialText += TextManager.Instance["Tutorial." + item.Dialog.textKey];
            }
            
            // 텍스트 캐릭터 특수처리 기능을 사용하기 위해 GUIController의 텍스트 위젯에 미리 삽입함.
            if (GUIController.Instance != null)
            {
                GUIController.Instance.TutorialTextCacheLabel.text = tutorialText;
            }

            StartCoroutine("PlayTutorialContentsCoroutine");
        }
    }

    private void StopCurrentTutorialContents()
    {
        StopCoroutine("PlayTutorialContentsCoroutine");
        playingContents = null;
    }


    private string sequenceName = string.Empty;
    private IEnumerator PlayTutorialContentsCoroutine()
    {
        // Waits one frame before the first sequence runs.
        yield return 1;
        if(playingContents != null)
        {
            int count = playingContents.Sequences.Count;
            for (int i = 0; i < count; i++)
            {
                TutorialSequence seq = playingContents.Sequences[i];

                sequenceName = seq.gameObject.name;

                // 웨이팅 시퀀스일때는 API 캐쉬를 기다린다.
                if (seq.Type == TutorialSequence.SequenceType.WAITING)
                {
                    // The wait has no timeout. It ends only when OnApiChanged or OnApiFailed runs,
                    // or when cacheCheck is set and the cache already holds the result.
                    isWating = true;
                    isFailed = false;
                    var apiCache = ApiManager.Instance.Cache;
                    apiCache.Register(OnApiChanged, new string[] { seq.Waiting.resultName });

                    while (isWating)
                    {
                        yield return 1;
                        // The cache is checked only after the first frame's yield, so a result
                        // that is already cached ends the wait one frame later.
                        if (seq.Waiting.cacheCheck && (apiCache[seq.Waiting.resultName] != null))
                        {
                            isWating = false;
                        }
                    }

                    apiCache.Unregister(OnApiChanged);

                    // 서버 호출에 실패할 경우 즉시 취소하고 튜토리얼 종료시킴.
                    if (isFailed)
                    {
                        // Leaving the loop here skips the remaining sequences, and the code after
                        // the loop still runs CompleteTutorialContents for these contents.
                        break;
                    }
                }
                else if (seq.Type == TutorialSequence.SequenceType.OVERLAY)
                {
                    yield return StartCoroutine(PlayTutorialOverray(seq));
                }
                else
                {
                    yield return StartCoroutine(PlayTutorialSequence(seq));
                }
                
            }

            // Marks the contents complete and clears playback state. It then looks again at the
            // same screen, so the next tutorial whose prerequisites are now met starts at once.
            CompleteTutorialContents(playingContents);
            playingContents = null;
            sequenceName = string.Empty;
            RefreshOpeningEntityName(currentEntityName);
        }
        // end of coroutine.
    }


    /// <summary>
    /// Shared by the playback coroutine and the two API callbacks below. The callbacks only set
    /// flags, and the coroutine polls them once per frame.
    /// </summary>
    bool isWating = true;

    /// <summary>
    /// Public so that outside code can end a WAITING sequence when its API call fails.
    /// </summary>
    public void OnApiFailed()
    {
        isWating = false;
        isFailed = true;
    }
    private void OnApiChanged(Hashtable previous, Hashtable changed)
    {
        isWating = false;
        isFailed = false;
    }

    /// <summary>
    /// Instantiates the prefab, runs AddSubPanels and initialises every ControllerBase with meta,
    /// then attaches the result under the GUI popup root. Local position and scale are copied from
    /// the prefab after reparenting. The last seven characters are cut from the name, which removes
    /// Unity's "(Clone)" suffix: "OverlayA(Clone)" becomes "OverlayA".
    /// </summary>
    GameObject OpenOverlayPopup(GameObject overlay, PopupEntityMetaData meta)
    {
        if (overlay == null)
        {
            return null;
        }

        GameObject obj = Instantiate(overlay) as GameObject;
        if (obj != null)
        {
            AddSubPanel[] addSubPanel = obj.GetComponentsInChildren<AddSubPanel>();
            foreach (AddSubPanel item in addSubPanel)
            {
                item.AddSubPanels();
            }

            ControllerBase[] controllers = obj.GetComponentsInChildren<ControllerBase>();
            foreach (ControllerBase controller in controllers)
            {
                controller.Init(meta);
            }

            // 팝업 붙임.
            obj.transform.parent = GUIController.Instance.Popup.transform;
            obj.transform.localPosition = overlay.transform.localPosition;
            obj.transform.localScale = overlay.transform.localScale;
            // 팝업 객체 이름 뻬기.
            obj.name = obj.name.Substring(0, obj.name.Length - 7);
        }

        return obj;
    }

    /// <summary>
    /// Waits for the dialog delay, then opens either the sequence's own prefab or the common
    /// overlay panel carrying the overlay image. Both carry an OkayAction that ends the wait.
    /// </summary>
    private IEnumerator PlayTutorialOverray(TutorialSequence sequence)
    {
        bool isClose = false;

        if (sequence.Dialog.delay != 0)
        {
            yield return new WaitForSeconds(sequence.Dialog.delay);
        }


        GameObject popup = null;

        if (sequence.Overlay.overlayPrefab != null)
        {
            PopupEntityMetaData entityData = new PopupEntityMetaData();
            entityData["is_overlay_panel"] = true;
            entityData.OkayAction = new Action(() => { isClose = true; });
            popup = OpenOverlayPopup(sequence.Overlay.overlayPrefab, entityData);
        }
        else
        {
            PopupEntityMetaData entityData = new PopupEntityMetaData();
            entityData["is_overlay_panel"] = true;
            entityData["overlay_image"] = sequence.Overlay.overlayImage;
            entityData.OkayAction = new Action(() => { isClose = true; });
            popup = GUIController.Instance.OpenEntityPopup("Page/Common/OverlayTutorialPopupPanel", entityData);
        }

        float deltaTimeAcc = 0F;
        while (!isClose)
        {
            yield return 1;

            deltaTimeAcc += Time.deltaTime;

            // A duration of zero or less means only the popup's OK or its destruction closes it.
            // With a duration of 2, the popup closes on the first frame after more than 2 seconds
            // have built up.
            if (sequence.Dialog.duration > 0F && deltaTimeAcc > sequence.Dialog.duration)
            {
                isClose = true;
            }

            // This also ends the loop when the popup was destroyed elsewhere, or when it was never
            // opened.
            if (popup == null)
            {
                isClose = true;
            }
        }

        GUIController.Instance.CloseEntityPopup(popup);
    }

    /// <summary>
    /// Shows a tooltip for one dialog or guide step and returns when isClose becomes true, through
    /// skip, next or the duration running out.
    /// </summary>
    private IEnumerator PlayTutorialSequence(TutorialSequence sequence)
    {
        bool isClose = false;

        // 딜레이줌, 스킵 불가능해짐.
        if(sequence.Dialog.delay != 0)
        {
            yield return new WaitForSeconds(sequence.Dialog.delay);
        }

        TooltipEntityMetadata entityData = new TooltipEntityMetadata();
        entityData.SkinName = sequence.Dialog.potrait;
        entityData.Message = TextManager.Instance["Tutorial." + sequence.Dialog.textKey];
        entityData.TooltipNum = 0;
        entityData.Skippable = true;
        entityData.TargetName = sequence.Guide.targetName;
        // For a DIALOG_GUIDE step with an action name, skipping asks for confirmation first.
        // Cancel leaves the tooltip open, and OK skips the whole contents and its group.
        entityData.SkipAction = delegate
        {
            if (sequence.Type == TutorialSequence.SequenceType.DIALOG_GUIDE)
            {
                if (! string.IsNullOrEmpty(sequence.Guide.actionName))
                {
                    PopupUtil.ShowAlertPopupOKCancel("Tutorial.Quit", () =>
                    {
                        SkipCurrentTutorialContents();
                        isClose = true;
                    }, () =>
                    {
                    });
                    
                }
                else
                {
                    isClose = true;
                }
            }
            else
            {
                isClose = true;
            }
        };
        // The next button sends actionName as a message to the object named targetName, if that
        // object exists and the name is set, then closes the step.
        entityData.NextAction = delegate
        {
            GameObject obj = GameObject.Find(sequence.Guide.targetName);
            if (obj != null && !string.IsNullOrEmpty(sequence.Guide.actionName))
            {
                obj.SendMessage(sequence.Guide.actionName);
            }

            isClose = true;
        };
        entityData.Direction = sequence.Guide.direction;
        entityData.ArrowOffset = sequence.Guide.offset;
        // The position type is passed as the enum member's name string.
        entityData.PositionType = sequence.PositionType.ToString();
        GameObject popup = GUIController.Instance.OpenEntityPopup("Page/Common/TutorialTooltip", entityData);
        
        

        float deltaTimeAcc = 0F;
        while (!isClose)
        {
            yield return 1;

            deltaTimeAcc += Time.deltaTime;

            if (sequence.Dialog.duration > 0F && deltaTimeAcc > sequence.Dialog.duration)
            {
                isClose = true;
            }
        }
        GUIController.Instance.CloseEntityTooltip(popup);
    }

    /// <summary>
    /// Collects the playing id and every id from each group that contains it. Playing "A" with a
    /// group [A, B, C] gives [A, A, B, C], and CompleteTutorialContentsList drops the duplicate.
    /// Completion is recorded before playback stops and the screen is checked again.
    /// </summary>
    public void SkipCurrentTutorialContents()
    {
        if (playingContents != null)
        {
            // 현재 플레이 중인 컨텐츠 및 같은 묶음의 튜토리얼을 스킵함.
            List<string> targetIds = new List<string>();
            targetIds.Add(playingContents.Id);
            foreach (TutorialGroup item in tutorialGroups)
            {
                if (item.IsInGroup(playingContents.Id))
                {
                    foreach (string itemId in item.TutorialIdList)
                    {
                        targetIds.Add(itemId);
                    }
                }
            }
            CompleteTutorialContentsList(targetIds);
            StopCurrentTutorialContents();
            RefreshOpeningEntityName(currentEntityName);
        }
    }

    /// <summary>
    /// Appends the id to the local '|'-separated preference unless it is already there. "A|B" plus
    /// "C" becomes "A|B|C", and a first id is stored alone.
    /// </summary>
    private void SaveLocalCompleteTutorial(string tutorialId)
    {
        if (FxRPlayerPrefs.HasKey("TmpTutorialClear"))
        {
            string beforeKeys = FxRPlayerPrefs.GetString("TmpTutorialClear");
            string[] keys = beforeKeys.Split('|');
            foreach (string key in keys)
            {
                if (key == tutorialId)
                {
                    return;
                }
            }

            beforeKeys = beforeKeys + '|' + tutorialId;
            FxRPlayerPrefs.SetString("TmpTutorialClear", beforeKeys);
        }
        else
        {
            FxRPlayerPrefs.SetString("TmpTutorialClear", tutorialId);
        }
        return;
    }

    private void CompleteTutorialContents(TutorialContents contents)
    {
        if (contents != null)
        {
            CompleteTutorialContents(contents.Id);
        }
    }

    public void CompleteIngameTutorialContents()
    {
        CompleteTutorialContents(INGAME_TUTORIAL_ID);
    }

    /// <summary>
    /// Ids the server has already confirmed are ignored. Otherwise the request holds this id plus
    /// every locally stored id not yet confirmed, so earlier sends that did not succeed are
    /// retried. The id is saved locally before the call, and API errors are ignored, so the local
    /// record remains on failure.
    /// </summary>
    public void CompleteTutorialContents(string tutorialId)
    {
        if(tutorialCompletionContentsIdList.Contains(tutorialId))
        {
            return;
        }

        PluginManager.SendFoxLtvTutorial(tutorialId);

        ArrayList tutorialCompletionList = new ArrayList();
        if (!string.IsNullOrEmpty(tutorialId))
        {
            tutorialCompletionList.Add(tutorialId);
        }
        if (FxRPlayerPrefs.HasKey("TmpTutorialClear"))
        {
            string beforeKeys = FxRPlayerPrefs.GetString("TmpTutorialClear");
            string[] keys = beforeKeys.Split('|');
            foreach (string key in keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                if(tutorialCompletionList.Contains(key))
                {
                    continue;
                }

                if(tutorialCompletionContentsIdList.Contains(key))
                {
                    continue;
                }
                tutorialCompletionList.Add(key);
            }
        }
        Hashtable p = new Hashtable
            {
                {"tutorial_ids", tutorialCompletionList}
            };

        SaveLocalCompleteTutorial(tutorialId);

        ApiManager.Instance.CallApi(
            "tutorial_clear",
            p,
            delegate(Hashtable data)
            {
                RefreshTutorialCompletion(data);
            },
            delegate(int errorCode, string errorMessage, Hashtable param)
            {
            }
        );
    }

    /// <summary>
    /// Starts from locally stored ids the server has not confirmed, then adds each new id in
    /// tutorialIds, skipping empty ones, ones already in the list and server-confirmed ones. The
    /// API is called only when at least one id was collected.
    /// </summary>
    private void CompleteTutorialContentsList(List<string> tutorialIds)
    {
        ArrayList tutorialCompletionList = new ArrayList();
        if (FxRPlayerPrefs.HasKey("TmpTutorialClear"))
        {
            string beforeKeys = FxRPlayerPrefs.GetString("TmpTutorialClear");
            string[] keys = beforeKeys.Split('|');
            foreach (string key in keys)
            {
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }

                if (tutorialCompletionList.Contains(key))
                {
                    continue;
                }
                if (tutorialCompletionContentsIdList.Contains(key))
                {
                    continue;
                }
                tutorialCompletionList.Add(key);
            }
        }

        foreach (string tutorialId in tutorialIds)
        {
            if (string.IsNullOrEmpty(tutorialId))
            {
                continue;
            }
            if (tutorialCompletionList.Contains(tutorialId))
            {
                continue;
            }
            if (tutorialCompletionContentsIdList.Contains(tutorialId))
            {
                continue;
            }
            // Ids already in the local preference were skipped above, so only newly added ids are
            // reported to the plugin and saved locally.
            PluginManager.SendFoxLtvTutorial(tutorialId);
            tutorialCompletionList.Add(tutorialId);

            SaveLocalCompleteTutorial(tutorialId);
        }

        if (tutorialCompletionList.Count > 0)
        {
            Hashtable p = new Hashtable
            {
                {"tutorial_ids", tutorialCompletionList}
            };

            ApiManager.Instance.CallApi(
                "tutorial_clear",
                p,
                delegate (Hashtable data)
                {
                    RefreshTutorialCompletion(data);
                },
                delegate (int errorCode, string errorMessage, Hashtable param)
                {
                }
            );
        }
    }

    /// <summary>
    /// Merges the server's "tutorial_clear" id array into the confirmed list without duplicates,
    /// and does nothing when the key is missing. It is public, so other API responses can feed it
    /// too.
    /// </summary>
    public void RefreshTutorialCompletion(Hashtable data)
    {
        if(data.ContainsKey("tutorial_clear"))
        {
            ArrayList hasTutorialIds = data["tutorial_clear"] as ArrayList;
            foreach (string item in hasTutorialIds)
            {
                // 이미 추가되어 있으면 넘어감.
                if (tutorialCompletionContentsIdList.Contains(item))
                {
                    continue;
                }
                // 서버 응답값 리스트에 추가.
                tutorialCompletionContentsIdList.Add(item);
            }
        }
    }

    /// <summary>
    /// Goes through tutorialContentsList in order and returns the first content for this screen
    /// that is not complete and whose non-null prerequisites are all complete. Returns null when
    /// none qualifies.
    /// </summary>
    private TutorialContents FindOpeningTutorialContents(string entityName)
    {
        foreach (TutorialContents contents in tutorialContentsList)
        {
            if (contents.OpeningEntityName != entityName)
            {
                continue;
            }
            
            string tutorialId = string.Empty;
            if (string.IsNullOrEmpty(tutorialId))
            {
                // 이미 완료된 튜토리얼이라면 넘김.
                if (IsTutorialCompleted(contents))
                {
                    continue;
                }
                // 앞선 튜토리얼을 모두 완료해야 보이는 튜토리얼임.
                List<TutorialContents> prevNotCompleteContents = contents.PreviousTutorialContents.FindAll(delegate(TutorialContents prev)
                {
                    if(prev == null)
                    {
                        return false;
                    }

                    return !IsTutorialCompleted(prev);
                });
                if (prevNotCompleteContents.Count > 0)
                {
                    continue;
                }

                return contents;
            }
            else
            {
                if (contents.Id == tutorialId)
                {
                    return contents;
                }
            }
        }

        return null;
    }

    private bool IsTutorialCompleted(TutorialContents contents)
    {
        return IsTutorialCompleted(contents.Id);
    }

    public bool IsIngameTutorialCompleted()
    {
        return IsTutorialCompleted(INGAME_TUTORIAL_ID);
    }

    // 튜토리얼 완료 여부 확인.
    public bool IsTutorialCompleted(string tutorialId)
    {
        // Under the ko_KR locale every tutorial counts as complete, so no tutorial is found or
        // played.
        if (LocalizationManager.Instance.IsLocaleType(Telreto.FxR.Locale.LocaleType.ko_KR))
        {
            return true;
        }

        if (string.IsNullOrEmpty(tutorialId))
        {
            return false;
        }

        // 서버 응답 참조.
        if (tutorialCompletionContentsIdList.Contains(tutorialId))
        {
            return true;
        }

        if (FxRPlayerPrefs.HasKey("TmpTutorialClear"))
        {
            string beforeKeys = FxRPlayerPrefs.GetString("TmpTutorialClear");
            string[] keys = beforeKeys.Split('|');
            foreach (string key in keys)
            {
                if (key == tutorialId)
                {
                    return true;
                }
            }
        }

        return false;
    }



    /// <summary>
    /// A serialized list of tutorial ids that SkipCurrentTutorialContents completes together when
    /// any one of them is skipped.
    /// </summary>
    [Serializable]
    private class TutorialGroup
    {
        [SerializeField]
        List<string> tutorialIdList;

        public List<string> TutorialIdList { get { return tutorialIdList; } }

        public bool IsInGroup(string tutorialId)
        {
            foreach (string item in tutorialIdList)
            {
                if (item == tutorialId)
                {
                    return true;
                }
            }
            return false;
        }


    }

    #region DEBUG

    /// <summary>
    /// Deletes only the local completion preference. The server-confirmed list in memory is left as
    /// it is.
    /// </summary>
    private void OnClearTutorialClear()
    {
        Debug.Log("TutorialManager => OnClearTutorialClear");

        FxRPlayerPrefs.DeleteKey("TmpTutorialClear");

        if (! FxRPlayerPrefs.HasKey("TmpTutorialClear"))
        {
            Debug.Log("TutorialManager => TmpTutorialClear key Cleared");
        }
        
    }

    #endregion
}
