/*
 * Animates the text a UILabel2 displays whenever its text changes. It subscribes to textChanged,
 * waits for delay, and then runs one of two animations. One shows random numbers with as many
 * digits as the target. The other, used when isSerialized is set, counts in a straight line from
 * the old value to the new one. Both step every frameSecond until duration has passed. Whole
 * integers are used as they are; otherwise the first run of digits is animated, and the text
 * around it is kept as prefix and suffix. Frames go to animateText, and StopAnimateNumber finally
 * writes the result into the label's real text.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System;
using Telreto.FxR.GUI;

namespace Telreto.FxR.GUI
{
	public class TelretoCountUp : MonoBehaviour
	{
		[SerializeField]
		private UILabel2 animationTarget;

		[SerializeField]
		private float frameSecond = 0.05f;

		[SerializeField]
		private float delay;

		[SerializeField]
		private float duration;

		[SerializeField]
		private bool isSerialized;

		[SerializeField]
		private bool animateOnFirst = false;

		/// <summary>
		/// Set when a count coroutine starts and cleared by StopAnimateNumber.
		/// </summary>
		private bool inAnimate = false;

		private string prefix = string.Empty;

		private string suffix = string.Empty;

		private string currentText;

		private string resultText;

		/// <summary>
		/// Elapsed time is summed from frameSecond steps after each wait, not measured from the
		/// clock, so slow frames stretch the real length of the animation.
		/// </summary>
		private float passed;

		private long target;

		private long prev;

		private long prevLong;

		public float Duration
		{
			get
			{
				return this.duration;
			}
			set
			{
				this.duration = value;
			}
		}

		/// <summary>
		/// Subscribes once here; StopAnimateNumber briefly removes the handler, and OnDestroy
		/// removes it for good.
		/// </summary>
		public void Awake()
		{
			if (this.animationTarget != null)
			{
				this.animationTarget.textChanged += new UILabel2.OnTextChanged(this.OnTextChanged);
			}
			else
			{
				Debug.LogWarning("target is null!");
			}
		}

		/// <summary>
		/// Stopping first ends any earlier coroutine and writes that animation's result text before
		/// the new one starts.
		/// </summary>
		private void OnTextChanged(string prev, string text)
		{
			if (this.animationTarget.gameObject.activeInHierarchy)
			{
				this.StopAnimateNumber();
				base.StartCoroutine(this.AnimateNumber(prev, text));
			}
		}

		private IEnumerator AnimateNumber(string prev, string text)
		{
			this.resultText = text;
			if (this.animationTarget.gameObject.activeInHierarchy)
			{
				this.animationTarget.animateText = prev;
			}
			yield return new WaitForSeconds(this.delay);
			this.target = 0L;
			this.prev = 0L;
			// Both values are zeroed first, so a failed parse leaves 0. The plain numeric path
			// needs both strings to parse and the object to be active.
			if (long.TryParse(text, out this.target) && long.TryParse(prev, out this.prev) && base.gameObject.activeInHierarchy)
			{
				if (this.isSerialized)
				{
					if (!this.inAnimate)
					{
						this.ResetValues(text, prev);
						this.inAnimate = true;
						base.StartCoroutine(this.SerializedAnimation(this.duration));
					}
					else
					{
						this.ResetValues(text, prev);
					}
				}
				else if (!this.inAnimate)
				{
					this.ResetValues(text, prev);
					this.inAnimate = true;
					base.StartCoroutine(this.CountAnimation(this.duration));
				}
				else
				{
					this.ResetValues(text, prev);
				}
			}
			else
			{
				long tempresult;
				// Reached when a parse failed or the object is inactive. If both strings do parse,
				// only the inactive object is left as a cause, which logs the error in the last
				// branch.
				if (!long.TryParse(text, out tempresult) || !long.TryParse(prev, out tempresult))
				{
					// Split with capture groups keeps the groups: "Lv 12 pts" gives ["", "Lv ",
					// "12", " pts", ""], five items. Text with no digit does not match and gives
					// one item. Only the first digit run counts, so "1 of 20" yields number "1"
					// and suffix " of 20".
					Regex regex = new Regex("(.*?)(\\d+)(.*)");
					string[] textArray = regex.Split(text);
					string[] prevArray = regex.Split(prev);
					if (textArray.Length != 5 || prevArray.Length != 5)
					{
						Debug.LogError("Cannot make count Animation : No Number");
					}
					else if (textArray[2].Length > 0 && prevArray[2].Length > 0)
					{
						if (this.isSerialized)
						{
							if (!this.inAnimate)
							{
								this.prefix = textArray[1];
								this.suffix = textArray[3];
								long.TryParse(textArray[2], out this.target);
								long.TryParse(prevArray[2], out this.prev);
								this.ResetValues(textArray[2], prevArray[2]);
								this.inAnimate = true;
								base.StartCoroutine(this.SerializedAnimation(this.duration));
							}
							else
							{
								this.ResetValues(text, prev);
							}
						}
						else if (!this.inAnimate)
						{
							this.prefix = textArray[1];
							this.suffix = textArray[3];
							this.ResetValues(textArray[2], prevArray[2]);
							long.TryParse(textArray[2], out this.target);
							long.TryParse(prevArray[2], out this.prev);
							this.inAnimate = true;
							base.StartCoroutine(this.CountAnimation(this.duration));
						}
						else
						{
							this.ResetValues(text, prev);
						}
					}
					else
					{
						Debug.LogError("Cannot make count Animation : No Number");
					}
				}
				else
				{
					Debug.LogError("Label is inactive on Animation Section");
				}
			}
			yield break;
		}

		private IEnumerator CountAnimation(float duration)
		{
			if (base.gameObject.activeInHierarchy)
			{
				// The scramble runs only while animateOnFirst is true, so a first run with it
				// false jumps straight to the end text. The line after the loop sets it true, so
				// later runs scramble.
				while (this.animateOnFirst)
				{
					if (this.passed > duration)
					{
						break;
					}
					// For target 345 the length is 3, so randMin is 100 and randMax is 999; the
					// int Random.Range excludes its maximum, so 100 to 998 is shown.
					int randMax = (int)(Math.Pow(10.0, this.target.ToString().Length) - 1.0);
					int randMin = (int)Math.Pow(10.0, this.target.ToString().Length - 1);
					this.animationTarget.animateText = this.prefix + UnityEngine.Random.Range(randMin, randMax).ToString() + this.suffix;
					yield return new WaitForSeconds(this.frameSecond);
					this.passed += this.frameSecond;
				}
			}
			this.animateOnFirst = true;
			this.animationTarget.animateText = this.prefix + this.currentText + this.suffix;
			yield return 1f;
			this.StopAnimateNumber();
			yield break;
		}

		private IEnumerator SerializedAnimation(float duration)
		{
			while (this.animateOnFirst)
			{
				if (this.passed > duration)
				{
					break;
				}
				// Linear step, truncated by the long cast: prev 100, target 200, duration 1 and
				// passed 0.25 give 125.
				this.animationTarget.animateText = string.Concat(new object[]
				{
					this.prefix,
					(long)(this.passed / duration * (this.target - this.prev) + this.prev),
					this.suffix
				});
				yield return new WaitForSeconds(this.frameSecond);
				this.passed += this.frameSecond;
			}
			this.animateOnFirst = true;
			this.animationTarget.animateText = this.prefix + this.currentText + this.suffix;
			yield return 1f;
			this.StopAnimateNumber();
			yield break;
		}

		/// <summary>
		/// The handler is removed while the final text is assigned, so that assignment does not
		/// raise OnTextChanged and restart the animation; it is added back afterwards.
		/// </summary>
		public void StopAnimateNumber()
		{
			base.StopAllCoroutines();
			this.inAnimate = false;
			if (this.animationTarget != null)
			{
				this.animationTarget.textChanged -= new UILabel2.OnTextChanged(this.OnTextChanged);
				if (this.resultText != null)
				{
					this.animationTarget.text = this.resultText;
				}
				this.animationTarget.textChanged += new UILabel2.OnTextChanged(this.OnTextChanged);
			}
		}

		private void ResetValues(string text, string prev)
		{
			this.passed = 0f;
			this.currentText = text;
		}

		/// <summary>
		/// Disabling jumps the label to its final text and ends all coroutines on this component.
		/// </summary>
		private void OnDisable()
		{
			this.StopAnimateNumber();
		}

		public void OnDestroy()
		{
			if (this.animationTarget != null)
			{
				this.animationTarget.textChanged -= new UILabel2.OnTextChanged(this.OnTextChanged);
			}
		}
	}
}
