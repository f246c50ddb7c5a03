/*
 * Runs the in-game heads-up display. Each frame it copies values from the score model onto text
 * labels. It also shows timed, fading banners for the mission, tips, party bonus, fever and blitz
 * progress, and it animates the teleport button, the time gauges, the hit shade and the screen
 * fades. A single scene object is found by name and cached through the static Instance, and Awake
 * renames its own game object so that the lookup succeeds. Start reads localized strings and the
 * active mode from the settings storage, decides which panels are visible and starts the opening
 * fade and banners. Banner methods first kill earlier tweens on the shared labels, and several of
 * them hide every banner by calling HideInfo when their last fade completes.
 */
using System;
using System.Collections;
using HOTween = Holoville.HOTween.HOTween;
using HOTweenParms = Holoville.HOTween.TweenParms;
using UnityEngine;

public class VisualizationController : MonoBehaviour
{
    #region External Reference
    /// <summary>
    /// Cached result of the lookup in Instance. OnDestroy clears it, so after a scene change the
    /// next access searches the scene again instead of holding a destroyed component.
    /// </summary>
    static private VisualizationController instance;
    static public VisualizationController Instance
    {
        get
        {
            // A failed lookup is not cached. While no object with lookupName exists, every access
            // runs GameObject.Find again and returns null, so callers must be ready for null.
            if (VisualizationController.instance == null)
            {
                var gameobject = GameObject.Find(VisualizationController.lookupName);
                if (gameobject == null)
                {
                    return null;
                }

                // If the named object lacks this component, GetComponent yields null, instance
                // stays null, and the next access repeats the search.
                VisualizationController.instance = gameobject.GetComponent<VisualizationController>();
                return VisualizationController.instance;
            }

            return VisualizationController.instance;
        }
    }
    #endregion

    #region Local Member
    /// <summary>
    /// Awake uses this name to rename the object and Instance uses it to find the object, so both
    /// stay consistent when the value changes.
    /// </summary>
    protected static string lookupName = "VisualizationController";

    /// <summary>
    /// Start fills all of these from TextManager. Of them, only invisibleString and
    /// changedPositionString are passed to ShowHUD, by ShowInvisibleHUD and ShowChangedPositionHUD;
    /// the other HUD methods take their text from HUDController.
    /// </summary>
    private string ignoredString = string.Empty;
    private string comboString = string.Empty;
    private string magnetString = string.Empty;
    private string berserkString = string.Empty;
    private string resurrectString = string.Empty;
    private string rubiesString = string.Empty;
    private string coolString = string.Empty;
    private string getDropItemString = string.Empty;
    private string attackRaiseString = string.Empty;
    private string cooltimeDecreaseString = string.Empty;
    private string invisibleString = string.Empty;
    private string addTimeString = string.Empty;
    private string lightningString = string.Empty;
    private string oneTurnKillString = string.Empty;
    private string evadeString = string.Empty;
    private string changedPositionString = string.Empty;
    #endregion

    #region Inspector Member
    [SerializeField]
    private Telreto.FxR.EnemySpawner enemySpawner;
    [SerializeField]
    private Telreto.FxR.GUI.InGameFade fade;
    [SerializeField]
    private Telreto.FxR.GUI.Fade effectFade;

    [SerializeField]
    private GameObject pauseRoot;
    [SerializeField]
    private EasyFontTextMesh pauseButtonLabel;
    [SerializeField]
    private EasyFontTextMesh continueButtonLabel;

    [SerializeField]
    private tk2dSlicedSprite shadeSpritePause;

    [SerializeField]
    private tk2dSlicedSprite shadeSpriteHit;
    /// <summary>
    /// Only ShowHitWarning sets this flag. While it is true, ShowHitWarningAnimation returns at
    /// once, so a running hit flash is not restarted by repeated hits.
    /// </summary>
    private bool hitShowing = false;

    [SerializeField]
    private tk2dSlicedSprite shadeSpriteDanger;
    private bool dangerShowing = false;
    private bool dangerTextShowing = false;

    [SerializeField]
    private tk2dSlicedSprite shadeSpriteEnd;

    [SerializeField]
    private GameObject fadeRoot;
    [SerializeField]
    private EasyFontTextMesh missionInfoLabel;
    [SerializeField]
    private EasyFontTextMesh storyInfoLabel;
    [SerializeField]
    private EasyFontTextMesh tipInfoLabel;
    [SerializeField]
    private EasyFontTextMesh feverInfoLabel;
    [SerializeField]
    private EasyFontTextMesh blitzInfoLabel;
    [SerializeField]
    private EasyFontTextMesh blitzSubInfoLabel;

    [SerializeField]
    private Telreto.FxR.GUI.ItemController itemController;
    [SerializeField]
    private Telreto.FxR.GUI.ItemView itemView;

    [SerializeField]
    private tk2dSprite jumpButtonSprite;
    [SerializeField]
    private tk2dSprite attackButtonSprite;
    [SerializeField]
    private GameObject berserkButton;

    [SerializeField]
    private GameObject teleportButton;

    private bool isQuestCheckboxChecked = false;
    private bool isTeleportShowing = false;
    private float teleportShownPassed = 0.0f;

    /// <summary>
    /// Seconds the teleport button rests at teleportShowY between its slide in and its slide out.
    /// </summary>
    [SerializeField]
    private float teleportShowTime = 3.0f;
    /// <summary>
    /// Local Y positions the teleport coroutine lerps between. Whenever the button is not offered,
    /// it is parked at teleportHideY.
    /// </summary>
    [SerializeField]
    private float teleportHideY = -400.0f;
    [SerializeField]
    private float teleportShowY = -250.0f;

    /// <summary>
    /// Distance at which Update takes the next fade step for the jump and attack buttons. Each step
    /// raises it by 15, so the fade advances once per 15 units travelled.
    /// </summary>
    [SerializeField]
    private float buttonHideDistance = 100.0f;
    /// <summary>
    /// Highest combo already shown as a popup. Update compares against it so that a combo held
    /// steady across frames does not spawn a popup every frame.
    /// </summary>
    private int previousComboValue = 0;
    #endregion

    #region Lable Member
    [SerializeField]
    private EasyFontIntCache gemCountLabel;
    [SerializeField]
    private EasyFontIntCache scoreLabel;
    [SerializeField]
    private EasyFontIntCache targetLabel;
    [SerializeField]
    private EasyFontIntCache stageLabel;
    [SerializeField]
    private EasyFontTextMesh stageModeLabel;
    [SerializeField]
    private EasyFontIntCache distanceLabel;
    [SerializeField]
    private EasyFontIntCache teleportPriceLabel;
    [SerializeField]
    private EasyFontTextMesh teleportButtonLabel;
    [SerializeField]
    private EasyFontTextMesh restartCountLabel;

