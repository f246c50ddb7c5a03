/*
 * Shows a fever-event banner with a title, a message and localized start and end times, and slides
 * it in and out with HOTween. Start records the banner's resting local position. HideBanner moves
 * the banner by hideAmount from wherever it is now, and ShowBanner moves it back to the recorded
 * position. Both kill any tween on the transform first. With AutoHide set, a coroutine hides the
 * banner after autoHideDelay seconds and destroys it if autoDestroy is set.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
	public class FeverLongBannerView : ViewBase
	{
		[SerializeField]
		private UILabel2 mainLabel;
		[SerializeField]
		private UILabel2 infoLabel;
		[Serializable]
		private class DateLabelSet
		{
			[SerializeField]
			private UILabel2 timeLabel;
			public void SetTimeLabel(DateTime time, string postFix)
			{
				if (this.timeLabel != null)
				{
					string timeText;
					// Whole hours use the short format, which has five arguments and no minute.
					// For example, 14:00 passes year, month, day, 14 and the postfix, while 14:30
					// uses the full format with 30 added before the postfix.
					if (time.Minute == 0)
					{
						timeText = string.Format(TextManager.Instance["Common.Time.ShortDateFormat"], time.Year, time.Month, time.Day, time.Hour, postFix);
					}
					else
					{
						timeText = string.Format(TextManager.Instance["Common.Time.DateFormat"], time.Year, time.Month, time.Day, time.Hour, time.Minute, postFix);
					}
					this.timeLabel.text = timeText;
				}
			}
		}
		
		[SerializeField]
		private DateLabelSet startTime;
		
		[SerializeField]
		private DateLabelSet endTime;
		
		/// <summary>
		/// Used as the duration of both the show tween and the hide tween.
		/// </summary>
		public float hideDuration = 1.0f;
		public EaseType hideEaseType;
		public Vector3 hideAmount = new Vector3(10, 0, 0);
		public float autoHideDelay = 10.0f;
		public bool AutoHide;
		public bool autoDestroy;

		/// <summary>
		/// Set in Start. ShowBanner called before Start tweens toward Vector3's default value,
		/// which is zero.
		/// </summary>
		private Vector3 initPosition;

		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetFeverData(FeverData data)
		{
			// A null FeverData leaves every label as it was.
			if (data == null)
			{
				return;
			}
			this.mainLabel.text = data.Title;
			this.infoLabel.text = data.MainMessage;
			this.startTime.SetTimeLabel(data.StartDateTime, TextManager.Instance["Common.Time.From"]);
			this.endTime.SetTimeLabel(data.EndDateTime, TextManager.Instance["Common.Time.To"]);
		}

		public void SetMainLabel(string message)
		{
			if(this.mainLabel != null)
			{
				this.mainLabel.text = message;
			}
		}

		public void SetSubLabel(string message)
		{
			if(this.infoLabel != null)
			{
				this.infoLabel.text = message;
			}
		}

		public void ShowBanner()
		{
			// Killing the tweens first stops a running hide and a new show from both driving
			// localPosition.
			HOTween.Kill(this.transform);
			HOTween.To(this.transform, this.hideDuration, new TweenParms()
			           .Prop("localPosition", this.initPosition)
			           .Ease(this.hideEaseType)
			           .OnComplete(
				delegate(TweenEvent tweenEvent)
				{
					// Once the banner is back in place, any TelretoTween on the same object is
					// told through OnCall.
					TelretoTween node = GetComponent<TelretoTween>();
					if (node != null)
					{
						node.OnCall();
					}
				})
			  );
		}

		public void HideBanner(Action hideFinished)
		{
			HOTween.Kill(this.transform);
			// The target is offset from the current position, not from initPosition. A banner at
			// (0,0,0) with the default hideAmount moves to (10,0,0), and hiding it again moves it
			// on to (20,0,0).
			HOTween.To(this.transform, this.hideDuration, new TweenParms()
			   .Prop("localPosition", this.transform.localPosition + this.hideAmount)
			   .Ease(this.hideEaseType)
			   .OnComplete(
				delegate(TweenEvent tweenEvent)
				{
					if (hideFinished != null)
					{
						hideFinished();
					}
				})
			  );
		}

		private void Start()
		{
			// Captured before the coroutine starts, so a later ShowBanner returns the banner to
			// where the scene placed it.
			this.initPosition = this.transform.localPosition;
			if (this.AutoHide)
			{
				StartCoroutine(autoHideCoroutine());
			}
		}
		
		private System.Collections.IEnumerator autoHideCoroutine()
		{
			yield return new WaitForSeconds(autoHideDelay);
			// The callback runs only when the hide tween completes. Destroy also removes this
			// component, which stops the coroutine.
			HideBanner(delegate()
			{
				if(autoDestroy)
				{
					Destroy(gameObject);
				}
			});
		}
	}
}
