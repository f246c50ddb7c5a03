/*
 * Switches between the intro, in-game and out-game scenes named in the inspector, and after a game
 * chooses which out-game panel to open. Leaving the in-game scene loads the out-game scene, then
 * on a later frame either skips reporting for guests or reports a story or normal score; the
 * report callbacks destroy the score model and open a panel chosen from the award and result.
 * Panel opening and score reporting wait one frame after being requested. Scene loads unload
 * unused resources and reset the time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR.GUI;
using Telreto.FxR;

public class SceneLoadManager : MonoBehaviour {
  protected static string lookupName = "SceneLoadManager";

  /// <summary>
  /// Set after the first lookup so the scene is searched at most once; if the object was not found
  /// then, Instance stays null.
  /// </summary>
  protected static bool didFindBefore;
  private static SceneLoadManager instance;
  public static SceneLoadManager Instance {
    get {
      if (instance == null && !didFindBefore) {
        instance = GameObject.Find(lookupName).GetComponent<SceneLoadManager>();
        if (instance == null) Debug.Log("Couldn't find GameObject: "+lookupName);
        didFindBefore = true;
        return instance;
      }
      return instance;
    }
  }
  
  void Awake() { 
    gameObject.name = lookupName;
  }

  [SerializeField]
  private string introName, inGameName, outGameName;
  
  [SerializeField]
  private string outGamePanelToLoadFromIntro;
  [SerializeField]
  private string outGamePanelToLoadFromInGameWithStat;
  [SerializeField]
  private string outGamePanelToLoadFromInGameWithStoryStat;
  [SerializeField]
  private string outGamePanelToLoadFromInGameNoResult;
  [SerializeField]
  private string outGamePanelToLoadFromInGameWithAward;

  /// <summary>
  /// Compares against the active level name, so it only works when inGameName matches that name
  /// exactly.
  /// </summary>
  public bool IsInGameLoaded {
    get {
      if(Application.loadedLevelName == inGameName) {
        return true;
      } else {
        return false;
      }
    }
  }

  public bool IsOutGameLoaded {
    get {
      if(Application.loadedLevelName == outGameName) {
        return true;
      } else {
        return false;
      }
    }
  }
  
  private bool isWorkedOnce = false;
  public bool IsWorkedOnceBefore {
    get {
      return isWorkedOnce;
    }
  }
  
  private bool fromInGame = false;
  public bool FromInGame {
    get {
      return fromInGame;
    }
  }
  
  /// <summary>
  /// Does nothing when the out-game scene is already active. From the in-game scene it either quits
  /// the application, when the out scene was not loaded first, or loads the out-game scene and
  /// starts reporting. From any other scene it loads the out-game scene and opens the intro panel.
  /// </summary>
  public void LoadOutGame() {
    if(IsOutGameLoaded) {
      return;
    }
    
    if(IsInGameLoaded) {
      if(!ModelManager.Instance.SettingStorage.IsOutSceneLoadedFirst) { 
        Application.Quit();
      } else {
        LoadScene(outGameName);   
        ReportScore();
      }
    } else {
      LoadScene(outGameName);
      OpenGUIController(outGamePanelToLoadFromIntro);
    }
  }
  
  public void LoadIntroScene() {
    LoadScene(introName);
  }
  
  private void ReportScore() {
    StartCoroutine(ReportScoreCoroutine());
  }
  
  /// <summary>
  /// Waits one frame after the load request before checking for the storage and ReportController;
  /// if either is missing, nothing is reported and no panel opens.
  /// </summary>
  private IEnumerator ReportScoreCoroutine() {
    yield return null;

    if(ModelManager.Instance.UserDataStorage != null &&
       ReportController.Instance != null) {
      if(ModelManager.Instance.UserDataStorage.isGuest) {
        OpenGUIController(outGamePanelToLoadFromIntro);
        ModelManager.Instance.GamePlayStorage.RemoveTrialGameplay();
      } else if (ModelManager.Instance.SettingStorage.StoryModeActive) {
        ReportController.Instance.ReportStory(OnReportStoryComplete);  
      } else {
        ReportController.Instance.ReportScore(OnReportScoreComplete);
      }
    }
  }

  /// <summary>
  /// The score model is destroyed before the panel is chosen. Priority is the award panel, then the
  /// story result panel, then the no-result panel; a result with story mode off opens nothing.
  /// </summary>
  public void OnReportStoryComplete(StoryModeResultValue resultValue) {
    DestroyImmediate(ModelManager.Instance.GamePlayStorage.ScoreModel.gameObject);
    ModelManager.Instance.GamePlayStorage.ScoreModel = null;

    if (ModelManager.Instance.GamePlayStorage != null) {
      if (ModelManager.Instance.GamePlayStorage.TutorialAward != null) {
        OpenGUIController(outGamePanelToLoadFromInGameWithAward);
      } else if (ModelManager.Instance.GamePlayStorage.CurrentGameResult != null) {
        if (ModelManager.Instance.SettingStorage.StoryModeActive) {
          OpenGUIController(outGamePanelToLoadFromInGameWithStoryStat, resultValue);  
        }
      } else {
        OpenGUIController(outGamePanelToLoadFromInGameNoResult);
      }
    }
  }

  /// <summary>
  /// Same order as the story callback, but a result always opens the stat panel without extra data.
  /// </summary>
  private void OnReportScoreComplete() {
    DestroyImmediate(ModelManager.Instance.GamePlayStorage.ScoreModel.gameObject);
    ModelManager.Instance.GamePlayStorage.ScoreModel = null;

    if (ModelManager.Instance.GamePlayStorage != null) {
      if (ModelManager.Instance.GamePlayStorage.TutorialAward != null) {
        OpenGUIController(outGamePanelToLoadFromInGameWithAward);
      } else if (ModelManager.Instance.GamePlayStorage.CurrentGameResult != null) {
        OpenGUIController(outGamePanelToLoadFromInGameWithStat);
      } else {
        OpenGUIController(outGamePanelToLoadFromInGameNoResult);
      }
    }
  }

  public void OpenGUIController(string targetPanelName, StoryModeResultValue resultValue) {
    StartCoroutine(OpenGUIControllerCoroutine(targetPanelName, resultValue));
  }

  public void OpenGUIController(string targetPanelName) {
    StartCoroutine(OpenGUIControllerCoroutine(targetPanelName));
  }

  /// <summary>
  /// Waits one frame, then opens the panel with the game-over sound and the four story result
  /// values as metadata; nothing opens if GUIController is absent.
  /// </summary>
  private IEnumerator OpenGUIControllerCoroutine(string targetPanelName, StoryModeResultValue resultValue) {
    yield return null;
    
    if (GUIController.Instance != null) {
      PopupEntityMetaData metadata = new PopupEntityMetaData();
      metadata.SoundType = SoundType.GAME_OVER.ToString();

      metadata["clear_value"] = resultValue.ClearValue;
      metadata["penalty_value"] = resultValue.PenaltyValue;
      metadata["product_id"] = resultValue.ProductId;
      metadata["remain_rewards"] = resultValue.RemainReward;

      GUIController.Instance.OpenEntityPage(targetPanelName, metadata);
    }
  }

  private IEnumerator OpenGUIControllerCoroutine(string targetPanelName) {
    yield return null;
    
    if (GUIController.Instance != null) {
      PopupEntityMetaData metadata = new PopupEntityMetaData();
      metadata.SoundType = SoundType.GAME_OVER.ToString();
      
      GUIController.Instance.OpenEntityPage(targetPanelName, metadata);
    }
  }

  /// <summary>
  /// Reloading the in-game scene from itself uses a synchronous load and sets fromInGame; coming
  /// from another scene loads it asynchronously.
  /// </summary>
  public void LoadInGame() {
    PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.GameStarting");

    if (IsInGameLoaded) {
      fromInGame = true;
      LoadScene(inGameName, false);
    } else {
      fromInGame = false;
      LoadScene(inGameName, true);
    }

    PerformanceManager.Instance.CheckPriority();
  }
  
  public void LoadScene(string sceneName, bool isAsync) {
    StartCoroutine(LoadSceneCoroutine(sceneName, isAsync));
  }
  
  public void LoadScene(string sceneName) {
    LoadScene(sceneName, false);
  }
  
  /// <summary>
  /// Unused resources are unloaded both before and after the load. The time scale is reset to 1, so
  /// a pause or slow-motion setting does not carry into the new scene.
  /// </summary>
  private IEnumerator LoadSceneCoroutine(string sceneName, bool isAsync) {
    ResourceManager.Instance.UnloadResources();
    
    if(isAsync) {
      AsyncOperation async = Application.LoadLevelAsync(sceneName);
      yield return async;
    } else {
      Application.LoadLevel(sceneName);
    }

    ResourceManager.Instance.UnloadResources();
    isWorkedOnce = true;
    Time.timeScale = 1f;
  }
}
