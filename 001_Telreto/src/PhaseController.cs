/*
 * Drives the in-game phase machine: gamePhase gates pausing, stage teleport, game over, the story
 * ending and the hand-off to the out-game scene, and transitions set it along with Time.timeScale
 * where needed. Timed steps run as coroutines, and those running at timeScale 0 wait through
 * WaitForRealTime. A lazy Init reads revival and berserk use from the score model and enables
 * pausing one frame later. Game over flows through an optional resurrection offer and the story
 * ending into FinalizeIngameCoroutine, unless PlayGameAgain stops it first.
 */
using Telreto.FxR;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class PhaseController : MonoBehaviour
{
    // Singleton member variable
    private static PhaseController instance;

    [SerializeField] private GamePhase gamePhase;
    /// <summary>
    /// This is the public backing field for endReason; assigning it directly skips the copy into
    /// GamePlayStorage that the property setter makes.
    /// </summary>
    public EndReason _endReason;


    protected static string lookupName = "PhaseController";

    // Singleton instance accessor
    public static PhaseController Instance
    {
        get
        {
            // Lazy lookup
            if (instance == null)
            {
                // Note: Despite PhaseController is put in the same gameObject with ObjectPool which is a subclass from SpawnerPool(EZObjectPool)
                // Since ObjectPool compnent in EZObjectPool uses property "Instance" as its return,
                // Finally, we need to use GameObject.Find()
                GameObject controllerObject = GameObject.Find(lookupName);
                if (controllerObject == null)
                {
                    return null;
                }

                instance = controllerObject.GetComponent<PhaseController>();
                return instance;
            }

            return instance;
        }
    }

    // Awake is called when script is being loaded
    void Awake()
    {
        this.gameObject.name = lookupName;
    }

    void OnDestroy()
    {
        instance = null;
    }


    public GamePhase CurrentGamePhase
    {
        get
        {
            Init();
            return gamePhase;
        }
        set
        {
            Init();
            gamePhase = value;
        }
    }

    public EndReason endReason
    {
        get
        {  
            return _endReason; 
        }

        set 
        {
            // The reason is mirrored into GamePlayStorage only when ModelManager and its storage
            // exist; the local field is set either way.
            if (ModelManager.Instance != null && ModelManager.Instance.GamePlayStorage != null)
            {
                ModelManager.Instance.GamePlayStorage.endReason = value;
            }
            _endReason = value;
        }
    }


    public bool IsInFinalBerserk
    {
        get
        {
            Init();
            return isInFinalBerserk;
        }
    }

    // Functions used for pause
    public void PauseGame()
    {
        Init();
        
        // canPauseGame stays false until UnlockPause runs one frame after Init, and only a PLAY
        // phase can be paused. timeScale 0 freezes scaled time, and STOP marks the pause.
        if (!canPauseGame) {
            return;
        }
        
        if (gamePhase != GamePhase.PLAY) {
            return;
        }
        
        Time.timeScale = 0.0f;
        gamePhase = GamePhase.STOP;
        
        // Show pause menu
        VisualizationController.Instance.ShowPauseMenu(true);
    }
    
    public void UnpauseGame()
    {
        Init();
        
        // Only a STOP phase unpauses, and isUnpausing blocks repeat calls during the countdown.
        // The phase stays STOP meanwhile, so PauseOrUnPauseGame keeps routing here.
        if (gamePhase != GamePhase.STOP || isUnpausing) {
            return;
        }
        isUnpausing = true;
        
        VisualizationController.Instance.ShowPauseMenu(false);
        VisualizationController.Instance.ShowRestart();
        
        // NO timeScale
        Time.timeScale = 0.0f;
        
        // Wait 3 seconds for real
        StopCoroutine("UnpauseGameCoroutine");
        // Starting the coroutine by name is what lets the StopCoroutine call above cancel an
        // earlier run by name.
        StartCoroutine("UnpauseGameCoroutine");
    }
    
    /// <summary>
    /// Waits three real seconds, since WaitForSeconds would not advance at timeScale 0, then
    /// resumes play. isUnpausing is cleared first so a later unpause can start again.
    /// </summary>
    private IEnumerator UnpauseGameCoroutine() {
        // Wait 3 seconds for real
        yield return StartCoroutine(WaitForRealTime(3.0f));
        
        isUnpausing = false;
        
        gamePhase = GamePhase.PLAY;
        Time.timeScale = 1.0f;
    }
    
    // Functions for Game Over
    public void PlayGameAgain(bool forGameOver) {
        Init();
        
        // Acts only in GAMEOVER or TIMEOVER. StopAllCoroutines halts every coroutine on this
        // component, including a GameOverAfterCoroutine that is still waiting with timeScale 0, so
        // that coroutine never reaches FinalizeIngame and timeScale is reset below. The false
        // branch also calls AddTime(-3.0f) and sets isInFinalBerserk.
        if (gamePhase == GamePhase.GAMEOVER || gamePhase == GamePhase.TIMEOVER) {
            // Hide item
            VisualizationController.Instance.HideGameOverItem();

            if (forGameOver) {
                // Play game again
                gamePhase = GamePhase.PLAY;
                StopAllCoroutines();
            } else {
                // Play again and start with the final berserk
                gamePhase = GamePhase.PLAY;
                // Give 3 seconds
                ScoreController.Instance.AddTime(-3.0f);
                isInFinalBerserk = true;
                
                StopAllCoroutines();
            }
            
            // At any cases, do not exceed on any times
            Time.timeScale = 1.0f;
            HeroController.Instance.MoveHeroes();
        }
    }
    
    public bool IsNonPlayingStatusAvail {
        get {
            Init();
            // True in PLAY or STOP, the phases SetTeleport and SetQuitGame accept, and that
            // SetGameOver accepts outside hell and blitz modes.
            return gamePhase == GamePhase.PLAY || gamePhase == GamePhase.STOP;
        }
    }

    private void Init()
    {
        if (isInited)
        {
            return;
        }

        isInited = true;

        // A nonzero RevivalUse marks the game-over item as already shown, so IsShowResurrection
        // makes no offer this run.
        if (ScoreController.Instance.ScoreModel.BerserkUse != 0)
        {
            isTimeOverItemShown = true;
        }

        if (ScoreController.Instance.ScoreModel.RevivalUse != 0)
        {
            isGameOverItemShown = true;
        }

        StartCoroutine(UnlockPause());
    }

    private IEnumerator UnlockPause()
    {
        // Yielding a plain value waits one frame, so pausing opens on the frame after Init.
        yield return 1;
        canPauseGame = true;
    }

    private bool isGameOverItemShown = false; // Index is 0
    private bool isTimeOverItemShown = false; // Index is 1
    private bool isInFinalBerserk = false;

    private ObjectActor portalObject;

    public bool canPauseGame = false;
    private bool isUnpausing = false;

    private bool isInited = false;
    
    
    // Method for STAGE
    public void SetTeleport() {
        Init();
        
        // Only PLAY or STOP may teleport. timeScale is forced to 1 so the scaled waits in
        // TeleportCoroutine advance even when this is called from a pause.
        if (!IsNonPlayingStatusAvail) {
            return;
        }
        
        Time.timeScale = 1.0f;
        
        Teleport();
    }
    
    // For Stage mode
    private void Teleport() {
        if (ModelManager.Instance.SettingStorage.hellModeActive || ModelManager.Instance.SettingStorage.BlitzModeActive || ModelManager.Instance.SettingStorage.StoryModeActive) {
            return;
        }

        StartCoroutine(TeleportCoroutine());
    }

    /// <summary>
    /// Holds five scaled seconds of waits: 1.5 s after the fade-out, unload, 2.5 s, then stage
    /// advance, load and fade-in, and 1 s before the mission info. The phase is TELEPORT from the
    /// fade-out until the new stage is loaded, then PLAY.
    /// </summary>
    private IEnumerator TeleportCoroutine() {
        // 히어로 버서커 모드 이펙트 확실하게 종료
        HeroController.Instance.HeroEffect.StopBerserkNow();

        VisualizationController.Instance.ShowStageUpInfoGUI();
        
        SoundController.Instance.PlayEffect("Action/Action_11");

        // Report statistics
        ScoreController.Instance.ReportForStage();
        
        // Display unloading phase
        TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0.0f, true);
        TileController.Instance.SetOnlyDecoNoHeightChange(false, false, 0.0f, true);
        
        // 객체 막기
        gamePhase = GamePhase.TELEPORT;
        
        // Start effect on a portal
        StageController.Instance.ProcessFadeOut();

        yield return new WaitForSeconds(1.5f);

        // Delete old loaded data
        StageController.Instance.UnloadStageData();

        ResourceManager.Instance.UnloadResources();

        yield return new WaitForSeconds(2.5f);

        // Set next stage
        ScoreController.Instance.IncrementStage();
        ModelManager.Instance.GamePlayStorage.FindNextStage();

        // Add new stage
        StageController.Instance.LoadStageData();

        // Start to fade in to show the new environment
        StageController.Instance.ProcessFadeIn();
        
        // 객체 풀기
        gamePhase = GamePhase.PLAY;
        
        yield return new WaitForSeconds(1.0f);
        
        VisualizationController.Instance.ShowMissionInfoGUI();
        VisualizationController.Instance.SetTeleportButtonVisibility();
    }
    
    public void SetGameOver() {
        Init();
        
        // Proceeds in PLAY or STOP, or in any phase while hell or blitz mode is active. In story
        // mode with the distance over, a totem is spawned first.
        if (!(IsNonPlayingStatusAvail || ModelManager.Instance.SettingStorage.hellModeActive || ModelManager.Instance.SettingStorage.BlitzModeActive)) {
            return;
        }
        
        if (ModelManager.Instance.SettingStorage.StoryModeActive)
        {
            if (ScoreController.Instance.IsDistanceOver)
            {
                ObjectController.Instance.AddTotemObject();
            }
        }
        
        Time.timeScale = 1.0f;
        
        GameOverAfter(5.0f);
    }
    
    private void GameOverAfter(float time) {
        StartCoroutine(GameOverAfterCoroutine(time));
    }

    private IEnumerator GameOverAfterCoroutine(float time) {
        gamePhase = GamePhase.GAMEOVER;
        // When an offer is made, isGameOverItemShown is set first so later calls skip it. The
        // offer runs for the given real seconds at timeScale 0, after which timeScale is restored
        // and the item hidden.
        if (IsShowResurrection())
        {
            // Resurrection
            isGameOverItemShown = true;
            VisualizationController.Instance.ShowGameOverItem(time);
            SoundController.Instance.PlayEffect("System/System_13");

            // No timeScale on pausing
            Time.timeScale = 0.0f;
            yield return StartCoroutine(WaitForRealTime(time));
            Time.timeScale = 1.0f;

            VisualizationController.Instance.HideGameOverItem();
        }
        
        if (ModelManager.Instance.SettingStorage.StoryModeActive) {
            yield return StartCoroutine(StoryModeEnding());
        }
        
        FinalizeIngame(1.0f);
    }

    /// <summary>
    /// Offers a revival only if none was shown this run, hell and blitz modes are off, a story run
    /// is neither cleared nor barred from resurrection, and ResurrectionItemLeft is not exactly 0.
    /// </summary>
    private bool IsShowResurrection()
    {
        if (isGameOverItemShown)
            return false;
        
        if (ModelManager.Instance.SettingStorage.hellModeActive)
            return false;
        
        if (ModelManager.Instance.SettingStorage.BlitzModeActive)
            return false;

        if (ModelManager.Instance.SettingStorage.StoryModeActive)
        {
            if (StoryModeController.Instance.IsCleared || !ModelManager.Instance.AdventureLevelStorage.CurStoryResurrect)
                return false;
        }

        if (ModelManager.Instance.GamePlayStorage.ResurrectionItemLeft == 0)
            return false;

        return true;
    }

    /// <summary>
    /// Runs the story ending and then the out-game hand-off; hideGameOverItem lets the caller close
    /// an offer still on screen.
    /// </summary>
    public void FinalizeStoryGame(bool hideGameOverItem)
    {
        if (hideGameOverItem)
        {
            VisualizationController.Instance.HideGameOverItem();
        }
        StartCoroutine(FinalizeStoryGameCoroutine());
    }

    private IEnumerator FinalizeStoryGameCoroutine()
    {
        yield return StartCoroutine(StoryModeEnding());
        
        FinalizeIngame(1.0f);
    }

    private IEnumerator StoryModeEnding() {
        
        gamePhase = GamePhase.DIALOG;

        List<DialogInfo> dialogList;

        bool isCleared = StoryModeController.Instance.IsCleared;

        if (isCleared) {
            dialogList = ModelManager.Instance.StoryStorage.SelectedStoryModel.SuccessDialogList;
        }
        else {
            dialogList = ModelManager.Instance.StoryStorage.SelectedStoryModel.FailedDialogList;
        }

        HeroController.Instance.HeroEffect.StopBerserkNow();
        StoryVisualizationController.Instance.HideStoryInfo();
        StoryVisualizationController.Instance.HideRewardProgress();
        TileController.Instance.SetOnlyDecoNoHeightChange(true, false, 0.0f, true);

        StageController.Instance.ProcessFadeOut();

        yield return new WaitForSeconds(1.5f);

        StoryVisualizationController.Instance.SettingResultCard(true, isCleared);

        yield return new WaitForSeconds(2.0f);

        StoryVisualizationController.Instance.SettingResultCard(false, isCleared);
        StoryVisualizationController.Instance.CallDialogs(dialogList, false);
        // Waits two scaled seconds per dialog entry; e.g. three entries hold for 6 s, on top of
        // the earlier 3.5 s.
        yield return new WaitForSeconds(dialogList.Count * 2.0f);

        // With the phase at DIALOG, this call gets past SetGameOver's guard only when hell or
        // blitz mode is also active.
        Instance.SetGameOver();
    }

    // Method for QUIT
    public void SetQuitGame() {
        if (!IsNonPlayingStatusAvail) {
            return;
        }
        
        Time.timeScale = 1.0f;
        
        gamePhase = GamePhase.FINAL;
        
        // Include: Initialize ingame - stop sounds, fade out, transition
        FinalizeIngame(1.0f);
    }
    
    // Transition to out game
    public void FinalizeIngame(float endAfter) {
        StartCoroutine(FinalizeIngameCoroutine(endAfter));
    }

    /// <summary>
    /// Both waits use scaled time and stall while timeScale is 0. Scores are copied into
    /// ModelManager and reported before LoadOutGame leaves the scene.
    /// </summary>
    public IEnumerator FinalizeIngameCoroutine(float endAfter) {
        gamePhase = GamePhase.FINAL;
        
        SoundController.Instance.PlayEffect("System/System_18");
        // Wait for sound
        yield return new WaitForSeconds(endAfter);
        
        VisualizationController.Instance.ShowFadeOut();
        yield return new WaitForSeconds(1.0f);
        
        ScoreController.Instance.CopyScoreToModelManager();
        ScoreController.Instance.ReportForInGame();
        SceneLoadManager.Instance.LoadOutGame();
    }
    
    // Functions for waiting
    private IEnumerator WaitForRealTime(float duration)
    {
        // Count real time regardless of timeScale
        float realTimePassed = 0.0f;
        // Sums per-frame deltas of realtimeSinceStartup, which keeps running at timeScale 0, and
        // ends on the first frame where the sum reaches duration. For example, 3 s at 60 frames
        // per second takes about 180 frames, and a zero or negative duration ends at once.
        float previousRealTime = Time.realtimeSinceStartup;
        
        while (realTimePassed < duration)
        {
            realTimePassed += (Time.realtimeSinceStartup - previousRealTime);
            previousRealTime = Time.realtimeSinceStartup;
            yield return 1.0f;
        }
    }

    // Pause
    
    public void PauseOrUnPauseGame() {
        // STOP goes to UnpauseGame, and any other phase goes to PauseGame, which ignores anything
        // but PLAY.
        if (gamePhase == GamePhase.STOP) {
            UnpauseGame();
        }
        else {
            PauseGame();
        }
    }
    
    void OnApplicationPause(bool pause) {
        // When the app is sent to the background during play, the game pauses unless a fade covers
        // the screen or a tutorial is running.
        if (gamePhase == GamePhase.PLAY && pause == true && !VisualizationController.Instance.IsFadeHidingScreen && !TutorialController.Instance.IsTutorial) {
            // 인게임 플레이 중에 일시정지
            PauseGame();
        }
    }
}
