/*
 * Fills a popup describing another player: nickname, score, league badges and plates, ranking,
 * last-login text, a friend button, normal and hell score panels, and a row of hero slots. Each
 * slot is filled by SetPreviewActor, which writes attack speed, damage, ranks, names and option
 * icons and shows the hero model through GUIController's ActorWeaponPanel, or it is cleared by
 * SetEmptySlot. Each entry keeps the slot its model came from, so that model can be hidden before
 * the entry is reused.
 */
using System;
using System.Collections.Generic;
using Telreto.FxR.Util;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Telreto.FxR.GUI
{
    public class FriendInfoView : PopupView
    {
        /// <summary>
        /// Serializable group of the widgets for one hero slot. heroList holds these, and
        /// SetPreviewActor, SetSkillInfo and SetEmptySlot address them by the slot index.
        /// </summary>
        [Serializable]
        public class Hero
        {
            /// <summary>
            /// 위치정보를 나중에 뽑아오도 슬롯에 저장된 배우의 정보를 얻어 올 수 있게
            /// 슬롯을 기억해둔다.
            /// </summary>
            private SlotModel slotToUse;

            public UILabel2 Damage
            {
                get { return damage; }
                set { damage = value; }
            }

            public UILabel2 AttackSpeed
            {
                get { return attackSpeed; }
                set { attackSpeed = value; }
            }

            public List<GameObject> OptionSet
            {
                get { return optionSet; }
                set { optionSet = value; }
            }

            public UISprite ActorRank
            {
                get { return actorRank; }
                set { actorRank = value; }
            }

            public UISprite WeaponRank
            {
                get { return weaponRank; }
                set { weaponRank = value; }
            }

            public UILabel2 ActorInfo
            {
                get { return actorInfo; }
                set { actorInfo = value; }
            }

            public UILabel2 WeaponInfo
            {
                get { return weaponInfo; }
                set { weaponInfo = value; }
            }

            public Vector3 HeroPosition
            {
                get { return heroPosition; }
                set { heroPosition = value; }
            }

            public UISprite LeaderBadge
            {
                get { return leaderBadge; }
                set { leaderBadge = value; }
            }

            public GameObject EmptySign
            {
                get { return emptySign; }
                set { emptySign = value; }
            }

            public UILabel2 EmptySignText
            {
                get { return emptySignText; }
                set { emptySignText = value; }
            }

            /// <summary>
            /// Not marked SerializeField, so it is set only at run time, by SetPreviewActor.
            /// </summary>
            public SlotModel SlotToUse
            {
                get { return slotToUse; }
                set { slotToUse = value; }
            }

            [SerializeField]
            private UILabel2 damage;

            [SerializeField]
            private UILabel2 attackSpeed;

            [SerializeField]
            private List<GameObject> optionSet;

            [SerializeField]
            private UISprite actorRank;

            [SerializeField]
            private UISprite weaponRank;

            [SerializeField]
            private UILabel2 actorInfo;

            [SerializeField]
            private UILabel2 weaponInfo;

            /// <summary>
            /// Local spot for the hero model. ShowHero also uses its z, truncated to int, as part
            /// of the model's depth.
            /// </summary>
            [SerializeField]
            private Vector3 heroPosition;

            //-- 현재 화면에 나올 배우의 위치 정보를 저장함

            [SerializeField]
            private UISprite leaderBadge;

            [SerializeField]
            private GameObject emptySign;

            [SerializeField]
            private UILabel2 emptySignText;
            //-- 나중에 현재 화면에 나올 배우를 얻어 오기 때문에 슬록 정보를 저장한다. 

        }
        
        /// <summary>
        /// Must run before SetFriendInfo, because it switches every leader badge off while
        /// SetFriendInfo only switches one on. That one badge sits at LeaderSlotNum clamped to the
        /// last slot, e.g. leader 4 with 3 slots marks slot 2.
        /// </summary>
        public override void Init()
        {
            base.Init();

            addFriendButtonLabel.text = TextManager.Instance["GameFriendInfo.GameFriendAdd"];
            friendLabel.text = TextManager.Instance["GameFriendInfo.AlreadyFriend"];
            foreach (Hero hero in heroList)
            {
                hero.LeaderBadge.enabled = false;
                hero.EmptySign.SetActive(false);
                hero.EmptySignText.text = TextManager.Instance["Main.StableLabels.EmptySlot"];
            }
        }

        //-- 친구 정보 Set
        public void SetFriendInfo(UserInfoModel userInfoModel)
        {
            // A new SpriteScaler over badge and badgeAtlas is built on every call and then given
            // the badge name derived from the main and sub league grades.
            badgeIcon = new SpriteScaler(badge, badgeAtlas);
            gameFriendName.text = userInfoModel.Nickname;

            if (maxScore != null)
            {
                maxScore.text = userInfoModel.MaxScore.ToString();
            }

            string gradeName = CommonUtil.LeagueGradeToBadgeName(userInfoModel.LeagueMainGrade, userInfoModel.LeagueSubGrade);

            badgeIcon.SetSprite(gradeName);

            // Profile picture order is the ProfileUrl through the LazyTexture, else the thumbnail
            // of the leader slot actor's skin. When both are empty, the image is left as it was.
            if (!string.IsNullOrEmpty(userInfoModel.ProfileUrl))
            {
                profileImage.SetTexture(userInfoModel.ProfileUrl);
            }
            else if (!string.IsNullOrEmpty(userInfoModel.SlotModels[userInfoModel.LeaderSlotNum].ActorModel.skinName))
            {
                string actorSkin = userInfoModel.SlotModels[userInfoModel.LeaderSlotNum].ActorModel.skinName;
                profileImage.texture = ResourceManager.Instance.LoadThumbResource(actorSkin);
            }

            //-- 리더 지정
            heroList[userInfoModel.LeaderSlotNum <= userInfoModel.SlotModels.Count - 1 ? userInfoModel.LeaderSlotNum : userInfoModel.SlotModels.Count - 1].LeaderBadge.enabled = true;

            if (gradeLabel != null)
            {
                gradeLabel.text = CommonUtil.LeagueGradeToString(userInfoModel.LeagueMainGrade, userInfoModel.LeagueSubGrade);
            }

            if (gradeIcon != null)
            {
                gradeIcon.spriteName = CommonUtil.LeagueGradeToPlateName(userInfoModel.LeagueMainGrade, userInfoModel.LeagueSubGrade);
            }
            
            if (levelLabel != null)
            {
                levelLabel.text = userInfoModel.AdventureLevel.ToString();
            }

            // Both score panels are filled here from the normal and hell grade and score fields.
            SetNormalScoreInfo(userInfoModel.LeagueMainGrade, userInfoModel.LeagueSubGrade, userInfoModel.MaxScore);
            SetHellScoreInfo(userInfoModel.HellMainGrade, userInfoModel.HellSubGrade, userInfoModel.MaxHellScore);
        }

        /// <summary>
        /// The four SetDate methods and SetDefault each overwrite the same recentLoginTime label
        /// using a different TextManager format. The given text is the format argument where one is
        /// taken.
        /// </summary>
        public void SetDateDayType(string dd)
        {
            recentLoginTime.text = string.Format(TextManager.Instance["GameFriendInfo.DaySet"], dd);
        }

        public void SetDateType(string hh)
        {
            recentLoginTime.text = string.Format(TextManager.Instance["GameFriendInfo.DaySetHour"], hh);
        }

        public void SetDateMinuteType(string mm)
        {
            recentLoginTime.text = string.Format(TextManager.Instance["GameFriendInfo.DaySetMinute"], mm);
        }

        public void SetDateSecondType()
        {
            recentLoginTime.text = string.Format(TextManager.Instance["GameFriendInfo.DaySetSecond"]);
        }

        public void SetDefault()
        {
            recentLoginTime.text = string.Format(TextManager.Instance["GameFriendInfo.Default"]);
        }

        /// <summary>
        /// The same ranking text goes to the optional rankingLabel and to both score panels.
        /// </summary>
        public void SetRanking(int ranking)
        {
            if (rankingLabel != null)
            {
                rankingLabel.text = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);
            }

            string rankingStr = string.Format(TextManager.Instance["GlobalRanking.Ranking.Postfix"], ranking);

            normalModeScoreSet.SetRankingLabel(rankingStr);
            hellModeScoreSet.SetRankingLabel(rankingStr);
        }

        /// <summary>
        /// A null slot returns early and keeps whatever this entry showed. Otherwise any hero model
        /// from the entry's previous slot is hidden before the new slot is stored, so the old model
        /// does not stay on screen beside the new one.
        /// </summary>
        public void SetPreviewActor(SlotModel slotToUse, int index)
        {
            if (slotToUse == null)
            {
                return;
            }

            if (heroList[index].SlotToUse != null)
            {
                GUIController.Instance.ActorWeaponPanel.HideHero(heroList[index].SlotToUse);
            }
            heroList[index].SlotToUse = slotToUse;

            WeaponModel weapon = slotToUse.WeaponModel;
            ActorModel actor = slotToUse.ActorModel;

            // Missing parts fall back to fixed defaults: cooltime 0.28 and attack 10 for a weapon,
            // and speed 100 and attack 0 for an actor. Attack speed is the cooltime divided by
            // speed/100 and shown with up to two decimals, e.g. cooltime 0.7 and speed 140 give
            // 0.5.
            float weaponCooltime = weapon != null ? weapon.Cooltime : 0.28f;
            float actorSpeed = actor != null ? actor.Speed : 100.0f;
            heroList[index].AttackSpeed.text = string.Format("{0:0.##}", weaponCooltime / (actorSpeed / 100.0f));

            float weaponAtk = weapon != null ? weapon.Attack : 10.0f;
            float actorAtk = actor != null ? actor.Attack : 0.0f;
            // Each part is truncated to int before adding, e.g. 12.7, 10.9 and a bonus of 3.5 give
            // 25.
            heroList[index].Damage.text = string.Format("{0}", (int)actorAtk + (int)weaponAtk + (int)slotToUse.BonusAttack);

            SetSkillInfo(slotToUse, index);
            RankDataStorage rankStorage = ModelManager.Instance.RankDataStorage;
            // An absent actor or weapon gets an empty sprite name instead of a rank icon.
            heroList[index].ActorRank.spriteName = actor != null ? rankStorage.GetIconName(actor.Rank) : string.Empty;
            heroList[index].WeaponRank.spriteName = weapon != null ? rankStorage.GetIconName(weapon.Rank) : string.Empty;
            // Names and levels are shown only for a weapon or actor that is present; a missing
            // one leaves its label empty.
            string weaponName = weapon != null ? TextManager.Instance["Weapon." + weapon.Id + ".Name"] : string.Empty;
            string actorName = actor != null ? TextManager.Instance["Hero." + actor.Id + ".Name"] : string.Empty;
            heroList[index].WeaponInfo.text = weapon != null ? "Lv." + weapon.Level.ToString() + " " + weaponName : string.Empty;
            heroList[index].ActorInfo.text = actor != null ? "Lv." + actor.Level.ToString() + " " + actorName : string.Empty;

            ShowHero(heroList[index].SlotToUse, heroList[index].HeroPosition);
        }

        /// <summary>
        /// Lays option icons into the entry's OptionSet in order: all actor options first, then
        /// weapon options. Any weapon option the actor already has is skipped without using a slot.
        /// A weapon option missing from a non-null ActiveOptionList still takes a slot, but that
        /// slot is hidden, and with a null list every weapon option shows. For example, actor A,B,
        /// weapon B,C,D and active list C give A, B and C shown, D's slot hidden and the rest
        /// hidden.
        /// </summary>
        private void SetSkillInfo(SlotModel slot, int index)
        {
            OptionStorage storage = ModelManager.Instance.OptionStorage;
            int optionCount = 0;

            ActorModel actor = slot.ActorModel;
            WeaponModel weapon = slot.WeaponModel;
            if (actor != null)
            {
                for (int j = 0; j < actor.OptionList.Count; j++)
                {
                    heroList[index].OptionSet[optionCount].SetActive(true);
                    UISprite optionIcon = heroList[index].OptionSet[optionCount].transform.GetComponentInChildren<UISprite>();
                    optionIcon.spriteName = storage.GetInfo(actor.OptionList[j]).IconSpriteName;

                    optionCount++;
                }
            }

            if (weapon != null)
            {
                for (int j = 0; j < weapon.OptionList.Count; j++)
                {
                    if (actor != null)
                    {
                        bool duplicated = false;
                        for (int k = 0; k < actor.OptionList.Count; k++)
                        {
                            if (actor.OptionList[k] == weapon.OptionList[j])
                            {
                                duplicated = true;
                            }
                        }

                        if (duplicated)
                        {
                            continue;
                        }
                    }

                    if (slot.ActiveOptionList != null && !slot.ActiveOptionList.Contains(weapon.OptionList[j]))
                    {
                        heroList[index].OptionSet[optionCount].SetActive(false);
                    }
                    else
                    {
                        heroList[index].OptionSet[optionCount].SetActive(true);
                        UISprite optionIcon = heroList[index].OptionSet[optionCount].transform
                            .GetComponentInChildren<UISprite>();
                        optionIcon.spriteName = storage.GetInfo(weapon.OptionList[j]).IconSpriteName;
                    }

                    optionCount++;
                }
            }

            // Hides the slots beyond the last one used, so icons from a previous hero do not
            // linger.
            for (int j = optionCount; j < heroList[index].OptionSet.Count; j++)
            {
                heroList[index].OptionSet[j].SetActive(false);
            }
        }

        //-- 배우 화면 출력
        public void ShowHero(SlotModel tmpSlot, Vector3 heroPosiotion)
        {
            // A null slot does nothing. The model is shown at scale 0.8 with a depth of
            // HeroPosition's z plus the parent's local z, each truncated to int. When a model
            // comes back, its parent transform is passed to TurnOnTargetMove.
            if (tmpSlot != null)
            {
                SlotToActor actor
                    = GUIController.Instance.ActorWeaponPanel.ShowHero(tmpSlot, heroPosiotion, 0.8f, (int)heroPosiotion.z + (int)transform.parent.localPosition.z, false);

                if (actor != null)
                {
                    TurnOnTargetMove(actor.transform.parent);
                }
            }
        }

        /// <summary>
        /// Shows the add button and hides the already-friend label, or the reverse.
        /// </summary>
        public void SetButtonActive(bool enable) 
        {
            addFriendButton.SetActive(enable);
            friendLabel.enabled = !enable;  //노출 여부
        }

        public void SetGameFriendAcceptText()
        {
            addFriendButtonLabel.text = TextManager.Instance["GameFriendInfo.GameFriendAccept"];
        }

        /// <summary>
        /// Disables the button's BoxCollider so taps stop reaching it, resets its TelretoTween and
        /// tints buttonSprite with disabledBackground.
        /// </summary>
        public void SetButtonDisenable()
        {
            addFriendButton.GetComponent<BoxCollider>().enabled = false;
            addFriendButton.GetComponent<TelretoTween>().KillHotweenAndReset();
            buttonSprite.color = disabledBackground;
        }

        /// <summary>
        /// Marks the entry empty: shows the empty sign, clears the damage, attack speed and info
        /// texts, disables both rank sprites and hides every option slot. The hero model is not
        /// touched here.
        /// </summary>
        public void SetEmptySlot(int index)
        {
            heroList[index].EmptySign.SetActive(true);
            heroList[index].Damage.text = null;
            heroList[index].AttackSpeed.text = null;
            heroList[index].ActorRank.enabled = false;
            heroList[index].WeaponRank.enabled = false;
            for (int j = 0; j < heroList[index].OptionSet.Count; j++)
            {
                heroList[index].OptionSet[j].SetActive(false);
            }
            heroList[index].ActorInfo.text = null;
            heroList[index].WeaponInfo.text = null;
        }

        /// <summary>
        /// Both score setters derive the badge name from the grades the same way SetFriendInfo does
        /// and label the panel with the mode's name.
        /// </summary>
        public void SetNormalScoreInfo(string mainGrade, string subGrade, long score)
        {
            string gradeName = CommonUtil.LeagueGradeToBadgeName(mainGrade, subGrade);

            normalModeScoreSet.SetModeLabel(TextManager.Instance["GameMode.Normal.Name"]);
            normalModeScoreSet.SetGradeIcon(gradeName);
            normalModeScoreSet.SetScoreLabel(score.ToString());
        }

        public void SetHellScoreInfo(string mainGrade, string subGrade, long score)
        {
            string gradeName = CommonUtil.LeagueGradeToBadgeName(mainGrade, subGrade);

            hellModeScoreSet.SetModeLabel(TextManager.Instance["GameMode.Hell.Name"]);
            hellModeScoreSet.SetGradeIcon(gradeName);
            hellModeScoreSet.SetScoreLabel(score.ToString());
        }

        /// <summary>
        /// The one flag is passed to all four parts of the hell score panel.
        /// </summary>
        public void SetHellScoreEnable(bool enable)
        {
            hellModeScoreSet.SetEnableParts(enable, enable, enable, enable);
        }

        [SerializeField]
        private List<Hero> heroList;

        [SerializeField]
        private GameObject addFriendButton;

        [SerializeField]
        private UISprite addFriendButtonSprite;

        [SerializeField]
        private UILabel2 addFriendButtonLabel;

        [SerializeField]
        private UILabel2 friendLabel;

        [SerializeField]
        private UILabel2 gameFriendName;

        [SerializeField]
        private UILabel2 maxScore;

        [SerializeField]
        private UILabel2 recentLoginTime;

        [SerializeField]
        private UISprite badge;

        [SerializeField]
        private UIAtlas badgeAtlas;

        [SerializeField]
        private LazyTexture profileImage;

        [SerializeField]
        private UILabel2 gradeLabel;

        [SerializeField]
        private UILabel2 rankingLabel;

        [SerializeField]
        private GameObject levelInfo;

        [SerializeField]
        private UISprite gradeIcon;

        [SerializeField]
        private UILabel2 levelLabel;

        [SerializeField]
        private UISprite buttonSprite;
        [SerializeField]
        private Color disabledBackground;

        [SerializeField]
        private ScoreInfoView normalModeScoreSet;

        [SerializeField]
        private ScoreInfoView hellModeScoreSet;
        
        /// <summary>
        /// Created anew in each SetFriendInfo call, and null until the first one.
        /// </summary>
        private SpriteScaler badgeIcon;
    }
}
