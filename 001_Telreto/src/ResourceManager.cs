/*
 * Loads game content (text, textures, sprites, sounds, fonts, stage objects and hero or enemy
 * prefabs) for the rest of the game, and keeps downloaded asset bundles that can override the
 * built-in copies. Each download method starts a coroutine that fetches a bundle only when its
 * version is newer than the one recorded in SettingStorage, then stores the bundle and the new
 * version. Loaders look in the matching bundle first and fall back to Resources, with paths partly
 * chosen by LocalizationManager. Every public loader calls Init first, so cache settings are
 * applied before the first bundle request. Slot models are instantiated from prefabs and
 * initialised slot first, then actor and weapon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Telreto.FxR;
using EasyMotion2D;

public class ResourceManager : MonoBehaviour {
  /// <summary>
  /// Awake renames the host object to this name, and the Instance getter finds the object by this
  /// same name.
  /// </summary>
  protected static string lookupName = "ResourceManager";

  /// <summary>
  /// Set after the first lookup, found or not, so GameObject.Find runs at most once; later reads
  /// return whatever was cached, including null.
  /// </summary>
  protected static bool didFindBefore;
  private static ResourceManager instance;
  public static ResourceManager Instance {
    get {
      if (instance == null && !didFindBefore) {
          // The object must already carry the name given in Awake, or an instance created later
          // stays unreachable through Instance.
          instance = GameObject.Find(lookupName)?.GetComponent<ResourceManager>();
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
  
  void OnDestroy() { 
    // Clears the cached reference; because didFindBefore is still true, Instance keeps returning
    // null afterwards rather than searching again.
    instance = null; 
  }
  
  ///////
  private bool isInited = false;
  public bool IsInited { get { return isInited; } }

  /// <summary>
  /// The single request object shared by all three download coroutines; each new request replaces
  /// it, so progress always refers to the latest one.
  /// </summary>
  private WWW www;

  /// <summary>
  /// Each bundle stays null until its download succeeds, and every loader treats null as "use
  /// Resources".
  /// </summary>
  private AssetBundle dataTextBundle;
  private AssetBundle plainTextBundle;
  private AssetBundle soundBundle;
  private AssetBundle textureBundle;

  /// <summary>
  /// Called lazily at the start of public loaders and download methods; the isInited guard makes
  /// repeat calls free.
  /// </summary>
  private void Init() {
    if (isInited) {
      return;
    }
    
    isInited = true;

    // spaceOccupied is in bytes, so dividing by 1024*1024 gives megabytes, e.g. 5242880 bytes logs
    // as 5MB.
    Debug.Log("ResourceManager => Occupied Space: " + Caching.spaceOccupied/(1024.0f*1024.0f) + "MB");

    Caching.expirationDelay = 2592000; // 30 days
    Caching.maximumAvailableDiskSpace = 500*1024*1024;  // 500MB
  }

  private bool alreadyCheck = false;
  /// <summary>
  /// All download coroutines set and clear this one flag, so it turns false as soon as any of them
  /// finishes.
  /// </summary>
  private bool isDownloadingUpdate = false;
  public bool IsDownloadingUpdate { get { return isDownloadingUpdate; } }

  /// <summary>
  /// Reports 0 before the first download request; afterwards it reads the progress of whichever
  /// request was started most recently.
  /// </summary>
  public float CurrentPhaseProgress {
    get {
      if(www != null) {
        return www.progress;
      }

      return 0;
    }
  }

  public void UnloadResources() {
    Resources.UnloadUnusedAssets();
  }

  public void DownloadText(string dataPath, int dataVersion, string plainPath, int plainVersion) {
    Init();
    StartCoroutine(DownloadTextCoroutine(dataPath, dataVersion, plainPath, plainVersion));
  }

  /// <summary>
  /// Runs the data-text and plain-text phases in order, so the plain-text request starts only after
  /// the data-text one has finished.
  /// </summary>
  IEnumerator DownloadTextCoroutine(string dataPath, int dataVersion, string plainPath, int plainVersion) {
    isDownloadingUpdate = true;
    
    // A version of -1 skips the phase; otherwise it downloads only when the stored version is
    // lower, e.g. stored 3 and requested 4 downloads, while stored 4 and requested 4 does not.
    if(dataVersion != -1 && 
       ModelManager.Instance.SettingStorage.Version.DataText < dataVersion) {
      www = WWW.LoadFromCacheOrDownload(dataPath, dataVersion);
      yield return www;

      if (www.error == null) {
        Debug.Log("ResourceManager => Use downloaded Data Text (version: " + dataVersion + ")");
        dataTextBundle = www.assetBundle;

        // The version is recorded only on success, so a failed download is retried on a later call
        // with the same version.
        ModelManager.Instance.SettingStorage.Version.DataText = dataVersion;
        // The local and rank storages are reset so that their next use reads values from the new
        // data bundle.
        ModelManager.Instance.LocalDataStorage.Reset();
        ModelManager.Instance.RankDataStorage.Reset();
      } else {
        Debug.Log("ResourceManager => Failed to download Data text: " + www.error);
      }
    }
    
    if(plainVersion != -1 &&
       ModelManager.Instance.SettingStorage.Version.PlainText < plainVersion) {
      www = WWW.LoadFromCacheOrDownload(plainPath, plainVersion);
      yield return www;

      if (www.error == null) {
        Debug.Log("ResourceManager => Use downloaded Plain Text (version: " + plainVersion + ")");
        plainTextBundle = www.assetBundle;
	
        ModelManager.Instance.SettingStorage.Version.PlainText = plainVersion;

        // The text and nickname-validation caches are reset or reloaded here because they come
        // from the plain-text bundle just replaced.
        TextManager.Instance.Reset();

        ModelManager.Instance.UserDataStorage.LoadNicknameValidation();
      } else {
        Debug.Log("ResourceManager => Failed to download Plain text: " + www.error);
      }
    }
    
    isDownloadingUpdate = false;
  }
  
  public void DownloadTexture(string texturePath, int textureVersion) {
    Init();
    StartCoroutine(DownloadTextureCoroutine(texturePath, textureVersion));
  }

  /// <summary>
  /// Same version gate as the text phases; a successful download replaces textureBundle, which the
  /// skin, sprite and thumbnail loaders then use.
  /// </summary>
  IEnumerator DownloadTextureCoroutine(string texturePath, int textureVersion) {
    isDownloadingUpdate = true;
    
    if(textureVersion != -1 &&
       ModelManager.Instance.SettingStorage.Version.Texture < textureVersion) {
      www = WWW.LoadFromCacheOrDownload(texturePath, textureVersion);
      yield return www;

      if (www.error == null) {
        Debug.Log("ResourceManager => Use downloaded Texture (version: " + textureVersion + ")");
        textureBundle = www.assetBundle;

        ModelManager.Instance.SettingStorage.Version.Texture = textureVersion;
      } else {
        Debug.Log("ResourceManager => Failed to download Texture: " + www.error);
      }
    }
    
    isDownloadingUpdate = false;
  }

  public void DownloadSound(string soundPath, int soundVersion) {
    Init();
    StartCoroutine(DownloadSoundCoroutine(soundPath, soundVersion));
  }

  /// <summary>
  /// Same version gate; a successful download makes LoadSoundResource look in the new bundle first.
  /// </summary>
  IEnumerator DownloadSoundCoroutine(string soundPath, int soundVersion) {
    isDownloadingUpdate = true;
    
    if(soundVersion != -1 &&
       ModelManager.Instance.SettingStorage.Version.Sound < soundVersion) {
      www = WWW.LoadFromCacheOrDownload(soundPath, soundVersion);
      yield return www;

      if (www.error == null) {
        Debug.Log("ResourceManager => Use downloaded Sound (version: " + soundVersion + ")");
        soundBundle = www.assetBundle;

        ModelManager.Instance.SettingStorage.Version.Sound = soundVersion;
      } else {
        Debug.Log("ResourceManager => Failed to download Sound: " + www.error);
      }
    }
    
    isDownloadingUpdate = false;
  }

  /// <summary>
  /// Looks up each name in the plain-text bundle first and then under Texts/&lt;localized text
  /// path&gt;/ in Resources. Names found in neither place are skipped, so the list keeps input
  /// order but can be shorter than the input, and an empty input gives an empty list.
  /// </summary>
  public List<string> LoadContentsTextResource(List<string> plainTextNames) {
    Init();
    
    List<string> results = new List<string>();
    
    TextAsset textAsset = null;

    foreach(string plainTextName in plainTextNames) {
      textAsset = null;
      
      if(plainTextBundle != null) {
        // Reused variable is reset above each pass so that a hit from an earlier name cannot leak
        // into the next one.
        textAsset = plainTextBundle.Load(plainTextName) as TextAsset;
      }
      
      if(textAsset == null) {
        textAsset = Resources
          .Load("Texts/" + LocalizationManager.Instance.GetTextPath() + "/" + plainTextName) as TextAsset;
      }
      
      if (textAsset != null) {
        results.Add(textAsset.text);
      }
    }
    
    return results;
  }

  /// <summary>
  /// With useOverrideFile the text is read straight from a .txt file beside the build (on other
  /// platforms than the Windows or macOS player or Windows editor, from Resources), bypassing the bundle.
  /// </summary>
  public string LoadDataTextResource(string valueTextName, bool useOverrideFile) {
    Init();
    
    if(useOverrideFile == true) {
      // The override route goes through the same path helper as tile texts.
      return LoadTileTextFromPath(valueTextName);
    }
    
    TextAsset textAsset = null;
    
    if(dataTextBundle != null) {
      textAsset = dataTextBundle.Load(valueTextName) as TextAsset;
    }
    
    if(textAsset == null) {
      textAsset = Resources
        .Load("Texts/" + LocalizationManager.Instance.GetDataPath() + "/" + valueTextName) as TextAsset;
    }
    
    if (textAsset != null) {
      return textAsset.text;
    }
    
    // An empty string, not null, signals that the text exists in neither the bundle nor Resources.
    return string.Empty;
  }
  
  /// <summary>
  /// Same lookup as LoadDataTextResource: the data bundle first, then Texts/&lt;localized data
  /// path&gt;/ in Resources, and an empty string if neither has it.
  /// </summary>
  public string LoadTileText(string tileTextName, bool useOverrideFile) {
    Init();

    if(useOverrideFile == true) {
      return LoadTileTextFromPath(tileTextName);
    }
    
    TextAsset textAsset = null;
    
    if(dataTextBundle != null) {
      textAsset = dataTextBundle.Load(tileTextName) as TextAsset;
    }
    
    if(textAsset == null) {
      textAsset = Resources
        .Load("Texts/" + LocalizationManager.Instance.GetDataPath() + "/" + tileTextName) as TextAsset;
    }
    
    if (textAsset != null) {
      return textAsset.text;
    }
    
    return string.Empty;
  }

  /// <summary>
  /// On the Windows player, the Windows editor and the macOS player, BasePath returns a file path
  /// and this reads that file. On other platforms BasePath has already returned the text loaded
  /// from Resources, so the value is passed back unchanged.
  /// </summary>
  private string LoadTileTextFromPath(string tileTextName) {
    string path = BasePath (tileTextName);
    if (Application.platform != RuntimePlatform.WindowsPlayer &&
        Application.platform != RuntimePlatform.WindowsEditor &&
        Application.platform != RuntimePlatform.OSXPlayer) {
      return path;
    }
    string textAsset = System.IO.File.ReadAllText (path);
    Debug.Log ("Use Override: " + path);
    return textAsset;
  }

  /// <summary>
  /// Builds the path of &lt;name&gt;.txt by removing trailing folders from the '/'-separated
  /// Application.dataPath. Windows player: "C:/Game/Game_Data" drops one folder, giving
  /// C:\Game\name.txt. Windows editor: "C:/Proj/Assets" drops one folder and adds Assets, giving
  /// C:\Proj\Assets\name.txt. macOS player: "/Users/u/Game.app/Contents" drops two folders, giving
  /// /Users/u/Assets/name.txt.
  /// </summary>
  public string BasePath(string tileTextName) {
    Init();
    string fullPath = Application.dataPath;
    string[] splittedPath = fullPath.Split (System.IO.Path.AltDirectorySeparatorChar);
    int removeCount = 0;
    string containFolderPath = string.Empty;

    if (Application.platform == RuntimePlatform.WindowsPlayer) {
      removeCount =1; // remove one folder back	
    } else if (Application.platform == RuntimePlatform.WindowsEditor) {
      removeCount = 1;
    } else if (Application.platform == RuntimePlatform.OSXPlayer) {
      removeCount = 2; // remove two folder back
    } else {
      // On other platforms this method returns file contents rather than a path.
      return (Resources.Load("Texts/" + LocalizationManager.Instance.GetDataPath() + "/" + tileTextName)as TextAsset).text;
    }

    // Element 0 is kept without a leading separator, e.g. the drive "C:", or the empty string
    // before a leading '/' on macOS, which the loop then turns back into an absolute path.
    containFolderPath = splittedPath [0];

    for (int i = 1; i < splittedPath.Length - removeCount; i++) {
      containFolderPath += System.IO.Path.DirectorySeparatorChar + splittedPath[i];
    } 
 
    if (Application.platform == RuntimePlatform.WindowsPlayer) {
      containFolderPath +=  System.IO.Path.DirectorySeparatorChar + tileTextName + ".txt";	
    } else {
      containFolderPath +=  System.IO.Path.DirectorySeparatorChar + "Assets" + System.IO.Path.DirectorySeparatorChar + tileTextName + ".txt";	
    }

    return containFolderPath;
  }

  /// <summary>
  /// Looks in the sound bundle first, then under Contents/&lt;localized sound path&gt;/ in
  /// Resources; returns null if neither has the clip.
  /// </summary>
  public AudioClip LoadSoundResource(string path) {
    Init();
    
    AudioClip result = null;
    
    if(soundBundle != null) {
      result = soundBundle.Load(path) as AudioClip;
    }
    
    if(result == null) {
      result = Resources.Load("Contents/" + LocalizationManager.Instance.GetSoundPath() + "/" + path) as AudioClip;
    }
    
    return result;
  }
  
  public Texture LoadSkinResource(string path, bool loadFromLocal) {
    Init();
    
    Texture result = null;
    
    // loadFromLocal forces the Resources copy even when a downloaded texture bundle exists.
    if(textureBundle != null && !loadFromLocal) {
      result = textureBundle.Load(path) as Texture;
    }
    
    if(result == null) {
      result = Resources.Load("Contents/Texture/" + path) as Texture;
    }
    
    return result;
  }

  /// <summary>
  /// Returns only the first sprite group of the asset, taken from the texture bundle or from
  /// Contents/Texture in Resources; returns null if the asset is found in neither.
  /// </summary>
  public SpriteGroup LoadSpriteGroupResource(string path) {
    Init();
    
    SpriteAsset spriteAsset = null;
    
    if(textureBundle != null) {
      spriteAsset = textureBundle.Load(path) as SpriteAsset;
    }
    
    if(spriteAsset == null) {
      spriteAsset = Resources.Load("Contents/Texture/" + path) as SpriteAsset;
    }
    
    if (spriteAsset != null) {
      return spriteAsset.spriteGroups[0];
    }
    
    return null;
  }
  
  /// <summary>
  /// The name gets a "Thumb_" prefix in both the bundle and Resources lookups, e.g. "Hero_003" is
  /// looked up as "Thumb_Hero_003".
  /// </summary>
  public Texture LoadThumbResource(string path) {
    Init();
    
    Texture result = null;
    
    if(textureBundle != null) {
      result = textureBundle.Load("Thumb_" + path) as Texture;
    }

    if(result == null) {
      result = Resources.Load("Contents/Texture/" + "Thumb_" + path) as Texture;
    }
    
    return result;    
  }
  
  /// <summary>
  /// Loads only from Resources, with the path used as given, and never from a bundle; a missing
  /// resource logs a warning and returns null.
  /// </summary>
  public Transform LoadEffectResource(string path) {
    Init();
    
    UnityEngine.Object obj = Resources.Load(path);
    
    if(obj != null) {
      return (obj as GameObject).transform;
    }
    
    Debug.LogWarning("Not found effect resource(path:" + path + ")");
    return null;
  }

  public Transform LoadGUIResource(string path) {
    Init();

    return (Resources.Load("GUI/" + path) as GameObject).transform;
  }

  /// <summary>
  /// Uses the stage name currently held in GamePlayStorage, and looks under Stages/&lt;stage&gt;/.
  /// </summary>
  public Texture2D LoadStageTextureResource(string path) {
    Init();

    return LoadStageTextureResource(ModelManager.Instance.GamePlayStorage.StageName, path);
  }

  public Texture2D LoadStageTextureResource(string stageName, string path) {
    Init();
    
    return Resources.Load("Stages/" + stageName + "/" + path) as Texture2D;
  }
  
  /// <summary>
  /// Same as the two-argument overload, with the stage name taken from GamePlayStorage.
  /// </summary>
  public Transform LoadStageResource(string path) {
    Init();
    
    return LoadStageResource(ModelManager.Instance.GamePlayStorage.StageName, path);
  }
  
  public Transform LoadStageResource(string stageName, string path) {
    Init();
    
    return (Resources.Load("Stages/" + stageName + "/" + path) as GameObject).transform;
  }
  
  /// <summary>
  /// Instantiates every prefab under Enemies/ whose name contains stageName; this is a substring
  /// match, so "Stage1" also matches "Stage10_A". Story mode can swap each matched prefab for
  /// another. The list is then passed to the story or event modification, with story mode taking
  /// precedence.
  /// </summary>
  public List<SlotModel> LoadStageEnemyModelList(string stageName) {
    List<SlotModel> slotModelList = new List<SlotModel>();

    UnityEngine.Object[] loadedResources = Resources.LoadAll("Enemies/");
    foreach( UnityEngine.Object resource in loadedResources ) {
      if(resource.name.Contains(stageName) ) {
        //do stage overriding
        string targetName = null;
        // Outside story mode targetName stays null, so the matched prefab itself is used.
        if (ModelManager.Instance.SettingStorage.StoryModeActive) {
          targetName = ModelManager.Instance.StoryStorage.SelectedStoryModel.GetOverridedEnemySlotName (resource.name);
        }

        if(targetName != null) {
          // The replacement is loaded by name from Enemies/ and takes the place of the matched
          // prefab; the matched prefab is not instantiated.
          UnityEngine.Object overridedResource = Resources.Load("Enemies/" + targetName);
          GameObject actorObject = Instantiate(overridedResource) as GameObject;
          
          SlotModel slotModel = actorObject.GetComponent<SlotModel>();
          slotModel = actorObject.GetComponent<SlotModel>();
          // Initialisation order is the slot first, then its actor and weapon, matching the other
          // slot loaders.
          slotModel.Init(null);
          
          if(slotModel.ActorModel != null) {
            slotModel.ActorModel.Init(null);
          }
          
          if(slotModel.WeaponModel != null) {
            slotModel.WeaponModel.Init(null);
          }		        
          
          slotModelList.Add(slotModel);
        }
        else {
          GameObject actorObject = Instantiate(resource) as GameObject;
          
          SlotModel slotModel = actorObject.GetComponent<SlotModel>();
          slotModel.Init(null);
          
          if(slotModel.ActorModel != null) {
            slotModel.ActorModel.Init(null);
          }
          
          if(slotModel.WeaponModel != null) {
            slotModel.WeaponModel.Init(null);
          }
          
          slotModelList.Add(slotModel);
        }
      }
    }
  
    if (ModelManager.Instance.SettingStorage.StoryModeActive == true) {
      DoStoryModification (slotModelList);
    } else if (ModelManager.Instance.SettingStorage.EventModeActive == true) {
      DoEventModification(slotModelList);
    }
    
    return slotModelList;
  }

  /// <summary>
  /// The prefab is chosen by the full rank string, but only its first character is stored; e.g.
  /// "B2" loads Slot_Hero_Instructor_B2 and sets Rank to "B" on both the actor and the weapon, with
  /// Level set to 1.
  /// </summary>
  public SlotModel LoadInstructorSlotHeroModel(string rank) {
    UnityEngine.Object resource = Resources.Load("Heroes/Slot_Hero_Instructor_" + rank);

    if (rank.Length > 1) {
      rank = rank.Substring (0, 1);
    }

    GameObject actorObject = Instantiate(resource) as GameObject;
          
    SlotModel slotModel = actorObject.GetComponent<SlotModel>();
    slotModel.Init(null);
          
    if(slotModel.ActorModel != null) {
      slotModel.ActorModel.Init(null);
    }
          
    if(slotModel.WeaponModel != null) {
      slotModel.WeaponModel.Init(null);
    }		        

    slotModel.ActorModel.Rank = rank;
    slotModel.ActorModel.Level = 1;
    slotModel.WeaponModel.Rank = rank;
    

    return slotModel;
  }
    
  public SlotModel LoadEmptySlotHeroModel() {
    UnityEngine.Object resource = Resources.Load("Heroes/Slot_Hero_Empty");
    GameObject actorObject = Instantiate(resource) as GameObject;
    
    SlotModel slotModel = actorObject.GetComponent<SlotModel>();
    slotModel.Init(null);
    
    if(slotModel.ActorModel != null) {
      slotModel.ActorModel.Init(null);
    }
    
    if(slotModel.WeaponModel != null) {
      slotModel.WeaponModel.Init(null);
    }
    
    return slotModel;
  }
  
  /// <summary>
  /// Instantiates and initialises every prefab under Heroes/Default, in the order Resources.LoadAll
  /// returns them.
  /// </summary>
  public List<SlotModel> LoadTestHeroModelList() {
    List<SlotModel> slotModelList = new List<SlotModel>();
    
    UnityEngine.Object[] loadedResources = Resources.LoadAll("Heroes/Default");
    foreach( UnityEngine.Object resource in loadedResources ) {
      GameObject actorObject = Instantiate(resource) as GameObject;

      SlotModel slotModel = actorObject.GetComponent<SlotModel>();
      slotModel.Init(null);
      
      if(slotModel.ActorModel != null) {
        slotModel.ActorModel.Init(null);
      }

      if(slotModel.WeaponModel != null) {
        slotModel.WeaponModel.Init(null);
      }

      slotModelList.Add(slotModel);
    }
    
    return slotModelList;
  }

  /// <summary>
  /// Checks the event flag again, so calling it outside event mode leaves the list unchanged; in
  /// event mode every actor with skin Champion_005 is switched to Hero_003.
  /// </summary>
  public void DoEventModification(List<SlotModel> slotModelList) {
    if (ModelManager.Instance.SettingStorage.EventModeActive) {
      foreach(SlotModel slotModel in slotModelList) {
        if (slotModel.ActorModel.skinName == "Champion_005" ) {
          slotModel.ActorModel.skinName = "Hero_003";
        }
      }
    }
  }
  
  /// <summary>
  /// A null localized font path selects the built-in Arial. A missing font at a non-null path is
  /// only logged, and the method returns null.
  /// </summary>
  public UnityEngine.Font LoadFontData() {
    Init();

    UnityEngine.Font result = null;
    
    if (LocalizationManager.Instance.GetFontPath() != null) {
      result = Resources.Load(LocalizationManager.Instance.GetFontPath(), typeof(UnityEngine.Font)) as UnityEngine.Font;
    } else {
      result = Resources.GetBuiltinResource(typeof(UnityEngine.Font), "Arial.ttf") as UnityEngine.Font;
    }
    
    if (result == null) {
      Debug.LogError("ResourceManager => No Font");
    }
    
    return result;
  }

  private void DoStoryModification(List<SlotModel> slotModelList) {
  }
}
