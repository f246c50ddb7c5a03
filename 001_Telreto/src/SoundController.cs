/*
 * Plays one-shot effects and the background music. Effects are looked up by index, by name, or as
 * a SoundResourceObject. A named effect missing from soundList is loaded through ResourceManager,
 * cached by name, and played detached or on a layer source. Every effect call is ignored while
 * blockSound is set, which happens from Start or BlockSound1Frame until the end of that frame.
 * Each listed effect keeps a time countdown, decremented in Update, that spaces repeated plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telreto.FxR;

public class SoundController : MonoBehaviour {
	
	#region variables
	
	protected static SoundController instance;
	protected static string lookupName = "SoundController";
	
	[SerializeField]
	private AudioSource bgm;
	
	[SerializeField]
	private List<SoundResourceObject> soundList = new List<SoundResourceObject>();
	[SerializeField]
	private List<string> soundToPlayEvenSceneLoad = new List<string>();
	[SerializeField]
	private Dictionary<string, AudioClip> noneCachedSoundList = new Dictionary<string, AudioClip>();
	
	[SerializeField]
	private List<AudioSource> layerListForSound = new List<AudioSource>();
	
	/// <summary>
	/// Starts true, so nothing plays before the first end-of-frame after Start.
	/// </summary>
	private bool blockSound = true;
	
	#endregion
	
	#region getter
	
	public static SoundController Instance {
		get {
			if (instance==null) {
				GameObject go = GameObject.Find(lookupName);
				if (go == null) return null;
				instance = go.GetComponent<SoundController>();
				return instance;
			}
			return instance;
		}
	}
	
	#endregion
	
	#region initialicazation
	
	private void Awake() {
		this.gameObject.name = lookupName;
	}
	
	private void OnDestroy() {
		instance=null;
	}
	
	/// <summary>
	/// Assigning a non-null source starts it at once through PlayBGM, which still honours the BGM
	/// setting.
	/// </summary>
	public AudioSource BGM {
		get {
			return this.bgm;
		}
		set {
			this.bgm = value;
			
			if (this.bgm!=null) {
				this.PlayBGM();
			}
		}
	}
	
	#endregion
	
	private void Start() {
		
		this.BlockSound1Frame();
	}
	public void BlockSound1Frame() {
		this.blockSound = true;
		this.StartCoroutine(AvailableCoroutine());
	}
	
	private IEnumerator AvailableCoroutine() {
		yield return new WaitForEndOfFrame();
		this.blockSound = false;
	}
	
	private void Update() {

		// Counts each effect's queue delay down to zero, so a quiet effect plays immediately on
		// its next request.
		foreach (SoundResourceObject so in soundList) {
			if (so.time > 0) {
				so.time -= Time.deltaTime;
			}
			else{
				so.time = 0;	
			}
		}
	}
	
	#region effect
	
	#region setter
	
		public void PlayEffect(int index) {
			if(blockSound) return;
			this.PlayEffect(this.soundList[index]);
		}
		
		public void PlayEffect(string effectName) {
			
			if(blockSound) return; 
			
			foreach(SoundResourceObject srb in soundList) {
				
				if(srb.name.Equals(effectName)) {
					this.PlayEffect(srb);
					return;
				}
			}
			
			// Falls back to loading the clip by name at full volume when soundList has no match.
			this.PlayEffectIndependant(effectName, 1);
		}
		
		public void PlayEffect(SoundResourceObject target) {
			
			if(blockSound)
				return;
			
			if(!ModelManager.Instance.SettingStorage.EffectSound) return;
			
			// Outside play, only names listed in soundToPlayEvenSceneLoad may sound.
			if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.IsInFinalBerserk == false && soundToPlayEvenSceneLoad.Contains(target.name) == false) return;
			
			this.StartCoroutine(this.PlayEffectAfterCoroutine(target, target.time));
		}
		private IEnumerator PlayEffectAfterCoroutine(SoundResourceObject target, float after) {
			// A request is dropped once the queue is two durations deep, e.g. with a duration of
			// 0.5 the first request plays now, the second waits 0.5, and the third, at 1.0, is
			// skipped. A duration of -1 always plays and does not restart the source.
			if(after < target.duration*2 || target.duration==-1) {
				// Each queued play pushes the next one back by one duration, counted from the
				// request, so requests in the same frame queue behind it.
				target.time += target.duration;
				yield return new WaitForSeconds(after);
			
				if(target.duration != -1) {
					target.source.Stop();
				}
				target.source.Play();
			}
		}
		
		public void PlayEffectIndependant(string effectName, float volume) {
			this.PlayEffectIndependant(effectName, volume, -1);
		}
		public void PlayEffectIndependant(string effectName, float volume, int layer) {
			
			if(blockSound)
				return;
			
			if(!ModelManager.Instance.SettingStorage.EffectSound) return;
			
			if(PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY && PhaseController.Instance.IsInFinalBerserk == false) return;
			
			
			
			AudioClip audioTemp =this.LoadSound(effectName);
			if(audioTemp != null)
			{
				// A layer index past the end of layerListForSound plays nothing.
				if(layer != -1) {
					if(this.layerListForSound.Count > layer) {
						this.layerListForSound[layer].clip=audioTemp;
						this.layerListForSound[layer].Play();
					}
				}
				else {
					// Volume is used only on this detached path; layer sources keep their own
					// volume.
					AudioSource.PlayClipAtPoint(audioTemp, this.transform.position, volume);
				}
			}
		}
		
		public AudioClip LoadSound(string nameToLoad) {
		
			AudioClip audioTemp = null;
			
			// The cache key is the full name, but only the text after the last slash is passed to
			// the loader. A null result is cached too, so a missing clip is not looked up again.
			if(this.noneCachedSoundList.ContainsKey(nameToLoad))
				audioTemp = this.noneCachedSoundList[nameToLoad];
			else {
				audioTemp = ResourceManager.Instance.LoadSoundResource(nameToLoad.Split('/').Last());
				this.noneCachedSoundList.Add(nameToLoad, audioTemp);
			}
			return audioTemp;
		}
		
		
		public void StopEffect(string effectName) {
			
			foreach(SoundResourceObject srb in soundList) {
				
				if(srb.name.Equals(effectName)) {
					this.StopEffect(srb);
					return;
				}
			}
			
		}
		
		public void StopEffect(SoundResourceObject target) {
			this.StartCoroutine(this.StopEffectCoroutine(target, 0));
		}
		private IEnumerator StopEffectCoroutine (SoundResourceObject target, float after) {
			
			if(after != 0) {
				yield return new WaitForSeconds(after);
			}
			
			target.source.Stop();
		}
		
		public void PlayBGM() {
			if(!ModelManager.Instance.SettingStorage.BGM) return;
			
			bgm.Play();
		}
		public void StopBGM() {
			// Unlike PlayBGM, this ignores the BGM setting.
			bgm.Stop();
		}
	#endregion
	
	#endregion
}
