/*
 * A popup with a key input and a code input, each with a title label. Callers fill them through
 * the setters and read the entered text back with GetKey and GetCode. Each setter and getter skips
 * a missing reference, and the getters return an empty string in that case. SetCodeEnable is the
 * exception and uses codeInput directly. SetShowCodePart can hide the code input and move the key
 * input between the two places.
 */
using Holoville.HOTween;
using Telreto.FxR.GUI;
using UnityEngine;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// キーコードペアを表示、操作するポップアップのViewクラス
	/// </summary>
	public class KeyCodePairPopupView : PopupView
	{

		#region SerializeFields

		[SerializeField]
		private UILabel2 keyTitleLabel;
		[SerializeField]
		private UIInput2 keyInput;

		[SerializeField]
		private UILabel2 codeTitleLabel;
		[SerializeField]
		private UIInput2 codeInput;

		#endregion

		#region UnityMethods

		public override void Init()
		{
			base.Init();
		}

		#endregion


		#region SetMethods

		/// <summary>
		/// キータイトルを設定します
		/// </summary>
		/// <param name="value"></param>
		public void SetKeyTitle(string value)
		{
			if (this.keyTitleLabel != null)
			{
				this.keyTitleLabel.text = value;
			}
		}

		/// <summary>
		/// キーを設定します
		/// </summary>
		/// <param name="value"></param>
		public void SetKeyValue(string value)
		{
			if (this.keyInput != null)
			{
				this.keyInput.text = value;
			}
		}

		/// <summary>
		/// コードタイトルを設定します
		/// </summary>
		/// <param name="value"></param>
		public void SetCodeTitle(string value)
		{
			if (this.codeTitleLabel != null)
			{
				this.codeTitleLabel.text = value;
			}
		}

		/// <summary>
		/// コードを設定します
		/// </summary>
		/// <param name="value"></param>
		public void SetCodeValue(string value)
		{
			if (this.codeInput != null)
			{
				this.codeInput.text = value;
			}
		}

		/// <summary>
		/// コードの入力を許可します
		/// </summary>
		/// <param name="setting"></param>
		public void SetCodeEnable(bool setting)
		{
			// No null check here, unlike the other setters, so codeInput must be assigned.
			codeInput.enabled = setting;
		}

		/// <summary>
		/// コードのオブジェクトを表示します
		/// </summary>
		/// <param name="hide"></param>
		public void SetShowCodePart(bool hide)
		{
			// true hides the code input. false shows it again but does not move the key input
			// back.
			if (this.keyInput != null && this.codeInput != null)
			{
				codeInput.gameObject.SetActive(!hide);
				if (hide)
				{
					// The key input moves halfway between its own y and the code input's y. E.g.
					// key at 40 and code at -40 gives -40 + (40 - (-40)) / 2 = 0. Its x and z stay
					// the same.
					Vector3 move = new Vector3(keyInput.transform.localPosition.x, codeInput.transform.localPosition.y
						 + (keyInput.transform.localPosition.y - codeInput.transform.localPosition.y) / 2, keyInput.transform.localPosition.z);
					this.keyInput.transform.localPosition = move;
				}
			}
		}

		#endregion

		#region GetMethods

		public string GetKey()
		{
			if (this.keyInput != null)
			{
				return this.keyInput.text;
			}

			return string.Empty;
		}

		public string GetCode()
		{
			if (this.codeInput != null)
			{
				return this.codeInput.text;
			}

			return string.Empty;
		}

		#endregion
	}

}
