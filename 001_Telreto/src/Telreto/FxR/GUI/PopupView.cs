/*
 * Base for popup views. It holds an optional title, message and title icon, plus lists of okay and
 * cancel buttons, and its setters write to these only when they are assigned. The ShowStyle
 * overloads are empty virtual hooks for subclasses. SetTitleVisibility and SetContentVisibility
 * have empty bodies here. The button setters pass each transform to SetButtonText or
 * SetButtonVisibility.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
	public class PopupView : ViewBase
	{
		[SerializeField] protected UILabel2 titleLabel;
		[SerializeField] protected UILabel2 messageLabel;

		[SerializeField] protected UISprite titleIconSprite;

		/// <summary>
		/// Start as empty lists, so the button loops run zero times when the inspector assigns
		/// none.
		/// </summary>
		[SerializeField] protected List<Transform> cancelButtons = new List<Transform>();
		[SerializeField] protected List<Transform> okayButtons = new List<Transform>();

		#region style

		/// <summary>
		/// Empty here; a subclass overrides the overload that matches how it is styled.
		/// </summary>
		public virtual void ShowStyle(int type)
		{

		}

		public virtual void ShowStyle(AlertPopupType type)
		{

		}

		#endregion

		public void SetTitle(string value)
		{
			if (titleLabel != null)
			{
				titleLabel.text = value;
			}
		}

		public void SetTitleVisibility(bool show)
		{
		}

		public void SetMessage(string value)
		{
			if (messageLabel != null)
			{
				messageLabel.text = value;
			}
		}

		public void SetContentVisibility(bool show)
		{
		}

		public void SetOkayButtonText(string value)
		{
			// The same text goes to every okay button in the list.
			foreach (var buttonTransform in okayButtons)
			{
				SetButtonText(buttonTransform, value);
			}
		}

		public void SetOkayButtonVisibility(bool show)
		{
			foreach (var buttonTransform in okayButtons)
			{
				SetButtonVisibility(buttonTransform, show);
			}
		}

		public void SetCancelButtonText(string value)
		{
			foreach (var buttonTransform in cancelButtons)
			{
				SetButtonText(buttonTransform, value);
			}
		}
		
		public void SetCancelButtonVisibility(bool show)
		{
			foreach (var buttonTransform in cancelButtons)
			{
				SetButtonVisibility(buttonTransform, show);
			}
		}

		public void SetTitleIconSprite(string value)
		{
			if (titleIconSprite != null)
			{
				titleIconSprite.spriteName = value;
				// Called after the name change so the sprite is resized to the new sprite's native
				// pixel size.
				titleIconSprite.MakePixelPerfect();
			}
		}
	}
}
