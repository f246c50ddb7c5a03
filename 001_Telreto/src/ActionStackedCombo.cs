/*
 * Counts repeated applications of a combo action on its target, awarding score on each one and
 * firing the buffs set up for the count it reaches. Init takes the ceiling from the largest Combo
 * in buffList. Each ProcessApplying raises the counter, adds score and runs every buff whose Combo
 * equals the new count through ProcessBuffEffect. Once the ceiling is reached it makes the target
 * land and die, and only then runs the base step. Reset returns the counter to zero but keeps the
 * ceiling, and the buff effects act through the score, hero, phase and visualization singletons.
 */
using UnityEngine;

public class ActionStackedCombo : ActionBase
{
	#region Parameters
	/// <summary>
	/// Buffs keyed by combo count; a count with no entry fires nothing, and several entries with
	/// the same count all fire.
	/// </summary>
	[SerializeField]
	private System.Collections.Generic.List<ComboBuffElement>	buffList;

	/// <summary>
	/// Hits so far, kept between 0 and maxCombo by the clamp in ProcessApplying.
	/// </summary>
	private		int	currentCombo;
	/// <summary>
	/// Largest Combo found in buffList; it stays 0 when the list is null or empty, so the very
	/// first hit already counts as the maximum.
	/// </summary>
	private		int	maxCombo;

	/// <summary>
	/// Scales the bonus part of each hit's score; ProcessApplying shows the arithmetic.
	/// </summary>
	[SerializeField]
	private		float	comboBonusMultiplier;

	[SerializeField]
	private bool	applyScore = true;
	[SerializeField]
	private int		eachComboScore = 100;
	#endregion

	#region Operation
	/// <summary>
	/// Returns early once isInited is set, so the ceiling is computed and the counter zeroed only
	/// on the first call.
	/// </summary>
	protected override void Init()
	{
		if(isInited) return;
		base.Init();

		// 使いやすい変数にいろいろ代入
		this.currentCombo = 0;
		this.maxCombo = 0;

		// Scans every entry for the largest Combo; for entries with counts 1, 3 and 5, maxCombo
		// becomes 5.
		if(buffList != null && buffList.Count > 0)
		{
			System.Collections.Generic.List<ComboBuffElement>	.Enumerator myEnum = buffList.GetEnumerator();
			while(myEnum.MoveNext())
			{
				this.maxCombo = Mathf.Max(this.maxCombo, myEnum.Current.Combo);
			}
		}
	}

	/// <summary>
	/// The buff for the new count is applied before the max check, so a buff placed on the top
	/// count still fires on the hit that removes the target; base.ProcessApplying runs last, after
	/// any death.
	/// </summary>
	protected override void ProcessApplying() 
	{
		// コンボクライムが発生したことをハンドル処理
		this.currentCombo = Mathf.Clamp(this.currentCombo + 1, 0, this.maxCombo);

		// Each hit scores eachComboScore plus that value times comboBonusMultiplier, truncated to
		// int: 100 with 0.25 gives 125, and 100 with 0.333 gives 133. The amount is the same
		// whatever the current combo count.
		ScoreController.Instance.AddScore(this.eachComboScore + ((int)((float)this.eachComboScore * this.comboBonusMultiplier)));

		// コンボ状況に応じて特殊効果を処理
		this.CheckComboEffect(this.currentCombo);

		// 最大コンボに達したら消える
		if(this.currentCombo >= this.maxCombo) this.OnReachedMaxCombo();

		base.ProcessApplying();
	}

