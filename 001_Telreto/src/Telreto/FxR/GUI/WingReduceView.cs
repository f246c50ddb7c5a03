/*
 * Popup that shows the wing and ruby amounts being taken away as negative numbers; Init and
 * OnDestroy only defer to PopupView.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class WingReduceView : PopupView
	{
		[SerializeField] UILabel2 wingLabel;
		[SerializeField] UISprite wingIcon;
		[SerializeField] UILabel2 rubyLabel;
		[SerializeField] UISprite rubyIcon;

		public override void Init()
		{
			base.Init();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		/// <summary>
		/// Wing is always shown, so a wing of 0 prints "-0", while a ruby of 0 hides its icon and
		/// label.
		/// </summary>
		public void SetReduceValue(int wing, int ruby)
		{
			if (wingIcon != null && wingLabel != null) 
			{
				wingIcon.gameObject.SetActive (true);
				wingLabel.gameObject.SetActive (true);
				wingLabel.text = string.Format ("-{0}", wing);
			}

			if (rubyIcon != null && rubyLabel != null) 
			{
				if (ruby == 0) {
					rubyIcon.gameObject.SetActive (false);
					rubyLabel.gameObject.SetActive (false);
				} else {
					rubyIcon.gameObject.SetActive (true);
					rubyLabel.gameObject.SetActive (true);
					rubyLabel.text = string.Format ("-{0}", ruby);
				}
			}
		}
	}
}
