/*
 * Keeps an actor's HUD gauge in step with either its HP or, for the first hero, its attack
 * cooldown. It also shows damage, clash and one-kill texts through HUDController. On spawn it
 * waits a frame before finding the gauge in the HUD carrier; Update then refreshes the gauge each
 * frame, and despawn clears the gauge and the stored value.
 */
using UnityEngine;
using System.Collections;

public class ObjectHUDAnimation : MonoBehaviour
{
	[SerializeField]
	private ObjectActor owner;
	private ObjectActorInteractive ownerInteractive;
	private ActionAddAttackActor ownerAttackAction;

	[SerializeField]
	private Telreto.FxR.GUI.HUDCarrier hudCarrier;

	private Telreto.FxR.GUI.HUDGauge hudGauge;

	/// <summary>
	/// Last HP sent to the gauge; the gauge is updated only when CurrentHP differs from it.
	/// </summary>
	private float previousValue = 0;

	[SerializeField]
	private HUDAnimationType animationType;

	private bool isInited = false;

	private string criticalMessage = string.Empty;
	private string clashMessage = string.Empty;
	private string onekillMessage = string.Empty;

	void OnSpawned()
	{
		StartCoroutine (FindAfter1Tic());
	}
	
	void OnDespawned()
	{
		hudGauge = null;
		previousValue = 0;
	}
	
	IEnumerator FindAfter1Tic()
	{
		// Yielding waits one frame before searching the carrier's HUD list.
		yield return 1;
		
		// Takes the first entry in the list that is a HUDGauge; if there is none, the gauge stays
		// null and Update does nothing.
		Telreto.FxR.GUI.HUD tmp = hudCarrier.HUDList.Find(n=>n is Telreto.FxR.GUI.HUDGauge);
		if (tmp != null)
		{
			hudGauge = tmp as Telreto.FxR.GUI.HUDGauge;
		}
	}
	
	void Update ()
	{
		Init ();

		if (hudGauge != null
		    && owner != null)
		{
			if (animationType == HUDAnimationType.HP)
			{
				if (previousValue != owner.CurrentHP)
				{
					hudGauge.SetValue (owner.HpLeftRatio);
					previousValue = owner.CurrentHP;
				}
			}
			else
			{
				if (HeroController.Instance.FirstHero == ownerInteractive)
				{
					// Cooldown progress is clamped to 0–1, so 1.3 shows full. Every other actor's
					// gauge shows 0.
					hudGauge.SetValue(Mathf.Clamp01(ownerAttackAction.CoolCompleted));
				}
				else
				{
					hudGauge.SetValue(0);
				}
			}
		}
	}

	public void Init()
	{
		if (isInited)
		{
			return;
		}
		
		isInited = true;

		criticalMessage = Telreto.FxR.TextManager.Instance["Ingame.Critical"];
		clashMessage = Telreto.FxR.TextManager.Instance["Ingame.Clash"];
		onekillMessage = Telreto.FxR.TextManager.Instance["Ingame.Onekill"];

		ownerInteractive = owner as ObjectActorInteractive;
		// The owner must be assigned before Init, which casts it and finds its attack action.
		ownerAttackAction = owner.GetComponentInChildren<ActionAddAttackActor>();
	}
	
	public void ShowOnekill(bool isAfterCritical)
	{
		Init ();

		if (owner != null)
		{
			Telreto.FxR.GUI.HUDController.Instance.ShowHUDText(hudCarrier.gameObject, Telreto.FxR.GUI.HUDController.Instance.OnekillName, new Vector3(0,100,0), 30, 0.5f);
		}
	}
	
	public void ShowClash ()
	{
		Init ();

		if (owner != null)
		{
			Telreto.FxR.GUI.HUDController.Instance.ShowHUDText(hudCarrier.gameObject, Telreto.FxR.GUI.HUDController.Instance.ClashName, new Vector3(0,100,0), 30, 0.5f);
		}
	}

	public void ShowHPChange (int damage, bool isCritical)
	{
		Init ();

		if (owner != null)
		{
			Telreto.FxR.GUI.HUDController.Instance.ShowDamageHUD(hudCarrier.gameObject, damage, isCritical);
		}
	}
}
