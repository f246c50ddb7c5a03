/*
 * Keeps the player's local settings and records in FxRPlayerPrefs and reads build information from
 * a JSON config asset. Init loads everything once behind a flag, and most getters call it first so
 * values are in place on first read. Setters change the field and then call SaveStatus, which
 * writes all settings back as strings. Some setters act at once, registering or cancelling push
 * notifications or starting and stopping background music. The nested UserRecords and
 * LastOpenWindow classes follow the same load-once, save-on-set pattern with int prefs,
 * VersionData is built from the config's version table, and GameKey is computed on first use and
 * cached.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using UnityEngine;
using Telreto.FxR.Util;

namespace Telreto.FxR
{
    public class SettingStorage : StorageBase
    {
        /// <summary>
        /// ASCII bytes used as the HMAC-MD5 key when GameKey is computed on Android; being static,
        /// all instances share the same key.
        /// </summary>
        private static byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        public bool IsUsingOverrideTileData = false;

        /// <summary>
        /// Reads mode directly without calling Init, so it is false until Init has parsed the
        /// config; afterwards it is true only when the config's "mode" string equals "dev" exactly,
        /// case included.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                return Mode == "dev";
            }
        }

        public bool IsOutSceneLoadedFirst = true;

        /// <summary>
        /// Serialized with a default of 5 and exposed read-only through MaxAp, though the field
        /// itself is public and can still be written directly.
        /// </summary>
        [SerializeField]
        public int _maxAp = 5;
        public int MaxAp
        {
            get { return _maxAp; }
        }

        /// <summary>
        /// Holds the "Push" preference in memory; its stored value arrives in Init, which is why
        /// the getter calls Init before returning it.
        /// </summary>
        [SerializeField]
        private bool push = false; // 게임 내 푸시
        public bool Push
        {
            get
            {
                Init();
                return push;
            }
            // The field changes first, then the PushManager side effect runs, then everything is
            // saved; enabling only registers, while disabling both unregisters and clears
            // notifications through NotificationManager.
            set
            {
                push = value;
                if (push)
                {
                    PushManager.Instance.Register();
                }
                else
                {
                    PushManager.Instance.Unregister();
                    NotificationManager.CancelAllNotification();
                }

                SaveStatus();
            }
        }

        [SerializeField]
        private bool apPush = false; // 행동력 푸시
        public bool ApPush
        {
            get
            {
                Init();
                return apPush;
            }
            // Only switching off has a side effect, cancelling the notification with id 5002;
            // switching on schedules nothing in this setter.
            set
            {
                apPush = value;
                if (!apPush)
                {
                    NotificationManager.CancelNotification(5002);
                }

                SaveStatus();
            }
        }

        [SerializeField]
        private bool vibration = false;
        public bool Vibration
        {
            // Returns false whenever IsVibratable says no, regardless of the stored flag; since
            // IsVibratable returns true, the stored flag is what comes back.
            get
            {
                Init();
                if (IsVibratable() == false)
                {
                    return false;
                }
                return vibration;
            }
            // The device vibrates once only on a false-to-true change; setting true when already
            // true, or setting false, does not vibrate. The new value is then saved.
            set
            {
                if (vibration == false && value == true)
                {
                    Handheld.Vibrate();
                }
                vibration = value;
                SaveStatus();
            }
        }
        [SerializeField]
        private bool effectSound = false;

        public bool EffectSound
        {
            get
            {
                Init();
                return effectSound;
            }
            set
            {
                this.effectSound = value;
                SaveStatus();
            }
        }

        [SerializeField]
        private bool bgm = false;

        public bool BGM
        {
            get
            {
                Init();
                return bgm;
            }
            // The preference is saved before audio is touched, so it persists even when
            // SoundController.Instance is null; in that case only the stored flag changes and no
            // music starts or stops. When on, the MAIN background music is played.
            set
            {
                this.bgm = value;
                SaveStatus();
                if (bgm == true)
                {
                    if (SoundController.Instance != null)
                    {
                        SoundController.Instance.PlayBGM(SoundController.CurrentBGMType.MAIN);
                    }
                }
                else if (bgm == false)
                {
                    if (SoundController.Instance != null)
                    {
                        SoundController.Instance.StopBGM();
                    }
                }
            }
        }

        /// <summary>
        /// These counts are not marked for Unity serialization; they persist only through
        /// SaveStatus, as strings stored under the SettingType member names, and Init reads them
        /// back with int.Parse.
        /// </summary>
        private int prevMessageBoxCount = 0;
        private int prevQuestBoxCount = 0;

        public int PrevMessageBoxCount
        {
            get
            {
                Init();
                return prevMessageBoxCount;
            }
            set
            {
                prevMessageBoxCount = value;
                SaveStatus();
            }
        }

        public int PrevQuestBoxCount
        {
            get
            {
                Init();
                return prevQuestBoxCount;
            }
            set
            {
                prevQuestBoxCount = value;
                SaveStatus();
            }
        }

        [SerializeField]
        private bool lowOption = false;
        public bool LowOption
        {
            get
            {
                Init();
                return lowOption;
            }
            set
            {
                this.lowOption = value;
                SaveStatus();
            }
        }

        [SerializeField]
        private string selectedFriend = null;
        public string SelectedFriend
        {
            // Reading can write: a null selection, or one found in neither AppFriendIds nor
            // RecommendFriendIds, is replaced with "InAppNPC" through the setter, which also saves
            // all settings. The list check is skipped while FriendsStorage is null, so any stored
            // id is returned unchanged then.
            get
            {
                Init();
                if (selectedFriend == null)
                {
                    SelectedFriend = "InAppNPC";
                }
                else if (ModelManager.Instance.FriendsStorage != null && !ModelManager.Instance.FriendsStorage.AppFriendIds.Contains(selectedFriend) && !ModelManager.Instance.FriendsStorage.RecommendFriendIds.Contains(selectedFriend))
                {
                    SelectedFriend = "InAppNPC";
                }

                return selectedFriend;
            }
            set
            {
                selectedFriend = value;
                SaveStatus();
            }
        }

        [SerializeField]
        private VersionData version = null;
        /// <summary>
        /// The Version, Mode, UserRecord and LastOpenedWindow getters do not call Init, so they
        /// return null until something else has triggered it.
        /// </summary>
        public VersionData Version
        {
            get { return version; }
        }

        /// <summary>
        /// Filled from the config's "mode" entry by Init; null before that, and the as-cast also
        /// leaves it null if the entry is not a string.
        /// </summary>
        [SerializeField]
        private string mode = null;
        public string Mode
        {
            get { return mode; }
        }

        /// <summary>
        /// Serialized JSON asset assigned on the object; Init reads its text unconditionally, so an
        /// unassigned asset makes Init throw at that read.
        /// </summary>
        [SerializeField]
        private TextAsset configFile = null;

        private AndroidJavaClass pluginClass;
        private AndroidJavaObject currentActivity;

        [SerializeField]
        private UserRecords userRecord = null;
        public UserRecords UserRecord
        {
            get { return userRecord; }
        }

        /// <summary>
        /// The hell and blitz flags are serialized by Unity but never written to prefs here;
        /// GameModeCode combines them into one number.
        /// </summary>
        [SerializeField]
        private bool HellModeActive = false;
        public bool hellModeActive
        {
            get { return HellModeActive; }
            set { HellModeActive = value; }
        }

        [SerializeField]
        private bool blitzModeActive = false;
        public bool BlitzModeActive
        {
            get { return blitzModeActive; }
            set { blitzModeActive = value; }
        }

        /// <summary>
        /// Hell takes precedence: hell on gives 1 even if blitz is also on, blitz alone gives 2,
        /// and neither gives 0.
        /// </summary>
        public long GameModeCode
        {
            get
            {
                if (HellModeActive)
                {
                    return 1L;
                }

                if (blitzModeActive)
                {
                    return 2L;
                }
                return 0L;
            }
        }

        /// <summary>
        /// Kept only in memory: unlike the flags above these are neither marked for serialization
        /// nor written to prefs here, and GameModeCode ignores them.
        /// </summary>
        private bool eventModeActive = false;
        public bool EventModeActive
        {
            get { return eventModeActive; }
            set { eventModeActive = value; }
        }

        private bool storyModeActive = false;
        public bool StoryModeActive
        {
            get { return storyModeActive; }
            set { storyModeActive = value; }
        }

        [SerializeField]
        private int rubyCoefficient = 1;
        public int RubyCoefficient
        {
            // Clamps on read only: a stored 0 or -3 reads as 1, while the field keeps the set
            // value; values of 1 or more pass through unchanged.
            get
            {
                if (rubyCoefficient < 1)
                {
                    return 1;
                }
                return rubyCoefficient;
            }
            set { rubyCoefficient = value; }
        }

        public bool messageBoxAni = false;
        public bool questBoxAni = false;

        [SerializeField]
        private LastOpenWindow lastOpenWindow = null;
        public LastOpenWindow LastOpenedWindow
        {
            get { return lastOpenWindow; }
        }

        /// <summary>
        /// Guards Init so the prefs and config are loaded once per instance; it is not marked for
        /// serialization, so each new instance starts with it false.
        /// </summary>
        private bool isInited = false;

        [SerializeField]
        private PurchaseMarket targetMarket;

        private string gameKey;

        /// <summary>
        /// Stored directly under the fixed "PlayTimes_2" key, outside SaveStatus; reads 0 when the
        /// key is absent, and the setter writes immediately without calling Init.
        /// </summary>
        public int PlayTimeOnVersion
        {
            get
            {
                string key = "PlayTimes_2";
                if (FxRPlayerPrefs.HasKey(key))
                {
                    return FxRPlayerPrefs.GetInt(key);
                }
                return 0;
            }
            set
            {
                string key = "PlayTimes_2";
                FxRPlayerPrefs.SetInt(key, value);
            }
        }

        /// <summary>
        /// Runs base.Init on every call, then loads the settings only on the first: each bool is
        /// parsed from its stored string, each missing key falls back to a default, and the config
        /// JSON fills version and mode. Getters call this lazily, so the first read of any such
        /// property triggers the whole load.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (isInited == true)
            {
                return;
            }
            // The flag is set before any loading, so if a parse below throws, the flag stays set,
            // later calls skip loading, and the fields keep whatever had been read so far.
            isInited = true;

            // Values are stored as bool.ToString output ("True" or "False"), which bool.Parse
            // accepts; a stored string that is not a boolean makes bool.Parse throw a
            // FormatException. Missing keys default to true here and for BGM, vibration, push and
            // AP push.
            if (FxRPlayerPrefs.HasKey("Effect_Sound"))
            {
                effectSound = bool.Parse(FxRPlayerPrefs.GetString("Effect_Sound"));
            }
            else
            {
                effectSound = true;
            }
            if (FxRPlayerPrefs.HasKey("BGM_Sound"))
            {
                bgm = bool.Parse(FxRPlayerPrefs.GetString("BGM_Sound"));
            }
            else
            {
                bgm = true;
            }

            if (FxRPlayerPrefs.HasKey("Vibration"))
            {
                vibration = bool.Parse(FxRPlayerPrefs.GetString("Vibration"));
            }
            else
            {
                vibration = true;
            }

            // No default: without a stored key selectedFriend stays null, which the SelectedFriend
            // getter then replaces with "InAppNPC".
            if (FxRPlayerPrefs.HasKey("Selected_Friend"))
            {
                selectedFriend = FxRPlayerPrefs.GetString("Selected_Friend");
            }

            if (FxRPlayerPrefs.HasKey("Push"))
            {
                push = bool.Parse(FxRPlayerPrefs.GetString("Push"));
            }
            else
            {
                push = true;
            }

            if (FxRPlayerPrefs.HasKey("ApPush"))
            {
                apPush = bool.Parse(FxRPlayerPrefs.GetString("ApPush"));
            }
            else
            {
                apPush = true;
            }

            // Unlike the other flags, the low option defaults to false when no value is stored.
            if (FxRPlayerPrefs.HasKey("Low_Option"))
            {
                lowOption = bool.Parse(FxRPlayerPrefs.GetString("Low_Option"));
            }
            else
            {
                lowOption = false;
            }

            // MessageBox
            if (FxRPlayerPrefs.HasKey(SettingType.PrevMessageBoxCount.ToString()))
            {
                // The key is the enum member's name, "PrevMessageBoxCount"; the value was saved as
                // a decimal string, so int.Parse reads it back, and a non-numeric string would
                // throw.
                prevMessageBoxCount = int.Parse(FxRPlayerPrefs.GetString(SettingType.PrevMessageBoxCount.ToString()));
            }
            else
            {
                prevMessageBoxCount = 0;
            }

            if (FxRPlayerPrefs.HasKey(SettingType.PrevQuestBoxCount.ToString()))
            {
                prevQuestBoxCount = int.Parse(FxRPlayerPrefs.GetString(SettingType.PrevQuestBoxCount.ToString()));
            }
            else
            {
                prevQuestBoxCount = 0;
            }


            string str = configFile.text;
            // The as-cast leaves infoTable null if the decoded JSON is not an object, and the
            // indexing below would then throw.
            Hashtable infoTable = MiniJSON.jsonDecode(str) as Hashtable;

            // VersionData reads the numeric entries text_plain, text_data, texture and sound plus
            // the build string from this table; a missing numeric entry makes its constructor
            // throw.
            version = new VersionData(infoTable["version"] as Hashtable);
            mode = infoTable["mode"] as string;
            userRecord = new UserRecords();
            lastOpenWindow = new LastOpenWindow();
            // Each nested object is initialised right after construction, so their stored values
            // are loaded before any caller reads them; UserRecords.Init also raises its renew
            // events, but on a fresh object no handlers are attached yet.
            userRecord.Init();
            lastOpenWindow.Init();

            // The market is always set to PLAYSTORE here, whatever platform VersionData detected.
            targetMarket = PurchaseMarket.PLAYSTORE;

            Debug.Log(string.Format("SettingStorage => Config (mode:{0}, market:{1})", mode, targetMarket));
        }

        /// <summary>
        /// Writes every setting, not only the changed one, as strings under fixed keys, after an
        /// Init call that does nothing once the first run has happened. Since each setter calls
        /// this, one change rewrites all nine entries.
        /// </summary>
        public void SaveStatus()
        {
            Init();

            FxRPlayerPrefs.SetString("Effect_Sound", effectSound.ToString());
            FxRPlayerPrefs.SetString("BGM_Sound", bgm.ToString());
            FxRPlayerPrefs.SetString("Vibration", vibration.ToString());
            FxRPlayerPrefs.SetString("Selected_Friend", selectedFriend);
            FxRPlayerPrefs.SetString("Push", push.ToString());
            FxRPlayerPrefs.SetString("ApPush", apPush.ToString());
            FxRPlayerPrefs.SetString("Low_Option", lowOption.ToString());

            FxRPlayerPrefs.SetString(SettingType.PrevMessageBoxCount.ToString(), prevMessageBoxCount.ToString());
            // Goes through the PrevQuestBoxCount getter rather than the field; since Init has
            // already run at the top, the getter returns the field's value.
            FxRPlayerPrefs.SetString(SettingType.PrevQuestBoxCount.ToString(), PrevQuestBoxCount.ToString());
        }

        /// <summary>
        /// The getter triggers Init so the market value set there is in place before it is
        /// returned.
        /// </summary>
        public PurchaseMarket TargetMarket
        {
            get
            {
                Init();
                return targetMarket;
            }
        }

        /// <summary>
        /// Calls Init for its side effect and returns true, so the Vibration getter passes the
        /// stored flag through.
        /// </summary>
        public bool IsVibratable()
        {
            Init();

            return true;
        }

        /// <summary>
        /// Computed once and cached in gameKey; it is recomputed only while gameKey is null or
        /// empty.
        /// </summary>
        public string GameKey
        {
            get
            {
                if (string.IsNullOrEmpty(gameKey))
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        // On Android the key comes from the bytes returned by the plugin's
                        // getAndroidSignatureBytes call, hashed with HMAC-MD5 under _salt.
                        AndroidJavaObject signaturePlugin = new AndroidJavaObject("com.telreto.fxr2.SignaturePlugIn");
                        byte[] signatureBytes = signaturePlugin.Call<byte[]>("getAndroidSignatureBytes");
                        HMACMD5 hmac = new HMACMD5(_salt);
                        byte[] hash = hmac.ComputeHash(signatureBytes);
                        // MD5 gives 16 bytes and each is written as two lowercase hex digits
                        // ("x2"), so the key is a 32-character string; for example a byte of 10
                        // becomes "0a".
                        StringBuilder builder = new StringBuilder(hash.Length * 2);
                        for (int i = 0; i < hash.Length; i++)
                        {
                            builder.Append(hash[i].ToString("x2"));
                        }
                        gameKey = builder.ToString();
                    }
                    else
                    {
                        gameKey = "GAME_KEY_PLACEHOLDER";
                    }
                }
                return gameKey;
            }
        }

        /// <summary>
        /// Member names double as the pref keys for the two counts via ToString, so renaming a
        /// member changes where the value is stored and the old stored value is no longer read.
        /// </summary>
        public enum  SettingType
        {
            PrevMessageBoxCount,
            PrevQuestBoxCount
        }

        /// <summary>
        /// Build and device details taken from the config's version table plus SystemInfo; marked
        /// Serializable so Unity can serialize it as a field of SettingStorage.
        /// </summary>
        [System.Serializable]
        public class VersionData
        {
            [SerializeField]
            private string client = null;
            public string Client
            {
                get { return client; }
            }
            [SerializeField]
            private int plainText = 0;
            public int PlainText
            {
                get { return plainText; }
                set { plainText = value; }
            }
            [SerializeField]
            private int dataText = 0;
            public int DataText
            {
                get { return dataText; }
                set { dataText = value; }
            }
            [SerializeField]
            private int texture = 0;
            public int Texture
            {
                get { return texture; }
                set { texture = value; }
            }
            [SerializeField]
            private int sound = 0;
            public int Sound
            {
                get { return sound; }
                set { sound = value; }
            }
            [SerializeField]
            private string platform = null;
            public string Platform
            {
                get { return platform; }
            }

            [SerializeField]
            private string market = null;
            public string Market
            {
                get { return market; }
            }

            [SerializeField]
            private string os_ver = null;
            public string Os_ver
            {
                get { return os_ver; }
            }
            [SerializeField]
            private string build = null;
            public string Build
            {
                get { return build; }
            }
            [SerializeField]
            private string mobile = null;

            public string Mobile
            {
                get { return mobile; }
            }

            public VersionData(Hashtable versionConfig)
            {
                client = versionConfig["client"] as string;
                // The entries are boxed doubles, as this cast requires: the value is unboxed to
                // double first, because unboxing straight to int would throw, then truncated, so
                // 3.0 becomes 3. A missing key gives null and the unbox throws.
                plainText = (int)(double)versionConfig["text_plain"];
                dataText = (int)(double)versionConfig["text_data"];
                texture = (int)(double)versionConfig["texture"];
                sound = (int)(double)versionConfig["sound"];
                os_ver = SystemInfo.operatingSystem;
                // Only the iPhone player is labelled "ios"; Android and every other platform,
                // including the editor, are labelled "and".
                if (Application.platform == RuntimePlatform.Android)
                {
                    platform = "and";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    platform = "ios";
                }else
                {
                    platform = "and";
                }

                mobile = SystemInfo.deviceModel;
                // The market follows the platform label, so it is "apple" only on the iPhone
                // player and "play" everywhere else.
                if (platform == "and")
                {
                    market = "play";
                }
                else
                {
                    market = "apple";
                }
                // A direct cast, unlike the as-cast for client: a non-string build entry throws
                // InvalidCastException, while a missing one gives null.
                build = (string)versionConfig["build"];
            }
        }

        /// <summary>
        /// Best and cumulative run records for the normal and hell modes, plus the isPaid flag and
        /// the two mode open checks, each persisted as an int pref under a "UserRecord." key.
        /// Getters load lazily via Init; setters write one value at a time through SaveStatus, and
        /// best-value setters also raise a renew event.
        /// </summary>
        [System.Serializable]
        public class UserRecords
        {
            private bool isInited = false;

            [SerializeField]
            private int highdistance;
            [SerializeField]
            private int cumuldistance;
            [SerializeField]
            private int highkill;
            private int cumulkill;
            private int highCombo;
            private int highRuby;
            private int cumulRuby;
            private int isPaid = 0;

            [SerializeField]
            private int highdistance_hell;
            [SerializeField]
            private int cumuldistance_hell;
            [SerializeField]
            private int highkill_hell;
            private int cumulkill_hell;
            private int highCombo_hell;
            private int highRuby_hell;
            private int cumulRuby_hell;

            private int hellModeOpenCheck = 0;
            private int blitzModeOpenCheck = 0;

            /// <summary>
            /// Each event is shared by the normal and hell variants of its record, so a handler
            /// cannot tell from the event alone which mode changed; cumulative values and the open
            /// checks raise no event.
            /// </summary>
            public event Action OnRenewDistanceEvent;
            public event Action OnRenewKillEvent;
            public event Action OnRenewComboEvent;
            public event Action OnRenewRubyEvent;

            public int Highdistance
            {
                get
                {
                    Init();
                    return highdistance;
                }
                // Writes the field, persists it under "UserRecord.hDistance" via SaveStatus, then
                // notifies listeners; the value is stored as given, with no check that it exceeds
                // the old best.
                set
                {
                    highdistance = value;
                    SaveStatus("hDistance", highdistance);
                    if (OnRenewDistanceEvent != null)
                    {
                        OnRenewDistanceEvent();
                    }
                }
            }

            public int Cumuldistance
            {
                get
                {
                    Init();
                    return cumuldistance;
                }
                set
                {
                    cumuldistance = value;
                    SaveStatus("cDistance", cumuldistance);
                }
            }

            public int Highkill
            {
                get
                {
                    Init();
                    return highkill;
                }
                set
                {
                    highkill = value;
                    SaveStatus("hKill", highkill);
                    if (OnRenewKillEvent != null)
                    {
                        OnRenewKillEvent();
                    }
                }
            }

            public int Cumulkill
            {
                get
                {
                    Init();
                    return cumulkill;
                }
                set
                {
                    cumulkill = value;
                    SaveStatus("cKill", cumulkill);
                }
            }

            public int Highcombo
            {
                get
                {
                    Init();
                    return highCombo;
                }
                set
                {
                    highCombo = value;
                    SaveStatus("hCombo", highCombo);
                    if (OnRenewComboEvent != null)
                    {
                        OnRenewComboEvent();
                    }
                }
            }

            public int Highruby
            {
                get
                {
                    Init();
                    return highRuby;
                }
                set
                {
                    highRuby = value;
                    SaveStatus("hRuby", highRuby);
                    if (OnRenewRubyEvent != null)
                    {
                        OnRenewRubyEvent();
                    }
                }
            }

            public int CumulRuby
            {
                get
                {
                    Init();
                    return cumulRuby;
                }
                set
                {
                    cumulRuby = value;
                    SaveStatus("cRuby", cumulRuby);
                }
            }

            /// <summary>
            /// The int field holds 1 or 0; the getter counts only exactly 1 as paid, so any other
            /// stored number such as 2 reads as false.
            /// </summary>
            public bool IsPaid
            {
                get
                {
                    Init();
                    return isPaid == 1;
                }
                set
                {
                    isPaid = value ? 1 : 0;
                    SaveStatus("isPaid", isPaid);
                }
            }

            /// <summary>
            /// Raises the same OnRenewDistanceEvent as the normal-mode record.
            /// </summary>
            public int Highdistance_hell
            {
                get
                {
                    Init();
                    return highdistance_hell;
                }
                set
                {
                    highdistance_hell = value;
                    SaveStatus("hDistance_hell", highdistance_hell);
                    if (OnRenewDistanceEvent != null)
                    {
                        OnRenewDistanceEvent();
                    }
                }
            }

            public int Cumuldistance_hell
            {
                get
                {
                    Init();
                    return cumuldistance_hell;
                }
                set
                {
                    cumuldistance_hell = value;
                    SaveStatus("cDistance_hell", cumuldistance_hell);
                }
            }

            public int Highkill_hell
            {
                get
                {
                    Init();
                    return highkill_hell;
                }
                set
                {
                    highkill_hell = value;
                    SaveStatus("hKill_hell", highkill_hell);
                    if (OnRenewKillEvent != null)
                    {
                        OnRenewKillEvent();
                    }
                }
            }

            public int Cumulkill_hell
            {
                get
                {
                    Init();
                    return cumulkill_hell;
                }
                set
                {
                    cumulkill_hell = value;
                    SaveStatus("cKill_hell", cumulkill_hell);
                }
            }

            public int Highcombo_hell
            {
                get
                {
                    Init();
                    return highCombo_hell;
                }
                set
                {
                    highCombo_hell = value;
                    SaveStatus("hCombo_hell", highCombo_hell);
                    if (OnRenewComboEvent != null)
                    {
                        OnRenewComboEvent();
                    }
                }
            }

            public int Highruby_hell
            {
                get
                {
                    Init();
                    return highRuby_hell;
                }
                set
                {
                    highRuby_hell = value;
                    SaveStatus("hRuby_hell", highRuby_hell);
                    if (OnRenewRubyEvent != null)
                    {
                        OnRenewRubyEvent();
                    }
                }
            }

            public int CumulRuby_hell
            {
                get
                {
                    Init();
                    return cumulRuby_hell;
                }
                set
                {
                    cumulRuby_hell = value;
                    SaveStatus("cRuby_hell", cumulRuby_hell);
                }
            }

            public int HellModeOpenCheck
            {
                get
                {
                    Init();
                    return hellModeOpenCheck;
                }
                set
                {
                    hellModeOpenCheck = value;
                    SaveStatus("HellModeOpen", hellModeOpenCheck);
                }
            }

            public int BlitzModeOpenCheck
            {
                get
                {
                    Init();
                    return blitzModeOpenCheck;
                }
                set
                {
                    blitzModeOpenCheck = value;
                    SaveStatus("BlitzModeOpen", blitzModeOpenCheck);
                }
            }

            /// <summary>
            /// Loads each record from its "UserRecord." pref key, defaulting to 0 when missing, by
            /// assigning through the public setters, so each load also writes the value back and
            /// raises the renew event for best values.
            /// </summary>
            public void Init()
            {
                if (isInited == true)
                {
                    return;
                }

                // The flag is set before loading because every setter below calls SaveStatus,
                // which calls Init again; without setting it first this would recurse without end.
                isInited = true;

                // For example a stored "UserRecord.hDistance" of 1200 is read, assigned to
                // Highdistance, written back as 1200 and OnRenewDistanceEvent is raised; with no
                // key the value becomes 0 and is written, creating the key.
                if (FxRPlayerPrefs.HasKey("UserRecord.hDistance"))
                {
                    Highdistance = FxRPlayerPrefs.GetInt("UserRecord.hDistance");
                }
                else
                {
                    Highdistance = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.cDistance"))
                {
                    Cumuldistance = FxRPlayerPrefs.GetInt("UserRecord.cDistance");
                }
                else
                {
                    Cumuldistance = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hKill"))
                {
                    Highkill = FxRPlayerPrefs.GetInt("UserRecord.hKill");
                }
                else
                {
                    Highkill = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.cKill"))
                {
                    Cumulkill = FxRPlayerPrefs.GetInt("UserRecord.cKill");
                }
                else
                {
                    Cumulkill = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hCombo"))
                {
                    Highcombo = FxRPlayerPrefs.GetInt("UserRecord.hCombo");
                }
                else
                {
                    Highcombo = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hRuby"))
                {
                    Highruby = FxRPlayerPrefs.GetInt("UserRecord.hRuby");
                }
                else
                {
                    Highruby = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.cRuby"))
                {
                    CumulRuby = FxRPlayerPrefs.GetInt("UserRecord.cRuby");
                }
                else
                {
                    CumulRuby = 0;
                }

                // Assigned to the field directly rather than through IsPaid, so there is no
                // write-back and a missing key is not created.
                if (FxRPlayerPrefs.HasKey("UserRecord.isPaid"))
                {
                    isPaid = FxRPlayerPrefs.GetInt("UserRecord.isPaid");
                }
                else
                {
                    isPaid = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hDistance_hell"))
                {
                    Highdistance_hell = FxRPlayerPrefs.GetInt("UserRecord.hDistance_hell");
                }
                else
                {
                    Highdistance_hell = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.cDistance_hell"))
                {
                    Cumuldistance_hell = FxRPlayerPrefs.GetInt("UserRecord.cDistance_hell");
                }
                else
                {
                    Cumuldistance_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hKill_hell"))
                {
                    Highkill_hell = FxRPlayerPrefs.GetInt("UserRecord.hKill_hell");
                }
                else
                {
                    Highkill_hell = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.cKill_hell"))
                {
                    Cumulkill_hell = FxRPlayerPrefs.GetInt("UserRecord.cKill_hell");
                }
                else
                {
                    Cumulkill_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hCombo_hell"))
                {
                    Highcombo_hell = FxRPlayerPrefs.GetInt("UserRecord.hCombo_hell");
                }
                else
                {
                    Highcombo_hell = 0;
                }

                if (FxRPlayerPrefs.HasKey("UserRecord.hRuby_hell"))
                {
                    Highruby_hell = FxRPlayerPrefs.GetInt("UserRecord.hRuby_hell");
                }
                else
                {
                    Highruby_hell = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.cRuby_hell"))
                {
                    CumulRuby_hell = FxRPlayerPrefs.GetInt("UserRecord.cRuby_hell");
                }
                else
                {
                    CumulRuby_hell = 0;
                }
                // The pref key here ends in "OpenCheck" while the setter passes "HellModeOpen" to
                // SaveStatus, which maps it back to this same key.
                if (FxRPlayerPrefs.HasKey("UserRecord.HellModeOpenCheck"))
                {
                    HellModeOpenCheck = FxRPlayerPrefs.GetInt("UserRecord.HellModeOpenCheck");
                }
                else
                {
                    HellModeOpenCheck = 0;
                }
                if (FxRPlayerPrefs.HasKey("UserRecord.BlitzModeOpenCheck"))
                {
                    BlitzModeOpenCheck = FxRPlayerPrefs.GetInt("UserRecord.BlitzModeOpenCheck");
                }
                else
                {
                    BlitzModeOpenCheck = 0;
                }
            }

            /// <summary>
            /// Maps a short record name to its "UserRecord."-prefixed pref key and stores the int;
            /// for example ("hKill", 12) writes 12 under "UserRecord.hKill". A name not listed
            /// matches no case and nothing is stored.
            /// </summary>
            public void SaveStatus(string key, int value)
            {
                Init();
                switch (key)
                {
                    case "hDistance": FxRPlayerPrefs.SetInt("UserRecord.hDistance", value); break;
                    case "cDistance": FxRPlayerPrefs.SetInt("UserRecord.cDistance", value); break;
                    case "hKill": FxRPlayerPrefs.SetInt("UserRecord.hKill", value); break;
                    case "cKill": FxRPlayerPrefs.SetInt("UserRecord.cKill", value); break;
                    case "hCombo": FxRPlayerPrefs.SetInt("UserRecord.hCombo", value); break;
                    case "hRuby": FxRPlayerPrefs.SetInt("UserRecord.hRuby", value); break;
                    case "cRuby": FxRPlayerPrefs.SetInt("UserRecord.cRuby", value); break;
                    case "isPaid": FxRPlayerPrefs.SetInt("UserRecord.isPaid", value); break;

                    case "hDistance_hell": FxRPlayerPrefs.SetInt("UserRecord.hDistance_hell", value); break;
                    case "cDistance_hell": FxRPlayerPrefs.SetInt("UserRecord.cDistance_hell", value); break;
                    case "hKill_hell": FxRPlayerPrefs.SetInt("UserRecord.hKill_hell", value); break;
                    case "cKill_hell": FxRPlayerPrefs.SetInt("UserRecord.cKill_hell", value); break;
                    case "hCombo_hell": FxRPlayerPrefs.SetInt("UserRecord.hCombo_hell", value); break;
                    case "hRuby_hell": FxRPlayerPrefs.SetInt("UserRecord.hRuby_hell", value); break;
                    case "cRuby_hell": FxRPlayerPrefs.SetInt("UserRecord.cRuby_hell", value); break;

                    case "HellModeOpen": FxRPlayerPrefs.SetInt("UserRecord.HellModeOpenCheck", value); break;
                    case "BlitzModeOpen": FxRPlayerPrefs.SetInt("UserRecord.BlitzModeOpenCheck", value); break;
                }
            }
        }


        /// <summary>
        /// Remembers per-window UI flags as int prefs keyed by WindowType names, cached in a
        /// dictionary after the first Init; only the global-ranking tab flag is exposed.
        /// </summary>
        public class LastOpenWindow
        {
            private bool isInited = false;

            /// <summary>
            /// Holds only flags that have been stored or set; a missing entry means the default
            /// applies, not false.
            /// </summary>
            private Dictionary<WindowType, bool> dic = new Dictionary<WindowType, bool>();

            public bool FocusToGlobalRanking
            {
                // Uses the cached flag if one exists, otherwise falls back to
                // LocalizationManager's default without storing it, so the default is consulted on
                // every read until a value is set.
                get
                {
                    Init();

                    if (dic.ContainsKey(WindowType.IsGlobalTab))
                    {
                        return dic[WindowType.IsGlobalTab];
                    }

                    return LocalizationManager.Instance.GetDefaultGlobalRankingFocus();
                }

                // Updates the cache and persists 1 for true and 0 for false under the
                // "IsGlobalTab" key; Init reads any nonzero value back as true.
                set
                {
                    dic[WindowType.IsGlobalTab] = value;

                    if (value)
                    {
                        SaveStatus(WindowType.IsGlobalTab, 1);
                    }
                    else
                    {
                        SaveStatus(WindowType.IsGlobalTab, 0);
                    }
                }
            }

            /// <summary>
            /// Reads a pref for each WindowType name that has one, None included, and adds it to
            /// the dictionary; runs once per instance.
            /// </summary>
            public void Init()
            {
                if (isInited == true)
                {
                    return;
                }
                isInited = true;

                string[] keys = Enum.GetNames(typeof(WindowType));

                foreach (string key in keys)
                {
                    if (FxRPlayerPrefs.HasKey(key))
                    {
                        // EnumParser is given None as the fallback; a stored 0 becomes false and
                        // any other int, such as 1 or 5, becomes true.
                        dic.Add(EnumParser.Parse<WindowType>(key, WindowType.None), FxRPlayerPrefs.GetInt(key) == 0? false : true);
                    }
                }
            }

            /// <summary>
            /// The pref key is the bare enum name, without a "UserRecord."-style prefix.
            /// </summary>
            public void SaveStatus(WindowType type, int value)
            {
                Init();

                FxRPlayerPrefs.SetInt(type.ToString(), value);
            }

            /// <summary>
            /// Member names are the pref keys read by Init and written by SaveStatus, so renaming
            /// one moves where its value is stored.
            /// </summary>
            public enum WindowType
            {
                IsGlobalTab = 0,
                None = 1
            }
        }
    }
}
