/*
 * Turns keyboard, touch and on-screen button input into hero actions. Instance finds the
 * controller by GameObject name, which Awake sets, and caches it until destroy. Update polls keys
 * and new touches only in TELEPORT and PLAY, while the AttackInput coroutine repeats attacks for
 * touches held on the right half. Actions go through Call methods that check phase and
 * PossibleInput, plus story restrictions for attack and jump, before calling heroController.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;

// ゲーム中のクリック入力をキャラ操作にて変換させることを担当する
public class InputController : MonoBehaviour 
{
	protected static string lookupName = "InputController";
	/* Singleton Instance */
	public static InputController Instance
	{
		get
		{
			// When the object is missing it returns null without caching, so the name lookup
			// repeats on every access until the object exists.
			if(instance == null)
			{
				// ヒエラルキーから取得してインスタンスをつかむ
				GameObject inputControllerGameObject = GameObject.Find(InputController.lookupName);
				if(inputControllerGameObject == null)
				{
					return  null;
				}
				else
				{
					instance = inputControllerGameObject.GetComponent<InputController>();
					return instance;
				}
			}
			else
			{
				return instance;
			}
		}
	}
	
	private static InputController instance;
	
	/// <summary>
	/// Decides which Call methods reach the hero: ALL enables every action, while ATTACK or JUMP
	/// enables only that one.
	/// </summary>
	private IngameInputCondition possibleInput;
	[SerializeField]
	private HeroController heroController;

	// Jump軸の入力中かどうか(変化がある時だけ1回行う)
	private bool isAxisInUse;

	//UI界面接触用的相机
	[SerializeField]
	private Camera inputCam;
	//针对接触的UI指定一个实际layer值
	[SerializeField]
	private LayerMask inputLayer;
	//位置接触时返回的Ray
	private Ray inputRay;
	//接触确定Layer层的UI的话返回的光线
	private RaycastHit hit;
	//将LayerMask 数字化
	private int inputLayerIndex;
	
	private void Awake()
	{
		// Renaming the object is what lets the name lookup in Instance find it.
		this.name = lookupName;

		// 画面タップの攻撃入力を定期的にチェックするコルーチン
		StartCoroutine(AttackInput());

		// レイヤーインデックスは常時固定
		inputLayerIndex = inputLayer.value;
	}

	void OnDestroy()
	{
		instance = null;
	}
	
	public IngameInputCondition PossibleInput
	{
		get{return possibleInput;}
		set{possibleInput = value;}
	}

	void Update () 
	{
		// 入力を受け付けるのは、テレポートとプレイ中
		if(PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT || PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)	
		{
			this.CheckKeyboardInput();
			
			this.CheckScreenInput();
		}
	}

	// 0.5秒ごとに画面タッチの攻撃処理を行う
	IEnumerator AttackInput()
	{
		// Reschedules itself every 0.5 s, so a touch held still on the right half attacks twice a
		// second while in PLAY.
		yield return new WaitForSeconds(0.5f);

		// 画面右側で押し続けているタッチを認識
		if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
		{
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase == TouchPhase.Stationary) 
				{   
					// 右側
					if(touch.position.x >= Screen.width/2) 
					{
						this.CallAttack();
					}
				}
			}
		}
		
		StartCoroutine(this.AttackInput());
	}

	/// <summary>
	/// Axis values stay nonzero while held, so isAxisInUse makes the axis jump fire once per press
	/// and re-arms only when the axis returns to 0.
	/// </summary>
	public void CheckKeyboardInput()
	{
		// GetAxisの場合は, GetButtonDownのように動作しないの対策
		if(Input.GetAxisRaw ("Jump") != 0.0f && isAxisInUse == false)
		{
			CallJump();
			isAxisInUse = true;
		}
		// 認識できない時には，そのまま入力軸値を0で戻る
		if(Input.GetAxisRaw ("Jump") == 0.0f)
		{
			isAxisInUse = false;
		}

		// ジャンプキー入力の場合
		if( Input.GetKeyDown(KeyCode.UpArrow) )
		{
			this.CallJump();
		}
		// アイテムジャンプ
		if( Input.GetKeyDown(KeyCode.RightArrow) )
		{
			this.CallJumpByItem();
		}
		// 攻撃キー入力の場合
		if(Input.GetKeyDown(KeyCode.Space) || Input.GetAxis ("Fire") > 0.0f) 
		{
			// Space fires once per press, but a positive Fire axis calls attack on every frame it
			// stays held.
			this.CallAttack();
		}
		
	}

	// 画面入力(左側はジャンプ、右側は攻撃)
	public void CheckScreenInput()
	{
		foreach (Touch touch in Input.touches)
		{
			// Only touches that begin this frame count, and touches on the GUI layer are left to
			// the GUI.
			if(touch.phase == TouchPhase.Began && !IsGUITouched(touch.position))
			{
				if(touch.position.x < Screen.width/2)
				{
					this.CallJump();
				}
				else
				{
					this.CallAttack();
				}
			}
		}
	}

	//UIの位置にボタンを押す状態を把握
	private bool IsGUITouched(Vector3 inputPos){
		
		bool isTouched = false;
		//UI用のカメラがnullならば破棄
		if(inputCam == null){
			return false;
		}
		
		//カメラから押す位置に有線を飛ばして光線が当たっているか判断
		inputRay  = inputCam.ScreenPointToRay(inputPos);
		// The ray has no mask, so the nearest object on any layer is tested. The equality then
		// matches only when the mask is exactly that layer's single bit: layer 5 gives 32, so a
		// mask holding layers 5 and 8 never matches.
		if (Physics.Raycast(inputRay, out hit))
		{ 
			//光線に当たったオブジェクトが、指定したレイヤーLayerに含まれているかどうかを判断する。
			if(inputLayerIndex.Equals(1 << hit.transform.gameObject.layer))
			{
				isTouched = true;
			}
		}
		else{
			isTouched = false;
		}
		return isTouched;
	}

	public void OnPuaseButtonPressed()
	{
		if(!TutorialController.Instance.IsTutorial) PhaseController.Instance.PauseOrUnPauseGame();
	}

	public void OnBerserkButtonPressed()
	{
		this.CallBerserk();
	}

	public void OnTeleportButtonPressed()
	{
		this.CallTeleport();
	}

	public void OnRestartButtonPressed()
	{
	}

	public void OnMainButtonPressed()
	{
		// Quitting to main works only while the game is stopped, and records the end as a user end
		// before quitting.
		if(PhaseController.Instance.CurrentGamePhase != GamePhase.STOP) return;
		
		PhaseController.Instance.endReason = EndReason.USER_END;
		PhaseController.Instance.SetQuitGame();
	}
    
	public void OnJumpButtonPressed()
	{
		this.CallJump();
	}

	public void OnAttackButtonPressed()
	{
		this.CallAttack();
	}

	/// <summary>
	/// Refused during the tutorial, and the input must be ALL.
	/// </summary>
	private void CallTeleport()
	{
		// Tutorialならば抜け出す
		if(TutorialController.Instance.IsTutorial) return;
		
		// 処理
		if(this.PossibleInput == IngameInputCondition.ALL)
		{
			this.heroController.TeleportInput();
		}
	}

	private void CallAttack()
	{
		// ストーリーモードで攻撃が制限されている場合は使用不可
		if(ModelManager.Instance.SettingStorage.StoryModeActive && ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Attack)) return;

		if(PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT || 
			PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
		{
			// 攻撃が可能な場合
			if(this.PossibleInput == IngameInputCondition.ALL || this.PossibleInput == IngameInputCondition.ATTACK)
			{
				// Any accepted input sets the tutorial flag before the hero acts.
				TutorialController.Instance.IsOutConditionInputMet = true;

				// タップ通知
				VisualizationController.Instance.SetColorOfAttackButton();

				this.heroController.AttackInput();
			}
		}
	}

	private void CallJump()
	{
		// ストーリーモードでジャンプが制限されている場合は使用不可
		if(ModelManager.Instance.SettingStorage.StoryModeActive && ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Jump)) return;

		if(PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT || 
			PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
		{
			// ジャンプが可能な場合
			if(this.PossibleInput == IngameInputCondition.ALL || this.PossibleInput == IngameInputCondition.JUMP)
			{
				TutorialController.Instance.IsOutConditionInputMet = true;

				// ジャンプ通知
				VisualizationController.Instance.SetColorOfJumpButton();

				this.heroController.JumpInput();
			}
		}
	}

	/// <summary>
	/// Same checks as CallJump but without lighting the jump button, ending in the hero's item
	/// jump.
	/// </summary>
	private void CallJumpByItem()
	{
		// ストーリーモードでジャンプが制限されている場合は使用不可
		if(ModelManager.Instance.SettingStorage.StoryModeActive && ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Jump)) return;

		if(PhaseController.Instance.CurrentGamePhase == GamePhase.TELEPORT || 
			PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY)
		{
			// ジャンプが可能な場合
			if(this.PossibleInput == IngameInputCondition.ALL || this.PossibleInput == IngameInputCondition.JUMP)
			{
				TutorialController.Instance.IsOutConditionInputMet = true;

				this.heroController.JumpByItem();
			}
		}
	}

	/// <summary>
	/// Has no story restriction check and does not accept TELEPORT; only PLAY with input ALL is
	/// allowed.
	/// </summary>
	private void CallBerserk()
	{
		// プレイ中で全入力が可能な場合のみ狂乱可
		if(PhaseController.Instance.CurrentGamePhase == GamePhase.PLAY &&  this.PossibleInput == IngameInputCondition.ALL)
		{
			TutorialController.Instance.IsOutConditionInputMet = true;

			this.heroController.BerserkInput();
			VisualizationController.Instance.SetBerserkButtonTransparent();
		}
	}
	
}