	/// <summary>
	/// Only currentCombo is cleared; maxCombo keeps the value computed in Init.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		// コンボを0に
		this.currentCombo = 0;
	}

	// Effectを処理
	private void CheckComboEffect(int combo)
	{
		// 各コンボ項目(ComboBuffElement)を探してバッファーの効果を得る
		if(buffList != null && buffList.Count > 0)
		{
			System.Collections.Generic.List<ComboBuffElement>	.Enumerator myEnum;
			myEnum = buffList.GetEnumerator();
			// There is no break after a match, so every entry with this count fires, in list
			// order.
			while(myEnum.MoveNext())
			{
				// コンボが見つかったら処理
				if(myEnum.Current.Combo == combo)
				{
					this.ProcessBuffEffect(myEnum.Current.BuffKind);
				}
			}
		}
	}

	/// <summary>
	/// Most kinds follow one pattern. When the hero is not berserk the effect runs, and its own HUD
	/// appears only in PLAY, with the ignored HUD in any other phase. While the hero is berserk the
	/// effect is replaced by the ignored HUD plus a 100 point bonus. The RUBY, STORY_OBJECTIVE and
	/// JUMP kinds skip the berserk check, and kinds without a case do nothing.
	/// </summary>
	private void ProcessBuffEffect(ItemToAdd itemBuff)
	{
		switch(itemBuff)
		{
			// A single ruby is added with no visual; the 5 and 10 cases also show the ruby effect.
			case ItemToAdd.RUBY_1:
				ScoreController.Instance.AddGold(1);
				break;

			case ItemToAdd.RUBY_5:
				ScoreController.Instance.AddGold(5);
				// コンボプラスルビー5個のエフェクトを発生させる
				VisualizationController.Instance.ShowRubies(5);
				break;

			case ItemToAdd.RUBY_10:
				ScoreController.Instance.AddGold(10);
				// コンボプラスルビー10個のエフェクトを発生させる
				VisualizationController.Instance.ShowRubies(10);
				break;

			// A berserk buff while already berserk pays the 100 point bonus instead of starting
			// the mode again.
			case ItemToAdd.BERSERK:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// 狂乱モードを処理
					HeroController.Instance.HeroEffect.ProcessBerserk();

					// プレイ中の場合のみ狂乱モードHUDを表示
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// 狂乱モードHUDを表示
						VisualizationController.Instance.ShowBerserkerHUD();
					}
					else
					{
						VisualizationController.Instance.ShowIgnoredHUD();	// IGNORE HUD
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.MAGNET:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// マグネット発動メソッドを実行
					HeroController.Instance.HeroEffect.ProcessMagnet();

					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// マグネットHUDを表示
						VisualizationController.Instance.ShowMagnetHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			// Resurrection runs whenever the hero is not berserk, whatever the phase. The
			// condition only picks the HUD: the resurrect HUD needs TELEPORT or PLAY and an active
			// hero count that differs from the current maximum.
			case ItemToAdd.RESURRECT:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					if((PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT || PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY) && (HeroController.Instance.ActiveHeroCount != HeroController.Instance.CurrentMaxHeroesCount))
					{
						// リザレクトHUDを表示
						VisualizationController.Instance.ShowResurrectHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
					HeroController.Instance.HeroEffect.ProcessResurrection(false);
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.ATTACK_RAISE:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// 攻撃力アップEffectを発動
					HeroController.Instance.HeroEffect.ProcessAttackRaise();
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// 攻撃力アップHUDを表示
						VisualizationController.Instance.ShowAttackRaiseHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.COOLTIME_DECREASE:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// クールタイムディクリースアクション発動
					HeroController.Instance.HeroEffect.ProcessCooltimeDecrease();
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// クールタイムディクリースHUDを表示
						VisualizationController.Instance.ShowCooltimeDecreaseHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.INVISIBLE:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// 無敵発動
					HeroController.Instance.HeroEffect.ProcessInvisible();
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// 無敵HUDを表示
						VisualizationController.Instance.ShowInvisibleHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.TIME:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// タイム増加発動
					HeroController.Instance.HeroEffect.ProcessTime();
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// タイム増加HUD
						VisualizationController.Instance.ShowTimeHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.LIGHTNING:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// Lightning does not restart while already active, and outside PLAY it is
					// not triggered at all, only the ignored HUD.
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY && !HeroController.Instance.HeroEffect.IsLightning)
					{
						// ライトニング発動とHUDを表示
						HeroController.Instance.HeroEffect.ProcessLightning();
						VisualizationController.Instance.ShowLightningHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			case ItemToAdd.CHANGED_POSITION:
				if(!HeroController.Instance.HeroEffect.IsBerserk)
				{
					// ポジション入れ替え
					HeroController.Instance.HeroEffect.ProcessChangedPosition();
					if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
					{
						// ポジション入れ替えHUDを表示
						VisualizationController.Instance.ShowChangedPositionHUD();
					}
					else
					{
						// IGNORE HUD
						VisualizationController.Instance.ShowIgnoredHUD();
					}
				}
				else
				{
					// IGNORE HUD
					VisualizationController.Instance.ShowIgnoredHUD();
					// スコアボーナス100
					ScoreController.Instance.AddScore(100, true);
				}
				break;

			// Counts a drop item and shows it regardless of berserk state or phase.
			case ItemToAdd.STORY_OBJECTIVE:
				ScoreController.Instance.AddDropItem();
				VisualizationController.Instance.ShowDropItem();
				break;

			// Makes the hero jump through the item jump path, with no HUD and no berserk check.
			case ItemToAdd.JUMP:
				HeroController.Instance.JumpByItem();
				break;
		}
	}

	/// <summary>
	/// OnLanding is called before Die so the target goes through its landing handling before it is
	/// removed; a null target makes this do nothing.
	/// </summary>
	private void OnReachedMaxCombo()
	{
		// 最大コンボに達したらターゲットは消える
		if(this.targetActor != null)
		{
			// ターゲットに着地コールバック関数をわざと呼ぶ
			this.targetActor.OnLanding();

			// ターゲットが消える
			this.targetActor.Die(EventTypeForAction.DYING_ANYWAY);
		}
	}
	#endregion
}

/// <summary>
/// Serialized pair of a combo count and the ItemToAdd granted when the counter equals that count;
/// both are read-only outside the inspector.
/// </summary>
[System.Serializable]
public class ComboBuffElement
{
	#region Parameters
	[SerializeField]
	private int combo;
	public int Combo	{	get{	return combo;	}	}

	[SerializeField]
	private ItemToAdd buffKind;
	public ItemToAdd BuffKind	{	get{	return buffKind;	}	}
	#endregion
}
