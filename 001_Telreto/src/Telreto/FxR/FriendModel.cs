/*
 * Models one entry in the friend list by joining two data halves. A FriendSocialPlatform subclass
 * holds identity: name, profile image, platform ids, and NPC and recommend flags. A FriendApi
 * holds game-server values: scores, league and hell grades, and the AP timer. Each subclass
 * constructor maps one hashtable shape, or a rank string for the in-app NPC, into the shared
 * identity fields. FriendModel exposes both halves through proxy properties so callers read one
 * object, NotifyChanged lets listeners refresh after a change, and IsValid accounts for a missing
 * FriendApi.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Telreto.FxR
{
    /// <summary>
    /// Proxies that dereference FriendApi or FriendSocialPlatform throw NullReferenceException when
    /// that half is unset. Only MessageBlocked and IsValid test FriendApi for null, and only
    /// IsValid tests FriendSocialPlatform.
    /// </summary>
    [Serializable]
    public class FriendModel : ModelBase
    {
        public bool IsInvited;
        public FriendApi FriendApi;
        public FriendSocialPlatform FriendSocialPlatform;

        public event System.Action FriendModelChanged;

        /// <summary>
        /// Serialized party slot for this friend; LeaderSkinName reads the skin of the actor placed
        /// in it.
        /// </summary>
        [SerializeField] SlotModel slot = null;
        public SlotModel Slot
        {
            get { return slot; }
            set { slot = value; }
        }

        public string UserId
        {
            get
            {
                return this.FriendSocialPlatform.UserId;
            }
        }

        public string UserIdForKakao
        {
            get
            {
                return this.FriendSocialPlatform.UserIdForKakao;
            }
        }

        public string Name
        {
            get
            {
                // A non-empty FriendNickname wins; otherwise the platform Nickname is returned,
                // even if that is also null or empty.
                return !string.IsNullOrEmpty(FriendNickname) ?
                    FriendNickname : Nickname;
            }
        }

        public string Nickname
        {
            get
            {
                return this.FriendSocialPlatform.Nickname;
            }
        }

        public string ProfileImageUrl
        {
            get
            {
                return this.FriendSocialPlatform.ProfileImageUrl;
            }
        }

        public string FriendNickname
        {
            get
            {
                return this.FriendSocialPlatform.FriendNickname;
            }
        }

        public bool MessageBlocked
        {
            get
            {
                // Blocked if either side says so; a missing FriendApi counts as not blocked on the
                // server side.
                return this.FriendSocialPlatform.MessageBlocked
                    || ( this.FriendApi != null && this.FriendApi.MessageBlocked );
            }
        }

        public long Score
        {
            get
            {
                return this.FriendApi.Score;
            }
        }

        public long lastScore
        {
            get
            {
                return this.FriendApi.LastScore;
            }
        }

        public long HellScore
        {
            get
            {
                return this.FriendApi.HellScore;
            }
        }

        public long HellLastScore
        {
            get
            {
                return this.FriendApi.HellLastScore;
            }
        }

        /// <summary>
        /// Writes through to FriendApi, so ApSendable becomes true once this is set to zero or
        /// below.
        /// </summary>
        public double ApSentTimer
        {
            get
            {
                return this.FriendApi.ApSentTimer;
            }
            set
            {
                this.FriendApi.ApSentTimer = value;
            }
        }

        public bool ApSendable
        {
            get
            {
                return this.FriendApi.ApSendable;
            }
        }

        public bool IsAppFriend
        {
            get
            {
                return this.FriendSocialPlatform.IsAppFriend;
            }
        }

        public bool IsRecommendFriend
        {
            get
            {
                return this.FriendSocialPlatform.IsRecommendFriend;
            }
        }

        public double PresentPoint
        {
            get
            {
                return this.FriendSocialPlatform.PresentPoint;
            }
        }

        /// <summary>
        /// The setter writes into the shared platform object, changing the value that
        /// PresentPointTimeReceivable checks.
        /// </summary>
        public double PresentPointTime
        {
            get
            {
                return this.FriendSocialPlatform.PresentPointTime;
            }
            set
            {
                this.FriendSocialPlatform.PresentPointTime = value;
            }
        }

        public bool PresentPointTimeReceivable
        {
            get
            {
                // Only NPCs can receive, and only when the time is exactly 0. FriendInAppNpc
                // starts at 999999, so it stays false until something sets the time to 0.
                return this.IsNpc && PresentPointTime == 0;
            }
        }

        public bool IsValid
        {
            get
            {
                // Non-app friends such as RecommandFriend need only the platform half. App friends
                // also need a FriendApi before their scores and grades can be read.
                return this.FriendSocialPlatform != null && ( !this.IsAppFriend || this.FriendApi != null );
            }
        }

        public GlobalRankingStorage.LeagueMainGrade FriendGrade
        {
            get
            {
                return this.FriendApi.LeagueMainGrade;
            }
        }

        public GlobalRankingStorage.LeagueSubgrade FriendSubgrade
        {
            get
            {
                return this.FriendApi.LeagueSubgrade;
            }
        }

        public GlobalRankingStorage.LeagueMainGrade FriendHellGrade
        {
            get
            {
                return this.FriendApi.HellMainGrade;
            }
        }

        public GlobalRankingStorage.LeagueSubgrade FriendHellSubgrade
        {
            get
            {
                return this.FriendApi.HellSubGrade;
            }
        }

        public string LeaderSkinName
        {
            get
            {
                // Null when there is no slot or the slot holds no actor.
                if ( this.slot != null && this.slot.ActorModel != null)
                {
                    return this.slot.ActorModel.skinName;
                }
                return null;
            }
        }

        public void NotifyChanged()
        {
            // Raised only when someone has subscribed; the null check keeps an empty invocation
            // list from throwing.
            if (this.FriendModelChanged != null)
            {
                this.FriendModelChanged();
            }
        }

        bool checkBoast = false;
        public bool CheckBoast
        {
            get { return checkBoast; }
            set { checkBoast = value; }
        }

        public bool IsNpc
        {
            get
            {
                return this.FriendSocialPlatform.IsNpc;
            }
        }

        public bool NpcGetPoint
        {
            get
            {
                // Only FriendNpc and FriendInAppNpc carry NpcGetPoint. Because the match is on the
                // exact GetType, a subclass of either falls to the false branch, as does any other
                // platform type.
                if( this.FriendSocialPlatform.IsNpc )
                {
                    if (this.FriendSocialPlatform.GetType() == typeof( FriendNpc ) )
                    {
                        FriendNpc friendNpc = this.FriendSocialPlatform as FriendNpc;
                        return friendNpc.NpcGetPoint;
                    } else if (this.FriendSocialPlatform.GetType() == typeof( FriendInAppNpc ) )
                    {
                        FriendInAppNpc friendNpc = this.FriendSocialPlatform as FriendInAppNpc;
                        return friendNpc.NpcGetPoint;
                    } else
                    {
                        return false;
                    }
                } else
                {
                    return false;
                }
            }
            set
            {
                // Unlike the getter, the setter does not check IsNpc; for any type other than the
                // two NPC classes the assignment is silently dropped.
                if (this.FriendSocialPlatform.GetType() == typeof( FriendNpc ) )
                {
                    FriendNpc friendNpc = this.FriendSocialPlatform as FriendNpc;
                    friendNpc.NpcGetPoint = value;
                } else if (this.FriendSocialPlatform.GetType() == typeof( FriendInAppNpc ) )
                {
                    FriendInAppNpc friendNpc = this.FriendSocialPlatform as FriendInAppNpc;
                    friendNpc.NpcGetPoint = value;
                }
            }
        }
    }

    /// <summary>
    /// Game-server half of a friend, filled by one of two constructors: one for a normal player
    /// record and one for a mercenary record.
    /// </summary>
    [Serializable]
    public class FriendApi
    {
        public string UserId;
        public bool MessageBlocked;

        /// <summary>
        /// Scores are serialized through their backing fields, while lastScore and the league and
        /// hell grades are private and not marked SerializeField.
        /// </summary>
        [SerializeField]
        private long _score;


        public long Score
        {
            get
            {
                return _score;
            }
            set
            {
                _score = value;
            }
        }

        public double ApSentTimer;

        public bool ApSendable
        {
            get
            {
                // Sending is allowed once the timer has run down to zero or below: 0 allows it,
                // 0.5 does not.
                return ApSentTimer <= 0;
            }
        }


        private long lastScore;
        public long LastScore
        {
            get
            {
                return lastScore;
            }
            set
            {
                lastScore = value;
            }
        }

        // INFO: 리그 시스템 정보
        private GlobalRankingStorage.LeagueSubgrade leagueSubgrade;
        public GlobalRankingStorage.LeagueSubgrade LeagueSubgrade
        {
            get
            {
                return leagueSubgrade;
            }
            set
            {
                leagueSubgrade = value;
            }
        }

        private GlobalRankingStorage.LeagueMainGrade leagueGrade;
        public GlobalRankingStorage.LeagueMainGrade LeagueMainGrade
        {
            get
            {
                return leagueGrade;
            }
            set
            {
                leagueGrade = value;
            }
        }

        // INFO: 지옥모드 정보
        [SerializeField]
        private long _hell_score;
        public long HellScore
        {
            get
            {
                return _hell_score;
            }
            set
            {
                _hell_score = value;
            }
        }

        private long _hell_lastScore;
        public long HellLastScore
        {
            get
            {
                return _hell_lastScore;
            }
            set
            {
                _hell_lastScore = value;
            }
        }

        /// <summary>
        /// Hell grades have no setters; only the dictionary constructor assigns them.
        /// </summary>
        private GlobalRankingStorage.LeagueMainGrade hellGrade;
        public GlobalRankingStorage.LeagueMainGrade HellMainGrade
        {
            get
            {
                return hellGrade;
            }
        }

        private GlobalRankingStorage.LeagueSubgrade hellSubGrade;
        public GlobalRankingStorage.LeagueSubgrade HellSubGrade
        {
            get
            {
                return hellSubGrade;
            }
        }

        public FriendApi(Hashtable data)
        {
            if (data != null)
            {
                // Hashtable returns null for a missing key, so an absent user_id leaves UserId
                // null instead of throwing.
                this.UserId = data["user_id"] as string;

                if (data.ContainsKey("score"))
                {
                    // Score must be a boxed double and is truncated to long, so 1234.9 becomes
                    // 1234.
                    this.Score = (long)(double)(data["score"]);
                }
                else
                {
                    this.Score = 0;
                }

                if (data.ContainsKey("message_allow"))
                {
                    // The server sends a permission, so it is inverted; with no message_allow key
                    // the friend is treated as blocked.
                    this.MessageBlocked = !(bool)(data["message_allow"]);
                }
                else
                {
                    this.MessageBlocked = true;
                }

                // INFO: 리그 시스템 정보
                if (data.ContainsKey("league_main_grade"))
                {
                    // Bronze and C are passed as defaults for unparsable text; when the key is
                    // missing, the field keeps the enum's zero value.
                    this.LeagueMainGrade = EnumParser.Parse<GlobalRankingStorage.LeagueMainGrade>(data["league_main_grade"] as string, GlobalRankingStorage.LeagueMainGrade.Bronze);
                }

                if (data.ContainsKey("league_sub_grade"))
                {
                    this.LeagueSubgrade = EnumParser.Parse<GlobalRankingStorage.LeagueSubgrade>(data["league_sub_grade"] as string, GlobalRankingStorage.LeagueSubgrade.C);
                }

                // INFO: 지옥모드 정보
                if (data.ContainsKey("hell_score"))
                {
                    this.HellScore = (long)(double)(data["hell_score"]);
                }
                else
                {
                    this.HellScore = 0;
                }

                if (data.ContainsKey("hell_main_grade"))
                {
                    this.hellGrade = EnumParser.Parse<GlobalRankingStorage.LeagueMainGrade>(data["hell_main_grade"] as string, GlobalRankingStorage.LeagueMainGrade.Bronze);
                }

                if (data.ContainsKey("hell_sub_grade"))
                {
                    this.hellSubGrade = EnumParser.Parse<GlobalRankingStorage.LeagueSubgrade>(data["hell_sub_grade"] as string, GlobalRankingStorage.LeagueSubgrade.C);
                }
            }
        }

        public FriendApi( Hashtable data , bool checkNpc)
        {
            if (data != null)
            {
                // Mercenary records use mercenary_id and carry no score, so Score is derived from
                // the leader character's rank instead.
                UserId = data["mercenary_id"] as string;

                Hashtable leader = data["leader"] as Hashtable;

                if ( leader != null)
                {
                    Hashtable character = leader["character"] as Hashtable;
                    if ( character != null )
                    {
                        string rankRef = character["rank"] as string;
                        RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;
                        // Negation reverses the order: sort orders 1 and 5 give scores -1 and -5,
                        // so a descending score sort puts the sort-order-1 rank first.
                        Score = -rankDataStorage.GetSortOrder(rankRef);
                    }
                }

                // Mercenaries are always message-blocked; if leader or character is missing, Score
                // stays 0.
                this.MessageBlocked = true;
            }
        }
    }

    [Serializable]
    public class FriendSocialPlatform
    {
        public string UserId;
        public string UserIdForKakao;
        public string Nickname;
        public string ProfileImageUrl;
        public string FriendNickname;
        /// <summary>
        /// Starts blocked. Only FriendKakao reads a value from data; the other subclasses set it to
        /// true.
        /// </summary>
        public bool MessageBlocked = true;
        public bool IsAppFriend;
        public bool IsNpc;
        public bool IsRecommendFriend;
        public double PresentPoint;
        /// <summary>
        /// PresentPointTimeReceivable treats exactly 0 in this field as ready.
        /// </summary>
        public double PresentPointTime;
        public double LastGamePlayTime;
    }

    [Serializable]
    public class FriendKakao : FriendSocialPlatform
    {
        public bool IsTelretoFriend;

        /// <summary>
        /// isAppFriend is applied even when data is null, and it does not depend on the id-sign
        /// test below.
        /// </summary>
        public FriendKakao( Hashtable data, bool isAppFriend )
        {
            if( data != null )
            {
                UserIdForKakao = data["user_id"] as string;

                if( IsAppFriendByUserIDForKakao() )
                {
                    UserId = UserIdForKakao;
                } else
                {
                    // An id starting with '-' marks a non-app user, and UserId drops that first
                    // character: -123 becomes 123, while the platform id keeps the minus.
                    UserId = UserIdForKakao.Substring( 1 );
                }
                Nickname = data["nickname"] as string;
                ProfileImageUrl = data["profile_image_url"] as string;
                FriendNickname = data["friend_nickname"] as string;
                // message_blocked must be a boxed bool, or the cast throws.
                MessageBlocked = (bool)(data["message_blocked"]);
            }
            IsAppFriend = isAppFriend;
        }

        private bool IsAppFriendByUserIDForKakao()
        {
            if( this.UserIdForKakao == null )
            {
                return false;
            }
            // A null id counts as not an app friend; otherwise only a leading '-' decides.
            if( this.UserIdForKakao[ 0 ] == '-' )
            {
                return false;
            }
            return true;
        }
    }

    [Serializable]
    public class FriendTelreto : FriendSocialPlatform
    {
        public FriendTelreto( Hashtable data, bool isAppFriend )
        {
            if( data != null )
            {
                UserIdForKakao = data[ "user_id" ] as string;
                UserId = UserIdForKakao;
                Nickname = data[ "nickname" ] as string;
                ProfileImageUrl = data[ "profile_image" ] as string;
                MessageBlocked = true;
                // last_game_time must be a boxed double; a missing key yields null, and the
                // unboxing cast throws.
                LastGamePlayTime = (double)( data[ "last_game_time" ] );
            }
            IsAppFriend = isAppFriend;
        }
    }

    [Serializable]
    public class FriendInAppNpc : FriendSocialPlatform
    {
        public bool NpcGetPoint { get; set; }
        /// <summary>
        /// One fixed id, so every in-app NPC entry has the same UserId.
        /// </summary>
        public const string IN_APP_NPC_ID = "InAppNPC";

        public FriendInAppNpc( string rank )
        {
            UserId = IN_APP_NPC_ID;
            UserIdForKakao = IN_APP_NPC_ID;
            // The rank is appended after a space, so rank B looks up Party.NPCName.NPC B.
            Nickname = TextManager.Instance[ "Party.NPCName.NPC " + rank ];
            ProfileImageUrl = string.Empty;
            MessageBlocked = true;
            IsAppFriend = true;
            IsNpc = true;
            // A nonzero start keeps PresentPointTimeReceivable false for this NPC.
            PresentPointTime = 999999;
            NpcGetPoint = false;
        }
    }

    [Serializable]
    public class FriendNpc : FriendSocialPlatform
    {
        public bool NpcGetPoint { get; set; }

        /// <summary>
        /// The mercenary name fills both Nickname and FriendNickname, so Name shows it either way.
        /// </summary>
        public FriendNpc( Hashtable data )
        {
            if( data != null )
            {
                UserId = data[ "mercenary_id" ] as string;
                UserIdForKakao = data[ "mercenary_id" ] as string;
                Nickname = data[ "mercenary_name" ] as string;
                ProfileImageUrl = string.Empty;
                FriendNickname = data[ "mercenary_name" ] as string;
                // present_point must be a boxed double; a missing key or any other type throws.
                PresentPoint = (double)( data[ "present_point" ] );
                MessageBlocked = true;
                IsNpc = true;
                NpcGetPoint = false;
            }
            // Counted as an app friend even without data, so IsValid requires a FriendApi for it.
            IsAppFriend = true;
        }
    }

    [Serializable]
    public class RecommandFriend : FriendSocialPlatform
    {
        public bool NpcGetPoint { get; set; }

        public RecommandFriend( Hashtable data )
        {
            if( data != null )
            {
                UserIdForKakao = data[ "user_id" ] as string;
                UserId = UserIdForKakao;
                Nickname = data[ "nickname" ] as string;
                ProfileImageUrl = data[ "profile_image" ] as string;
                MessageBlocked = true;
                IsNpc = false;
                NpcGetPoint = false;
                IsRecommendFriend = true;
            }
            // Not an app friend, so IsValid accepts it with no FriendApi; FriendModel.NpcGetPoint
            // ignores this class's own NpcGetPoint.
            IsAppFriend = false;
        }
    }

}
