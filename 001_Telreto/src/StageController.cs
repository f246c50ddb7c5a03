/*
 * Loads each stage's resources on Awake and runs its ambient colour fades. Loading swaps in a
 * fresh BGM source for SoundController, runs every Instantiator, finds the scene's
 * BackgroundColor, hands the tile atlas to TileController, and then prepares enemy data that
 * relies on the instantiated objects. Each fade coroutine moves currentAmbientColor between black
 * and white over Duration seconds, and other objects read it through CurrentAmbientColor.
 * UnloadStageData drops the BGM and undoes each Instantiator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StageController : MonoBehaviour {
	
	#region variables
	
	protected static StageController instance;
	protected static string lookupName = "StageController";
	
	public Telreto.FxR.EnemySlot enemySlot;
	public Telreto.FxR.EnemySpawner enemySpawner;
	
	public BackgroundColor backgoundColorToUse;
	
	private bool shouldChangeAmbientColor;
	private Color currentAmbientColor = new Color(1,1,1,1);
	private Color targetAmbientColor = new Color(1,1,1,1);
	public float Duration = 5.0f;
	private float passed = 0;
	
	#endregion
		
	#region getter
	
	public static StageController Instance {
		get {
			if (instance==null) {
				GameObject go = GameObject.Find(lookupName);
				if (go == null) return null;
				instance = go.GetComponent<StageController>();
				return instance;
			}
			return instance;
		}
	}
	
	public Color CurrentAmbientColor {
		get {
			return currentAmbientColor;
		}
	}
	
	public Color TargetAmbientColor {
		get {
			return targetAmbientColor;
		}
	}
	
	public bool ShouldChangeAmbientColor {
		get {
			return shouldChangeAmbientColor;
		}
	}
	
	public float Passed {
		get {
			return passed;
		}
	}
	
	#endregion
	#region process
	public void ProcessFadeIn() {
		
		// Cancels any running fade, so a new fade never competes with an old one for
		// currentAmbientColor.
		StopAllCoroutines();
		StartCoroutine(ProcessFadeInCoroutine());
		if(backgoundColorToUse != null)
			backgoundColorToUse.ApplyAmbient();
		
		TileController.Instance.ApplyTileAmbient();
	}
	
	private IEnumerator ProcessFadeInCoroutine() {
		passed = 0;
		currentAmbientColor = new Color(0,0,0,1);
		targetAmbientColor = new Color(1,1,1,1);
		
		while(Passed < Duration) {
			// Lerps from black by the share of Duration already elapsed, with one step per frame.
			currentAmbientColor = Color.Lerp(new Color(0,0,0,1), targetAmbientColor, Passed/Duration);
			passed += Time.deltaTime;
			yield return 1;
		}
		
		// Only the fade-in resets passed at the end; after a fade-out, passed keeps its final
		// value.
		passed = 0;
	}
	
	public void ProcessFadeOut() {
		
		StopAllCoroutines();
		StartCoroutine(ProcessFadeOutCoroutine());
		if(backgoundColorToUse != null)
			backgoundColorToUse.ApplyAmbient();
		
		TileController.Instance.ApplyTileAmbient();
	}
	
	private IEnumerator ProcessFadeOutCoroutine() {
		passed = 0;
		currentAmbientColor = new Color(1,1,1,1);
		targetAmbientColor = new Color(0,0,0,1);
		
		while(Passed < Duration) {
			currentAmbientColor = Color.Lerp(new Color(1,1,1,1), targetAmbientColor, Passed/Duration);
			passed += Time.deltaTime;
			yield return 1;
		}
		
	}
	#endregion
	#region initialization
	private void Awake() {
		this.gameObject.name = lookupName;
		this.LoadStageData();
	}
	
	private void OnDestroy() {
		instance=null;
	}
	
	public void LoadStageData() {
		this.LoadBGM();
		// Cleared before instantiation so FindObjectOfType picks up the BackgroundColor the
		// instantiators create.
		backgoundColorToUse =null;
		foreach(Instantiator instantiator in instantiators) {
			instantiator.ProcessInstantiation();
		}
		
		backgoundColorToUse = FindObjectOfType(typeof(BackgroundColor)) as BackgroundColor;
		
		this.LoadTileAtlas();
		
		// after instance load
		this.enemySlot.LoadEnemySlotData();
		this.enemySpawner.SetLifeOfObjects();
		
		this.enemySpawner.RefreshModelForEnemies();
	}
	
	public void UnloadStageData (){
		
		this.UnLoadBGM();
		
		foreach(Instantiator instantiator in instantiators) {
			instantiator.ProcessDeInstantiation();
		}
		
	}
	
	private void UnLoadBGM() {
		if(SoundController.Instance.BGM != null) {
			DestroyImmediate(SoundController.Instance.BGM.gameObject);
			// The setter plays music only when a source is assigned, so clearing it here starts
			// nothing.
			SoundController.Instance.BGM = null;
		}
	}
	
	private void LoadBGM() {
	
		// Clears any previous music first so only one BGM object stays under this controller.
		this.UnLoadBGM();
		
		Transform newInstance = Instantiate (ResourceManager.Instance.LoadStageResource("BGM")) as Transform;
		newInstance.name = newInstance.name.Substring(0, newInstance.name.Length-6);
	
		if(newInstance!=null) {
			newInstance.parent = transform;
			SoundController.Instance.BGM = newInstance.GetComponent<AudioSource>();
			
		}
	}
	
	private void LoadTileAtlas () {
		
		TileController.Instance.ChangeTileAtlas(ResourceManager.Instance.LoadStageResource("Visualization"));
			
	}
		
	#endregion
	
	/// <summary>
	/// Processed in list order on both load and unload.
	/// </summary>
	public List<Instantiator> instantiators = new List<Instantiator>();
}
