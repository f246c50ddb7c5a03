/*
 * Plays a staged preview of a weapon or hero. The model is drawn at an anchor, the panel and model
 * slide in, a black overlay flashes, and then both move to a final spot. StartComposingAnimation
 * reads the model references that SetWeapon or SetActor fill one frame after they are called. It
 * ends by hiding those models and calling animationEnd. Each stage takes its duration, easing,
 * loops and targets from a serialized TweenEffect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	public class GotchaPreviewPanelView : PopupView
	{
		[SerializeField] private Transform anchor;
		[SerializeField] private List<UISprite> ribbonTopParts;
		[SerializeField] private List<UISprite> ribbonBottomParts;
		[SerializeField] private UILabel2 rankName;
		[SerializeField] private TweenEffect shownFirst;
		[SerializeField] private TweenEffect move;
		[SerializeField] private UISprite fadeBlack;
		[SerializeField] private UILabel2 posingLabel;
		[SerializeField] private float sparkTime;


		private GUIWeapon weaponGUI;
		private SlotToActor actorGUI;
		
		/// <summary>
		/// Called at the end of StartComposingAnimation. While it is null, the models are left on
		/// screen when the sequence finishes.
		/// </summary>
		public System.Action animationEnd;


		public override void Init()
		{
			base.Init();
			posingLabel.text = TextManager.Instance["Gotcha.StableLabels.GotchaPopup.Posing"];
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetRibbon(string rank)
		{
			RankDataStorage rankDataStorage = ModelManager.Instance.RankDataStorage;
			
			foreach(UISprite part in ribbonTopParts)
			{
				part.spriteName = "ribbon_rank_top";
                part.color = rankDataStorage.GetShadowColor(rank);
			}

			foreach(UISprite part in ribbonBottomParts)
			{
				part.spriteName = "ribbon_rank_bottom";
				part.color = rankDataStorage.GetFontColor(rank);
			}

            rankName.text = rank;
		}

		public void SetWeapon(WeaponModel weaponModel)
		{
			// The last argument is true only near the origin. CheckGlobal adds |x| and |y| of the
			// anchor's world position, so (3, -4) gives 7 and true, while (8, 5) gives 13 and
			// false.
			StartCoroutine(DoAfter1Frame(()=>{
				weaponGUI = GUIController.Instance.ActorWeaponPanel.ShowWeapon(weaponModel, anchor.position, 1f, (int)(-1004f + transform.parent.localPosition.z), false, CheckGlobal(anchor.position));
			}));
		}

		public void SetActor(SlotModel slotModel)
		{
			StartCoroutine(DoAfter1Frame(()=>{
				actorGUI = GUIController.Instance.ActorWeaponPanel.ShowHero(slotModel, anchor.position, 1f, (int)(-1004f + transform.parent.localPosition.z), false, CheckGlobal(anchor.position));
			}));
		}

		private IEnumerator DoAfter1Frame(System.Action action){
			yield return 1f;
			if(action!= null){
				action();
			}
		}

		private bool CheckGlobal(Vector3 position){
			if(System.Math.Abs(position.x) + System.Math.Abs(position.y) > 10.0f){
				return false;
			}
			return true;
		}

		/// <summary>
		/// Run as a coroutine. The first slide tweens last duration/3, but the wait covers the full
		/// duration, so the rest of that time is a pause before the flash. Only x and y are
		/// tweened; each object keeps its own z.
		/// </summary>
		public IEnumerator StartComposingAnimation()
		{
			yield return 1f;
			
			HOTween.To(transform, shownFirst.duration/3f, new TweenParms().Prop(shownFirst.Type, new Vector3(
				shownFirst.targetPosition.x, shownFirst.targetPosition.y, transform.localPosition.z))
			           .Delay(shownFirst.delay)
			           .Ease(shownFirst.easeType)
			           .Loops(shownFirst.loopTime, shownFirst.loopType));

			if(actorGUI != null)
			{
				HOTween.To(actorGUI.transform, shownFirst.duration/3f, new TweenParms().Prop(shownFirst.Type, new Vector3(
					shownFirst.anchorPosition.x, shownFirst.anchorPosition.y, actorGUI.transform.localPosition.z))
				           .Delay(shownFirst.delay)
				           .Ease(shownFirst.easeType)
				           .Loops(shownFirst.loopTime, shownFirst.loopType));
			}
			if(weaponGUI != null)
			{
				HOTween.To(weaponGUI.transform, shownFirst.duration/3f, new TweenParms().Prop(shownFirst.Type, new Vector3(
					shownFirst.anchorPosition.x, shownFirst.anchorPosition.y, weaponGUI.transform.localPosition.z))
				           .Delay(shownFirst.delay)
				           .Ease(shownFirst.easeType)
				           .Loops(shownFirst.loopTime, shownFirst.loopType));
			}
			
			yield return new WaitForSeconds(shownFirst.duration);

			// Both overlay tweens start together on the colour property, and each lasts half of
			// sparkTime. The posing label is then hidden, and the coroutine waits the whole
			// sparkTime before the fade-out.
			HOTween.To(fadeBlack, sparkTime/2f, new TweenParms().Prop("color", new Color(0, 0, 0, 255))
			           .Delay(0)
			           .Ease(EaseType.Linear)
			           .Loops (1, LoopType.Restart));
			HOTween.To(fadeBlack, sparkTime/2f, new TweenParms().Prop("color", new Color(1, 1, 1, 160))
			           .Delay(0)
			           .Ease(EaseType.Linear)
			           .Loops (1, LoopType.Restart));

			posingLabel.enabled = false;
			yield return new WaitForSeconds(sparkTime);

			// The overlay fades to transparent over a third of move.duration, while the panel and
			// models take the full move.duration to reach their targets.
			HOTween.To(fadeBlack, move.duration/3f, new TweenParms().Prop("color", new Color(0, 0, 0, 0))
			           .Delay(move.delay)
			           .Ease(EaseType.Linear)
			           .Loops(1, LoopType.Restart));
			

			HOTween.To(transform, move.duration, new TweenParms().Prop(move.Type, new Vector3(
				move.targetPosition.x, move.targetPosition.y, transform.localPosition.z))
			           .Delay(move.delay)
			           .Ease(move.easeType)
			           .Loops(move.loopTime, move.loopType));
			
			if(actorGUI != null)
			{
				HOTween.To(actorGUI.transform, move.duration, new TweenParms().Prop(move.Type, new Vector3(
					move.anchorPosition.x, move.anchorPosition.y, actorGUI.transform.localPosition.z))
				           .Delay(move.delay)
				           .Ease(move.easeType)
				           .Loops(move.loopTime, move.loopType));
			}
			if(weaponGUI != null)
			{
				HOTween.To(weaponGUI.transform, move.duration, new TweenParms().Prop(move.Type, new Vector3(
					move.anchorPosition.x, move.anchorPosition.y, weaponGUI.transform.localPosition.z))
				           .Delay(move.delay)
				           .Ease(move.easeType)
				           .Loops(move.loopTime, move.loopType));
			}
			
			yield return new WaitForSeconds(move.duration);

			// Models are hidden through ActorWeaponPanel only when a callback is set, just before
			// calling it.
			if(animationEnd != null)
			{
				if(actorGUI != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideHero(actorGUI);
				}
				if(weaponGUI != null)
				{
					GUIController.Instance.ActorWeaponPanel.HideWeapon(weaponGUI);
				}

				animationEnd();
			}
		}

		[System.Serializable]
		private class TweenEffect
		{
			public enum TweenType{Position, Scale, Color};

			[SerializeField] private TweenType tweenType;
			[SerializeField] public float duration;
			
			[SerializeField] public Vector2 targetPosition;
			[SerializeField] public Vector2 anchorPosition;
			[SerializeField] public Color targetColor;
			[SerializeField] public float delay;
			[SerializeField] public EaseType easeType;
			[SerializeField] public LoopType loopType;
			/// <summary>
			/// Defaults to a single play of the tween.
			/// </summary>
			[SerializeField] public int loopTime = 1;
			
			/// <summary>
			/// Maps the chosen kind to the HOTween property name. An out-of-range value falls back
			/// to "color".
			/// </summary>
			public string Type{
				get{
					switch(tweenType){
					case TweenType.Color: return "color";
					case TweenType.Position : return "localPosition";
					case TweenType.Scale : return "localScale";
					default : return "color"; // 오류 방지
					}
				}
			}
		}
	}
}
