/*
 * Base for animations attached to an actor. It holds the serialized names and events that decide
 * which animation plays and when, builds the final animation name from a slot's data, and looks up
 * an optional global setting that subclasses check before playing. Each virtual entry point first
 * calls Init, which runs only once, so a subclass may be called before Unity's Start.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR;

public class ObjectAnimation : MonoBehaviour
{
	[SerializeField]
	protected ObjectActor ownerActor;

	[SerializeField]
	private EventTypeForAction startingEvent;

	[SerializeField]
	private EventTypeForAction stopEvent;

	[SerializeField]
	protected string animationLookupName;

	[SerializeField]
	protected string animationName;

	[SerializeField]
	protected string preFix = string.Empty;

	[SerializeField]
	protected string postFix = string.Empty;

	[SerializeField]
	private string globalSettingToCheck = string.Empty;

	[SerializeField]
	protected bool checkSettingIfNot = false;
	/// <summary>
	/// Null when no SettingController exists or the setting was cleared; in that case subclasses
	/// play regardless of settings.
	/// </summary>
	protected BoolCarrier globalSettingBoolCarrier;


	public ObjectActor OwnerActor
	{
		get
		{
			return ownerActor;
		}
	}
	
	public EventTypeForAction StartingEvent
	{
		get
		{
			return startingEvent;
		}
	}
	
	public EventTypeForAction StopEvent
	{
		get
		{
			return stopEvent;
		}
	}
	
	public string AnimationLookupName
	{
		get
		{
			return animationLookupName;
		}
	}
	
	public string AnimationName
	{
		get
		{
			return animationName;
		}
		set
		{
			animationName = value;
		}
	}

	private void Start()
	{
		Init ();
	}

	private bool isInited = false;
	private void Init()
	{
		if (isInited)
		{
			return;
		}

		// The flag is set before SetRefs because the base SetRefs calls Init again, and that
		// nested call must return at once.
		isInited = true;
		
		SetRefs();
		
		// The setting lookup happens only when an object named SettingController is in the scene.
		if (GameObject.Find("SettingController") != null)
		{
			// 스토리모드 제한
			if (ModelManager.Instance.SettingStorage.StoryModeActive
			    &&	ModelManager.Instance.StoryStorage.IsActiveRestrictionType(IngameRestrictionType.Option, "Spike")
			    && globalSettingToCheck=="Option_Spike")
			{
				// In story mode with the Spike option restricted, the Option_Spike setting is
				// dropped, so no carrier is looked up for it.
				globalSettingToCheck= null;
			}
			if (globalSettingToCheck != null)
			{
				globalSettingBoolCarrier = SettingController.Instance.GetBoolCarrierWithName(globalSettingToCheck);
			}
		}
	}

	public virtual void LoadResource(SlotToActor slotToActor)
	{
		Init ();
		
		if (slotToActor != null)
		{
			// A non-empty slot value is wrapped in preFix and postFix: prefix "Hit_" and value
			// "Sword" give "Hit_Sword". A missing or empty value keeps the serialized
			// animationName.
			string tmpString = slotToActor.GetDictionaryString(animationLookupName);
			if (tmpString != null	&&	tmpString != string.Empty)
			{
				animationName = preFix + tmpString + postFix;
			}
		}
	}
	
	protected virtual void SetRefs ()
	{
		Init ();
	}
	
	public virtual void StartAnimation ()
	{
		Init ();
	}
		
	public virtual void StopAnimation ()
	{
		Init ();
	}
	
	public virtual void StopAnimationAfter (float time)
	{
		Init ();
	}

	public virtual float CheckTimeLeft()
	{
		Init ();
		// The base has no running animation, so it reports no time left.
		return 0;
	}
	
	IEnumerator stopAfterEventFiredCoroutine (float delay)
	{
		yield return new WaitForSeconds (delay);
		StopAnimation ();
	}
}
