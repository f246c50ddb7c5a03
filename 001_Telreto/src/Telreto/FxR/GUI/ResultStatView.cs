/*
 * Runs a game-result screen. Labels get text from TextManager; then the kill, combo, distance,
 * score-boost and ruby figures are revealed either one by one in a timed coroutine or all at once
 * on skip. Each revealed score is added to CumulatedScore, whose setter rewrites the top labels.
 * Nested serializable holders group the top, middle, bottom and level panel widgets, and their
 * AddEvent hooks call SetNew when a label's animated text passes the previous record held by the
 * controller. Init must run first, and once-only flags keep a skip during the animation from
 * counting any value twice.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using System.Collections;

using Holoville.HOTween;

using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
    public class ResultStatView : ViewBase
	{
		public enum ScoreType
		{
			Ruby,
			Kill,
			Distance,
			Combo,
			Score
		};

		/// <summary>
		/// Read only by SkipAndShowImmediately, which replays SetNew for every key mapped to true;
		/// Newer hands out this same dictionary, so callers can add entries to it.
		/// </summary>
		private Dictionary<ScoreType, bool> newer = new Dictionary<ScoreType, bool>();
        public Dictionary<ScoreType, bool> Newer { get { return this.newer; } }

		/// <summary>
		/// Every label in this list gets the same GameResult.Result text in InitLabels.
		/// </summary>
		[SerializeField]
		List<UILabel2> ribbonLabels;

		[SerializeField]
        private ResultTopStat resultTop;

		[SerializeField]
        private ResultMiddleStat resultMid;

		[SerializeField]
        private ResultBottomStat resultBot;

		[SerializeField]
        private ResultLevelStat resultLevel;

		[SerializeField]
		GUIFirework firework;

		/// <summary>
		/// Init makes exactly one of the two ribbons active, chosen by
		/// SettingStorage.hellModeActive.
		/// </summary>
		[SerializeField]
		GameObject NormalRibbon;
		[SerializeField]
		GameObject HellRibbon;

		[SerializeField]
		public UISprite closeButtonSprite;
		[SerializeField]
		public UISprite retryButtonSprite;
		/// <summary>
		/// 다시하기 및 끊다 버튼
		/// </summary>
		[SerializeField]
		public GameObject retryButtonObj, closeButtonObj;

		/// <summary>
		/// Set in Init by casting the base controller with 'as'; it supplies the previous records
		/// (prvScore, prvKill, prvDistance, prvCombo, prvRuby). If the controller is not a
		/// ResultStatController this is null, and the AddEvent calls in Init throw.
		/// </summary>
		ResultStatController resultStatController;

		/// <summary>
		/// Every write refreshes the top labels through SetTopScores, so each += in the reveal
		/// methods shows the new total at once. Example: total 1200, kill score 300 gives 1500 on
		/// screen straight away.
		/// </summary>
		private long CumulatedScore
		{
			get
			{
				return this.cumulatedScore;
			}
			set
			{
				this.cumulatedScore = value;
				this.SetTopScores();
			}
		}
		long cumulatedScore;

		/// <summary>
		/// Shows or hides both buttons together. While the MainPanel tutorial is still playable,
		/// the retry button stays visible but its collider is turned off and its sprite grayed, so
		/// it cannot be tapped.
		/// </summary>
		public void EnableRetryButton(bool enabled)
		{
			retryButtonObj.SetActive(enabled);
			closeButtonObj.SetActive(enabled);

			if (TutorialManager.Instance.HasPlayableTutorial("Page/Main/MainPanel"))
			{
				retryButtonObj.collider.enabled = false;
				retryButtonSprite.color = Color.gray;
			}
		}

		/// <summary>
		/// Each flag guards one reveal step so it runs at most once, whether reached from the
		/// coroutine, from SkipAndShowImmediately or from both. No code here resets them, so each
		/// instance reveals its results only once.
		/// </summary>
		bool killScoreShown;
		bool comboScoreShown;
		bool distanceShown;
		bool rubyShown;
		bool rubyPlusTextShown;
		bool rubyPlusValueShown;
		bool rubyplusItemShown;
		bool newRecordAniPlayed;
		bool applyAdventureScoreShown;
		bool levelUpPopupShown;

		public override void Init()
		{
			base.Init();

			// The controller is read only after base.Init has run.
			this.resultStatController = this.controller as ResultStatController;

			this.InitLabels();

            // The previous records are passed by value here, so later changes on the controller do
            // not move the thresholds these watchers compare against.
            this.resultTop.AddEvent(this.resultStatController.prvScore, () => this.SetNew(ScoreType.Score));
            this.resultMid.AddEvent(this.resultStatController.prvDistance, () => this.SetNew(ScoreType.Distance), this.resultStatController.prvKill, () => this.SetNew(ScoreType.Kill), this.resultStatController.prvCombo, () => this.SetNew(ScoreType.Combo));
            this.resultBot.AddEvent(this.resultStatController.prvRuby, () => this.SetNew(ScoreType.Ruby));
			
			// Hell mode picks both the ribbon here and the record fields used by every reveal
			// method below.
			bool enableHellMode = ModelManager.Instance.SettingStorage.hellModeActive;
			NormalRibbon.gameObject.SetActive(!enableHellMode);
			HellRibbon.gameObject.SetActive(enableHellMode);
		}

        /// <summary>
        /// Kills tweens whose target is the level holder (the experience tween in PlayExpInfo) and
        /// clears the label handlers, so their closures over this view no longer fire once it is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            HOTween.Kill(this.resultLevel);

			this.resultTop.RemoveEvent();
			this.resultMid.RemoveEvent();
			this.resultBot.RemoveEvent();
        }

		void InitLabels()
		{
			foreach (UILabel2 ribbonLabel in this.ribbonLabels) {
				ribbonLabel.text = TextManager.Instance ["GameResult.Result"];
			}
			
            this.resultTop.SetStableLabels();
            this.resultMid.SetStableLabels();
            this.resultBot.SetStableLabels();
		}

		/// <summary>
		/// Shows the running total and the stored best score from UserDataStorage; the
		/// CumulatedScore setter calls this on every change.
		/// </summary>
		public void SetTopScores()
		{
            this.resultTop.totalScore.text = this.CumulatedScore.ToString();
            this.resultTop.existScore.text = string.Format(TextManager.Instance["GameResult.ExistHighScore"], ModelManager.Instance.UserDataStorage.Score.ToString());
		}

		public void SetMiddleAndBottomScores()
		{
			StartCoroutine(MiddleAndBottomAniCoroutine());
		}

		/// <summary>
		/// Steps come 1.5 s apart. The score boost runs after kill, combo and distance, so its
		/// multiplier covers those three sums; ruby never enters the total. Without the ruby-plus
		/// item, the three ruby-plus calls run with no wait and each returns at its own item check.
		/// With the item they come 0.5 s apart, and the level tween starts last.
		/// </summary>
		IEnumerator MiddleAndBottomAniCoroutine()
		{
			SetKillScore();
			yield return new WaitForSeconds(1.5f);
	
			SetCombo();
			yield return new WaitForSeconds(1.5f);

			SetDistance();
			yield return new WaitForSeconds(1.5f);

			SetAdventureScoreBoost();
			yield return new WaitForSeconds(1.5f);

			SetRuby();
			yield return new WaitForSeconds(1.5f);
			
			if(ModelManager.Instance.GamePlayStorage.RubyplusItemApply) 
            {
	            SetRubyPlusText();
	            yield return new WaitForSeconds(0.5f);

	            SetRubyPlusValue();
	            yield return new WaitForSeconds(0.5f);
 
	            SetRubyPlusItem();
	            yield return new WaitForSeconds(0.5f);
			} 
            else 
            {
	            SetRubyPlusText();
	            SetRubyPlusValue();
	            SetRubyPlusItem();
			}

            SetAdventureLevelInfo(true);
		}

		/// <summary>
		/// Steps that already ran return at their flags, so only values not yet revealed are added
		/// to the total. The boost still comes after the three additive steps, matching the total
		/// the coroutine would reach. StopAllCoroutines halts the timed reveal before the remaining
		/// steps are forced.
		/// </summary>
		public void SkipAndShowImmediately()
		{
			this.StopAllCoroutines();

			this.SetKillScore();
			this.SetCombo();
			this.SetDistance();
			this.SetRuby();
			this.SetRubyPlusText();
			this.SetRubyPlusValue();
			this.SetRubyPlusItem();
			this.SetAdventureScoreBoost();

			// The level panel jumps straight to its final state instead of tweening, and the
			// level-up popup is requested right away.
			this.SetAdventureLevelInfo(false);
			foreach(ScoreType type in this.newer.Keys)
			{
				if(this.newer[type])
				{
					this.SetNew(type);
				}
			}

			// Stops child count-up animations so the labels show their final numbers without
			// waiting.
			foreach(TelretoCountUp o in this.GetComponentsInChildren<TelretoCountUp>())
			{
				o.StopAnimateNumber();
			}
		}

		/// <summary>
		/// Multiplies the running total by ResultScoreBoostValue, truncates the product to long and
		/// adds it. Example: total 10000 with boost 0.15 adds 1500 for 11500. The flag stops the
		/// boost from compounding if it is reached again.
		/// </summary>
		void SetAdventureScoreBoost()
		{
			if (this.applyAdventureScoreShown)
			{
				return;
			}

            this.resultLevel.ShowScoreBoost(true);
			
			this.applyAdventureScoreShown = true;

			AdventureLevelStorage adventureLevelStorage = ModelManager.Instance.AdventureLevelStorage;
            this.CumulatedScore += (long)(this.CumulatedScore * adventureLevelStorage.ResultScoreBoostValue);
        }

		/// <summary>
		/// Shows the state before this game: previous level and experience ratio, league grade
		/// plate and boost text, with the boost object hidden until SetAdventureScoreBoost shows
		/// it. It does nothing if either storage is missing.
		/// </summary>
		public void InitAdventureLevelInfo()
		{
			AdventureLevelStorage adventureLevelStorage = ModelManager.Instance.AdventureLevelStorage;
			GlobalRankingStorage rankingStorage = ModelManager.Instance.GlobalRankingStorage;

            if(adventureLevelStorage == null || rankingStorage == null)
			{
				return;
			}

            int level = adventureLevelStorage.PrevLevel;
			float ratio = adventureLevelStorage.PrevExpRatio;
			double getExp = adventureLevelStorage.GetExp;
			
			this.resultLevel.ShowScoreBoost(false);
            this.resultLevel.SetGrade(rankingStorage.UserLeagueGrade.ToString(), rankingStorage.UserLeagueSubgrade.ToString());
			this.resultLevel.SetScoreBoost(adventureLevelStorage.ResultScoreBoostValue);
			this.resultLevel.SetLevel(level);
			this.resultLevel.SetExpInfo(ratio, getExp);
		}

        /// <summary>
        /// StopExpInfo comes first so a tween started earlier cannot keep moving the labels over
        /// the values set here. With the tween, the popup is requested from the tween's completion
        /// callback; without it, the final level and ratio are set and the popup is requested at
        /// once. The gained-experience figure is 0 on both paths.
        /// </summary>
        void SetAdventureLevelInfo(bool withTween)
		{
			AdventureLevelStorage adventureLevelStorage = ModelManager.Instance.AdventureLevelStorage;

            if (adventureLevelStorage == null)
            {
                return;
            }

			this.resultLevel.StopExpInfo();
			if (withTween)
			{
				this.resultLevel.PlayExpInfo(
					adventureLevelStorage.PrevLevel, adventureLevelStorage.CurLevel,
					adventureLevelStorage.PrevExpRatio, adventureLevelStorage.CurExpRatio,
					0d,
					() => this.ShowLevelUpPopup()
				);
			}
			else
			{
				this.resultLevel.SetLevel(adventureLevelStorage.CurLevel);
				this.resultLevel.SetExpInfo(adventureLevelStorage.CurExpRatio, 0d);
				ShowLevelUpPopup();
			}
		}

        /// <summary>
        /// The flag is set before the storage null check, so a later call returns at once even when
        /// the first found no storage.
        /// </summary>
        void ShowLevelUpPopup()
        {
			if (this.levelUpPopupShown)
			{
				return;
			}
			this.levelUpPopupShown = true;
			
			AdventureLevelStorage adventureLevelStorage = ModelManager.Instance.AdventureLevelStorage;
			if (adventureLevelStorage == null)
			{
				return;
			}
			
			if (adventureLevelStorage.IsLevelUp)
			{
				// Each reward becomes a Hashtable with skin_name and amount keys, gathered in an
				// ArrayList for the popup metadata.
				ArrayList rewards = new ArrayList();
				foreach (AdventureLevelStorage.AdventureLevelUpReward reward in adventureLevelStorage.LevelUpRewards)
				{
					rewards.Add(new Hashtable() { { "skin_name", reward.SkinName }, { "amount", reward.Amount } });
				}
				
				SoundController.Instance.PlayEffect(SoundType.ADVENTURE_LEVELUP);

				// Each perk is passed as a previous/current pair, which lets the popup compare
				// what the level-up changed.
				GUIController.Instance.OpenEntityPopup(
					"Popup/LevelPopup/LevelupPopup",
					new LevelUpPopupEntityMetaData
					{
						AdventureLevel = adventureLevelStorage.CurLevel,
						CurScoreBoostValue = adventureLevelStorage.CurScoreBoost,
						PrevScoreBoostValue = adventureLevelStorage.PrevScoreBoost,
						CurBerserkSlotAdd = adventureLevelStorage.CurBerserkSlotAdd,
						PrevBerserkSlotAdd = adventureLevelStorage.PrevBerserkSlotAdd,
						CurDamageBoost = adventureLevelStorage.CurDamageBoost,
						PrevDamageBoost = adventureLevelStorage.PrevDamageBoost,
						CurStoryResurrect = adventureLevelStorage.CurStoryResurrect,
						PrevStoryResurrect = adventureLevelStorage.PrevStoryResurrect,
						CurBlitzModeOpen = adventureLevelStorage.CurBlitzModeOpen,
						PrevBlitzModeOpen = adventureLevelStorage.PrevBlitzModeOpen,
						CurHellModeOpen = adventureLevelStorage.CurHellModeOpen,
						PrevHellModeOpen = adventureLevelStorage.PrevHellModeOpen,
						RewardedItems = rewards
					}
				);
			}
        }

		/// <summary>
		/// Shows the mode's best kill record and this game's kill score, then adds the kill score
		/// to the total.
		/// </summary>
		void SetKillScore()
		{
			if(this.killScoreShown)
			{
				return;
			}

			this.killScoreShown = true;

	        if (ModelManager.Instance.SettingStorage.hellModeActive)
	        {
		        this.resultMid.recKill.text = string.Format(TextManager.Instance["GameResult.High"], ModelManager.Instance.SettingStorage.UserRecord.Highkill_hell.ToString());
	        }
	        else
	        {
                this.resultMid.recKill.text = string.Format(TextManager.Instance["GameResult.High"], ModelManager.Instance.SettingStorage.UserRecord.Highkill.ToString());
	        }
			
            this.resultMid.valKill.text = string.Format("{0}", ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore.ToString());
            this.CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.killScore;
		}

		/// <summary>
		/// The display divides by 1000 in hell mode and by 100 otherwise, matching the divisor
		/// labels from SetMultiplicationLable, with integer truncation. The total still gets the
		/// undivided comboScore. Example: normal mode, comboScore 45600 shows 456 and adds 45600.
		/// </summary>
		void SetCombo()
		{
			if(this.comboScoreShown)
			{
				return;
			}

			this.comboScoreShown = true;

            this.resultMid.ComboBox.SetActive(true);

            if (ModelManager.Instance.SettingStorage.hellModeActive)
            {
            	this.resultMid.recCombo.text = string.Format(TextManager.Instance["GameResult.High"], (ModelManager.Instance.SettingStorage.UserRecord.Highcombo_hell / 1000).ToString());
             	this.resultMid.valCombo.text = string.Format("{0}", (ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore / 1000).ToString());
            }
            else
            {
             	this.resultMid.recCombo.text = string.Format(TextManager.Instance["GameResult.High"], (ModelManager.Instance.SettingStorage.UserRecord.Highcombo / 100).ToString());
             	this.resultMid.valCombo.text = string.Format("{0}", (ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore / 100).ToString());
            }
			
            this.CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.comboScore;
		}

		/// <summary>
		/// Cumulative distance above 9999 is shown in thousands with a k suffix, truncated: 12345
		/// shows "12k", while 9999 shows "9999".
		/// </summary>
		void SetDistance()
		{
			if(this.distanceShown)
			{
				return;
			}

			int userCumulDist = 0;

			if (ModelManager.Instance.SettingStorage.hellModeActive)
			{
				userCumulDist = ModelManager.Instance.SettingStorage.UserRecord.Cumuldistance_hell;
			}
			else
			{
				userCumulDist = ModelManager.Instance.SettingStorage.UserRecord.Cumuldistance;
			}

			string displayCumulDist = null;
			if(userCumulDist > 9999)
			{
				displayCumulDist = userCumulDist/1000 + "k";
			}
			else
			{
				displayCumulDist = userCumulDist.ToString();
			}

			this.distanceShown = true;

            this.resultMid.DistanceBox.SetActive(true);

            // The "m" unit is appended to the format string before formatting, so it follows the
            // number in the localized text.
            this.resultMid.cumulDistance.text = string.Format(TextManager.Instance["GameResult.Cumul"] + "m", displayCumulDist);

			// Hell mode shows this game's distance and its record divided by 10, matching the
			// '/10' label, while the total still receives the raw distanceScore in both modes.
			if (ModelManager.Instance.SettingStorage.hellModeActive)
			{
                this.resultMid.valDistance.text = string.Format("{0}m", (ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore / 10).ToString());
                this.resultMid.recDistance.text = string.Format(TextManager.Instance["GameResult.High"] + "m", (ModelManager.Instance.SettingStorage.UserRecord.Highdistance_hell / 10).ToString());
                this.CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore;
			}
			else
			{
                this.resultMid.valDistance.text = string.Format("{0}m", ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore.ToString());
                this.resultMid.recDistance.text = string.Format(TextManager.Instance["GameResult.High"] + "m", ModelManager.Instance.SettingStorage.UserRecord.Highdistance.ToString());
                this.CumulatedScore += ModelManager.Instance.GamePlayStorage.CurrentGameResult.distanceScore;
			}
		}

		/// <summary>
		/// Ruby is shown here but is not added to CumulatedScore.
		/// </summary>
		void SetRuby()
		{
			if(this.rubyShown)
			{
				return;
			}

			this.rubyShown = true;
			
            if (ModelManager.Instance.SettingStorage.hellModeActive)
            {
                this.resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell.ToString());
            }
            else
            {
                this.resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], ModelManager.Instance.SettingStorage.UserRecord.CumulRuby.ToString());
            }
			
            this.resultBot.valueRuby.text = string.Format("{0}", ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore.ToString());
		}

		/// <summary>
		/// Each of the three ruby-plus steps returns at once when the ruby-plus item was not
		/// applied, so calling them all unconditionally is harmless.
		/// </summary>
		void SetRubyPlusText()
		{
			if(this.rubyPlusTextShown || !ModelManager.Instance.GamePlayStorage.RubyplusItemApply)
			{
				return;
			}

			this.rubyPlusTextShown = true;

            this.resultBot.lableRubyplus.gameObject.SetActive(true);
		}

		/// <summary>
		/// The bonus is half the ruby score with integer division, e.g. 25 shows "+12". A coroutine
		/// hides the label again after 1.2 s.
		/// </summary>
		void SetRubyPlusValue()
		{
			if(this.rubyPlusValueShown || !ModelManager.Instance.GamePlayStorage.RubyplusItemApply)
			{
				return;
			}

			this.rubyPlusValueShown = true;

            this.resultBot.rubyplusValue.text = "+" + ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore / 2;
            this.resultBot.rubyplusValue.gameObject.SetActive(true);
            StartCoroutine(rubyplusValueActiveOff());
		}

		IEnumerator rubyplusValueActiveOff() 
        {
			yield return new WaitForSeconds(1.2f);
            this.resultBot.rubyplusValue.gameObject.SetActive(false);
        }

		/// <summary>
		/// Adds the same half bonus to both the cumulative and the game ruby labels. Example:
		/// rubyScore 25 gives bonus 12, so the value shows 37 and the cumulative shows the stored
		/// total plus 12. These writes overwrite what SetRuby wrote earlier.
		/// </summary>
		void SetRubyPlusItem()
		{
			if(this.rubyplusItemShown || !ModelManager.Instance.GamePlayStorage.RubyplusItemApply)
			{
				return;
			}

			this.rubyplusItemShown = true;

			long rubyplusValue = ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore / 2;

            int userCumulRuby = ModelManager.Instance.SettingStorage.hellModeActive ?
                ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell :
                ModelManager.Instance.SettingStorage.UserRecord.CumulRuby;

			userCumulRuby += (int)rubyplusValue;

            this.resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], userCumulRuby.ToString());

			long rubyValue = ModelManager.Instance.GamePlayStorage.CurrentGameResult.rubyScore + rubyplusValue;
			
            this.resultBot.valueRuby.text = string.Format("{0}", rubyValue.ToString());
		}
        
        /// <summary>
        /// Shows the ruby record from the hell or normal record set; SetNew later rewrites this
        /// label if a new ruby record is reached.
        /// </summary>
        public void SetStableBotScores()
        {
            if(ModelManager.Instance.SettingStorage.hellModeActive)
            {
                this.resultBot.recordRuby.text = string.Format(TextManager.Instance["GameResult.High"], ModelManager.Instance.SettingStorage.UserRecord.Highruby_hell);
            }
            else
            {
                this.resultBot.recordRuby.text = string.Format(TextManager.Instance["GameResult.High"], ModelManager.Instance.SettingStorage.UserRecord.Highruby);
            }
            
        }

		/// <summary>
		/// Shows the cumulative ruby from before this game; SetRuby and SetRubyPlusItem overwrite
		/// it as the reveal goes on.
		/// </summary>
		public void SetPreCumulScores()
		{
            if (ModelManager.Instance.SettingStorage.hellModeActive)
            {
                 this.resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], ModelManager.Instance.SettingStorage.UserRecord.CumulRuby_hell);
            }
            else
            {
                this.resultBot.cumulRuby.text = string.Format(TextManager.Instance["GameResult.Cumul"], ModelManager.Instance.SettingStorage.UserRecord.CumulRuby);
            }			
		}
	
		/// <summary>
		/// Called from the label watchers, possibly many times as animated text passes a record.
		/// The Kill, Ruby, Distance and Combo cases only enable a badge and reset the same text, so
		/// repeats do no harm. The Score case is guarded by newRecordAniPlayed so its sound, blink
		/// and firework play once. Record labels switch to the ExistHigh text with the controller's
		/// previous value.
		/// </summary>
		public void SetNew(ScoreType type)
		{
			switch(type)
			{
			    case ScoreType.Kill:
                    this.resultMid.newKill.gameObject.SetActive(true);
                    this.resultMid.recKill.text = string.Format(TextManager.Instance["GameResult.ExistHigh"], this.resultStatController.prvKill);
			    break;
			    case ScoreType.Ruby:
                    this.resultBot.newRuby.gameObject.SetActive(true);
                    this.resultBot.recordRuby.text = string.Format(TextManager.Instance["GameResult.ExistHigh"], this.resultStatController.prvRuby);
			    break;
			    case ScoreType.Score:
					if(!this.newRecordAniPlayed) {
                    this.resultTop.newScore.gameObject.SetActive(true);

					this.resultTop.topSign.spriteName = "pop_newscore";
					this.resultTop.topSignLabel.text = string.Format (TextManager.Instance ["GameResult.NewRecord"]);

					this.resultTop.existScore.color = this.resultTop.newLabelColor;
					this.resultTop.existScore.text = string.Format(TextManager.Instance["GameResult.ExistHigh"], this.resultStatController.prvScore);

					SoundController.Instance.PlayEffect(SoundType.SCORE_NEW_RECORD);

					this.resultTop.topBox.gameObject.SetActive(true);
					this.resultTop.topBoxNew.gameObject.SetActive(true);
					
					// The two boxes blink in opposite phase: the old box fades from 1 toward 0
					// while the new box fades from 0 toward 1, each in 0.2 s legs over 5 yoyo
					// loops. OnBlinkComplete then pins the end state wherever the loops stopped.
					this.resultTop.topBox.alpha = 1f;
					HOTween.To(this.resultTop.topBox, 0.2f, new TweenParms()
					   .Prop("alpha", 0f)
					   .Loops(5, LoopType.Yoyo));
					
					this.resultTop.topBoxNew.alpha = 0f;
					HOTween.To(this.resultTop.topBoxNew, 0.2f, new TweenParms()
					   .Prop("alpha", 1f)
					   .Loops(5, LoopType.Yoyo)
					   .OnComplete(this.OnBlinkComplete));

					// 폭죽효과 출력
					this.firework.ShowFirework(this.transform, true);

					this.newRecordAniPlayed = true;
					}
			    break;
			    case ScoreType.Distance:
                    if(ModelManager.Instance.SettingStorage.hellModeActive)
                    {
			    		this.resultMid.newDistance_hell.gameObject.SetActive(true);
                    }
                    else
                    {
			    		this.resultMid.newDistance.gameObject.SetActive(true);
                    }
                    this.resultMid.recDistance.text = string.Format(TextManager.Instance["GameResult.ExistHigh"] + "m", this.resultStatController.prvDistance);
			    break;
			    case ScoreType.Combo:
                    if (ModelManager.Instance.SettingStorage.hellModeActive)
                    {
						this.resultMid.newCombo_hell.gameObject.SetActive(true);
                    }
                    else
					{
						this.resultMid.newCombo.gameObject.SetActive(true);
					}
                    this.resultMid.recCombo.text = string.Format(TextManager.Instance["GameResult.ExistHigh"], this.resultStatController.prvCombo);
			    break;
			}
		}

		/// <summary>
		/// Leaves only the new-record box visible and fully opaque once the blink ends.
		/// </summary>
		void OnBlinkComplete()
		{
			this.resultTop.topBox.alpha = 0f;
			this.resultTop.topBoxNew.alpha = 1f;

			this.resultTop.topBox.gameObject.SetActive(false);
			this.resultTop.topBoxNew.gameObject.SetActive(true);
		}

        /// <summary>
        /// Shows the divisor labels ('/100' for normal, '/1000' and '/10' for hell) that match the
        /// scaling SetCombo and SetDistance apply.
        /// </summary>
        public void SetMultiplicationLable(bool isHellMode)
        {
            if(isHellMode) 
            {
                this.resultMid.normalMultiplicationCombo.gameObject.SetActive(false);
                this.resultMid.hellMultiplicationCombo.gameObject.SetActive(true);
                this.resultMid.hellMultiplicationRun.gameObject.SetActive(true);
            }
            else
            {
                this.resultMid.normalMultiplicationCombo.gameObject.SetActive(true);
                this.resultMid.hellMultiplicationCombo.gameObject.SetActive(false);
                this.resultMid.hellMultiplicationRun.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// expValue is tweened by name through HOTween: its whole part counts levels gained since
		/// the start and its fraction is the gauge fill. levelValue follows it in OnExpTweenUpdate.
		/// </summary>
		[System.Serializable]
        private class ResultLevelStat
        {
	        [SerializeField]
	        public UISlider expGauge;

            [SerializeField]
            public UILabel2 expRatioLabel;

            [SerializeField]
            public UILabel2 expValueLabel;

            [SerializeField]
            public UISprite gradeIcon;

            [SerializeField]
            public UILabel2 levelLabel;

            [SerializeField]
            public GameObject boostObj;

            [SerializeField]
            public UILabel2 boostTitleLabel;

            [SerializeField]
            public UILabel2 boostValueLabel;

            public int levelValue;
            public float expValue;
            private float prevExpValue;

            public void ShowScoreBoost(bool isShow)
            {
                if (this.boostObj != null)
                {
                    this.boostObj.SetActive(isShow);
                }
            }

            public void SetScoreBoost(float scoreBoost)
            {
                if (this.boostTitleLabel != null)
                {
                    this.boostTitleLabel.text = TextManager.Instance["AdventureLevel.ScoreBoost.Title"];
                }

                if (this.boostValueLabel != null)
                {
                    // The boost is a fraction shown as a percentage, e.g. 0.15 formats as 15.
                    this.boostValueLabel.text = string.Format(TextManager.Instance["AdventureLevel.ScoreBoost.Value"], scoreBoost * 100f);
                }
            }

            /// <summary>
            /// Stops any running experience tween first so it cannot overwrite the label set here.
            /// </summary>
            public void SetLevel(int level)
            {
	            this.StopExpInfo();
				
                if (this.levelLabel != null)
                {
                    this.levelLabel.text = level.ToString();
                }
            }

            /// <summary>
            /// The percent label truncates, e.g. ratio 0.374 shows "37%"; the gauge gets the raw
            /// ratio.
            /// </summary>
            public void SetExpInfo(float expRatio, double getExp)
            {
	            this.StopExpInfo();
				
				float percent = expRatio * 100f;

                if (this.expRatioLabel != null)
                {
                    this.expRatioLabel.text = string.Format("{0}%", (int)percent);
                }

                if (this.expValueLabel != null)
                {
                    this.expValueLabel.text = string.Format(TextManager.Instance["GameResult.GainedExp"], getExp);
                }

                if (this.expGauge != null)
                {
                    this.expGauge.sliderValue = expRatio;
                }
            }

			/// <summary>
			/// Kills every HOTween tween whose target is this holder, which is the expValue tween
			/// from PlayExpInfo.
			/// </summary>
			public void StopExpInfo()
			{
				HOTween.Kill(this);
			}

            /// <summary>
            /// Tweens expValue from startRatio to endRatio plus the number of levels gained, over
            /// 1.5 s, independent of time scale. Example: level 4 at 0.6 to level 6 at 0.25 tweens
            /// 0.6 to 2.25, and crossing 1 and 2 raises the label to 5 and 6. If the gauge or ratio
            /// label is unassigned, no tween starts and onComplete is not invoked.
            /// </summary>
            public void PlayExpInfo(int startLevel, int endLevel, float startRatio, float endRatio, double getExp, Action onComplete)
            {
	            this.StopExpInfo();
	            
                this.levelValue = startLevel;
                if (this.levelLabel != null)
                {
                    this.levelLabel.text = this.levelValue.ToString();
                }

                if (this.expValueLabel != null)
                {
                    this.expValueLabel.text = string.Format(
						string.Format(TextManager.Instance["GameResult.GainedExp"], getExp)
                    );
                }

                if (this.expGauge != null && this.expRatioLabel != null)
                {
                    this.expValue = startRatio;
                    this.expGauge.sliderValue = startRatio;
                    this.expRatioLabel.text = string.Format("{0}%", (int)(startRatio * 100f));

                    float value = endRatio + (endLevel - startLevel);
					HOTween.To(
                        this, 1.5f, new TweenParms()
                            .Prop("expValue", value)
                            .Ease(EaseType.EaseInOutQuad)
                            .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                            .OnUpdate(OnExpTweenUpdate)
                            .OnComplete(delegate()
                            {
                                // The final snap sets the exact end level and keeps only the
                                // fractional part of endRatio, so the labels end correct even if
                                // updates skipped a whole number.
                                this.SetLevel(endLevel);
                                this.SetExpInfo(
                                    endRatio - (int)endRatio,
                                    getExp
                                );
                                if (onComplete != null)
                                {
                                    onComplete.Invoke();
                                }
                            })
                    );
				}
            }

            /// <summary>
            /// Each update compares the whole part with the previous update's and adds one level
            /// when it changes. The gauge and percent label show only the fraction, so the bar
            /// restarts from empty after each level.
            /// </summary>
            void OnExpTweenUpdate()
            {
                if ((int)this.prevExpValue != (int)this.expValue)
                {
                    ++this.levelValue;
                    if (this.levelLabel != null)
                    {
                        this.levelLabel.text = this.levelValue.ToString();
                    }
                }

                float ratio = this.expValue - (int)this.expValue;
                this.expGauge.sliderValue = ratio;

                this.expRatioLabel.text = string.Format("{0}%", (int)(ratio * 100f));
                this.prevExpValue = this.expValue;
            }

            /// <summary>
            /// The plate sprite name comes from CommonUtil.LeagueGradeToPlateName with the main and
            /// sub grade strings.
            /// </summary>
            public void SetGrade(string mainGrade, string subGrade)
            {
                if (this.gradeIcon != null)
                {
                    this.gradeIcon.spriteName = CommonUtil.LeagueGradeToPlateName(mainGrade, subGrade);
                }
            }
        }

		[System.Serializable]
        private class ResultTopStat
        {
	        [SerializeField]
	        public UILabel2 labelTotalScore;

            [SerializeField]
			public UILabel2 totalScore; // Cumulative Score

            [SerializeField]
            public UILabel2 existScore; // No-new Top

            [SerializeField]
            public UISlicedSprite topBox;

			[SerializeField]
			public UISlicedSprite topBoxNew;

            [SerializeField]
            public UISprite topSign;

			[SerializeField]
            public UILabel2 topSignLabel;

            [SerializeField]
            public UISprite newScore;

			[SerializeField]
            public Color newLabelColor;

			public void SetStableLabels()
			{
				this.labelTotalScore.text = TextManager.Instance ["GameResult.FinalScore"];
			 	this.topSignLabel.text = TextManager.Instance ["GameResult.Record"];
			}

            /// <summary>
            /// The handler parses the total label's text on each animated change and calls newing
            /// whenever it exceeds prvScore. That can happen on many changes, which is why SetNew
            /// guards the Score case. += stacks a handler on each call.
            /// </summary>
            public void AddEvent(long prvScore, Action newing)
            {
                if (this.totalScore != null)
                {
                    this.totalScore.animateTextChanged += delegate(string prev, string text)
                    {
                        long score = StringUtil.GetLong(text);
                        if (prvScore < score)
                        {
                            newing();
                        }
                    };
                }
            }

            /// <summary>
            /// Assigning null drops every handler on the event, not only the one AddEvent added.
            /// </summary>
            public void RemoveEvent()
            {
                if (this.totalScore != null)
                {
                    this.totalScore.animateTextChanged = null;
                }
            }
        }

		[System.Serializable]
        private class ResultMiddleStat
        {
	        [SerializeField]
	        public GameObject ComboBox;

	        [SerializeField]
	        public GameObject DistanceBox;

	        [SerializeField]
	        public UILabel2 labelDistance; // Distance

            [SerializeField]
            public UILabel2 labelKill; // Kill Score

            [SerializeField]
            public UILabel2 labelCombo; // Combo Score

            [SerializeField]
            public UILabel2 valDistance; // Distance Value

            [SerializeField]
            public UILabel2 valKill; // Kill Score Value

            [SerializeField]
            public UILabel2 valCombo; // Combo Score Value

			[SerializeField]
			public UILabel2 recDistance; // Old Record of Distance

            [SerializeField]
            public UILabel2 recKill; // Old Record of Kill Score

            [SerializeField]
            public UILabel2 recCombo; // Old Record of Combo Score

            [SerializeField]
            public UISprite newDistance; // New Record of Distance

            [SerializeField]
            public UISprite newKill; // New Record of Kill Score

            [SerializeField]
            public UISprite newCombo; // New Record of Combo Score

            [SerializeField]
			public UILabel2 cumulDistance; // Cumulative Distance

            [SerializeField]
			public UILabel2 normalMultiplicationCombo; // '/100' label

            [SerializeField]
            public UILabel2 hellMultiplicationCombo; // '/1000' label

            [SerializeField]
            public UILabel2 hellMultiplicationRun; // '/10' label

            [SerializeField]
            public UISprite newDistance_hell; // New Record(hell mode) of Distance
            
            [SerializeField]
            public UISprite newCombo_hell; // New Record(hell mode) of Combo Score

			public void SetStableLabels() 
			{
				this.labelCombo.text = TextManager.Instance ["GameResult.LabelCombo"];
				this.labelKill.text = TextManager.Instance ["GameResult.LabelKill"];
				this.labelDistance.text = TextManager.Instance ["GameResult.LabelRunDistance"];
				this.cumulDistance.text = TextManager.Instance ["GameResult.CumulDistance"];
			}

            public void SetEnableNewKill()
            {
                this.newKill.gameObject.SetActive(true);
            }

            /// <summary>
            /// Each watcher parses its label's current text and compares it with the previous
            /// record. For combo, that text is the divided value SetCombo writes, so prvCombo is
            /// compared with the shown number.
            /// </summary>
            public void AddEvent(
				int prvDistance, Action newingDistance,
				long prvKill, Action newingKill,
				int prvCombo, Action newingCombo
            )
            {
                if (this.valDistance != null)
                {
                    this.valDistance.animateTextChanged += delegate(string prev, string text)
                    {
                        int curDistance = StringUtil.GetInt(text);
                        if (prvDistance < curDistance)
                        {
                            newingDistance();
                        }
                    };
                }
				
                if (this.valKill != null)
                {
                    this.valKill.animateTextChanged += delegate(string prev, string text)
                    {
                        long curKill = StringUtil.GetLong(text);
                        if (prvKill < curKill)
                        {
                            newingKill();
                        }
                    };
                }
				
                if (this.valCombo != null)
                {
                    this.valCombo.animateTextChanged += delegate(string prev, string text)
                    {
                        int curCombo = StringUtil.GetInt(text);
                        if (prvCombo < curCombo)
                        {
                            newingCombo();
                        }
                    };
                }
            }

            /// <summary>
            /// Clears every handler on the three value labels.
            /// </summary>
            public void RemoveEvent()
            {
                this.valDistance.animateTextChanged = null;
                this.valKill.animateTextChanged = null;
                this.valCombo.animateTextChanged = null;
            }
        }

		[System.Serializable]
        private class ResultBottomStat
        {
	        [SerializeField]
	        public UILabel2 labelRuby;

            [SerializeField]
            public UILabel2 cumulRuby;

            [SerializeField]
			public UILabel2 valueRuby;

            [SerializeField]
            public UILabel2 recordRuby;

            [SerializeField]
            public UISprite newRuby;
            
            [SerializeField]
            public UILabel2 lableRubyplus;  // '+ Ruby 보너스'
            
            [SerializeField]
            public UILabel2 rubyplusValue;  // Rubyplus value
			
			[SerializeField]
            public UILabel2 rubyPlusLabel;

			/// <summary>
			/// Both ruby-plus widgets start hidden, so they appear only when SetRubyPlusText and
			/// SetRubyPlusValue enable them.
			/// </summary>
			public void SetStableLabels()
			{
				this.rubyPlusLabel.text = TextManager.Instance ["GameResult.RubyPlus"];
				this.labelRuby.text = TextManager.Instance ["GameResult.LabelRuby"];
				this.cumulRuby.text = TextManager.Instance ["GameResult.CumulRuby"];

                this.lableRubyplus.gameObject.SetActive(false);
                this.rubyplusValue.gameObject.SetActive(false);
			}

            /// <summary>
            /// Parses the ruby value label on each animated change and calls newing whenever it
            /// exceeds prvRuby; SetRubyPlusItem's larger value can also trigger it.
            /// </summary>
            public void AddEvent(int prvRuby, Action newing)
            {
                if (this.valueRuby != null)
                {
                    this.valueRuby.animateTextChanged += delegate(string prev, string text)
                    {
                        int ruby = StringUtil.GetInt(text);
                        if (prvRuby < ruby)
                        {
                            newing();
                        }
                    };
                }
            }

            public void RemoveEvent()
            {
                if (this.valueRuby != null)
                {
                    this.valueRuby.animateTextChanged = null;
                }
            }
        }
    }
}