    [SerializeField]
    private EasyFontTextMesh partyNameLabel;
    [SerializeField]
    private EasyFontTextMesh partyMakerLabel;
    [SerializeField]
    private EasyFontTextMesh partyEffectLabel;
    [SerializeField]
    private EasyFontTextMesh hellScoreLabel;

    [SerializeField]
    private EasyFontIntCache berserkCountLabel;

    [SerializeField]
    private EasyFontTextMesh blitzConditionLabel;
    [SerializeField]
    private EasyFontTextMesh blitzMultiplierLabel;

    [SerializeField]
    private Color highLabelColor;
    [SerializeField]
    private Color middleLabelColor;
    [SerializeField]
    private Color lowLabelColor;
    #endregion

    #region Slider Member
    [SerializeField]
    tk2dSprite swordIcon;
    [SerializeField]
    tk2dSprite timeIcon;

    [SerializeField]
    tk2dUIProgressBar timeSlider;
    /// <summary>
    /// The enabled flag of this tween also records whether the low-time warning is active, and
    /// SetTimeProgress uses it to start and stop the warning exactly once per crossing.
    /// </summary>
    [SerializeField]
    Telreto.FxR.GUI.TelretoTween timeIconTween;

    [SerializeField]
    tk2dUIProgressBar blitzTimeSlider;
    [SerializeField]
    Telreto.FxR.GUI.TelretoTween blitzTimeIconTween;
    #endregion

    #region Score Carrier
    /// <summary>
    /// Hidden in story mode by Start; left as set in the scene otherwise.
    /// </summary>
    [SerializeField]
    private GameObject scoreTargetCarrier;

    [SerializeField]
    private GameObject blitzTargetCarrier;
    #endregion

    #region Monobehaviour - Awake, Start, OnDestroy

    /// <summary>
    /// Renaming here lets Instance find this object with GameObject.Find. Awake runs before any
    /// Start in the loaded scene, so other scripts' Start methods can already use Instance.
    /// </summary>
    void Awake()
    {
        gameObject.name = VisualizationController.lookupName;
    }

    /// <summary>
    /// Kills the tweens that target these labels and the hit shade, so that HOTween stops animating
    /// components that are being destroyed. Each kill is guarded in case the inspector field was
    /// left empty.
    /// </summary>
    void OnDestroy()
    {
        if (missionInfoLabel != null)
        {
            HOTween.Kill(missionInfoLabel);
        }

        if (storyInfoLabel != null)
        {
            HOTween.Kill(storyInfoLabel);
        }

        if (tipInfoLabel != null)
        {
            HOTween.Kill(tipInfoLabel);
        }

        if (blitzInfoLabel != null)
        {
            HOTween.Kill(blitzInfoLabel);
        }

        if (blitzSubInfoLabel != null)
        {
            HOTween.Kill(blitzSubInfoLabel);
        }

        if (partyNameLabel != null)
        {
            HOTween.Kill(partyNameLabel);
        }

        if (partyMakerLabel != null)
        {
            HOTween.Kill(partyMakerLabel);
        }

        if (partyEffectLabel != null)
        {
            HOTween.Kill(partyEffectLabel);
        }

        if (shadeSpriteHit != null)
        {
            HOTween.Kill(shadeSpriteHit);
        }

        // Reset so that Instance searches the next scene instead of returning this destroyed
        // object.
        VisualizationController.instance = null;
    }
    #endregion

    #region External - IsWorking, start

