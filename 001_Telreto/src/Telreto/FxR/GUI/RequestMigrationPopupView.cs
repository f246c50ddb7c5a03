/*
 * Adds migration-request labels to the key/code popup: texts for the send-mail and request
 * buttons, an expiry-date line, and three message labels. Init sets the guideline and expired
 * texts. SettingText then shows one message label and hides the other two, picked by LabelType.
 * The two SetExpiryDate overloads either only switch the expiry line on or off, or show it with a
 * date built from a Unix timestamp.
 */
using Holoville.HOTween;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// 引継ぎリクエストポップアップView
	/// </summary>
	public class RequestMigrationPopupView : KeyCodePairPopupView
	{
		#region SerializeFields

		[SerializeField]
		private UILabel2 sendMailButtonLabel;
		[SerializeField]
		private UILabel2 requestButtonLabel;
		[SerializeField]
		private UILabel2 expiryDateLabel;
		[SerializeField]
		private UILabel2 expiryDateOverLabel;
		[SerializeField]
		private UILabel2 guideLineLabel;
		[SerializeField]
		private UILabel2 codeLabel;

		#endregion

		#region UnityMethods

		public override void Init()
		{
			base.Init();
			// Runs after base.Init so these texts are set once the base popup is initialised.
			this.guideLineLabel.text = TextManager.Instance["Migration.GuidelineText"];
			this.expiryDateOverLabel.text = TextManager.Instance["Migration.ExpiryDateOver"];
		}

		#endregion


		#region SetMethods

		/// <summary>
		/// メール送信ボタンのラベルを設定します
		/// </summary>
		/// <param name="value"></param>
		public void SetSendMailButtonLabel(string value)
		{
			if (this.sendMailButtonLabel != null)
			{
				this.sendMailButtonLabel.text = value;
			}
		}

		/// <summary>
		/// リクエストボタンのラベルを設定します
		/// </summary>
		/// <param name="value"></param>
		public void SetRequestButtonLabel(string value)
		{
			if (this.requestButtonLabel != null)
			{
				this.requestButtonLabel.text = value;
			}
		}

		/// <summary>
		/// 有効期限の表示を設定します
		/// </summary>
		/// <param name="setting"></param>
		public void SetExpiryDate(bool setting)
		{
			// Only shows or hides the line; its text stays as last set.
			this.expiryDateLabel.gameObject.SetActive(setting);
		}

		/// <summary>
		/// 有効期限の値を設定します
		/// </summary>
		/// <param name="expiryDate"></param>
		public void SetExpiryDate(double expiryDate)
		{
			this.expiryDateLabel.gameObject.SetActive(true);
			// The text is the localised prefix, a space, then the result of
			// StringUtil.UnixTimeStampToDateTime. The line is always made visible.
			this.expiryDateLabel.text = TextManager.Instance["Migration.ExpiryDate"] + " " + StringUtil.UnixTimeStampToDateTime(expiryDate);
		}

		#endregion
		
		#region RequestMethods

		/// <summary>
		/// 表示の設定を行います
		/// </summary>
		public void SettingText(LabelType type)
		{
			// Logs the requested type on every call.
			Debug.Log(type);
			// A value outside the three cases leaves all three labels as they were.
			switch (type)
			{
				case LabelType.Code:
					
					codeLabel.gameObject.SetActive(true);
					expiryDateOverLabel.gameObject.SetActive(false);
					guideLineLabel.gameObject.SetActive(false);
					break;
				case LabelType.GuideLine:
					codeLabel.gameObject.SetActive(false);
					expiryDateOverLabel.gameObject.SetActive(false);
					guideLineLabel.gameObject.SetActive(true);
					break;
				case LabelType.ExpiryDateOver:
					codeLabel.gameObject.SetActive(false);
					expiryDateOverLabel.gameObject.SetActive(true);
					guideLineLabel.gameObject.SetActive(false);
					break;
			}
		}

		/// <summary>
		/// Names the single message label SettingText shows.
		/// </summary>
		public enum LabelType
		{
			GuideLine,
			Code,
			ExpiryDateOver,
		}

		#endregion
	}

}
