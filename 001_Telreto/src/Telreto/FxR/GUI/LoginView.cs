/*
 * Controls the login screen: localized button labels, the login and guest buttons, the join and
 * continue buttons, a progress slider, and two alternative backgrounds. Init fills the texts,
 * hides the progress slider and shows the cached user ID only when a token exists.
 * SetDefaultSetting toggles the whole screen at once, while SelectBackground switches between the
 * update background and the normal background with its logo.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LoginView : LocaleView
	{
		[SerializeField] Transform loginButton;
		[SerializeField] Transform guestButton;
		[SerializeField] Transform joinButton;
		[SerializeField] Transform continueButton;

		[SerializeField] UILabel2 labelKakao;
		[SerializeField] UILabel2 labelGuestPlay;
		[SerializeField] UILabel2 labelCopyright;
		[SerializeField] UILabel2 labelJoin;
		[SerializeField] UILabel2 labelContinue;

		[SerializeField] UISlider progress;
		[SerializeField] UITexture backgroud;
		[SerializeField] LazyTexture updateBackground;
		[SerializeField] UITexture logo;
		[SerializeField] UITexture grade;
		[SerializeField] UILabel2 userIdLabel;

		public override void Init()
		{
			base.Init();

			// The label texts are filled only when these three labels are assigned.
			if (labelKakao != null && labelGuestPlay != null && labelCopyright != null)
			{
				labelKakao.text = TextManager.Instance["Login.StableLabels.LoginWithKakao"];
				labelGuestPlay.text = TextManager.Instance["Login.StableLabels.GuestPlay"];
				labelCopyright.text = TextManager.Instance["Login.StableLabels.Copyright"];
				labelJoin.text = TextManager.Instance["Login.StableLabels.Join"];
				labelContinue.text = TextManager.Instance["Login.StableLabels.Continue"];
			}

			if (progress != null)
			{
				progress.gameObject.SetActive(false);
			}

			if (userIdLabel != null)
			{
				// The user ID line is shown only when a stored token exists; visibility goes
				// through the locale-aware helper from LocaleView, not through SetActive directly.
				if (!ModelManager.Instance.UserDataStorage.HasToken)
				{
					SetVisibilityWithLocale(userIdLabel.gameObject, false);
				}
				else
				{
					SetVisibilityWithLocale(userIdLabel.gameObject, true);
					string cachedUserId = ModelManager.Instance.UserDataStorage.CachedUserID;
					string labelText = string.Format(TextManager.Instance["Login.StableLabels.LoginUserIdPrefix"], StringUtil.GetUserID(cachedUserId));
					userIdLabel.text = labelText;
				}
			}
			logo.MakePixelPerfect();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetLoginButtonVisibility(bool show)
		{
			SetButtonVisibility(loginButton, show);
			// The guest button follows show only when CommonUtil.IsAppleQa returns true; otherwise
			// it is always hidden.
			if (Util.CommonUtil.IsAppleQa())
			{
				SetButtonVisibility(guestButton, show);
			}
			else
			{
				SetButtonVisibility(guestButton, false);
			}
		}

		public void SetDefaultLoginButtonVisivility(bool show)
		{
			SetButtonVisibility(joinButton, show);
			SetButtonVisibility(continueButton, show);
		}

		public void SetProgressValue(float to)
		{
			// A value of exactly 0 hides the slider instead of showing an empty bar; any other
			// value shows it and sets its fill.
			if (progress != null && to != 0)
			{
				progress.gameObject.SetActive(true);
				progress.sliderValue = to;
			}
			else if (progress != null)
			{
				progress.gameObject.SetActive(false);
			}
		}

		public void SetDefaultSetting(bool setting)
		{
			backgroud.enabled = setting;
			updateBackground.enabled = setting;
			logo.enabled = setting;
			grade.enabled = setting;
			// The button helpers are reused here, so the guest button still depends on the
			// IsAppleQa check.
			SetLoginButtonVisibility(setting);
			SetDefaultLoginButtonVisivility(setting);
			labelCopyright.enabled = setting;
		}

		public void SetUpdateBackground(string url)
		{
			updateBackground.SetTexture(url);
		}

		public void SelectBackground(string target)
		{
			if (target == "up_bg")
			{
				updateBackground.enabled = true;
				labelCopyright.enabled = true;
				grade.enabled = true;

				backgroud.enabled = false;
				logo.enabled = false;
			}
			else
			{
				updateBackground.enabled = false;
				backgroud.enabled = true;
				labelCopyright.enabled = true;
				grade.enabled = true;
				logo.enabled = true;
			}
		}
	}
}
