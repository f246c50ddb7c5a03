/*
 * Animates a transform's local scale, position and rotation and the color of a set of UIWidgets
 * with HOTween, using settings from serialized fields. Awake finds the target transform and
 * widgets, records their starting local values, and turns the chosen tween type into four flags.
 * Those flags decide which tweens StartAnimation and ReturnToOriginalValue build. An animation
 * starts in Start for AUTOPLAY, on press for PRESSED (release tweens back), or through OnCall for
 * CALLED. Starting first kills any tweens running on the same targets, so new tweens never stack
 * on old ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using System;

namespace Telreto.FxR.GUI {
	public class TelretoTween : MonoBehaviour {
		
		/// <summary>
		/// Chooses the trigger: PRESSED reacts to OnPress, AUTOPLAY starts in Start, and CALLED
		/// only starts through OnCall.
		/// </summary>
		public enum TelretoTweenSequence : int {
			PRESSED, AUTOPLAY, CALLED
		}
		
		/// <summary>
		/// Each name lists the properties to animate, and SetType splits it into flags; for
		/// example, ROTATE_SCALE_COLOR sets isRotate, isScale and isColor.
		/// </summary>
		public enum TelretoTweenType : int {
			SCALE,
			POSITION,
			COLOR,
			SCALE_POSITION,
			SCALE_COLOR,
			POSITION_COLOR,
			SCALE_POSITION_COLOR,
			
			ROTATE,
			ROTATE_SCALE,
			ROTATE_POSITION,
			ROTATE_COLOR,
			ROTATE_SCALE_POSITION,
			ROTATE_SCALE_COLOR,
			ROTATE_POSITION_COLOR,
			ROTATE_SCALE_POSITION_COLOR
		}
		
		[SerializeField] string id;
		public string ID {
			get {
				return id;
			}
		}
		
		[SerializeField] float delay = 0;
		[SerializeField] float afterDelay;
		/// <summary>
		/// Passed unchanged to Loops together with loopType, for both the forward tweens and the
		/// return tweens.
		/// </summary>
		[SerializeField] int loop = 1;
		[SerializeField] LoopType loopType; 

		[SerializeField] Transform targetTransform; 
		[SerializeField] List<UIWidget> targetWidgets;
		/// <summary>
		/// Only consulted when targetWidgets is empty after deserialization.
		/// </summary>
		[SerializeField] bool addSubWidgetsAutomatically = true;
		[SerializeField] TelretoTweenType what;
		[SerializeField] TelretoTweenSequence when = TelretoTweenSequence.PRESSED;
		[SerializeField] EaseType how;
		[SerializeField] float duration = 1;
		/// <summary>
		/// When true, the tweens run from the computed target values back to the current ones, and
		/// ReturnToOriginalValue does nothing.
		/// </summary>
		[SerializeField] bool isFrom = false;
		public bool IsFrom {
			get {
				return isFrom;
			}
		}
		
		// for movement
		[SerializeField] Vector3 targetPosition = new Vector3(0, 0, 0);
		/// <summary>
		/// An offset added to originalPosition: an original of (10,0,0) with a target of (0,5,0)
		/// tweens to (10,5,0).
		/// </summary>
		public Vector3 TargetPosition {
			get {
				return targetPosition;
			}
			set {
				targetPosition = value;
			}
		}
		
		/// <summary>
		/// Captured in Awake and captured again in OnCall; it is the base for the offset and the
		/// value that reset returns to.
		/// </summary>
		private Vector3 originalPosition;
		public Vector3 OriginalPosition {
			get {
				return originalPosition;
			}
		}
		
		/// <summary>
		/// A per-axis multiplier of originalScale: an original of (2,2,1) with a target of
		/// (1.5,1.5,1) tweens to (3,3,1).
		/// </summary>
		[SerializeField] Vector3 targetScale = new Vector3(1, 1, 1);
		private Vector3 originalScale;
		
		/// <summary>
		/// An absolute color, unlike position and scale, which are relative.
		/// </summary>
		[SerializeField] Color targetColor = new Color(1, 1, 1, 1);
		private Color originalColor;

		[SerializeField] Vector3 eulerAngles = new Vector3(0, 0, 0);
		private Quaternion originalRotation;
		
		/// <summary>
		/// These flags are only ever set to true, by SetType, which runs once from Awake.
		/// </summary>
		private bool isScale;
		private bool isColor;
		private bool isPosition;
		private bool isRotate;

		/// <summary>
		/// When true, ReturnToOriginalValue is skipped, so a release leaves the target where the
		/// press tween put it.
		/// </summary>
		public bool ShouldBlockResetTween;
		
		/// <summary>
		/// Unity runs Start after Awake, so the original values are already recorded before an
		/// AUTOPLAY tween starts.
		/// </summary>
		void Start() {
			if (when == TelretoTweenSequence.AUTOPLAY) {
				StartAnimation();
			}
		}
		
		void Awake() {
			if(targetTransform == null) {
				targetTransform = transform;
			}
			
			// GetComponentsInChildren includes widgets on targetTransform itself as well as on its
			// descendants.
			if(targetWidgets == null || targetWidgets.Count == 0) {
				if(addSubWidgetsAutomatically) {
					targetWidgets = new List<UIWidget>(targetTransform.GetComponentsInChildren<UIWidget>());
				}
			}

			originalPosition = targetTransform.localPosition;
			originalScale = targetTransform.localScale;
			originalRotation = targetTransform.localRotation;
			
			SetType(what);

			// The restore color comes from the first widget only, so every widget returns to that
			// one color; a null first entry falls back to white.
			if(targetWidgets.Count != 0) {
				if(targetWidgets[0] != null) {
					originalColor = targetWidgets[0].color;
				} else {
					originalColor = Color.white;
					Debug.Log(name);
				}
			}
			
		}
		
		/// <summary>
		/// Uses four separate switches because a combined type must set several flags; an unlisted
		/// value leaves its flag false.
		/// </summary>
		void SetType(TelretoTweenType what) {
		
			switch (what) {
				case TelretoTweenType.COLOR:
				case TelretoTweenType.SCALE_COLOR:
				case TelretoTweenType.POSITION_COLOR:
				case TelretoTweenType.SCALE_POSITION_COLOR:
				
				case TelretoTweenType.ROTATE_COLOR:
				case TelretoTweenType.ROTATE_SCALE_COLOR:
				case TelretoTweenType.ROTATE_POSITION_COLOR:
				case TelretoTweenType.ROTATE_SCALE_POSITION_COLOR:
				isColor = true;
				break;
			}
			
			switch (what) {
				case TelretoTweenType.POSITION:
				case TelretoTweenType.SCALE_POSITION:
				case TelretoTweenType.POSITION_COLOR:
				case TelretoTweenType.SCALE_POSITION_COLOR:
				
				case TelretoTweenType.ROTATE_POSITION:
				case TelretoTweenType.ROTATE_SCALE_POSITION:
				case TelretoTweenType.ROTATE_POSITION_COLOR:
				case TelretoTweenType.ROTATE_SCALE_POSITION_COLOR:
				isPosition = true;
				break;
			}
			
			switch (what) {
				case TelretoTweenType.SCALE:
				case TelretoTweenType.SCALE_POSITION:
				case TelretoTweenType.SCALE_COLOR:
				case TelretoTweenType.SCALE_POSITION_COLOR:
				
				case TelretoTweenType.ROTATE_SCALE:
				case TelretoTweenType.ROTATE_SCALE_POSITION:
				case TelretoTweenType.ROTATE_SCALE_COLOR:
				case TelretoTweenType.ROTATE_SCALE_POSITION_COLOR:
				isScale = true;
				break;
			}
			
			switch (what) {
				case TelretoTweenType.ROTATE:
				case TelretoTweenType.ROTATE_SCALE:
				case TelretoTweenType.ROTATE_POSITION:
				case TelretoTweenType.ROTATE_COLOR:
				case TelretoTweenType.ROTATE_SCALE_POSITION:
				case TelretoTweenType.ROTATE_SCALE_COLOR:
				case TelretoTweenType.ROTATE_POSITION_COLOR:
				case TelretoTweenType.ROTATE_SCALE_POSITION_COLOR:
				isRotate = true;
				break;
			}
			
		}
		
		/// <summary>
		/// A press starts the tween and a release tweens back, unless the tween is a from-tween or
		/// ShouldBlockResetTween is set.
		/// </summary>
		void OnPress(bool isPressed) {
			if(when == TelretoTweenSequence.PRESSED) {
				if(isPressed) {
					StartAnimation();
				} else if(!isPressed) {
					ReturnToOriginalValue();
				}
			}
		}
		
		/// <summary>
		/// Captures the current values again before starting, so repeated calls chain: an offset of
		/// (0,5,0) moves y from 0 to 5, and a second call after it finishes moves y from 5 to 10.
		/// </summary>
		public void OnCall() {
			if(when == TelretoTweenSequence.CALLED) {
				originalPosition = targetTransform.localPosition;
				originalScale = targetTransform.localScale;
				originalRotation = targetTransform.localRotation;
				StartAnimation();
			}
		}
		
		/// <summary>
		/// Same as OnCall(), but it runs only when targetID matches this component's id.
		/// </summary>
		public void OnCall(string targetID) {
			if(when == TelretoTweenSequence.CALLED && id.Equals(targetID)) {
				originalPosition = targetTransform.localPosition;
				originalScale = targetTransform.localScale;
				originalRotation = targetTransform.localRotation;
				StartAnimation();
			}
		}
		
		/// <summary>
		/// Builds one tween per property, all sharing delay, ease and loops;
		/// TimeScaleIndependentUpdate keeps them running when Time.timeScale is 0.
		/// </summary>
		void StartAnimation() {
			KillHotween();
		
			if(isScale) {
				if(isFrom) {
					HOTween.From(targetTransform, duration, new TweenParms()
						.Prop("localScale", new Vector3(targetScale.x * originalScale.x, targetScale.y * originalScale.y, targetScale.z * originalScale.z))
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				} else {
					HOTween.To(targetTransform, duration, new TweenParms()
						.Prop("localScale", new Vector3(targetScale.x * originalScale.x, targetScale.y * originalScale.y, targetScale.z * originalScale.z))
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				}
			}
			
			if(isColor) {
				foreach(UIWidget targetWidget in targetWidgets) {
					if(isFrom) {
						HOTween.From(targetWidget, duration, new TweenParms()
							.Prop("color", targetColor).Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
					} else {
						HOTween.To(targetWidget, duration, new TweenParms()
							.Prop("color", targetColor).Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
					}
				}
			}
			
			if(isPosition) {
				if(isFrom) {
					HOTween.From(targetTransform, duration, new TweenParms()
						.Prop("localPosition", targetPosition + originalPosition)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				} else {
					HOTween.To(targetTransform, duration, new TweenParms()
						.Prop("localPosition", targetPosition + originalPosition)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				}
			}
			
			// The rotation target is built from the current localRotation rather than
			// originalRotation, so a restart after a partial rotation turns further from where it
			// stopped.
			if(isRotate) {
				if(isFrom) {
					Quaternion quater = targetTransform.localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
					
					HOTween.From(targetTransform, duration, new TweenParms()
						.Prop("localRotation", quater)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				} else {
					Quaternion quater = targetTransform.localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
					
					HOTween.To(targetTransform, duration, new TweenParms().Prop("localRotation", quater)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				}
			}
			
		}
		
		/// <summary>
		/// Tweens each flagged property back to its recorded original, using the same duration,
		/// delay, ease and loops as the forward tweens.
		/// </summary>
		public void ReturnToOriginalValue() {
			if(!isFrom && !ShouldBlockResetTween) {
				KillHotween();
				
				if(isScale) {
					HOTween.To(targetTransform, duration, new TweenParms()
						.Prop("localScale", originalScale)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				}
				
				if(isColor) {
					foreach(UIWidget targetWidget in targetWidgets) {
						HOTween.To(targetWidget, duration, new TweenParms()
							.Prop("color", originalColor)
							.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
					}
				}
				
				if(isPosition) {
					HOTween.To(targetTransform, duration, new TweenParms()
						.Prop("localPosition", originalPosition)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				}
				
				if(isRotate) {
					HOTween.To(targetTransform, duration, new TweenParms().Prop("localRotation", originalRotation)
						.Delay(delay).Ease(how).Loops(loop, loopType).UpdateType(UpdateType.TimeScaleIndependentUpdate));
				}
				
			}
		}
		
		/// <summary>
		/// HOTween.Kill stops every tween on these objects, including tweens started by other
		/// components on the same targets.
		/// </summary>
		public void KillHotween() {
			HOTween.Kill(targetTransform);
			foreach(UIWidget targetWidget in targetWidgets) {
				if(targetWidget != null) {
					HOTween.Kill(targetWidget);
				}
			}
		}
		
		/// <summary>
		/// Unlike ReturnToOriginalValue, this snaps the values back at once, with no tween, and
		/// ignores isFrom and ShouldBlockResetTween.
		/// </summary>
		public void KillHotweenAndReset() {
			KillHotween();
			
			if(isScale) {
				targetTransform.localScale = originalScale;
			}
			if(isColor) {
				foreach(UIWidget targetWidget in targetWidgets) {
					if(targetWidget != null) {
						targetWidget.color = originalColor;
					}
				}
			}
			if(isPosition) {
				targetTransform.localPosition = originalPosition;
			}
			if(isRotate) {
				targetTransform.localRotation = originalRotation;
			}
		}
		
		/// <summary>
		/// Stops the tweens on the targets when this component is destroyed.
		/// </summary>
		void OnDestroy() {
			KillHotween();
		}
		
	}
}
