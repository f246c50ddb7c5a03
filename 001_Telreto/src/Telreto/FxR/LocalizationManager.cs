/*
 * Scene-resident singleton that picks the game's locale and answers locale-dependent settings.
 * Instance finds the object named LocalizationManager in the scene and runs Init, which reads the
 * locale code from a JSON config asset into localeType. Every getter passes that localeType to a
 * serialized LocaleString or LocaleBool table, so the returned path or feature flag depends on the
 * configured locale. Start runs Init as well, for the case where Instance was never read.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Telreto.FxR
{
    public class LocalizationManager : MonoBehaviour
    {
        protected static string lookupName = "LocalizationManager";
        /// <summary>
        /// Set after the first successful lookup, so later Instance calls skip GameObject.Find and
        /// return the cached instance.
        /// </summary>
        static bool didFindBefore = false;

        // data
        [SerializeField] TextAsset configFile = null;
        /// <summary>
        /// Inspector value, replaced by the config's locale once Init runs; getters called before
        /// that use the inspector value.
        /// </summary>
        [SerializeField] Telreto.FxR.Locale.LocaleType localeType;
        [SerializeField] LocaleString localeFontPath = new LocaleString();
        [SerializeField] LocaleString localeTextPath = new LocaleString();
        [SerializeField] LocaleString localeDataPath = new LocaleString();
        [SerializeField] LocaleString localeSoundPath = new LocaleString();
        /// <summary>
        /// Per-locale string handed back by GetNPCRank for the current locale.
        /// </summary>
        [SerializeField] LocaleString npcRank = new LocaleString();

        [SerializeField] LocaleBool useKakaoLocale = new LocaleBool();
        [SerializeField] LocaleBool useShutdownCheck = new LocaleBool();
        [SerializeField] LocaleBool defaultGlobalRankingFocus = new LocaleBool();
        [SerializeField] LocaleBool useRankingInvite = new LocaleBool();
        [SerializeField] LocaleBool checkMessageBlocked = new LocaleBool();
        [SerializeField] LocaleBool useParty = new LocaleBool();
        [SerializeField] LocaleBool checkShopAge = new LocaleBool();
        [SerializeField] LocaleBool useFoxSdk = new LocaleBool();
        [SerializeField] LocaleBool useOptionLineEffect = new LocaleBool();
        [SerializeField] LocaleBool useBoast = new LocaleBool();
        [SerializeField] LocaleBool useRubyShop = new LocaleBool();
        [SerializeField] LocaleBool useShopTerm = new LocaleBool();
        [SerializeField] LocaleBool useAdventureLevel = new LocaleBool();
        [SerializeField] LocaleBool usePremiunGotcha = new LocaleBool();


        //----------------------------------------
        // Property
        //----------------------------------------

        static private LocalizationManager instance;
        static public LocalizationManager Instance
        {
            get
            {
                // The lookup runs only while no instance is cached and no earlier find has
                // succeeded.
                if (instance == null && !didFindBefore)
                {
                    GameObject foundGameObject = GameObject.Find(lookupName);
                    if (foundGameObject != null)
                    {
                        instance = foundGameObject.GetComponent<LocalizationManager>();
                        instance.Init();
                    }
                    else
                    {
                        // When the object is not found, null is returned without setting
                        // didFindBefore, so the next access searches again.
                        return null;
                    }

                    if (instance == null)
                    {
                        Debug.Log("Couldn't find GameObject: " + lookupName);
                    }
                    didFindBefore = true;
                    return instance;
                }
                else
                {
                    return instance;
                }
            }
        }


        private bool _isInited = false;

        public Locale.LocaleType LocaleType
        {
            get { return localeType; }
        }

        private void Init()
        {
            if (_isInited == false)
            {
                // The config must be JSON with a string locale entry naming a LocaleType member;
                // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown
                // name.
                var file = configFile.text;
                var conf = MiniJSON.jsonDecode(file) as Hashtable;
                var localeCode = conf["locale"] as string;
                localeType = (Locale.LocaleType)System.Enum.Parse(typeof(Locale.LocaleType), localeCode);
                // Guard flag checked by both Instance and Start, so the config is parsed at most
                // once.
                _isInited = true;

                Debug.Log("LocalizationManager => localeCode (" + localeCode + ")");
            }
        }

        public bool IsLocaleType(Locale.LocaleType type)
        {
            return localeType == type;
        }

        //----------------------------------------
        // Life cycle
        //----------------------------------------

        private void Awake()
        {
            // Keeps the manager alive across scene loads, so the cached static instance stays
            // usable.
            DontDestroyOnLoad(this);
        }

        private void Start()
        {
            if (_isInited == false)
            {
                Init();
            }
        }


        //----------------------------------------
        // Methods
        //----------------------------------------

        public string GetFontPath()
        {
            // Each getter reads localeType at call time, so results change if Init runs between
            // calls.
            return localeFontPath.GetLocaleString(localeType);
        }

        public string GetTextPath()
        {
            return localeTextPath.GetLocaleString(localeType);
        }

        public string GetDataPath()
        {
            // Unlike the other getters, this one logs the locale on every call.
            Debug.Log("LocalizationManager => localeType (" + localeType.ToString() + ")");
            
            return localeDataPath.GetLocaleString(localeType);
        }

        public string GetSoundPath()
        {
            return localeSoundPath.GetLocaleString(localeType);
        }

        public bool UseKakaoLocale()
        {
            // Each flag getter returns the LocaleBool entry for the current locale.
            return useKakaoLocale.GetLocaleBool(localeType);
        }

        public string GetNPCRank()
        {
            return npcRank.GetLocaleString(localeType);
        }

        public bool UseShutdownCheck()
        {
            return useShutdownCheck.GetLocaleBool(localeType);
        }

        public bool GetDefaultGlobalRankingFocus()
        {
            return defaultGlobalRankingFocus.GetLocaleBool(localeType);
        }

        public bool UseRankingInvite()
        {
            return useRankingInvite.GetLocaleBool(localeType);
        }

        public bool CheckMessageBlocked()
        {
            return checkMessageBlocked.GetLocaleBool(localeType);
        }

        public bool UseParty()
        {
            return useParty.GetLocaleBool(localeType);
        }

        public bool CheckShopAge()
        {
            return checkShopAge.GetLocaleBool(localeType);
        }

        public bool UseFoxSdk()
        {
            return useFoxSdk.GetLocaleBool(localeType);
        }

        public bool UseOptionLineEffect()
        {
            return useOptionLineEffect.GetLocaleBool(localeType);
        }

        public bool UseBoast()
        {
            return useBoast.GetLocaleBool(localeType);
        }

        public bool UseRubyShop()
        {
            return useRubyShop.GetLocaleBool(localeType);
        }

        public bool UseShopTerm()
        {
            return useShopTerm.GetLocaleBool(localeType);
        }

        public bool UseAdventureLevel()
        {
            return useAdventureLevel.GetLocaleBool(localeType);
        }

        public bool UsePremiunGotcha()
        {
            return usePremiunGotcha.GetLocaleBool(localeType);
        }
    }
}
