/*
 * Keeps the local player's profile, currencies, scores, items and present-point counters in step
 * with two key-value caches. On Init it registers callbacks with the API cache and the Kakao
 * cache; each relevant change copies values into fields through RefreshLocalUser and then raises
 * UserDataChangedEvent. It also stores the user id, token and nickname in FxRPlayerPrefs under
 * keys built from the current server. Values under an older key format are moved once per instance
 * before those keys are first read. Nicknames are checked against an allowed-character set and
 * loaded word lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using Telreto.FxR.Locale;
using Telreto.FxR.Util;
using UnityEngine;

namespace Telreto.FxR
{
    public class UserDataStorage : StorageBase
    {
        public enum PrivacyType
        {
            Everyone,
            Self
        }

        public event Action UserDataChangedEvent;
        public event Action UserScoreChangedEvent; // 스코어가 변경 될 경우 호출

        //  이벤트 - 선물포인트 만을 위해
        public event Action PresentPointChangedEvent;
        public event Action UserPrivacyTypeChangedEvent;

        public bool IsLogined;    // 로그인 여부
        public bool isGuest;

        private string _nickName;
        private string _profileImageUrl;
        private string _hashedTalkUserid;
        private bool _messageBlocked;

        [SerializeField]
        private long _score;
        /// <summary>
        /// Holds the score before the last change. The Score setter updates it, and on the first
        /// refresh it is set equal to the loaded score so PrevScore does not start at zero.
        /// </summary>
        private long _prvScore;
        private bool isFirst = true;
        [SerializeField]
        private long _maxScore;
        [SerializeField]
        private long _hellScore;
        [SerializeField]
        private long _hellPrevScore;
        private bool isHellFirst = true;
        [SerializeField]
        private long _hellMaxScore;
        private int _money;
        private int _cash;
        private int _freeCash;
        private int _premiumCash;
        private int _currentWorld;
        private int _gotchaTicket;
        private int _worldGoal;
        private int _present_point;
        private int _present_boast;
        private int _present_boast_max;
        private int _present_ranking;
        private int _present_ranking_max;
        /// <summary>
        /// Starts at 1 so the modulo in Present_point and the division in Receivable_Present have a
        /// divisor before the server sends target_present_point.
        /// </summary>
        private int _target_point = 1;
        private int _Typical_Slot;
        private PrivacyType privacy_type;

        public string UserId
        {
            get
            {
                return ApiManager.Instance.AuthData.Id;
            }
        }

        public string Nickname
        {
            get
            {
                return _nickName;
            }
        }

        public string ProfileImageUrl
        {
            get
            {
                return _profileImageUrl;
            }
        }

        public string HashedTalkUserId
        {
            get
            {
                return _hashedTalkUserid;
            }
        }

        public bool MessageBlocked
        {
            get
            {
                return _messageBlocked;
            }
        }

        /// <summary>
        /// Setting the score keeps the old value as PrevScore and raises UserScoreChangedEvent.
        /// RefreshLocalUser writes the field directly, so server updates raise no score event.
        /// </summary>
        public long Score
        {
            get
            {
                return _score;
            }
            set
            {
                _prvScore = _score;
                _score = value;

                if (UserScoreChangedEvent != null)
                    UserScoreChangedEvent();
            }
        }

        public long PrevScore
        {
            get
            {
                return _prvScore;
            }
        }

        public long MaxScore
        {
            get
            {
                return _maxScore;
            }
        }

        /// <summary>
        /// Follows the same pattern as Score for the hell score and shares UserScoreChangedEvent
        /// with it.
        /// </summary>
        public long HellScore
        {
            get
            {
                return _hellScore;
            }
            set
            {
                _hellPrevScore = _hellScore;
                _hellScore = value;

                if (UserScoreChangedEvent != null)
                    UserScoreChangedEvent();
            }
        }

        public long HellPrevScore
        {
            get
            {
                return _hellPrevScore;
            }
        }

        public long HellMaxScore
        {
            get
            {
                return _hellMaxScore;
            }
        }

        public int Money
        {
            get
            {
                return _money;
            }
        }

        public int Cash
        {
            get
            {
                return _cash;
            }
        }

        public int FreeCash
        {
            get
            {
                return _freeCash;
            }
        }

        public int PremiumCash
        {
            get
            {
                return _premiumCash;
            }
        }

        public int CurrentWorld
        {
            get
            {
                return _currentWorld;
            }
        }

        public int GotchaTicket
        {
            get
            {
                return _gotchaTicket;
            }
        }

        public int WorldGoal
        {
            get
            {
                return _worldGoal;
            }
        }

        /// <summary>
        /// 획득 포인트 (잔여 획득 포인트 기준)
        /// 수신 포인트와 구분 위해 퍼센트 연산
        /// </summary>
        public int Present_point
        {
            // Example: with 25 collected points and a target of 10 this returns 5, while
            // Receivable_Present returns 2.
            get
            {
                return this._present_point % this._target_point;
            }
        }

        // All Collecting Point
        public int AllPresent_point
        {
            get
            {
                return this._present_point;
            }
        }

        // 수락함 참여 횟수
        public int PrsentBoast
        {
            get
            {
                return this._present_boast;
            }
        }

        // 최대 수락함 참여 횟수
        public int PresentBoastMax
        {
            get
            {
                return this._present_boast_max;
            }
        }

        // 수락함 랭킹
        public int PresentRanking
        {
            get
            {
                return this._present_ranking;
            }
        }

        // 수락함 랭킹 최대 순위
        public int PresentRankingMax
        {
            get
            {
                return this._present_ranking_max;
            }
        }

        /// <summary>
        /// 획득 포인트 목표치
        /// </summary>
        public int Target_point
        {
            get
            {
                return this._target_point;
            }
        }

        public int Typical_Slot
        {
            get
            {
                return this._Typical_Slot;
            }
            set
            {
                this._Typical_Slot = value;
            }
        }

        /// <summary>
        /// 획득 포인트 (단순 구텐 갯수)
        /// </summary>
		public int Receivable_Present
        {
            get
            {
                // Integer division counts how many whole targets the collected points cover, e.g.
                // 25 / 10 = 2.
                return this._present_point / this._target_point;
            }
        }

        public PrivacyType Privacy_type
        {
            get
            {
                return privacy_type;
            }
            set
            {
                privacy_type = value;
            }
        }

        /// <summary>
        /// True only when both the id key and the token key for the current server exist, checked
        /// after the once-only migration from the older key names.
        /// </summary>
        public bool HasToken
        {
            get
            {
                MigrationCachedUserData();
                return (FxRPlayerPrefs.HasKey(this.UserGamerToken()) && FxRPlayerPrefs.HasKey(this.UserGamerCode()));
            }
        }

        /// <summary>
        /// Fails when a stored id yields no user id from StringUtil.GetUserID, or when a stored
        /// token cannot be decrypted. Missing keys count as decryptable, so with nothing stored
        /// this returns true.
        /// </summary>
        public bool IsTokenDecryptable
        {
            get
            {
                MigrationCachedUserData();

                if (FxRPlayerPrefs.HasKey(this.UserGamerCode()))
                {
                    string ciphedUserID = FxRPlayerPrefs.GetString(this.UserGamerCode());
                    if (string.IsNullOrEmpty(StringUtil.GetUserID(ciphedUserID)))
                        return false;
                }

                if (FxRPlayerPrefs.HasKey(this.UserGamerToken()) && false == FxRPlayerPrefs.IsDecryptable(this.UserGamerToken()))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Returns the stored id for the current server, or the string "0" when none is saved.
        /// </summary>
        public string CachedUserID
        {
            get
            {
                MigrationCachedUserData();

                if (FxRPlayerPrefs.HasKey(this.UserGamerCode()))
                    return FxRPlayerPrefs.GetString(this.UserGamerCode());

                return "0";
            }
        }

        public bool HasMigrationCode
        {
            get
            {
                return FxRPlayerPrefs.HasKey("MigrationCode");
            }
        }

        /// <summary>
        /// Both migration values use fixed keys that do not depend on the server, and both are
        /// always read and written with the flag set.
        /// </summary>
        public string CachedMigrationCode
        {
            get
            {
                return FxRPlayerPrefs.GetString("MigrationCode", true);
            }
            set
            {
                FxRPlayerPrefs.SetString("MigrationCode", value, true);
            }
        }

        public bool HasMigrationExpiryDate
        {
            get
            {
                return FxRPlayerPrefs.HasKey("MigrationExpiryDate");
            }
        }

        public string CachedMigrationExpiryDate
        {
            get
            {
                return FxRPlayerPrefs.GetString("MigrationExpiryDate", true);
            }
            set
            {
                FxRPlayerPrefs.SetString("MigrationExpiryDate", value, true);
            }
        }

        public bool IsValidMigrationCode()
        {
            if (this.HasMigrationCode && this.HasMigrationExpiryDate)
            {
                double expiryDate = System.Convert.ToDouble(ModelManager.Instance.UserDataStorage.CachedMigrationExpiryDate);

                if (TimeUtil.UnixTimeNow() < expiryDate)
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Parses a review entry from the API cache; a missing key leaves its field at the default
        /// (null, None or 0).
        /// </summary>
        public class ReviewInfo
        {
            public string url;
            public AwardTypeEnum awardType;
            public int amount;
            public int progress;

            public ReviewInfo(Hashtable reviewCache)
            {
                if (reviewCache != null)
                {
                    if (reviewCache.ContainsKey("url"))
                        url = reviewCache["url"] as string;

                    if (reviewCache.ContainsKey("type"))
                        awardType = EnumParser.Parse<AwardTypeEnum>(reviewCache["type"] as string, AwardTypeEnum.None);

                    // The value must be a boxed double, as the cache holds numbers that way,
                    // because unboxing it straight to int would throw. The double-to-int cast
                    // truncates, so 3.7 gives 3.
                    if (reviewCache.ContainsKey("amount"))
                        amount = (int)(double)reviewCache["amount"];

                    if (reviewCache.ContainsKey("progress"))
                        progress = (int)(double)reviewCache["progress"];
                }
            }
        }

        private ReviewInfo _reviewInfo;

        public ReviewInfo UserReviewInfo
        {
            get
            {
                return _reviewInfo;
            }
        }

        public bool IsReviewed;

        /// <summary>
        /// Picks the sprite name for the crystal icon; only the ja_JP locale picks a
        /// platform-specific name on Android or iPhone.
        /// </summary>
        public string CrystalType
        {
            get
            {
                if (LocalizationManager.Instance.IsLocaleType(LocaleType.ja_JP) == true)
                {
                    if (Application.platform == RuntimePlatform.Android)
                        return "common_crystal_Android";
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                        return "common_crystal_IPhone";
                    return "common_crystal";
                }
                else
                {
                    return "common_crystal";
                }
            }
        }

        // 황금오락기 공통티켓.
        public string TicketTypeSpriteName
        {
            get
            {
                return "common_gotcha_ticket";
            }
        }

        private List<string> invalidWords;

        /// <summary>
        /// Each loaded entry is a text block that IsValidNickname splits into lines at check time.
        /// Calling this again replaces the previous list.
        /// </summary>
        public void LoadNicknameValidation()
        {
            if (invalidWords != null)
                invalidWords.Clear();

            invalidWords = ResourceManager.Instance.LoadContentsTextResource(new List<string> { "nickname_prohibitions", "slang_words" });
        }

        /// <summary>
        /// Accepts a UTF-16 code unit only if it falls in one of the listed ranges or single
        /// values. These include printable ASCII without the space, hiragana, katakana, CJK
        /// ideographs and full- and half-width forms. A character outside the Basic Multilingual
        /// Plane arrives as two surrogate units, which match no range and are rejected.
        /// </summary>
        public bool IsValidChar(ushort code)
        {
            if (0x0021 <= code && code <= 0x007E)
        		return true;

        	if (0x3001 <= code && code <= 0x301C)
        		return true;

            if (0x3041 <= code && code <= 0x3094)
				return true;

            if (0x30A1 <= code && code <= 0x30F6)
                return true;

            // 中文汉字
            if (0x4E00 <= code && code <= 0x4FFF)
                return true;
            if (0x5000 <= code && code <= 0x5FFF)
                return true;
            if (0x6000 <= code && code <= 0x6FFF)
                return true;
            if (0x7000 <= code && code <= 0x7FFF)
                return true;
            if (0x8000 <= code && code <= 0x8FFF)
                return true;
            if (0x9000 <= code && code <= 0x9FA5)
                return true;

            // 日本漢字  
            if (0xF900 <= code && code <= 0xFA2D)
                return true;

        	if (0xFE54 <= code && code <= 0xFE66)
        		return true;

         	if (0xFF01 <= code && code <= 0xFF5E)
        		return true;

        	if (0xFF61 <= code && code <= 0xFF9F)
        		return true;

            if (0x2190 <= code && code <= 0x2193)
                return true;

            if (0x25CE <= code && code <= 0x25CF)
                return true;

            if (0x25C6 <= code && code <= 0x25C7)
                return true;

            if (0x25A0 <= code && code <= 0x25A1)
                return true;

            if (0x25B2 <= code && code <= 0x25B3)
                return true;

            if (0x25BC <= code && code <= 0x25BD)
                return true;

            if (0x2605 <= code && code <= 0x2606)
                return true;

            if (0x25C7 <= code && code <= 0x25C7)
                return true;

            if (0x25C6 <= code && code <= 0x25C7)
                return true;

            if (0x25C6 <= code && code <= 0x25C7)
                return true;

            if (code == 0x2015)
                return true;

            if (code == 0x203B)
                return true;

            if (code == 0x266A)
                return true;

            if (code == 0x25CB)
                return true;

            if (0x2010 <= code && code <= 0x2015)
                return true;

            if (code == 0x30FC)
                return true;

            if (code == 0xFE63)
                return true;

            if (code == 0xFE70)
                return true;


            return false;
 	    }

        /// <summary>
        /// Collects every rejected character, repeats included, joined by ", ". For example, "x€y€"
        /// gives "€, €" and a true result.
        /// </summary>
        bool TryGetInValidCharNickname(out string invalidChars, string nickname)
        {
            bool result = false;
            invalidChars = string.Empty;
            for (int i = 0; i < nickname.Length; i++)
            {
                if (IsValidChar(nickname[i]) == false)
                {
                    result = true;
                    if (false == string.IsNullOrEmpty(invalidChars))
                        invalidChars += ", ";
                    invalidChars += nickname[i];
                }
            }
            
            return result;
        }

        /// <summary>
        /// Checks run in order and the first failure sets the message: empty, more than 8 UTF-16
        /// units, a disallowed character, then any listed word found as a substring. On success
        /// errorMessage is the empty string.
        /// </summary>
        public bool IsValidNickname(string nickname, out string errorMessage)
        {
			if (string.IsNullOrEmpty(nickname))
            {
				errorMessage = TextManager.Instance["Login.NicknameFailed.Contents"];
				return false;
			}

            // Length counts UTF-16 code units, so a surrogate pair would take two of the eight,
            // though the character check rejects such pairs anyway.
            if (nickname.Length > 8)
            {
                errorMessage = TextManager.Instance["Login.NicknameFailed.Contents"];
                return false;
            }

		    string invalidChars;
		    if (TryGetInValidCharNickname(out invalidChars, nickname))
            {
			    errorMessage = TextManager.Instance ["Login.NicknameInvalidChar.Contents"];
			    errorMessage += "\n";
			    errorMessage += "(" + invalidChars + ")";
			    return false;
		    }

            // Word lists apply only after LoadNicknameValidation has run; before that only the
            // length and character rules are checked.
            if (invalidWords != null)
            {
                foreach (string invalidWord in invalidWords)
                {
                    // Each entry holds one word per line, split on any of the three line-ending
                    // styles. Blank lines are skipped because Contains with an empty string
                    // matches every nickname.
                    string[] valids = Regex.Split(invalidWord, "\r\n|\r|\n");
                    foreach (string invalid in valids)
                    {
                        if (string.IsNullOrEmpty(invalid))
                            continue;

                        // Contains is an ordinal, case-sensitive substring test, so a listed word
                        // anywhere in the nickname rejects it and is shown in the message.
                        if (nickname.Contains(invalid))
                        {
                            errorMessage = TextManager.Instance["Login.NicknameInvalidChar.Contents"];
                            errorMessage += "\n";
                            errorMessage += "(" + invalid + ")";
                            return false;
                        }
                    }
                }
            }
            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Set on the first migration call, so the old-key check runs once per instance even if the
        /// server, and with it the key names, changes later.
        /// </summary>
        private bool didMigration = false;

        private void MigrationCachedUserData()
        {
            if (this.didMigration)
                return;

            this.didMigration = true;

            string oldCode = this.UserGamerCodeOld();
            string newCode = this.UserGamerCode();
            
            // An old value is copied only while the new key is still absent, so a value already
            // under the new name is never overwritten. The id is read with the flag and written
            // without it.
            if (false == FxRPlayerPrefs.HasKey(newCode) && FxRPlayerPrefs.HasKey(oldCode))
            {
                string decodedCode = FxRPlayerPrefs.GetString(oldCode, true);
                FxRPlayerPrefs.SetString(newCode, decodedCode);
            }

            string oldToken = UserGamerTokenOld();
            string newToken = UserGamerToken();

            if (false == FxRPlayerPrefs.HasKey(newToken) && FxRPlayerPrefs.HasKey(oldToken))
            {
                string encryptedToken = FxRPlayerPrefs.GetString(oldToken);
                string decodedToken = FxRPlayerPrefs.GetString(oldToken, true);

                // When reading with and without the flag gives the same string, the raw value is
                // copied as is. Otherwise the flagged read is written back with the flag set,
                // matching how LoadAccessInfo reads the token.
                if (encryptedToken == decodedToken)
                    FxRPlayerPrefs.SetString(newToken, encryptedToken);
                else
                    FxRPlayerPrefs.SetString(newToken, decodedToken, true);           
            }
        }
        
        /// <summary>
        /// Word lists are loaded first so nickname checks are ready. Then three callbacks are
        /// registered: one for Kakao profile keys, one for the API login keys handled by
        /// OnUserIdDataUpdate, and one for API game-state keys that rerun RefreshLocalUser.
        /// </summary>
        public override void Init()
        {
            base.Init();
            LoadNicknameValidation();
            
            MemoryKeyValueCache kakaoCache = KakaoManager.Instance.Cache;
            kakaoCache.Register(OnKakaoDataChanged, "user_id", "nickname", "profile_image_url", "hashed_talk_user_id", "message_blocked");


            MemoryKeyValueCache apiCache = ApiManager.Instance.Cache;
            apiCache.Register(OnUserIdDataUpdate, "user_id", "token", "nickname", "social_code");
            apiCache.Register(OnApiDataChanged, "message_allow", "money", "cash", "items", "gotcha_ticket", "max_score", "score", "hell_max_score", "hell_score", "world", "review", "present_point", "target_present_point", "privacy_type", "represent_slot_num");

            UnityEngine.Debug.Log("UserDataStorage => Init)");
        }

        /// <summary>
        /// Unregisters all three callbacks; the null checks let this run even when a manager or its
        /// cache is absent.
        /// </summary>
        public void OnDestroy()
        {
            KakaoManager kakaoManager = KakaoManager.Instance;
            if (kakaoManager != null && kakaoManager.Cache != null)
                kakaoManager.Cache.Unregister(OnKakaoDataChanged);

            ApiManager apiManager = ApiManager.Instance;
            if (apiManager != null && apiManager.Cache != null)
            {
                apiManager.Cache.Unregister(OnApiDataChanged);
                apiManager.Cache.Unregister(OnUserIdDataUpdate);
            }
        }

        /// <summary>
        /// Restores the id and token into AuthData only when both are stored for the current
        /// server, so a lone id or token is ignored. The saved nickname is loaded independently of
        /// them.
        /// </summary>
        public void LoadAccessInfo()
        {
            MigrationCachedUserData();

            if (FxRPlayerPrefs.HasKey(this.UserGamerCode()) && FxRPlayerPrefs.HasKey(this.UserGamerToken()))
            {
                ApiManager.Instance.AuthData.Id = FxRPlayerPrefs.GetString(this.UserGamerCode());
                ApiManager.Instance.AuthData.Token = FxRPlayerPrefs.GetString(this.UserGamerToken(), true);
            }

            if (FxRPlayerPrefs.HasKey("UserNickname"))
            {
                _nickName = FxRPlayerPrefs.GetString("UserNickname");
            }
        }

        /// <summary>
        /// Ignores empty and unchanged names, so the stored value and the plugin call change only
        /// on an actual rename.
        /// </summary>
        public void RefreshNickname(string nickname)
        {
            if (!string.IsNullOrEmpty(nickname) && this._nickName != nickname)
            {
                _nickName = nickname;
                FxRPlayerPrefs.SetString("UserNickname", _nickName);
                PluginManager.SendFoxLtvRefreshNickname(_nickName);
            }
        }

        void OnUserIdDataUpdate(Hashtable prev, Hashtable changed)
        {
            // Under the Kakao locale this returns at once unless the Apple QA check passes, so
            // there the id, token and nickname are not taken from the API cache.
            if (LocalizationManager.Instance.UseKakaoLocale() && false == CommonUtil.IsAppleQa())
                return;


            if (changed.ContainsKey("user_id"))
            {
                ApiManager.Instance.AuthData.Id = changed["user_id"] as string;

                // The id is stored without the flag and the token with it, matching how
                // LoadAccessInfo reads them back.
                FxRPlayerPrefs.SetString(this.UserGamerCode(), ApiManager.Instance.AuthData.Id);
            }

            if (changed.ContainsKey("token"))
            {
                ApiManager.Instance.AuthData.Token = changed["token"] as string;

                FxRPlayerPrefs.SetString(this.UserGamerToken(), ApiManager.Instance.AuthData.Token, true);
            }

            if (changed.ContainsKey("nickname"))
            {
                RefreshNickname(changed["nickname"] as string);

                // Writes whatever _nickName holds, even when RefreshNickname ignored an empty or
                // unchanged value.
                FxRPlayerPrefs.SetString("UserNickname", _nickName);
            }

            if (changed.ContainsKey("social_code"))
                socialCode = changed["social_code"] as string;
        }

        /// <summary>
        /// Ignores which keys changed and rereads every field from the API cache before raising
        /// UserDataChangedEvent.
        /// </summary>
        void OnApiDataChanged(Hashtable prev, Hashtable changed)
        {
            RefreshLocalUser();
            OnUserDataChangedEvent();
        }

        /// <summary>
        /// Reads the whole Kakao cache, not only the changed keys. message_blocked must hold a
        /// boxed bool or the cast throws, and the nickname set here is not saved to FxRPlayerPrefs.
        /// </summary>
        void OnKakaoDataChanged(Hashtable previous, Hashtable changed)
        {
            MemoryKeyValueCache cache = KakaoManager.Instance.Cache;

            _profileImageUrl = cache["profile_image_url"] as string;
            _hashedTalkUserid = cache["hashed_talk_user_id"] as string;
            _messageBlocked = (bool)cache["message_blocked"];

            _nickName = cache["nickname"] as string;
            ApiManager.Instance.AuthData.Id = cache["user_id"] as string;

            RefreshLocalUser();
            OnUserDataChangedEvent();
        }

        /// <summary>
        /// Copies each value only when its key is present, so fields keep their earlier values when
        /// a key is absent. Numbers arrive as boxed doubles and are truncated to int or long.
        /// </summary>
        void RefreshLocalUser()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            if (cache.ContainsKey("money"))
            {
                _money = (int)(double)cache["money"];
            }

            if (cache.ContainsKey("free_cash"))
            {
                _freeCash = (int)(double)cache["free_cash"];
            }

            if (cache.ContainsKey("premium_cash"))
            {
                _premiumCash = (int)(double)cache["premium_cash"];
            }

            if (cache.ContainsKey("cash"))
            {
                _cash = (int)(double)cache["cash"];
            }

            if (cache.ContainsKey("gotcha_ticket"))
            {
                _gotchaTicket = (int)(double)cache["gotcha_ticket"];
            }

            if (cache.ContainsKey("items"))
            {
                // The item dictionary is cleared whenever the items key exists, so a null or
                // non-Hashtable value leaves it empty.
                itemDictionary.Clear();
                Hashtable storeByType = cache["items"] as Hashtable;
                if (storeByType != null)
                {
                    foreach (DictionaryEntry item in storeByType)
                    {
                        itemDictionary.Add(item.Key as string, (int)(double)item.Value);
                    }
                }
            }

            // Score and max score are updated only when both keys are present.
            if (cache.ContainsKey("score") && cache.ContainsKey("max_score"))
            {
                _score = (long)(double)cache["score"];
                // On the first load PrevScore is made equal to Score, so no change shows at first.
                // Later refreshes leave _prvScore alone, so only the Score setter moves it.
                if (isFirst)
                {
                    _prvScore = _score;
                    isFirst = false;
                }
                _maxScore = (long)(double)cache["max_score"];
            }

            if (cache.ContainsKey("hell_score") && cache.ContainsKey("hell_max_score"))
            {
                _hellScore = (long)(double)cache["hell_score"];
                _hellMaxScore = (long)(double)cache["hell_max_score"];
                if (isHellFirst)
                {
                    _hellPrevScore = _hellScore;
                    isHellFirst = false;
                }
            }

            if (cache.ContainsKey("world"))
            {
                Hashtable world = cache["world"] as Hashtable;
                if (world != null)
                {
                    // When world is a Hashtable, current must be present and numeric. goal is
                    // optional and keeps its old value when missing.
                    _currentWorld = (int)(double)world["current"];
                    if (world["goal"] != null)
                    {
                        _worldGoal = (int)(double)world["goal"];
                    }
                }
            }

            // A Hashtable here replaces ReviewInfo and clears IsReviewed. Any other value, such as
            // null, sets IsReviewed and keeps the previous ReviewInfo.
            if (cache.ContainsKey("review"))
            {
                Hashtable reviewCache = cache["review"] as Hashtable;
                if (reviewCache != null)
                {
                    _reviewInfo = new ReviewInfo(reviewCache);
                    IsReviewed = false;
                }
                else
                {
                    IsReviewed = true;
                }
            }
            // 선물함
            if (cache.ContainsKey("present_boast"))
            {
                _present_boast = (int)(double)cache["present_boast"];
            }

            if (cache.ContainsKey("present_boast_max"))
            {
                _present_boast_max = (int)(double)cache["present_boast_max"];
            }

            if (cache.ContainsKey("present_ranking"))
            {
                _present_ranking = (int)(double)cache["present_ranking"];
            }

            if (cache.ContainsKey("present_ranking_max"))
            {
                _present_ranking_max = (int)(double)cache["present_ranking_max"];
            }

            if (cache.ContainsKey("present_point"))
            {
                _present_point = (int)(double)cache["present_point"];
                
                // This event is raised before target_present_point is read below. When both keys
                // arrive together, a handler reading Present_point sees the new total against the
                // previous target.
                if (PresentPointChangedEvent != null)
                    PresentPointChangedEvent();
            }

            if (cache.ContainsKey("target_present_point"))
            {
                _target_point = (int)(double)cache["target_present_point"];
            }
            

            if (cache.ContainsKey("privacy_type"))
            {
                // A missing or unrecognised string falls back to Self. The event fires whenever
                // the key is present, whether or not the value changed.
                privacy_type = EnumParser.Parse<PrivacyType>(cache["privacy_type"] as string, PrivacyType.Self);

                if (UserPrivacyTypeChangedEvent != null)
                    UserPrivacyTypeChangedEvent();
            }

            if (cache.ContainsKey("represent_slot_num"))
            {
                _Typical_Slot = (int)(double)cache["represent_slot_num"];
            }
        }

        #region Item Action

        /// <summary>
        /// Holds item counts keyed by item type, rebuilt by RefreshLocalUser. The property hands
        /// out this live dictionary rather than a copy.
        /// </summary>
        readonly Dictionary<string, int> itemDictionary = new Dictionary<string, int>();
        string socialCode = string.Empty;
        public Dictionary<string, int> ItemDictionary { get { return itemDictionary; }}

        public string SocialCode { get { return socialCode; } }
        #endregion

        #region OnOff

        protected virtual void OnUserDataChangedEvent()
        {
            if (UserDataChangedEvent != null)
                UserDataChangedEvent();
        }
        #endregion

        #region LocalCode

        /// <summary>
        /// Key names embed the server value from the API cache, or DefaultServerUrl when that value
        /// is missing or empty, so each server keeps its own saved credentials. The Old variants
        /// use spaces instead of underscores and are only read by the migration.
        /// </summary>
        string UserGamerCodeOld()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string server = cache["server"] as string;
            if (server != null && server != string.Empty)
            {
                return "UserGamerCode for " + server;
            }

            return "UserGamerCode for " + ApiManager.Instance.DefaultServerUrl;
        }

        string UserGamerCode()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string server = cache["server"] as string;
            if (server != null && server != string.Empty)
            {
                return "UserGamerCode_for_" + server;
            }

            return "UserGamerCode_for_" + ApiManager.Instance.DefaultServerUrl;
        }

        string UserGamerTokenOld()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string server = cache["server"] as string;
            if (server != null && server != string.Empty)
            {
                return "UserGamerToken for " + server;
            }

            return "UserGamerToken for " + ApiManager.Instance.DefaultServerUrl;
        }
        
        string UserGamerToken()
        {
            MemoryKeyValueCache cache = ApiManager.Instance.Cache;
            string server = cache["server"] as string;
            if (server != null && server != string.Empty)
            {
                return "UserGamerToken_for_" + server;
            }

            return "UserGamerToken_for_" + ApiManager.Instance.DefaultServerUrl;
        }
        #endregion
    }
}
