/*
 * Places the camera at an offset from the first hero, tweening the offset when the hero count
 * changes. SetCamera runs every LateUpdate and calls Init once, which calls ChangeTarget.
 * ChangeTarget picks the offset for the active hero count, widens its x for the screen aspect and
 * tweens CurrentOffset toward it. SetCamera takes x and z from CurrentOffset and y from the hero
 * plus the offset, and adds a speed-based offset in blitz mode.
 */
using UnityEngine;
using Holoville.HOTween;
using Telreto.FxR;

// メインにCameraが位置する
public class CameraFollowingFirstCharacter : MonoBehaviour
{
	[SerializeField]
	private	bool isAvail;

	private ObjectActorInteractive target;

	[SerializeField]
	private Vector3 offsetForTutorial = new Vector3(5.0f, 11.0f, -16.5f);

	[SerializeField]
	private System.Collections.Generic.List<Vector3>	offsetList = new System.Collections.Generic.List<Vector3>();

	[SerializeField]
	private float	interpolationDuration = 1.0f;

	public Vector3 CurrentOffset;
	private Vector3 targetOffset;

	private bool isInited;
	
	private Vector3	tmpCameraPosition;
	
	[SerializeField]
	private float	BerserkZoomInFactor = 5.0f;	// DESPAWNからBERZERKにした時に狭くするための値
	[SerializeField]
	private	float	BerserkZoomOutFactor = 10.0f;	// BERZERKから戻ってくる時

	// 最大速度を抜けた時の加算値を決定
	public Vector3	speedOffsetMax = new Vector3(0.0f, 20.0f, -20.0f);

	void Init()
	{
		if(isInited) return;
		isInited = true;

		ChangeTarget();
	}

	void LateUpdate()
	{
		this.SetCamera();
	}
	
	// HeroControllerで直接コールしてターゲット変更
	public void ChangeTarget()
	{
		if(!isAvail) return;

		// Without a first hero the target stays as it was, and the tween below heads for the last
		// targetOffset.
		if(HeroController.Instance.FirstHero != null)
		{
			// The offset index is 4 minus the active heroes, clamped to 0..3, so four heroes use
			// entry 0 and one uses entry 3; offsetList needs at least four entries. The x is then
			// scaled against 4:3, staying unchanged at 4:3 and growing about 1.33 times at 16:9.
			target = HeroController.Instance.FirstHero;

			// 目標地点Offset
			targetOffset = offsetList[Mathf.Clamp(4 - HeroController.Instance.ActiveHeroCount, 0, 3)];	

			//Screen.width対Screen.heightの比率に応じてカメラが変更する。
			targetOffset = new Vector3(targetOffset.x * Screen.width / Screen.height * 3.0f / 4.0f, targetOffset.y, targetOffset.z);
		}
		
		// Killing this object's tweens first keeps an older offset tween from running against the
		// new one.
		HOTween.Kill(this);
		HOTween.To(this, this.interpolationDuration, new TweenParms().Prop("CurrentOffset", this.targetOffset).Ease(EaseType.EaseOutCirc));
	}

	void SetCamera()
	{
		if(!isAvail) return;
		
		this.Init();
		
		if(target != null && target.IsTrackingAvail == true)	// NEXTの場合のためにIsTrackingAvailを追加
		{
			// 使いやすい形式のベクター値を変数に代入
			this.tmpCameraPosition.x = this.CurrentOffset.x;
			// Only y follows the hero, held between 7 and 50; x and z come from the offset alone.
			this.tmpCameraPosition.y = Mathf.Clamp(target.InterpolatedVisualization.transform.position.y + this.CurrentOffset.y, 7.0f, 50.0f);
			this.tmpCameraPosition.z = this.CurrentOffset.z;
	
			if(ModelManager.Instance.SettingStorage.BlitzModeActive &&
				BlitzModeController.Instance.CurrentBlitzLevel > 0)
			{
				this.tmpCameraPosition += Vector3.Lerp(Vector3.zero, this.speedOffsetMax, this.ProgressOfReachingMaxSpeed());
			}

			this.transform.position = tmpCameraPosition;
		}
	}
	
	/// <summary>
	/// Example: a base speed of 10, max of 20 and current speed of 15 give 0.5, so blitz adds half
	/// of speedOffsetMax, (0, 10, −10).
	/// </summary>
	private float ProgressOfReachingMaxSpeed()
	{
		// 基本スピードより遅い時の進行率はゼロにしている
		if(SpeedController.Instance.ResultSpeedIndependant < SpeedController.Instance.BaseSpeed) return 0.0f;
		// Zero at base speed and 1 at max speed; beyond max speed the value grows past 1 and
		// Lerp then clamps to the full offset.
		return (SpeedController.Instance.ResultSpeedIndependant - SpeedController.Instance.BaseSpeed) / (SpeedController.Instance.MaxSpeed - SpeedController.Instance.BaseSpeed);
	}
	
	void OnDestroy()
	{
		HOTween.Kill(this);
	}
}
