/*
 * Chooses which tile group the level generator uses next. On first use, Init loads the JSON text
 * for the active mode, reads the start group and berserk group names from the settings JSON, then
 * builds a single TileGroup list: connection groups from the stage JSON first, then the berserk
 * groups, then the empty group. ResetTileGroupToUse picks the next group in one of four ways: by
 * berserk duration level, by stage-up, by a test jump, or by kill and stage windows plus the
 * current group's blacklist. It stores that group's position in index, which CurrentTileGroup
 * reads. ReLoadAfterTutorialEnds rebuilds the list, and ProcessWhenStageUp resets the tile
 * counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Telreto;
using Telreto.FxR;

public class TileGroupSelector : MonoBehaviour
{
    [SerializeField]
    private string stageForTutorialName;
    [SerializeField]
    private string stageForNormalName;
    [SerializeField]
    private string stageForHellName;
    [SerializeField]
    private string stageForBlitzName;
    [SerializeField]
    private string tileGroupDefinitionName;
    [SerializeField]
    private string settingsName;
    /// <summary>
    /// Only gates the log written when no group qualifies; Init sets it from the cached
    /// config_debug table.
    /// </summary>
    private bool isShowTileName;
    
    /// <summary>
    /// Raw JSON text filled by LoadTextAssets; only the tutorial text and the active mode's stage
    /// text are loaded, so the other stage fields stay null.
    /// </summary>
    private string stageForTutorial;
    private string stageForNormal;
    private string stageForHell;
    private string stageForBlitz;
    private string tileGroupDefinition;
    private string settings;
    private string stageForStory;    

    /// <summary>
    /// Makes berserk picks use the tutorial list instead of the duration-level lists;
    /// ReLoadAfterTutorialEnds clears it.
    /// </summary>
    private bool isUsingTutorialBerserk;

    //to use the berserk tile, if it's tutorial, use the berserk tile directly
    string initialGroupName = "Common_E_1";

    /// <summary>
    /// Berserk group names from the settings JSON: one tutorial list and four lists matching
    /// berserk duration levels 0 to 3. ApplySettings fills them once, and they only grow.
    /// </summary>
    List<string> berserkTileGroupNamesForTutorial = new List<string>();
    List<string> berserkTileGroupNamesForNormal_1 = new List<string>();
    List<string> berserkTileGroupNamesForNormal_2 = new List<string>();
    List<string> berserkTileGroupNamesForNormal_3 = new List<string>();
    List<string> berserkTileGroupNamesForNormal_4 = new List<string>();

    /// <summary>
    /// Replaced in Init by the carrier for the Option_Berserk setting.
    /// </summary>
    BoolCarrier isDoubleBerserk = new BoolCarrier();

    /// <summary>
    /// Group used after a stage-up; ApplySettings switches it to Story_Empty in story mode.
    /// </summary>
    string emptyGroupName = "Common_Empty";
    
    /// <summary>
    /// Position in tileGroups of the group in use; LoadStageData sets it to the start group and
    /// ResetTileGroupToUse moves it.
    /// </summary>
    int index;

    /// <summary>
    /// Counts group changes since the last stage-up; ProcessWhenStageUp sets it back to 0.
    /// </summary>
    [SerializeField]
    int tileSinceStageUp;

    bool isInited;

    List<TileGroup> tileGroups = new List<TileGroup>();

    /// <summary>
    /// Calls Init first, so reading the group before any reset still triggers the lazy load.
    /// </summary>
    public TileGroup CurrentTileGroup {
        get {
            Init();
            return tileGroups[index];
        }
    }

    public int TileSinceStageUp {
        get {
            return tileSinceStageUp;
        }
    }

    /// <summary>
    /// Runs its body once. ApplySettings must come before LoadStageData because the latter needs
    /// the start, berserk and empty group names.
    /// </summary>
    void Init() {
        if (isInited) {
            return;
        }
        isInited = true;

        LoadTextAssets();
        
        ApplySettings();
        
        if (TutorialController.Instance.IsTutorial) {
            isUsingTutorialBerserk = true;
        } else {
            isUsingTutorialBerserk = false;
        }

        isDoubleBerserk = SettingController.Instance.GetBoolCarrierWithName("Option_Berserk");

        LoadStageData();

        Telreto.FxR.Common.MemoryKeyValueCache _cache = Telreto.FxR.Api.ApiManager.Instance.Cache;
        Hashtable configDebug = _cache["config_debug"] as Hashtable;
        // Tile names are logged when no debug config is cached at all, or when the cached one has
        // a map_name key; a debug config without that key leaves the flag false.
        if (configDebug == null) {
            isShowTileName = true;
        } else {
            if (configDebug.ContainsKey("map_name")) {
                isShowTileName = true;
            }
        }
    }

    void LoadTextAssets() {
        // The tutorial stage is always loaded because LoadStageData may pick it in any mode; of
        // the others only one is loaded, checked in the order hell, story, blitz, normal.
        stageForTutorial = ResourceManager.Instance.LoadTileText(stageForTutorialName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
        if (ModelManager.Instance.SettingStorage.hellModeActive) {
            stageForHell = ResourceManager.Instance.LoadTileText(stageForHellName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
        } else if (ModelManager.Instance.SettingStorage.StoryModeActive) {
            string stageId = ModelManager.Instance.StoryStorage.SelectedStoryModel.StageName;
            // A story without a stage name only logs its id, and stageForStory stays null.
            if (!string.IsNullOrEmpty(stageId)) {
                stageForStory = ResourceManager.Instance.LoadTileText(stageId, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
            } else {
                string id = ModelManager.Instance.StoryStorage.SelectedStoryModel.Id;
                Debug.LogError("Error: Selected story's stage id is null(id:" + id + ")");
            }
        } else if (ModelManager.Instance.SettingStorage.BlitzModeActive) {
            stageForBlitz = ResourceManager.Instance.LoadTileText(stageForBlitzName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
        } else {
            stageForNormal = ResourceManager.Instance.LoadTileText(stageForNormalName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
        }
        
        // Group definitions and settings are loaded the same way for every mode.
        tileGroupDefinition = ResourceManager.Instance.LoadTileText(tileGroupDefinitionName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
        settings = ResourceManager.Instance.LoadTileText(settingsName, ModelManager.Instance.SettingStorage.IsUsingOverrideTileData);
    }

    void ApplySettings() {
        // The start key names the first group, and the Berserk table holds the name lists.
        Hashtable settingsTable = MiniJSON.jsonDecode(settings) as Hashtable;
       
        string startSettingName = "Start";
        // Hell and blitz share the StartHardCore entry; normal play keeps Start.
        if (ModelManager.Instance.SettingStorage.hellModeActive) {
            startSettingName = "StartHardCore";
        } else if (ModelManager.Instance.SettingStorage.StoryModeActive) {
            startSettingName = "StartStory";
        } else if (ModelManager.Instance.SettingStorage.BlitzModeActive) {
            startSettingName = "StartHardCore";
        }    

        if(ModelManager.Instance.SettingStorage.StoryModeActive){
            emptyGroupName = "Story_Empty";
        }else{
            emptyGroupName = "Common_Empty";
        }

        initialGroupName = settingsTable[startSettingName] as string;

        Hashtable tileGroupsAboutBerserk = settingsTable["Berserk"] as Hashtable;
        // Tutorial is read with no key check, while each Normal list below is skipped when its key
        // is absent and then stays empty.
        foreach (object berserkTutorialNameObj in tileGroupsAboutBerserk["Tutorial"] as ArrayList) {
            berserkTileGroupNamesForTutorial.Add(berserkTutorialNameObj as string);
        }
        
        if(tileGroupsAboutBerserk.ContainsKey("Normal_1")){
            foreach (object berserkNormalNameObj in tileGroupsAboutBerserk["Normal_1"] as ArrayList) {
                berserkTileGroupNamesForNormal_1.Add(berserkNormalNameObj as string);
            }
        }

        if(tileGroupsAboutBerserk.ContainsKey("Normal_2")){
            foreach (object berserkNormalNameObj in tileGroupsAboutBerserk["Normal_2"] as ArrayList) {
                berserkTileGroupNamesForNormal_2.Add(berserkNormalNameObj as string);
            }
        }
        if(tileGroupsAboutBerserk.ContainsKey("Normal_3")){
            foreach (object berserkNormalNameObj in tileGroupsAboutBerserk["Normal_3"] as ArrayList) {
                berserkTileGroupNamesForNormal_3.Add(berserkNormalNameObj as string);
            }
        }
        if(tileGroupsAboutBerserk.ContainsKey("Normal_4")){
            foreach (object berserkNormalNameObj in tileGroupsAboutBerserk["Normal_4"] as ArrayList) {
                berserkTileGroupNamesForNormal_4.Add(berserkNormalNameObj as string);
            }
        }
    }

    void LoadStageData() {
        // With override tile data the tutorial branch is skipped, so a tutorial run still uses the
        // active mode's stage; without override data the tutorial stage takes priority over every
        // mode.
        if(ModelManager.Instance.SettingStorage.IsUsingOverrideTileData){
            if (ModelManager.Instance.SettingStorage.hellModeActive) {
                Debug.Log("TileGroupSelector => Use: stageForHell");
                LoadStageData(this.tileGroupDefinition, this.stageForHell);
            } else if (ModelManager.Instance.SettingStorage.StoryModeActive) {
                LoadStageData(this.tileGroupDefinition, this.stageForStory);
            } else if (ModelManager.Instance.SettingStorage.BlitzModeActive) {
                Debug.Log("TileGroupSelector => Use: stageForBlitz");
                LoadStageData(this.tileGroupDefinition, this.stageForBlitz);
            } else {
                Debug.Log("TileGroupSelector => Use: stageForNormal");
                LoadStageData(this.tileGroupDefinition, this.stageForNormal);
            }
        }else{
            if (TutorialController.Instance.IsTutorial) {
                Debug.Log("TileGroupSelector => Use: stageForTutorial");
                LoadStageData(this.tileGroupDefinition, this.stageForTutorial);
            } else if (ModelManager.Instance.SettingStorage.hellModeActive) {
                Debug.Log("TileGroupSelector => Use: stageForHell");
                LoadStageData(this.tileGroupDefinition, this.stageForHell);
            } else if (ModelManager.Instance.SettingStorage.StoryModeActive) {
                LoadStageData(this.tileGroupDefinition, this.stageForStory);
            } else if (ModelManager.Instance.SettingStorage.BlitzModeActive) {
                Debug.Log("TileGroupSelector => Use: stageForBlitz");
                LoadStageData(this.tileGroupDefinition, this.stageForBlitz);
            } else {
                Debug.Log("TileGroupSelector => Use: stageForNormal");
                LoadStageData(this.tileGroupDefinition, this.stageForNormal);
            }
        }              
    }

    /// <summary>
    /// Builds tileGroups from the group definitions (a table keyed by group name) and a stage array
    /// whose entries each give a TileName, a BlackList, and kill and stage bounds.
    /// </summary>
    void LoadStageData (string tileGroupsJson, string tileConnectionsJson) {
        Hashtable tileGroupsTable = MiniJSON.jsonDecode(tileGroupsJson) as Hashtable;
        ArrayList tileConnectionArrayList = MiniJSON.jsonDecode(tileConnectionsJson) as ArrayList;

        foreach (object tileConnectionObj in tileConnectionArrayList) {
            Hashtable tileConnectionTable = tileConnectionObj as Hashtable;

            string tileName = tileConnectionTable["TileName"] as string;

            ArrayList blackList = tileConnectionTable["BlackList"] as ArrayList;

            // MiniJSON numbers arrive boxed as double, so each is unboxed as double before being
            // truncated to int; unboxing straight to int would throw.
            int beforeKills = (int)(double)tileConnectionTable["BeforeKills"];
            int afterKills = (int)(double)tileConnectionTable["AfterKills"];
            int beforeStage = (int)(double)tileConnectionTable["BeforeStage"];
            int afterStage = (int)(double)tileConnectionTable["AfterStage"];

            MakeGroupInformation(tileGroupsTable, tileName, beforeKills, afterKills, beforeStage, afterStage, blackList);
        }

        // The start group is looked up before the berserk and empty groups are appended, so only a
        // stage entry can be the start.
        int indexOfGroup = tileGroups.FindIndex(n => n.NameOfGroup.Equals(initialGroupName));

        // Berserk and empty groups get zero bounds through the short overload. With beforeKills 0
        // the normal filter would need kills below 0, so these groups are reached only by name.
        foreach (string berserkGroupName in berserkTileGroupNamesForTutorial) {
            MakeGroupInformation(tileGroupsTable, berserkGroupName);
        }

        foreach (string berserkGroupName in berserkTileGroupNamesForNormal_1) {
            MakeGroupInformation(tileGroupsTable, berserkGroupName);
        }

        foreach (string berserkGroupName in berserkTileGroupNamesForNormal_2) {
            MakeGroupInformation(tileGroupsTable, berserkGroupName);
        }
        foreach (string berserkGroupName in berserkTileGroupNamesForNormal_3) {
            MakeGroupInformation(tileGroupsTable, berserkGroupName);
        }
        foreach (string berserkGroupName in berserkTileGroupNamesForNormal_4) {
            MakeGroupInformation(tileGroupsTable, berserkGroupName);
        }

        MakeGroupInformation(tileGroupsTable, emptyGroupName);

        // Assigned only after the list is complete.
        index = indexOfGroup;
    }

    /// <summary>
    /// Keeps the name lists from ApplySettings and rebuilds tileGroups from the stored text. index
    /// returns to the start group, and later berserk picks use the duration-level lists.
    /// </summary>
    public void ReLoadAfterTutorialEnds() {
        isUsingTutorialBerserk = false;
        tileGroups.Clear();
        LoadStageData();

    }

    /// <summary>
    /// Uses zero bounds and a null blacklist.
    /// </summary>
    void MakeGroupInformation(Hashtable tileGroupsInfo, string tileName) {
        MakeGroupInformation(tileGroupsInfo, tileName, 0, 0, 0, 0, null);
    }

    /// <summary>
    /// A name missing from the definitions is not added: the game is slowed to a tenth of normal
    /// speed, an error is logged, and the list has one group fewer.
    /// </summary>
    void MakeGroupInformation(Hashtable tileGroupsInfo, string tileName, int beforeKills, int afterKills, int beforeStage, int afterStage, ArrayList blackList) {
        Hashtable tileGroup_info = tileGroupsInfo[tileName] as Hashtable;

        if (tileGroup_info != null) {
            TileGroup tileGroup = new TileGroup(tileName, tileGroup_info);
            tileGroup.SetConnectionInfo(beforeKills, afterKills, beforeStage, afterStage, blackList);

            tileGroups.Add(tileGroup);
        } else {
            Time.timeScale = 0.1f;
            Debug.LogError("Tile Group information doesn't exist: " + tileName);
        }
    }

    /// <summary>
    /// Same as the full overload with no current group, so the blacklist comes from
    /// CurrentTileGroup.
    /// </summary>
    public void ResetTileGroupToUse(int meters, int kills, int accumulatedDamage, bool isForBerserk, float berserkDuration, bool isForStageUp) {
        ResetTileGroupToUse(meters, kills, accumulatedDamage, isForBerserk, berserkDuration, isForStageUp, null);
    }

    public void ResetTileGroupToUse(int meters, int kills, int accumulatedDamage, bool isForBerserk, float berserkDuration, bool isForStageUp, TileGroup currentTileGroup) {
        Init();
        // A call at zero meters without berserk changes nothing, not even the counter.
        if (meters == 0 && !isForBerserk) {
            return;
        }
        tileSinceStageUp++;
        List<TileGroup> tileGroupsForNextTileGroup = tileGroups;
        List<TileGroup> groupsToReturn = new List<TileGroup>();
        if (isForBerserk) {
            string berserkTileGroupName = null;
            // Each pick is uniform because Unity's integer Random.Range excludes the upper bound,
            // so a list of 3 yields 0, 1 or 2.
            if (isUsingTutorialBerserk) {
                berserkTileGroupName = berserkTileGroupNamesForTutorial[Random.Range(0,berserkTileGroupNamesForTutorial.Count)];
            } else {
                // Duration levels 0 to 3 select Normal_1 to Normal_4. If the chosen list is empty,
                // the Normal_1 pick made just below is kept; if Normal_1 is empty as well, the
                // name stays null and nothing is added.
                int durationLevel = HeroController.Instance.HeroEffect.BerserkDurationLevel;
                if(berserkTileGroupNamesForNormal_1.Count > 0){
                    berserkTileGroupName = berserkTileGroupNamesForNormal_1[Random.Range(0,berserkTileGroupNamesForNormal_1.Count)];
                }
                switch(durationLevel){
                    case 0:
                        if(berserkTileGroupNamesForNormal_1.Count > 0){
                            berserkTileGroupName = berserkTileGroupNamesForNormal_1[Random.Range(0,berserkTileGroupNamesForNormal_1.Count)];
                        }
                        break;
                    case 1:
                        if(berserkTileGroupNamesForNormal_2.Count > 0){
                            berserkTileGroupName = berserkTileGroupNamesForNormal_2[Random.Range(0,berserkTileGroupNamesForNormal_2.Count)];
                        }
                        break;
                    case 2:
                        if(berserkTileGroupNamesForNormal_3.Count > 0){
                            berserkTileGroupName = berserkTileGroupNamesForNormal_3[Random.Range(0,berserkTileGroupNamesForNormal_3.Count)];
                        }
                        break;
                    case 3:
                        if(berserkTileGroupNamesForNormal_4.Count > 0){
                            berserkTileGroupName = berserkTileGroupNamesForNormal_4[Random.Range(0,berserkTileGroupNamesForNormal_4.Count)];
                        }
                        break;
                    default:
                        // Levels outside 0 to 3 draw from Normal_1.
                        berserkTileGroupName = berserkTileGroupNamesForNormal_1[Random.Range(0,berserkTileGroupNamesForNormal_1.Count)];
                        break;
                }
            }

            if (berserkTileGroupName != null) {
                // Find returns the first group with that name, so a name repeated across lists
                // always maps to the same group.
                groupsToReturn.Add(tileGroups.Find(n => n.NameOfGroup.Equals(berserkTileGroupName)));
            }
        } else {
            if (isForStageUp) {
                // A stage-up always moves to the empty group.
                groupsToReturn.Add(tileGroups.Find(n => n.NameOfGroup.Equals(emptyGroupName)));
            } else {
                // A test jump picks the group named by the test storage's selected index; the
                // index itself is set further down.
                if (ModelManager.Instance.TestStorage.TileJumpActive) {
                    groupsToReturn.Add(tileGroups.Find(n => n.NameOfGroup.Equals(ModelManager.Instance.TestStorage.FindTileName(ModelManager.Instance.TestStorage.TileSelectIndex))));
                } else {
                    for(int i = 0; i < tileGroupsForNextTileGroup.Count; i++){
                        TileGroup targetGroup = tileGroupsForNextTileGroup[i];
                        TileGroup currentGroup;
                        if (currentTileGroup != null) {
                            currentGroup = currentTileGroup;
                        } else {
                            currentGroup = this.CurrentTileGroup;
                        }
                        // A candidate must not be on the current group's blacklist, and must
                        // satisfy afterKills <= kills < beforeKills and afterStage <= stage+1 <
                        // beforeStage, where -1 in a before field means no upper limit. Example:
                        // bounds of 10/30 kills and 2/-1 stage, with kills 25 and ScoreModel.Stage
                        // 2, pass because 10 <= 25 < 30 and 2 <= 3.
                        if (targetGroup != null && !currentGroup.BlackList.Contains(targetGroup.NameOfGroup)) {
                            if (targetGroup.afterKills <= kills) {
                                if (kills < targetGroup.beforeKills || targetGroup.beforeKills == -1) {
                                if (targetGroup.afterStage <= (ScoreController.Instance.ScoreModel.Stage + 1)) {
                                    if ((ScoreController.Instance.ScoreModel.Stage + 1) < targetGroup.beforeStage || targetGroup.beforeStage == -1) {
                                        groupsToReturn.Add(targetGroup);
                                    }
                                }
                            }
                            }
                        }
                    }
                }
            }
        }
        // With no candidate, index is left unchanged, so the current group repeats.
        if (groupsToReturn.Count == 0) {
            if (isShowTileName) {
                Debug.Log("No Tile Group to go. Use the previous one.");
            }
        } else {
            // A test jump uses TileSelectIndex directly as a position in tileGroups.
            if(ModelManager.Instance.TestStorage.TileJumpActive && (!isForBerserk) && (!isForStageUp)){
                index = ModelManager.Instance.TestStorage.TileSelectIndex;
            } else{
                // Otherwise one candidate is drawn uniformly, and its position in tileGroups
                // becomes the new index.
                TileGroup nextTileGroup = groupsToReturn[Random.Range(0,groupsToReturn.Count)];
                index = tileGroups.FindIndex(n=>n.Equals(nextTileGroup));
            }
        }
    }

    /// <summary>
    /// Only resets the counter; the empty group is chosen by a call with isForStageUp.
    /// </summary>
    public void ProcessWhenStageUp() {
        tileSinceStageUp = 0;
    }
}
