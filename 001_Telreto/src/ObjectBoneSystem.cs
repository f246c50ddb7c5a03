/*
 * Drives an actor's EasyMotion2D bone animation. On first use it splits the source clip into named
 * clips from an item list, then plays a master clip that other clips return to when they end.
 * LoadResources reads pivot, skin and weapon-part data from a slot, replays the master clip, and
 * swaps in weapon sprites and a skin texture. It also handles visibility on spawn and despawn, the
 * knee pivot offset, and color effects such as blinking and hit flashes. Most entry points call
 * Init first, so the component works before Start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EasyMotion2D;
using Telreto.FxR;

public class ObjectBoneSystem : MonoBehaviour
{
	[SerializeField]
	private EasyMotion2D.SpriteAnimation boneAnimation;
	[SerializeField]
	private EasyMotion2D.SpriteRenderer boneRenderer;

	private SlotModel slotModelToUse;

	[SerializeField]
	private bool isDebug;
	private bool isInited = false;
	[SerializeField]
	private bool shouldIgnorePivotSettings;
	[SerializeField]
	private bool showWhenNotAlive;

	private SpriteGroup weaponSpriteGroup;
	
	[SerializeField]
	private ObjectBoneAnimationItemList itemList;

	private Dictionary<string, SpriteAnimationState> stateCache = new Dictionary<string, SpriteAnimationState>();
	public bool ShouldChangePivotToKnee
	{
		get
		{
			return shouldChangePivotToKnee;
		}
	}
	/// <summary>
	/// Set from the slot's Actor/Pivot value; ResetPivot then lowers the renderer by 0.5 while it
	/// is true.
	/// </summary>
	private bool shouldChangePivotToKnee;

	[SerializeField]
	private string originalAtlasName = string.Empty;
	[SerializeField]
	private string skinName = string.Empty;

	[SerializeField]
	private string masterAnimationLookupName = string.Empty;
	[SerializeField]
	private string masterAnimationName = string.Empty;

	/// <summary>
	/// Maps attached sprite names to weapon sprite frame names; LoadResources fills it and
	/// ApplySkin reads it.
	/// </summary>
	private Dictionary<string,string> replaceDictionary = new Dictionary<string, string>();
	
	/// <summary>
	/// Part names used as keys with empty values when the slot has no Weapon/SkinNameList.
	/// </summary>
	[SerializeField]
	private List<string> replaceDictionaryContentsWhenEmpty = new List<string>();

	public bool CanChangePlaying
	{
		get
		{
			return canChangePlaying;
		}
		set
		{
			canChangePlaying = value;
		}
	}
	/// <summary>
	/// While false, PlayClip ignores every request and the current clip keeps running.
	/// </summary>
	private bool canChangePlaying = true;

	void Start()
	{
		Init ();
	}

	private void Init()
	{
		if (isInited)
		{
			return;
		}

		isInited = true;

		weaponSpriteGroup = ResourceManager.Instance.LoadSpriteGroupResource("WeaponAssets");
		
		// The child SpriteAnimation found here replaces any serialized reference.
		boneAnimation = GetComponentInChildren<EasyMotion2D.SpriteAnimation>();
		
		boneAnimation.rotateClosestWhenCrossFade = true;
		// Autoplay is off and playback is stopped, so nothing runs until a clip is requested.
		boneAnimation.playAutomatically = false;
		boneAnimation.Stop ();
		boneRenderer = GetComponentInChildren<EasyMotion2D.SpriteRenderer>();

		// Clips are built before anything can call PlayClip, which indexes them by name.
		BuildAnimation ();

		StartCoroutine (FirstFrame ());
	}

	IEnumerator FirstFrame ()
	{
		// The renderer stays invisible until the end of the frame in which Init ran.
		boneRenderer.visible = false;
		boneRenderer.renderer.enabled = false;
		
		yield return new WaitForEndOfFrame();
		
		boneRenderer.visible = true;
		boneRenderer.renderer.enabled = true;
	}

	public void OnSpawned()
	{
		Init ();

		// Objects set to show when not alive were never hidden on despawn, so spawning leaves them
		// as they are.
		if (boneRenderer != null && !showWhenNotAlive)
		{
			boneRenderer.visible = true;
			boneRenderer.renderer.enabled = true;
			boneRenderer.color = new Color(1,1,1,1);
		}

		ResetPivot ();
	}
	
	public void OnDespawned()
	{
		Init ();

		if (boneAnimation != null)
		{
			boneAnimation.StopAll();
			boneAnimation.Stop ();
		}

		if (boneRenderer != null && !showWhenNotAlive)
		{
			boneRenderer.visible = false;
			boneRenderer.renderer.enabled = false;
		}
	}
	
	public void LoadResources (SlotToActor slotToActor)
	{
		Init ();

		// Settings are reapplied only when the slot model changed; otherwise only the master clip
		// restarts.
		if (slotModelToUse != slotToActor.SlotModelToUse)
		{
			slotModelToUse = slotToActor.SlotModelToUse;
			
			if (slotToActor != null)
			{
				string tmpString = null;
				
				if (!shouldIgnorePivotSettings)
				{
					tmpString = slotToActor.GetDictionaryString("Actor/Pivot");
					// A slot without Actor/Pivot keeps the default pivot, as any value other
					// than Knee does.
					if (tmpString != null && tmpString.Equals("Knee"))
					{
						shouldChangePivotToKnee = true;
					}
					else
					{
						shouldChangePivotToKnee = false;
					}
				}

				tmpString = slotToActor.GetDictionaryString("Actor/SkinName");
				if (tmpString != null)
				{
					skinName = tmpString;
				}

				Dictionary<string,string> tmpDict = slotToActor.GetDictionaryDictionary("Weapon/SkinNameList");
				if (tmpDict != null)
				{
					// The slot's weapon list replaces the whole dictionary, so no entries from a
					// previous slot remain.
					replaceDictionary.Clear ();
					foreach (KeyValuePair<string,string> kvp in tmpDict)
					{
						replaceDictionary.Add (kvp.Key, kvp.Value);
					}
				}
				else
				{
					replaceDictionary.Clear ();
					foreach (string str in replaceDictionaryContentsWhenEmpty)
					{
						replaceDictionary.Add (str, string.Empty);
					}
				}
				
				tmpString = slotToActor.GetDictionaryString(masterAnimationLookupName);
				if (tmpString != null	&&	tmpString != string.Empty)
				{
					masterAnimationName = tmpString;
				}
				
				// The master clip plays and CalculateData runs before ApplySkin swaps sprites and
				// textures.
				PlayMasterClip();
				
				boneAnimation.CalculateData();
				
				ApplySkin ();
			}
		}
		else
		{
			Debug.Log ("Aleady Applied Settings: " + transform.parent.gameObject.name);
			PlayMasterClip();
		}
	}
	
	void ApplySkin ()
	{
		Init ();

		// With no skin name, neither weapon parts nor textures are changed.
		if (skinName == string.Empty)
		{
			return;
		}

		if (boneAnimation != null)
		{
			int attachSpriteCount = boneRenderer.GetAttachSpriteCount();
			for (int i = 0; i < attachSpriteCount; ++i)
			{
				SpriteTransform sprTransform = boneRenderer.GetSpriteTransform(i);
				
				foreach(KeyValuePair<string,string> kvp in replaceDictionary)
				{
					// Each attached sprite is matched against every dictionary key by name. A
					// matching part shows the weapon frame named by the value, or is hidden when
					// the group has no frame with that name.
					if (sprTransform != null
					    && sprTransform.name == kvp.Key)
					{
						if (weaponSpriteGroup == null)
						{
							// Without the weapon sprite group, matching parts keep their current
							// sprite and visibility.
							continue;
						}
						
						EasyMotion2D.Sprite spriteToReplaceAttach
							= weaponSpriteGroup.frames.FirstOrDefault(n=>n.name==kvp.Value);
						if (spriteToReplaceAttach != null)
						{
							sprTransform.overrideSprite = spriteToReplaceAttach;
							sprTransform.useOverrideVisible = true;
							sprTransform.overrideVisible = true;
						}
						else
						{
							sprTransform.useOverrideVisible = true;
							sprTransform.overrideVisible = false;
						}
					}
				}
			}
			
			Texture loadedTexture = ResourceManager.Instance.LoadSkinResource(skinName, false);
			if (loadedTexture != null)
			{
				// The skin texture takes the place of the original atlas texture in the renderer;
				// both textures are loaded through ResourceManager.
				Texture originalTexture = ResourceManager.Instance.LoadSkinResource(originalAtlasName, loadFromLocal:true);
				boneRenderer.AddReplaceTexture(originalTexture, loadedTexture);
			}
		}
	}

	private void BuildAnimation()
	{
		// Each item becomes a clip cut from the single source clip. A start and end of 0 take the
		// whole clip, and other values take that range. The item's wrap mode then decides whether
		// PlayClip queues the master clip after it.
		foreach (AnimationItem animItem in itemList.itemList)
		{
			// clip 구간 설정
			if (animItem.animationStart == 0 && animItem.animationEnd == 0)
			{
				boneAnimation.AddClip (boneAnimation.clip, animItem.animationName);
			}
			else
			{
				boneAnimation.AddClip (boneAnimation.clip, animItem.animationName, animItem.animationStart, animItem.animationEnd);
			}
			
			// clip 반복 설정
			boneAnimation[animItem.animationName].wrapMode = animItem.wrapMode;
		}
	}
	
	public void SetPivot (float yOffset)
	{
		// Only y comes from the offset; x and z are copied from this object's own local position
		// onto the renderer.
		boneRenderer.transform.localPosition = new Vector3(transform.localPosition.x, yOffset, transform.localPosition.z);
	}
	
	void ResetPivot()
	{
		if (shouldChangePivotToKnee)
		{
			// The knee pivot lowers the renderer by half a unit; otherwise it sits at 0.
			SetPivot (-0.5f);
		}
		else
		{
			SetPivot (0);
		}
	}

	public void DoBlink (float period, int times)
	{
		StartCoroutine (DoBlinkCoroutine(period, times));
	}

	IEnumerator DoBlinkCoroutine (float period, int times)
	{
		// Each cycle shows black for a fifth of the period and white for the rest: a period of 1
		// with 3 times gives 0.2 s black and 0.8 s white per cycle, 3 s in all.
		for (int i = 0; i < times; ++i)
		{
			boneRenderer.color = new Color(0,0,0,1);
			yield return new WaitForSeconds (period / 5);
			boneRenderer.color = new Color(1,1,1,1);
			yield return new WaitForSeconds (4 * period / 5);
		}
	}

	public void DoHitWhite (float duration, bool isDead)
	{
		StartCoroutine (DoHitWhiteCoroutine (duration, isDead));
	}

	IEnumerator DoHitWhiteCoroutine (float duration, bool isDead)
	{
		// A dead target waits the duration and then turns white at 30% alpha. A live one is black
		// for the duration and then restored to full white.
		if (isDead)
		{
			yield return new WaitForSeconds (duration);
			boneRenderer.color = new Color(1,1,1,0.3f);
		}
		else 
		{
			boneRenderer.color = new Color(0,0,0,1);
			yield return new WaitForSeconds (duration);
			boneRenderer.color = new Color(1,1,1,1);
		}
	}
	
	public void DoChangedAlpah (float value)
	{
		// Sets a white tint with the given alpha, replacing any color that a blink or hit left.
		boneRenderer.color = new Color(1,1,1,value);
	}
	
	public void PlayMasterClip ()
	{
		Init ();

		PlayClip(masterAnimationName);
	}
	
	public void PlayClip (string name)
	{
		Init ();

		// An empty name or a locked state leaves the current clip playing.
		if (name == string.Empty)
		{
			return;
		}

		if (!canChangePlaying)
		{
			return;
		}
		
		// The pivot is reset on every play, so a caller that overrides it must do so afterwards.
		ResetPivot ();
		if (boneAnimation != null)
		{
			boneAnimation.StopAll();
			
			boneAnimation.Play (name);
			
			// A clip that ends on its own has the master clip queued after it, so the actor
			// returns to the master clip when the clip finishes.
			if (boneAnimation[name].wrapMode != WrapMode.Loop
			    &&	boneAnimation[name].wrapMode != WrapMode.ClampForever)
			{
				boneAnimation.PlayQueued (masterAnimationName);
			}
		}
	}
	
	public void StopClip (string name)
	{
		if (isDebug)
		{
			Debug.Log (transform.parent.name + "," + name);
		}
		Init ();

		if (name == string.Empty)
		{
			return;
		}

		if (boneAnimation != null)
		{
			// Stopping a non-master clip falls back to the master clip. Stopping the master
			// itself, or any clip when no master is set, leaves nothing playing.
			if (name != masterAnimationName
			    &&	masterAnimationName != string.Empty)
			{
				boneAnimation.StopAll();
				
				boneAnimation.Play (masterAnimationName);
			}
			else
			{
				boneAnimation.StopAll();
			}
		}
	}

	public float GetLengthOfClip (string name)
	{
		Init ();

		if (boneAnimation != null)
		{
		
			// Returns -1 for clips that never end (Loop or ClampForever), the clip length
			// otherwise, and 1 when there is no animation component.
			if (boneAnimation[name].wrapMode == WrapMode.Loop
			    || boneAnimation[name].wrapMode == WrapMode.ClampForever)
			{
				return -1;
			}
		
			return boneAnimation[name].length;
		}
		else
		{
			return 1;
		}
	}
}