    /// <summary>
    /// Reports false rather than throwing when no fade is assigned.
    /// </summary>
    public bool IsFadeWorking
    {
        get
        {
            if (fade != null)
            {
                return fade.IsWorking;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// True only when a fade is assigned and it reports the screen as blacked.
    /// </summary>
    public bool IsFadeHidingScreen
    {
        get
        {
            if (fade != null && fade.IsBlacked)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The order of setup matters: localized strings and the mode label come first, then button and
    /// panel visibility, then the fade and banners. ShowPartyInfo runs after ShowMissionInfoGUI and
    /// sets the party labels active again, then fills them or hides them depending on whether a
    /// party is active.
    /// </summary>
    void Start()
    {
        if (pauseRoot != null)
        {
            pauseRoot.SetActive(false);
        }

        itemController.Init(null);

        this.comboString = Telreto.FxR.TextManager.Instance["Ingame.Combo"];
        this.ignoredString = Telreto.FxR.TextManager.Instance["Ingame.Ignored"];
        this.magnetString = Telreto.FxR.TextManager.Instance["Ingame.Magnet"];
        this.berserkString = Telreto.FxR.TextManager.Instance["Ingame.Berserker"];
        this.resurrectString = Telreto.FxR.TextManager.Instance["Ingame.Resurrect"];
        this.getDropItemString = Telreto.FxR.TextManager.Instance["Ingame.GetDropItem"];
        this.rubiesString = Telreto.FxR.TextManager.Instance["Ingame.Rubies"];
        this.coolString = Telreto.FxR.TextManager.Instance["Ingame.Cooling"];
        this.addTimeString = Telreto.FxR.TextManager.Instance["Ingame.Time"];
        this.attackRaiseString = Telreto.FxR.TextManager.Instance["Ingame.AttackRaise"];
        this.cooltimeDecreaseString = Telreto.FxR.TextManager.Instance["Ingame.CooltimeDecrease"];
        this.invisibleString = Telreto.FxR.TextManager.Instance["Ingame.Invisible"];
        this.lightningString = Telreto.FxR.TextManager.Instance["Ingame.Lightning"];
        this.oneTurnKillString = Telreto.FxR.TextManager.Instance["Ingame.OneTurnKill"];
        this.evadeString = Telreto.FxR.TextManager.Instance["Ingame.Evade"];
        this.changedPositionString = Telreto.FxR.TextManager.Instance["Ingame.ChangedPosition"];

        this.teleportButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.TeleportButton"];
        this.pauseButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.pause"];
        this.continueButtonLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.continue"];
        
        // 하드, 블리츠 영자 출력
        if (Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == true)
        {
            // Hell mode is tested first, then blitz, then story, so only one mode text is written
            // even if several flags are set. With no flag set, the mode label keeps its scene text
            // and Update hides it.
            this.stageModeLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.HellMode"];
            this.hellScoreLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.HellScoreLabel"];
        }
        else if (Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive == true)
        {
            this.stageModeLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.BlitzMode"];
            // Blitz mode writes its level text into hellScoreLabel, the same label that hell mode
            // uses for its score caption, starting at level 0.
            this.SetBlitzLevel(0);
        }
        else if (Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive == true)
        {
            this.stageModeLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.StoryMode"];
        }

        // 버튼 관련 UI 지우기
        if (ScoreController.Instance.ScoreModel.Stage != 0)
        {
            // Stage is zero-based (Update shows Stage + 1). From the second stage on, the jump and
            // attack buttons start fully transparent. On stage 0 they stay visible and fade step
            // by step in Update as distance grows.
            VisualizationController.Instance.SetJumpAndAttackButtonsTransparent();
        }
        // Shows or hides the berserk button from the remaining uses; it does not change the
        // button's transparency.
        this.SetBerserkButtonTransparent();

        // ================================== Settint Story Visibility and Story UI
        if (Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive)
        {
            // Story mode hides the score and target panel; every other mode hides the story info
            // instead.
            this.scoreTargetCarrier.SetActive(false);
        }
        else
        {
            StoryVisualizationController.Instance.HideStoryInfo();
        }

        if (Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive)
        {
            this.blitzTargetCarrier.SetActive(true);
        }
        else
        {
            this.blitzTargetCarrier.SetActive(false);
        }

        // May start the teleport slide coroutine; otherwise it parks the button below the screen.
        this.SetTeleportButtonVisibility();

        this.ShowFadeIn();

        this.ShowMissionInfoGUI();
        this.ShowPartyInfo();

        // The story result card is always hidden at start, while cutscene dialogs play only in
        // story mode.
        this.BlockStoryModeResultScean();
        this.StoryModeCutSceanVisibility();
    }
    #endregion

    #region Monobehaviour - Update
    void Update()
    {
        // A combo popup appears only when the combo has risen above the last value shown and is at
        // least 2. For example, 0 to 1 shows nothing, 1 to 2 shows 2, and holding 2 shows nothing
        // more. A drop from 5 to 3 keeps previousComboValue at 5, so 4 and 5 are not shown again
        // until the combo passes 5 or resets to 0.
        if (previousComboValue < ScoreController.Instance.ScoreModel.Combo && ScoreController.Instance.ScoreModel.Combo != 0 && ScoreController.Instance.ScoreModel.Combo != 1)
        {
            ObjectActorInteractive heroActor = HeroController.Instance.FirstHero;
            if (heroActor != null)
            {
                Telreto.FxR.GUI.HUDController.Instance.ShowComboHUD(heroActor.gameObject, ScoreController.Instance.ScoreModel.Combo);
            }

            // Updated even when there is no first hero, so a popup skipped for that reason is not
            // retried later.
            previousComboValue = ScoreController.Instance.ScoreModel.Combo;
        }
        else if (ScoreController.Instance.ScoreModel.Combo == 0)
        {
            // Resetting on 0 lets the next combo of 2 or more pop up again from the start.
            previousComboValue = 0;
        }

        // HUD 업데이트
        if (gemCountLabel != null)
        {
            // Every label below is refreshed each frame from the score model, and each one is
            // skipped when its inspector field is empty.
            gemCountLabel.IntValue = ScoreController.Instance.ScoreModel.Golds;
        }

        if (scoreLabel != null && Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive == false)
        {
            scoreLabel.LongValue = ScoreController.Instance.ScoreModel.Score;
        }

        if (distanceLabel != null)
        {
            // The cast truncates toward zero, so a distance of 12.9 displays as 12.
            distanceLabel.IntValue = (int)ScoreController.Instance.ScoreModel.Distance;
        }

        if (targetLabel != null &&
            Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false &&
            Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive == false &&
            Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive == false)
        {
            // The target value is shown only in the normal mode; hell, blitz and story leave the
            // label untouched.
            targetLabel.LongValue = ScoreController.Instance.ScoreModel.Target;
        }

        if (stageLabel != null && stageModeLabel != null)
        {
            if (Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive == false &&
                Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false &&
                Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive == false)
            {
                // In the normal mode the stage label shows the one-based stage and the mode label
                // is hidden. Any special mode does the reverse each frame.
                stageLabel.IntValue = ScoreController.Instance.ScoreModel.Stage + 1;
                stageModeLabel.gameObject.SetActive(false);
            }
            else
            {
                stageLabel.gameObject.SetActive(false);
                stageModeLabel.gameObject.SetActive(true);
            }
        }

        if (teleportPriceLabel != null)
        {
            teleportPriceLabel.IntValue = ScoreController.Instance.MoneyForTeleport;
        }

        // Only one fade step happens per frame. If distance jumps by more than 15 in a frame, the
        // threshold catches up over the following frames. Starting from 100 and alpha 1, the alpha
        // goes 0.6, 0.36, 0.216, 0.1296, 0.0778 at 100, 115, 130, 145 and 160, and it becomes 0 at
        // 175.
        if(TutorialController.Instance.IsTutorial == false && ScoreController.Instance.ScoreModel.Distance > buttonHideDistance)
        {
            // Once alpha is exactly 0, the button is skipped. SetJumpAndAttackButtonsTransparent
            // relies on this to stop the fade.
            if(jumpButtonSprite.color.a != 0.0f)
            {
                this.SetColorOfJumpButton();
            }

            if (attackButtonSprite.color.a != 0.0f)
            {
                this.SetColorOfAttackButton();
            }

            buttonHideDistance += 15.0f;
        }
    }
    #endregion

    #region External - Show item GUI
    /// <summary>
    /// Each of these wrappers raises a floating popup over the first hero using a name from
    /// HUDController. The invisible and changed-position variants instead pass local localized text
    /// with HUDController colors.
    /// </summary>
    public void ShowIgnoredHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.IgnoredName);
    }

    public void ShowMagnetHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.MagnetName);
    }

    public void ShowBerserkerHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.BerserkerName);
    }

    public void ShowResurrectHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.ResurrectName);
    }

    public void ShowAttackRaiseHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.AttackRaiseName);
    }

    public void ShowCooltimeDecreaseHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.CooltimedecreaseName);
    }

    public void ShowInvisibleHUD()
    {
        this.ShowHUD(this.invisibleString, Telreto.FxR.GUI.HUDController.Instance.invisibleColorTop, Telreto.FxR.GUI.HUDController.Instance.invisibleColorBottom, Telreto.FxR.GUI.HUDController.Instance.invisibleColorOutline, Telreto.FxR.GUI.HUDController.Instance.invisibleColorShadow);
    }

    public void ShowTimeHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.TimeName);
    }

    public void ShowLightningHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.LightningName);
    }

    public void ShowOneTurnKillHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.OneTurnKillName);
    }

    public void ShowEvadeHUD()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.EvadeName);
    }

    public void ShowChangedPositionHUD()
    {
        this.ShowHUD(this.changedPositionString, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorTop, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorBottom, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorOutline, Telreto.FxR.GUI.HUDController.Instance.changedPositionColorShadow);
    }

    public void ShowDropItem()
    {
        this.ShowHUD(Telreto.FxR.GUI.HUDController.Instance.GetDropItemName);
    }

    /// <summary>
    /// Does nothing when there is no first hero.
    /// </summary>
    public void ShowRubies(int count)
    {
        ObjectActorInteractive heroActor = HeroController.Instance.FirstHero;
        if (heroActor != null)
        {
            Telreto.FxR.GUI.HUDController.Instance.ShowRubyHUD(heroActor.gameObject, count);
        }
    }
    #endregion

    /// <summary>
    /// Shows no popup when HeroController has no first hero. The text is placed 100 units above the
    /// hero's object.
    /// </summary>
    public void ShowHUD(string text)
    {
        ObjectActorInteractive heroActor = HeroController.Instance.FirstHero;
        if (heroActor != null)
        {
            Telreto.FxR.GUI.HUDController.Instance.ShowHUDText(heroActor.gameObject, text, new Vector3(0.0f, 100.0f, 0.0f), 100.0f, 1.0f);
        }
    }

    /// <summary>
    /// The text passes through string.Format with no arguments, so literal braces must be doubled,
    /// and a placeholder such as {0} throws FormatException.
    /// </summary>
    public void ShowHUD(string text, Color topColor, Color bottomColor, Color outlineColor, Color shadowColor)
    {
        ObjectActorInteractive heroActor = HeroController.Instance.FirstHero;
        if (heroActor != null)
        {
            Telreto.FxR.GUI.HUDController.Instance.ShowHUDText(heroActor.gameObject, string.Format(text), new Vector3(0.0f, 100.0f, 0.0f), 100.0f, 1.0f, topColor, bottomColor, outlineColor, shadowColor);
        }
    }

    /// <summary>
    /// 게임 시작시 점프 버튼 사라짐
    /// </summary>
    public void SetColorOfJumpButton()
    {
        if (jumpButtonSprite != null)
        {
            // Each call multiplies alpha by 0.6 while it is above 0.1. At or below 0.1, the color
            // is replaced with fully transparent black, which Update treats as finished.
            if (jumpButtonSprite.color.a > 0.1f)
            {
                jumpButtonSprite.color = new Color(jumpButtonSprite.color.r, jumpButtonSprite.color.g, jumpButtonSprite.color.b, jumpButtonSprite.color.a * 0.6f);
            }
            else
            {
                jumpButtonSprite.color = new Color(0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// 게임 시작시 어택 버튼 사라짐
    /// </summary>
    public void SetColorOfAttackButton()
    {
        if (attackButtonSprite != null)
        {
            // Same stepping as the jump button: 1, 0.6, 0.36, 0.216, 0.1296, 0.0778, then exactly
            // 0.
            if (attackButtonSprite.color.a > 0.1f)
            {
                attackButtonSprite.color = new Color(attackButtonSprite.color.r, attackButtonSprite.color.g, attackButtonSprite.color.b, attackButtonSprite.color.a * 0.6f);
            }
            else
            {
                attackButtonSprite.color = new Color(0, 0, 0, 0);
            }
        }
    }

    /// <summary>
    /// 게임 시작시 버튼들 사라지기
    /// </summary>
    public void SetJumpAndAttackButtonsTransparent()
    {
        // Setting alpha straight to 0 also makes Update skip the gradual fade for both buttons.
        if (jumpButtonSprite != null)
        {
            jumpButtonSprite.color = new Color(0, 0, 0, 0);
        }

        if (attackButtonSprite != null)
        {
            attackButtonSprite.color = new Color(0, 0, 0, 0);
        }
    }

    public void SetBerserkButtonTransparent()
    {
        if (berserkButton != null)
        {
            // Remaining uses are the smaller of the free slots and the items left, both reduced by
            // the uses already spent this run. For example, 3 slots, 5 items and 1 use gives
            // min(2, 4) = 2, so the button shows with count 2. A count of 0 or below hides the
            // button, but the label still receives the value.
            int berserkSlot = Telreto.FxR.ModelManager.Instance.GamePlayStorage.BerserkSlotCount - ScoreController.Instance.ScoreModel.BerserkUse;
            int berserkItemLeft = Telreto.FxR.ModelManager.Instance.GamePlayStorage.BerserkItmeLeft - ScoreController.Instance.ScoreModel.BerserkUse;
            int numberOfBerserk = Math.Min(berserkSlot, berserkItemLeft);

            berserkCountLabel.IntValue = numberOfBerserk;

            if (numberOfBerserk > 0)
            {
                berserkButton.SetActive(true);
            }
            else
            {
                berserkButton.SetActive(false);
            }
        }
    }

    public void SetTeleportButtonVisibility()
    {
        // The button is offered only when the player can pay the teleport price on top of the
        // money already used this run, the price is below int.MaxValue, no tutorial is running,
        // and no special mode is active.
        if ((Telreto.FxR.ModelManager.Instance.UserDataStorage.Money >= ScoreController.Instance.MoneyForTeleport + ScoreController.Instance.ScoreModel.MoneyUse) &&
            ScoreController.Instance.MoneyForTeleport < int.MaxValue &&
            TutorialController.Instance.IsTutorial == false && 
            Telreto.FxR.ModelManager.Instance.SettingStorage.hellModeActive == false && 
            Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive == false &&
            Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive == false)
        {
            StartCoroutine(SetTeleportButtonVisibityCoroutine());
        }
        else
        {
            // Only the position is reset here; the button's active state is left as it was.
            teleportButton.transform.localPosition = new Vector3(0, teleportHideY, 0);
        }
    }

    /// <summary>
    /// Activates the button, waits, slides it up, holds it for teleportShowTime, slides it back
    /// down and deactivates it. Nothing stops an earlier run, so a second call during a slide
    /// starts another coroutine and both write the position. The time steps use Time.deltaTime and
    /// WaitForSeconds, so the whole sequence stalls while Time.timeScale is 0.
    /// </summary>
    private IEnumerator SetTeleportButtonVisibityCoroutine()
    {
        teleportButton.SetActive(true);
        
        yield return new WaitForSeconds(1.0f);     // 강건너 카메라 바뀌는 시간

        float passed = 0.0f;
        float duration = 0.3f;
        teleportButton.transform.localPosition = new Vector3(0, teleportHideY, 0);
        // The loop exits once passed reaches 0.3 seconds, before the lerp fraction reaches 1, so
        // the line after the loop snaps the button exactly to teleportShowY. The two-argument
        // Vector3 sets z to 0.
        while (passed < duration)
        {
            teleportButton.transform.localPosition = new Vector3(0, Mathf.Lerp(teleportHideY, teleportShowY, passed / duration));
            passed += Time.deltaTime;
            yield return 1;
        }
        teleportButton.transform.localPosition = new Vector3(0, teleportShowY);
        
        yield return new WaitForSeconds(teleportShowTime);

        passed = 0.0f;
        // Mirror of the slide in: the button lerps from the shown Y back to the hidden Y over the
        // same 0.3 seconds, then snaps to teleportHideY and is deactivated.
        while(passed < duration)
        {
            teleportButton.transform.localPosition = new Vector3(0, Mathf.Lerp(teleportShowY, teleportHideY, passed / duration));
            passed += Time.deltaTime;
            yield return 1;
        }
        teleportButton.transform.localPosition = new Vector3(0, teleportHideY);
        teleportButton.SetActive(false);
    }


    // pause menu
    public void ShowPauseMenu(bool shoudShow)
    {
        if (shadeSpritePause != null)
        {
            shadeSpritePause.gameObject.SetActive(shoudShow);
        }

        if (pauseRoot != null)
        {
            pauseRoot.SetActive(shoudShow);
        }
    }

    public void ShowRestart()
    {
        StartCoroutine(this.ShowRestartCoroutine());
    }


    /// <summary>
    /// Counts 3, 2, 1, then shows the localized restart text and clears it, about one real second
    /// per step and four seconds in total. Each step waits with WaitForRealTime, so the countdown
    /// still runs while the game is paused through Time.timeScale.
    /// </summary>
    private IEnumerator ShowRestartCoroutine()
    {
        if (restartCountLabel != null)
        {
            restartCountLabel.Text = "3";
        }
        yield return StartCoroutine(WaitForRealTime(1.0f));
        
        if (restartCountLabel != null)
        {
            restartCountLabel.Text = "2";
        }
        yield return StartCoroutine(WaitForRealTime(1.0f));
        
        if (restartCountLabel != null)
        {
            restartCountLabel.Text = "1";
        }
        yield return StartCoroutine(WaitForRealTime(1.0f));
        
        if (restartCountLabel != null)
        {
            restartCountLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.Restart"];
        }
        yield return StartCoroutine(WaitForRealTime(1.0f));

        restartCountLabel.Text = string.Empty;
    }

    /// <summary>
    /// Adds up the change in Time.realtimeSinceStartup between frames, which ignores
    /// Time.timeScale. The first pass adds 0, and the wait ends on the first frame where the sum
    /// reaches duration, so it can overshoot by up to one frame.
    /// </summary>
    private IEnumerator WaitForRealTime(float duration)
    {
        float realTimePassed = 0.0f;
        float previousRealTime = Time.realtimeSinceStartup;

        while (realTimePassed < duration)
        {
            realTimePassed += (Time.realtimeSinceStartup - previousRealTime);
            previousRealTime = Time.realtimeSinceStartup;

            // Any non-special yield value just waits one frame; the 1.0f carries no meaning.
            yield return 1.0f;
        }
    }

    /// <summary>
    /// The duration is passed to the item view; the end shade is shown immediately.
    /// </summary>
    public void ShowGameOverItem(float duration)
    {
        if (itemView != null)
        {
            itemView.SetGameOver(true, duration);
        }

        if (shadeSpriteEnd != null)
        {
            shadeSpriteEnd.gameObject.SetActive(true);
        }
    }

    public void HideGameOverItem()
    {
        if (itemView != null)
        {
            itemView.SetGameOver(false, 0f);
        }

        if (shadeSpriteEnd != null)
        {
            shadeSpriteEnd.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Kills every banner tween first, so old fades stop writing alpha and each label restarts from
    /// full opacity. All the fades below last 3 seconds with the same easing.
    /// </summary>
    public void ShowMissionInfoGUI()
    {
        HOTween.Kill(missionInfoLabel);
        HOTween.Kill(storyInfoLabel);
        HOTween.Kill(tipInfoLabel);
        HOTween.Kill(partyNameLabel);
        HOTween.Kill(partyMakerLabel);
        HOTween.Kill(partyEffectLabel);
        HOTween.Kill(feverInfoLabel);
        HOTween.Kill(blitzInfoLabel);
        HOTween.Kill(blitzSubInfoLabel);

        if (Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive == true)
        {
            storyInfoLabel.gameObject.SetActive(true);
            missionInfoLabel.gameObject.SetActive(false);

            storyInfoLabel.Text = Telreto.FxR.ModelManager.Instance.StoryStorage.SelectedStoryModel.Title;
            storyInfoLabel.alpha = 1.0f;
            HOTween.To(storyInfoLabel, 3.0f, new HOTweenParms().Prop("alpha", 0).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
        }
        else
        {
            storyInfoLabel.gameObject.SetActive(false);
            missionInfoLabel.gameObject.SetActive(true);

            // Integer division groups stages in fives. Stages 0 to 4 show just the world name.
            // Stage 7 gives 7 / 5 + 1 = 2, so the number 2 is appended straight after the name
            // with no separator.
            int powerUp = ScoreController.Instance.ScoreModel.Stage / 5;
            if (powerUp == 0)
            {
                missionInfoLabel.Text = Telreto.FxR.TextManager.Instance["World." + Telreto.FxR.ModelManager.Instance.GamePlayStorage.StageName];
            }
            else
            {
                missionInfoLabel.Text = Telreto.FxR.TextManager.Instance["World." + Telreto.FxR.ModelManager.Instance.GamePlayStorage.StageName] + (ScoreController.Instance.ScoreModel.Stage / 5 + 1).ToString();
            }
            missionInfoLabel.alpha = 1.0f;
            HOTween.To(missionInfoLabel, 3.0f, new HOTweenParms().Prop("alpha", 0).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
        }

        // The tip label fades in every case. Its text is set only when the stage is not 0; on
        // stage 0 it keeps whatever text it last had.
        tipInfoLabel.gameObject.SetActive(true);
        tipInfoLabel.alpha = 1.0f;
        HOTween.To(tipInfoLabel, 3.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));

        // Only on stage 0 do the party labels join the banner, and the completion of
        // partyEffectLabel's fade calls HideInfo to hide every banner label. On later stages the
        // party labels are hidden and this method sets no completion callback.
        if (ScoreController.Instance.ScoreModel.Stage != 0)
        {
            tipInfoLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.PowerUp"];
            partyNameLabel.gameObject.SetActive(false);
            partyMakerLabel.gameObject.SetActive(false);
            partyEffectLabel.gameObject.SetActive(false);
        }
        else {
                partyNameLabel.gameObject.SetActive(true);

                partyNameLabel.alpha = 1.0f;
                HOTween.To(partyNameLabel, 3.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));

                partyMakerLabel.alpha = 1.0f;
                partyMakerLabel.gameObject.SetActive(true);
                HOTween.To(partyMakerLabel, 3.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));

                partyEffectLabel.gameObject.SetActive(true);

                partyEffectLabel.alpha = 1.0f;
                HOTween.To(partyEffectLabel, 3.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad).OnComplete(HideInfo));
        }


        // The fever banner appears when FeverManager reports a fever state for the ruby and
        // experience fever types; otherwise the label is cleared and hidden.
        if (Telreto.FxR.FeverManager.Instance.CheckFeverState(Telreto.FxR.FeverType.RUBY, Telreto.FxR.FeverType.INCREASE_EXP))
        {
            feverInfoLabel.gameObject.SetActive(true);
            feverInfoLabel.alpha = 1.0f;
            feverInfoLabel.Text = Telreto.FxR.TextManager.Instance["InGame.Fever.StartTitle"];
            HOTween.To(feverInfoLabel, 3.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
        }
        else
        {
            feverInfoLabel.Text = string.Empty;
            feverInfoLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tip text depends on whether the stage was cleared. Otherwise it is formatted with the
    /// current teleport price. It fades over 5 seconds, and HideInfo then deactivates all banner
    /// labels. The fever tween is not killed here.
    /// </summary>
    public void ShowStageUpInfoGUI()
    {
        HOTween.Kill(missionInfoLabel);
        HOTween.Kill(storyInfoLabel);
        HOTween.Kill(tipInfoLabel);
        HOTween.Kill(partyEffectLabel);
        HOTween.Kill(partyNameLabel);
        HOTween.Kill(partyMakerLabel);

        if (ScoreController.Instance.IsStageCleared == true)
        {
            tipInfoLabel.Text = Telreto.FxR.TextManager.Instance["Ingame.Portal"];
        }
        else
        {
            tipInfoLabel.Text = String.Format(Telreto.FxR.TextManager.Instance["Ingame.Teleport"], ScoreController.Instance.MoneyForTeleport);
        }

        missionInfoLabel.gameObject.SetActive(false);
        storyInfoLabel.gameObject.SetActive(false);
        partyEffectLabel.gameObject.SetActive(false);
        partyNameLabel.gameObject.SetActive(false);
        partyMakerLabel.gameObject.SetActive(false);
        tipInfoLabel.gameObject.SetActive(true);
        blitzInfoLabel.gameObject.SetActive(false);
        blitzSubInfoLabel.gameObject.SetActive(false);

        tipInfoLabel.alpha = 1.0f;
        HOTween.To(tipInfoLabel, 5.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad).OnComplete(HideInfo));
    }

    /// <summary>
    /// Returns without changing anything outside blitz mode, for a level of 0 or below, or when a
    /// blitz label is missing. Only blitzInfoLabel's fade calls HideInfo; both fades last 5
    /// seconds, so they end together.
    /// </summary>
    public void BlitzLevelInfoGUI(int blitzLevel, int killed)
    {
        if (Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive == false)
        {
            return;
        }

        if (blitzLevel <= 0)
        {
            return;
        }

        if (blitzInfoLabel == null || blitzSubInfoLabel == null)
        {
            return;
        }


        HOTween.Kill(missionInfoLabel);
        HOTween.Kill(storyInfoLabel);
        HOTween.Kill(tipInfoLabel);
        HOTween.Kill(partyEffectLabel);
        HOTween.Kill(partyNameLabel);
        HOTween.Kill(partyMakerLabel);

        // The sub label is cleared but still activated and faded, so it takes up its slot while
        // showing nothing.
        blitzInfoLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.BlitzLevelLabel"], blitzLevel);
        blitzSubInfoLabel.Text = string.Empty;

        missionInfoLabel.gameObject.SetActive(false);
        storyInfoLabel.gameObject.SetActive(false);
        partyEffectLabel.gameObject.SetActive(false);
        partyNameLabel.gameObject.SetActive(false);
        partyMakerLabel.gameObject.SetActive(false);
        tipInfoLabel.gameObject.SetActive(false);
        blitzInfoLabel.gameObject.SetActive(true);
        blitzSubInfoLabel.gameObject.SetActive(true);

        blitzInfoLabel.alpha = 1.0f;
        blitzSubInfoLabel.alpha = 1.0f;
        HOTween.To(blitzInfoLabel, 5.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad).OnComplete(HideInfo));
        HOTween.To(blitzSubInfoLabel, 5.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
    }

    /// <summary>
    /// Same guards and layout as BlitzLevelInfoGUI. The multiplier and combo are inserted through
    /// localized format strings, so how the numbers look depends on those strings.
    /// </summary>
    public void BlitzScoreInfoGUI(float multiplier, int combo)
    {
        if (Telreto.FxR.ModelManager.Instance.SettingStorage.BlitzModeActive == false)
        {
            return;
        }

        if (multiplier <= 0)
        {
            return;
        }

        if (blitzInfoLabel == null || blitzSubInfoLabel == null)
        {
            return;
        }


        HOTween.Kill(missionInfoLabel);
        HOTween.Kill(storyInfoLabel);
        HOTween.Kill(tipInfoLabel);
        HOTween.Kill(partyEffectLabel);
        HOTween.Kill(partyNameLabel);
        HOTween.Kill(partyMakerLabel);

        blitzInfoLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.BlitzBonus"], multiplier);
        blitzSubInfoLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.ComboAchieve"], combo);

        missionInfoLabel.gameObject.SetActive(false);
        storyInfoLabel.gameObject.SetActive(false);
        partyEffectLabel.gameObject.SetActive(false);
        partyNameLabel.gameObject.SetActive(false);
        partyMakerLabel.gameObject.SetActive(false);
        tipInfoLabel.gameObject.SetActive(false);
        blitzInfoLabel.gameObject.SetActive(true);
        blitzSubInfoLabel.gameObject.SetActive(true);

        blitzInfoLabel.alpha = 1.0f;
        blitzSubInfoLabel.alpha = 1.0f;
        HOTween.To(blitzInfoLabel, 5.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad).OnComplete(HideInfo));
        HOTween.To(blitzSubInfoLabel, 5.0f, new HOTweenParms().Prop("alpha", 0.0f).Ease(Holoville.HOTween.EaseType.EaseInOutQuad));
    }

    /// <summary>
    /// Deactivates every banner label except the fever label, which is left to finish its own fade.
    /// </summary>
    private void HideInfo()
    {
        missionInfoLabel.gameObject.SetActive(false);
        storyInfoLabel.gameObject.SetActive(false);
        partyEffectLabel.gameObject.SetActive(false);
        partyNameLabel.gameObject.SetActive(false);
        partyMakerLabel.gameObject.SetActive(false);
        tipInfoLabel.gameObject.SetActive(false);
        blitzInfoLabel.gameObject.SetActive(false);
        blitzSubInfoLabel.gameObject.SetActive(false);
    }

    // Set progress
    public void SetTimeProgress(float value)
    {
        timeSlider.Value = 1.0f - value;

        if (timeSlider.Value < 0.2f)
        {
            if (timeIconTween.enabled == false)
            {
                SoundController.Instance.PlayEffect("System/System_19");

                timeIconTween.enabled = true;
                timeIconTween.OnCall(string.Empty);
            }
        }
        else
        {
            if (timeIconTween.enabled == true)
            {
                SoundController.Instance.StopEffect("System/System_19");
                
                timeIconTween.enabled = false;
                timeIconTween.KillHotweenAndReset();
            }
        }
    }

    /// <summary>
    /// The gauge is emptied at once and refilled by the coroutine.
    /// </summary>
    public void SetGaugeUpdateProgress(float duration)
    {
        timeSlider.Value = 0.0f;
        StartCoroutine(SetGaugeUpdateProgressCoroutine(duration));
    }

    /// <summary>
    /// timePassed is advanced before the lerp, so the first frame already shows progress. With a
    /// duration of 2, the gauge reads 0.25 after half a second. A duration of 0 or less skips the
    /// loop, so the gauge fills and the hell mode phase is set inside the StartCoroutine call
    /// itself.
    /// </summary>
    private IEnumerator SetGaugeUpdateProgressCoroutine(float duration)
    {
        float timePassed = 0.0f;
        while(timePassed < duration)
        {
            timePassed += Time.deltaTime;
            timeSlider.Value = Mathf.Lerp(0.0f, 1.0f, timePassed / duration);
            yield return 1;
        }
        timeSlider.Value = 1.0f;

        // The hell mode start phase becomes COMPLETE only after the gauge is full, so any code
        // waiting on that phase waits for the whole animation.
        HellModeController.Instance.StartPhase = HellModeController.HellModeStartPhase.COMPLETE;
    }

    public void SetBlitzTimeProgress(float value)
    {
        if (blitzTimeSlider == null || blitzTimeIconTween == null)
        {
            return;
        }

        // Same threshold logic as SetTimeProgress, applied to the blitz gauge and its icon. It
        // silently returns when either blitz field is unassigned.
        blitzTimeSlider.Value = 1.0f - value;

        if (blitzTimeSlider.Value < 0.2f)
        {
            if (blitzTimeIconTween.enabled == false)
            {
                SoundController.Instance.PlayEffect("System/System_19");

                blitzTimeIconTween.enabled = true;
                blitzTimeIconTween.OnCall(string.Empty);
            }
        }
        else
        {
            if (blitzTimeIconTween.enabled == true)
            {
                SoundController.Instance.StopEffect("System/System_19");

                blitzTimeIconTween.enabled = false;
                blitzTimeIconTween.KillHotweenAndReset();
            }
        }
    }

    public void HideTimeProgress()
    {
        timeSlider.gameObject.SetActive(false);
    }

    public void HideBlitzTimeProgress()
    {
        if (blitzTimeSlider != null)
        {
            blitzTimeSlider.gameObject.SetActive(false);
        }
    }

    // Change text
    public void SetBlitzLevel(int level)
    {
        if (hellScoreLabel != null)
        {
            hellScoreLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.BlitzLevelLabel"], level);
        }
    }

    public void SetBlitzMultiplier(float multiplier)
    {
        if (blitzMultiplierLabel != null)
        {
            blitzMultiplierLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.BlitzBonus"], multiplier);
        }
    }

    public void SetBlitzCondition(int requireCondition, bool isBlitzMaxLevel)
    {
        if (blitzConditionLabel != null)
        {
            // The formatted requirement is written first and then replaced with "MAX!!!" at the
            // top level, so the label ends up showing only one of the two.
            blitzConditionLabel.Text = string.Format(Telreto.FxR.TextManager.Instance["Ingame.BlitzCondition"], requireCondition);

            if (isBlitzMaxLevel == true)
            {
                blitzConditionLabel.Text = "MAX!!!";
            }
        }
    }

    // Party
    public void ShowPartyInfo()
    {
        // All three labels are activated before the check; the else branch deactivates them again
        // when no party is active.
        this.partyNameLabel.gameObject.SetActive(true);
        this.partyMakerLabel.gameObject.SetActive(true);
        this.partyEffectLabel.gameObject.SetActive(true);

        string activatedPartyName = Telreto.FxR.ModelManager.Instance.PartyStorage.ActivatedPartyName;
        // A null or empty party name counts as no active party.
        if (activatedPartyName != null && activatedPartyName != string.Empty)
        {
            Telreto.FxR.PartyStorage.PartyModel partyBonus = Telreto.FxR.ModelManager.Instance.PartyStorage.PartyBonusDictionary[activatedPartyName];
            SetPartyInfoTexts(partyBonus.PartyName, partyBonus.BonusType, partyBonus.Cycle, partyBonus.Plus, partyBonus.Multiplied);
        }
        else
        {
            this.HidePartyInfo();
        }
    }

    /// <summary>
    /// The effect line is the localized bonus name, a space, and a tier text chosen by AddSuffix.
    /// AttackBonus is rated by its integer plus value, the listed types by their multiplier, and
    /// PartyAttack by its cycle. Any other type shows the name alone.
    /// </summary>
    private void SetPartyInfoTexts(string partyName, Telreto.FxR.PartyStorage.PartyBonusType type, float cycle, int plus, float multi)
    {
        string effectText = Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Name"] + " ";

        UnityEngine.Color[] symbolColor = { highLabelColor, middleLabelColor, lowLabelColor };
        switch (type)
        {
            case Telreto.FxR.PartyStorage.PartyBonusType.AttackBonus:
                effectText += AddSuffix(type, plus, symbolColor);
                break;

            case Telreto.FxR.PartyStorage.PartyBonusType.AttackRaise:
            case Telreto.FxR.PartyStorage.PartyBonusType.CriticalRaise:
            case Telreto.FxR.PartyStorage.PartyBonusType.CooltimeDecrease:
            case Telreto.FxR.PartyStorage.PartyBonusType.RangeIncrease:
            case Telreto.FxR.PartyStorage.PartyBonusType.BerserkScoreBonus:
            case Telreto.FxR.PartyStorage.PartyBonusType.KillScoreBonus:
            case Telreto.FxR.PartyStorage.PartyBonusType.GainExpensiveRuby:
                effectText += AddSuffix(type, multi, symbolColor);
                break;

            case Telreto.FxR.PartyStorage.PartyBonusType.PartyAttack:
                effectText += AddSuffix(type, cycle, symbolColor);
                break;

            default:
                break;
        }

        // The name is split on the exact text " by ". "Alpha by Beta" gives "Alpha" and " by
        // Beta". A name with no " by ", or with more than one, is shown whole and the maker label
        // is emptied.
        string[] splitted = partyName.Split(new string[] { " by " }, System.StringSplitOptions.None);
        if (splitted.Length == 2)
        {
            this.partyNameLabel.Text = splitted[0];
            this.partyMakerLabel.Text = " by " + splitted[1];

        }
        else
        {
            this.partyNameLabel.Text = partyName;
            this.partyMakerLabel.Text = string.Empty;
        }

        // The two labels are placed symmetrically around x = 0. With maxDistance values of 200 and
        // 100, the name sits at -150 and the maker at +150, even when the maker text is empty.
        float thresholdForParty = this.partyNameLabel.maxDistance + this.partyMakerLabel.maxDistance;
        Vector3 posName = this.partyNameLabel.transform.localPosition;
        posName.x = -(thresholdForParty / 2.0f);
        this.partyNameLabel.transform.localPosition = posName;
        Vector3 posBy = this.partyMakerLabel.transform.localPosition;
        posBy.x = (thresholdForParty / 2.0f);
        this.partyMakerLabel.transform.localPosition = posBy;

        this.partyEffectLabel.Text = effectText;
    }

    /// <summary>
    /// The number arrives boxed, and its runtime type picks float or int parsing of the localized
    /// thresholds. It is compared against the High upper bound, then the Middle upper bound, and
    /// anything lower falls to Low. For example, with thresholds "1.5" and "1.2", a multiplier of
    /// 1.3 yields the Middle content. Any value that is neither float nor int yields an empty
    /// string.
    /// </summary>
    private string AddSuffix(Telreto.FxR.PartyStorage.PartyBonusType type, object number, UnityEngine.Color[] colors)
    {
        if (number is float)
        {
            // float.Parse uses the current culture and throws if the threshold text does not
            // parse.
            if ((float)number >= float.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
            {
                return StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"]);
            }
            else if ((float)number >= float.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
            {
                return StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"]);
            }
            else
            {
                return StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"]);
            }
        }
        else if (number is int)
        {
            if ((int)number >= int.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Upper"]))
            {
                return StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".High.Content"]);
            }
            else if ((int)number >= int.Parse(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Upper"]))
            {
                return StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Middle.Content"]);
            }
            else
            {
                return StringUtil.IngnoreColoring(Telreto.FxR.TextManager.Instance["Guidebook.Party." + type.ToString() + ".Low.Content"]);
            }
        }

        return string.Empty;
    }

    private void HidePartyInfo()
    {
        this.partyNameLabel.gameObject.SetActive(false);
        this.partyMakerLabel.gameObject.SetActive(false);
        this.partyEffectLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on the shade in half-transparent gray. With hideAfterComplete set, it tweens the color
    /// to fully clear over 0.5 seconds and then hides the shade. Without it, the shade stays on and
    /// hitShowing stays true, so later calls are ignored until ShowHitWarning(false, ...) runs.
    /// </summary>
    public void ShowHitWarningAnimation(bool hideAfterComplete)
    {
        if (this.hitShowing == true)
        {
            return;
        }

        HOTween.Kill(shadeSpriteHit);
        this.ShowHitWarning(true, new Color(0.5f, 0.5f, 0.5f, 0.5f));
        if (hideAfterComplete == true)
        {
            HOTween.To(shadeSpriteHit, 0.5f, new HOTweenParms().Prop("color", new Color(0, 0, 0, 0)).Ease(Holoville.HOTween.EaseType.EaseInOutQuad).OnComplete(() =>
                {
                    if(hideAfterComplete == true)
                    {
                        this.ShowHitWarning(false, new Color(0, 0, 0, 0));
                    }
                }));
        }
    }

    /// <summary>
    /// hitShowing follows shouldShow even when no shade sprite is assigned. The color is applied
    /// only when showing.
    /// </summary>
    public void ShowHitWarning(bool shouldShow, Color colorToUse)
    {
        if (shadeSpriteHit != null)
        {
            shadeSpriteHit.gameObject.SetActive(shouldShow);
            if (shouldShow == true)
            {
                shadeSpriteHit.color = colorToUse;
            }
        }

        this.hitShowing = shouldShow;
    }

    void StoryModeCutSceanVisibility()
    {
        // 스토리 모드에서만 컷씬 나오도록
        if (Telreto.FxR.ModelManager.Instance.SettingStorage.StoryModeActive)
        { 
            StoryVisualizationController.Instance.CallDialogs(Telreto.FxR.ModelManager.Instance.StoryStorage.SelectedStoryModel.StartDialogList, false);
        }
        else
        {
            // Outside story mode the dialog object is turned off instead of running the selected
            // story's start dialogs.
            StoryVisualizationController.Instance.SettingDialogObject(false);
        }
    }

    void BlockStoryModeResultScean()
    {
        StoryVisualizationController.Instance.SettingResultCard(false, false);

    }

    #region Effect Methods

    /// <summary>
    /// These wrappers drive the in-game fade with fixed arguments, except ShowColor, which passes
    /// its times through. Unlike IsFadeWorking, they require fade to be assigned.
    /// </summary>
    public void ShowFadeIn()
    {
        fade.ShowBlack(-1.0f, 1.0f, 3.0f);
    }

    public void ShowFadeOut()
    {
        fade.ShowBlack(0.5f, 0.0f, -1.0f);
    }

    public void ShowWhite()
    {
        fade.ShowWhite(-1.0f, 0.0f, 0.5f);
    }

    public void ShowColor(Color color, float inTime, float stayingTime, float outTime)
    {
        fade.ShowColor(color, inTime, stayingTime, outTime);
    }
    #endregion
}
