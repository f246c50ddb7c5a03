using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class HUDController : MonoBehaviour
	{
		[SerializeField] private SpawnPool hudPool;
		[SerializeField] GameObject hudTextPrefab;
		[SerializeField] GameObject hudWaringPrefab;
		[SerializeField] GameObject hudImageTextPrefab;

		//Latency 
		private float latency = 0f;

		#region HUD Text 스타일 변수들
		public float outlineWidth = 0.3f;
		public Vector3 shadowVector = new Vector3(0.1f, 0.1f, 0f);

		//	ColorSet(Deafult) - Cool Color
		public Color coolColorTop = new Color(236.0f / 255.0f, 252.0f / 255.0f, 1.0f, 1.0f);
		public Color coolColorBottom = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		public Color coolColorOutline = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		public Color coolColorShadow = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		
		//	ColorSet - Invisible Color
		public Color invisibleColorTop = new Color(236.0f / 255.0f, 252.0f / 255.0f, 1.0f, 1.0f);
		public Color invisibleColorBottom = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		public Color invisibleColorOutline = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		public Color invisibleColorShadow = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);

		//	ColorSet -Changed1heavy Color
		public Color changedPositionColorTop = new Color(236.0f / 255.0f, 252.0f / 255.0f, 1.0f, 1.0f);
		public Color changedPositionColorBottom = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		public Color changedPositionColorOutline = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);
		public Color changedPositionColorShadow = new Color(1.0f, 65.0f / 255.0f, 13.0f / 255.0f, 1.0f);

		public string AttackRaiseName = "attackraise";
		public string BerserkerName = "berserker";
		public string ClashName = "clash";
		public string MagnetName = "magnet";
		public string CooltimedecreaseName = "cooltimedecrease";
		public string EvadeName = "evade";
		public string GetDropItemName = "getdropitem";
		public string IgnoredName = "ignored";
		public string LightningName = "lightning";
		public string OnekillName = "onekill";
		public string OneTurnKillName = "oneturnkill";
		public string ResurrectName = "resurrect";
		public string TimeName ="time";
		#endregion
		#region Singlton
		private static HUDController instance = null;
		protected static string lookupName = "HUDController";
		public static HUDController Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject obj = GameObject.Find(lookupName);
					if (obj == null)
					{
						return null;
					}
					instance = obj.GetComponent<HUDController>();
					return instance;
				}
				return instance;
			}
		}
		#endregion

		public HUD AddHUD(GameObject target, GameObject toSpawn)
		{
			Transform hudTransform = hudPool.Spawn(toSpawn.transform);
			// UICamera 에 Spawn 시키기 실패하여 localScale 강제하였음.
			hudTransform.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			
			HUD hud = hudTransform.GetComponent<HUD>();
			if (hud != null) {
				hud.TargetObject = target;
			}

			return hud;
		}

		public void RemoveHUD(GameObject target)
		{
			if (hudPool.IsSpawned(target.transform)) {
				hudPool.Despawn(target.transform);
			}
		}

		public void ShowHUDText(GameObject target, string textContents, Vector3 startingOffset, float moveAmount, float duration, Color colorTop, Color colorBottom, Color colorOutline, Color colorShadow)
		{
			ShowHUDText(target, textContents, startingOffset, moveAmount, duration, colorTop, colorBottom, colorOutline, colorShadow, 1.5f);
		}

		/// <summary>
		/// colorTop : TopColor
		/// colorBottom : BottomColor
		/// colorOutline : OutlineColor
		/// colorShadow : shadowColor
		/// </summary>
		public void ShowHUDText(GameObject target, string textContents, Vector3 startingOffset, float moveAmount, float duration, Color colorTop, Color colorBottom, Color colorOutline, Color colorShadow, float size)
		{
			#if !PREMIUM_ASSET
			if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
				&& PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
				&& PhaseController.Instance.IsInFinalBerserk == false) {
				return;
			}
			#endif

			if (latency > 1.0f) {
				return;
			}
			HUD hud = AddHUD(target, hudTextPrefab);
			HUDText hudText = hud as HUDText;
			if (hudText != null) {
				hudText.ShowText(textContents, startingOffset, moveAmount, duration, latency, colorTop, colorBottom, colorOutline, colorShadow, size);
				latency += duration / 4.0f;
			}
		}

		public void ShowHUDText(GameObject target, string textContents, Vector3 startingOffset, float moveAmount, float duration)
		{
			#if !PREMIUM_ASSET
			if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
			    && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
			    && PhaseController.Instance.IsInFinalBerserk == false) {
				return;
			}
			#endif
			if (latency > 1.0f) {
				return;
			}
			HUD hud = AddHUD(target, hudImageTextPrefab);
			HUDImageText hudText = hud as HUDImageText;
			if (hudText != null) {
				hudText.SetText(textContents, startingOffset, moveAmount, duration, latency, 1.5f);
				latency += 0.25f;
			}
		}

		public void ShowRubyHUD(GameObject target, int ruby)
		{
			#if !PREMIUM_ASSET
			if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
			    && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
			    && PhaseController.Instance.IsInFinalBerserk == false) {
				return;
			}
			#endif
			if (latency > 1.0f) {
				return;
			}
			HUD hud = AddHUD(target, hudImageTextPrefab);
			HUDImageText hudText = hud as HUDImageText;
			if (hudText != null)
			{
				if (ruby == 1)
				{
					hudText.SetText("ruby_1", new Vector3(0f, 100f, 0f), 100f, 1f, latency, 1.5f);
				}
				else if (ruby == 5)
				{
					hudText.SetText("ruby_5", new Vector3(0f, 100f, 0f), 100f, 1f, latency, 1.5f);
				}
				else if (ruby == 10)
				{
					hudText.SetText("ruby_10", new Vector3(0f, 100f, 0f), 100f, 1f, latency, 1.5f);
				}
				else
				{
					Debug.LogWarning("SetRuby Error: Invalid ruby count(" + ruby + ")");
				}
				latency += 0.25f;
			}
		}

		public void ShowComboHUD(GameObject target, int combo)
		{
			#if !PREMIUM_ASSET
			if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
			    && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
			    && PhaseController.Instance.IsInFinalBerserk == false) {
				return;
			}
			#endif
			if (latency > 1.0f) {
				return;
			}
			HUD hud = AddHUD(target, hudImageTextPrefab);
			HUDImageText hudText = hud as HUDImageText;
			if (hudText != null)
			{
				hudText.ShowCombo(combo, new Vector3(0f, 100f, 0f), 100f, 1f, latency, 1.5f);
				latency += 0.25f;
			}
		}

		public void ShowDamageHUD(GameObject target, int damage, bool isCritical)
		{
			#if !PREMIUM_ASSET
			if (PhaseController.Instance.CurrentGamePhase != GamePhase.PLAY
			    && PhaseController.Instance.CurrentGamePhase != GamePhase.TELEPORT
			    && PhaseController.Instance.IsInFinalBerserk == false) {
				return;
			}
			#endif
			
			if (latency > 1.0f) {
				return;
			}
			HUD hud = AddHUD(target, hudImageTextPrefab);
			HUDImageText hudText = hud as HUDImageText;
			if (hudText != null) {
				hudText.ShowDamage(damage, isCritical, new Vector3(0f, 50f, 0f), 100f, 1f, latency, 1.5f);
				latency += 0.25f;
			}
		}
		
		private void Update()
		{
			if (latency > 0.0f)
			{
				latency -= Time.deltaTime;
			}
			else
			{
				latency = 0.0f;
			}
		}

		
	}
}
