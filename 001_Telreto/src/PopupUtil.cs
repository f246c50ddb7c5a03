/*
 * Opens the game's popups by building metadata and passing it, with a panel prefab path, to
 * GUIController.Instance.OpenEntityPopup. Simple popups get a keyed EntityMetaData dictionary.
 * Alert, loading and reward popups get a PopupEntityMetaData, mostly built by the private
 * MakeEntityData overloads; each full builder sets the normal popup sound and leaves Style
 * untouched when given null. Text-key variants look up "<key>.Title" and "<key>.Contents" in
 * TextManager, can run the contents through string.Format, and then pass the strings on like the
 * title-and-message variants. OK/Cancel variants pass AlertPopupType.DOUBLE as the style, while
 * single-button alerts pass no style.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.Api;
using Telreto.FxR.GUI;

public static class PopupUtil
{
	/// <summary>
	/// Wraps the link in the okay action, so the URL opens only when that action runs. linkUrl is
	/// captured by the lambda, and no cancel action is given.
	/// </summary>
	public static void ShowImagePopup(string imageUrl, string linkUrl)
	{
		ShowImagePopup(imageUrl, () =>
			{
				OpenURLUtil.OpenURL(linkUrl);
			}, null);
	}
	public static void ShowImagePopup(string imageUrl)
	{
		ShowImagePopup(imageUrl, null, null);
	}
	/// <summary>
	/// The keys are plain strings, so they must match the names the image panel looks up. Either
	/// action may be null, as the shorter overloads pass.
	/// </summary>
	public static void ShowImagePopup(string imageUrl, Action okayAction, Action cancelAction)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/ImagePopup/ImagePopupPanel",
			new EntityMetaData
			{
				{"url", imageUrl},
				{"okay_action", okayAction},
				{"cancel_action", cancelAction}
			}
		);
	}
	/// <summary>
	/// This okay action takes a string argument and is stored under its own key, separate from the
	/// Action-typed okay_action that other popups use.
	/// </summary>
	public static void ShowEventVotePopup(string message, Action<string> okayAction)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/EventVotePopup/EventVotePopupPanel",
			new EntityMetaData
			{
				{"msg", message},
				{"okay_action_type_string", okayAction},
			}
		);
	}
	/// <summary>
	/// configData is passed through as an opaque string; this method neither parses nor checks it.
	/// </summary>
	public static void ShowImageButtonPopup(string message, string configData, string imageUrl)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertPopup/ImageButtonPopup/ImageButtonPopupPanel",
			new EntityMetaData
			{
				{"msg", message},
				{"config_data", configData},
				{"image_url", imageUrl}
			}
		);
	}
	public static void ShowTextMessagePopup(string message)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertPopup/TextMessagePopup/TextMessagePopupPanel",
			new EntityMetaData
			{
				{"msg", message},
			}
		);
	}


	/// <summary>
	/// Uses the same panel as the message-only overload, adding a cancel action but no okay action.
	/// </summary>
	public static void ShowTextMessagePopup(string message, Action cancelAction)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertPopup/TextMessagePopup/TextMessagePopupPanel",
			new EntityMetaData
			{
				{"msg", message},
				{"cancel_action", cancelAction},
			}
		);
	}

	/// <summary>
	/// Shares the image panel with the URL overloads but supplies an already loaded texture under
	/// "texture" instead of a url.
	/// </summary>
	public static void ShowImagePopup(Texture tex)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/ImagePopup/ImagePopupPanel",
			new EntityMetaData
			{
				{"texture", tex}
			}
		);
	}

	/// <summary>
	/// Several textures go in together under "texture_list", and the list is handed over as-is.
	/// </summary>
	public static void ShowImagePopup (List<Texture> tex)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/ImagePopup/ImagePopupPanel",
			new EntityMetaData 
			{ 
				{"texture_list", tex} 
			}
			);
	}

	/// <summary>
	/// Uses the seven-argument builder, so the custom button texts reach the age-check panel along
	/// with the DOUBLE style.
	/// </summary>
	public static void ShowAlertAgeCheckPopup(string textkey, string okayText, string cancelText, Action okayAction, Action cancelAction)
	{
		string title = TextManager.Instance[textkey + ".Title"];
		string message = TextManager.Instance[textkey + ".Contents"];
		PopupEntityMetaData entityData = MakeEntityData(title, message, okayText, cancelText, okayAction, cancelAction, AlertPopupType.DOUBLE.ToString());
		GUIController.Instance.OpenEntityPopup("Popup/CheckAgePopup/CheckAgePopupPanel", entityData);
	}

	/// <summary>
	/// A null style keeps PopupEntityMetaData's default Style, which gives the single-button alert.
	/// okayAction may be null.
	/// </summary>
	public static void ShowAlertPopup(string title, string message, Action okayAction = null)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertPopupPanel",
			MakeEntityData(title, message, okayAction)
		);
	}



	/// <summary>
	/// When AuthData.Id is null, the literal UNKNOWN is shown. Otherwise StringUtil.GetUserID
	/// formats it, so "12345" becomes "000,012,345". The user-ID text is appended directly after
	/// the message with no separator, whereas the text-key versions below insert a newline.
	/// </summary>
	public static void ShowAlertPopupWithUserID(string title, string message, Action okayAction = null)
	{
		var gcs = ApiManager.Instance.AuthData;
		var userID = "UNKNOWN";
		if (gcs.Id != null)
		{
			userID = StringUtil.GetUserID(gcs.Id);
		}
		ShowAlertPopup(title, message + string.Format(TextManager.Instance["Error.UserIDAddition"], userID), okayAction);
	}

	public static void ShowAlertPopupTextKey(string textKey)
	{
		ShowAlertPopupTextKey(textKey, null);
	}
	/// <summary>
	/// For key "Shop.Buy", the title comes from "Shop.Buy.Title" and the body from
	/// "Shop.Buy.Contents".
	/// </summary>
	public static void ShowAlertPopupTextKey(string textKey, Action okayAction)
	{
		string title = TextManager.Instance[textKey + ".Title"];
		string message = TextManager.Instance[textKey + ".Contents"];
		ShowAlertPopup(title, message, okayAction);
	}

	public static void ShowAlertPopupTextKey(string textKey, string[] args, Action okAction)
	{
		ShowAlertPopupTextKey(textKey, args, null, okAction);
	}

	/// <summary>
	/// The Contents text is a format string filled from args, so each placeholder such as {0} needs
	/// a matching element or string.Format throws. A null spriteName leaves TitleIconPath at its
	/// default.
	/// </summary>
	public static void ShowAlertPopupTextKey(string textKey, string[] args, string spriteName, Action okAction)
	{
		var title = TextManager.Instance[textKey + ".Title"];
		var message = string.Format(TextManager.Instance[textKey + ".Contents"], args);
		var entityData = MakeEntityData(title, message, okAction);
		if (spriteName != null)
		{
			entityData.TitleIconPath = spriteName;
		}
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}

	/// <summary>
	/// Does the same lookup as ShowAlertPopupTextKey, with no okay action and an optional title
	/// icon.
	/// </summary>
	public static void ShowAlertPopupTextNIcon(string textKey, string spriteName)
	{
		string title = TextManager.Instance[textKey + ".Title"];
		string message = TextManager.Instance[textKey + ".Contents"];
		var entityData = MakeEntityData(title, message, null);
		if (spriteName != null)
		{
			entityData.TitleIconPath = spriteName;
		}
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}


	/// <summary>
	/// Resolves the user ID as ShowAlertPopupWithUserID does, but puts it on its own line after the
	/// Contents text.
	/// </summary>
	public static void ShowAlertPopupTextKeyWithUserID(string textKey, Action okayAction)
	{
		var gcs = ApiManager.Instance.AuthData;
		var userID = "UNKNOWN";
		if (gcs.Id != null){
			userID = StringUtil.GetUserID(gcs.Id);
		}
		string title = TextManager.Instance[textKey + ".Title"];
		string message = TextManager.Instance[textKey + ".Contents"] + "\n" + string.Format(TextManager.Instance["Error.UserIDAddition"], userID);
		PopupUtil.ShowAlertPopup(title, message, okayAction);
	}
	
	/// <summary>
	/// Formats Contents with args first, then appends the user-ID line after a newline.
	/// </summary>
	public static void ShowAlertPopupTextKeyWithUserID(string textKey, string[] args, Action okayAction)
	{
		var gcs = ApiManager.Instance.AuthData;
		var userID = "UNKNOWN";
		if (gcs.Id != null){
			userID = StringUtil.GetUserID(gcs.Id);
		}
		string title = TextManager.Instance[textKey + ".Title"];
		string message = string.Format(TextManager.Instance[textKey + ".Contents"], args) + "\n" + string.Format(TextManager.Instance["Error.UserIDAddition"], userID);
		PopupUtil.ShowAlertPopup(title, message, okayAction);
	}



	/// <summary>
	/// Resolves the key and hands off to the six-argument overload. The two share a name and differ
	/// only in parameter count.
	/// </summary>
	public static void ShowTextButtonAlertPopupTextKey(string textKey, string okayText, string cancelText, Action okayAction, Action cancelAction)
	{
		string title = TextManager.Instance[textKey + ".Title"];
		string message = TextManager.Instance[textKey + ".Contents"];
		ShowTextButtonAlertPopupTextKey(title, message, okayText, cancelText, okayAction, cancelAction);
	}

	/// <summary>
	/// The five-argument builder does not set button labels, so they are assigned here. The popup
	/// opens on the text-button alert panel rather than the plain alert panel.
	/// </summary>
	public static void ShowTextButtonAlertPopupTextKey(string title, string message, string okayText, string cancelText, Action okayAction, Action cancelAction)
	{
		PopupEntityMetaData entityData = MakeEntityData(title, message, okayAction, cancelAction, AlertPopupType.DOUBLE.ToString());
		entityData.OkayButtonText = okayText;
		entityData.CancelButtonText = cancelText;
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopup/TextButtonAlertPopupPanel", entityData);
	}

	/// <summary>
	/// The key is looked up whole, without the .Title or .Contents suffixes that the alert helpers
	/// add.
	/// </summary>
	public static void ShowLoadingPopupTextKey(string textKey)
	{
		ShowLoadingPopupText(TextManager.Instance[textKey]);
	}

	/// <summary>
	/// Only Message is set; there is no title, action, style or sound.
	/// </summary>
	public static void ShowLoadingPopupText(string text)
	{
		PopupEntityMetaData entityData = new PopupEntityMetaData { Message = text };
		GUIController.Instance.OpenEntityPopup("Popup/LoadingPopupPanel", entityData);
	}

	/// <summary>
	/// Works like ShowLoadingPopupTextKey but opens the LoadingPopupNoRabbitPanel prefab.
	/// </summary>
	public static void ShowLoadingPopupNoRabbitTextKey(string textKey)
	{
		ShowLoadingPopupNoRabbitText(TextManager.Instance[textKey]);
	}

	public static void ShowLoadingPopupNoRabbitText(string text)
	{
		PopupEntityMetaData entityData = new PopupEntityMetaData { Message = text };
		GUIController.Instance.OpenEntityPopup("Popup/LoadingPopupNoRabbitPanel", entityData);
	}

	public static void ShowLoadingOverlayPopupTextKey(string textKey)
	{
		ShowLoadingOverlayPopupText(TextManager.Instance[textKey]);
	}

	/// <summary>
	/// Also sets isOverlayPanel on the metadata, which the other two loading panels leave unset.
	/// </summary>
	public static void ShowLoadingOverlayPopupText(string text)
	{
		PopupEntityMetaData entityData = new PopupEntityMetaData { Message = text, isOverlayPanel = true };
		GUIController.Instance.OpenEntityPopup("Popup/LoadingOverlayPopupPanel", entityData);
	}

	/// <summary>
	/// Both resolved strings match the (title, message, Action) overload, so this call binds to it.
	/// The result is a DOUBLE-style popup with no cancel action.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string textkey, Action okayAction)
	{
		string title = TextManager.Instance[textkey + ".Title"];
		string message = TextManager.Instance[textkey + ".Contents"];
		ShowAlertPopupOKCancel(title, message, okayAction);
	}
	public static void ShowAlertPopupOKCancel(string textkey, Action okayAction, Action cancelAction)
	{
		string title = TextManager.Instance[textkey + ".Title"];
		string message = TextManager.Instance[textkey + ".Contents"];
		PopupEntityMetaData entityData = MakeEntityData(title, message, okayAction, cancelAction, AlertPopupType.DOUBLE.ToString());
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}

	/// <summary>
	/// Unlike the args-based overloads, sprite is assigned even when it is null.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string textkey, Action okayAction, string sprite)
	{
		string title = TextManager.Instance[textkey + ".Title"];
		string message = TextManager.Instance[textkey + ".Contents"];
		PopupEntityMetaData entityData = MakeEntityData(title, message, okayAction, AlertPopupType.DOUBLE.ToString());
		entityData.TitleIconPath = sprite;
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}

	/// <summary>
	/// Forwards with a null sprite and a null cancel action. Because args is typed string[], the
	/// call binds to the five-parameter args overload rather than the one taking button texts.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string textkey, string[] args, Action okAction)
	{
		ShowAlertPopupOKCancel(textkey, args, null, okAction, null);
	}
	public static void ShowAlertPopupOKCancel(string textkey, string[] args, Action okAction, Action cancelAction)
	{
		ShowAlertPopupOKCancel(textkey, args, null, okAction, cancelAction);
	}
	/// <summary>
	/// Formats Contents with args and opens a DOUBLE-style alert whose cancel action is null.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string textkey, string[] args, string spriteName, Action okAction)
	{
		var title = TextManager.Instance[textkey + ".Title"];
		var message = string.Format(TextManager.Instance[textkey + ".Contents"], args);
		var entityData = MakeEntityData(title, message, okAction, null, AlertPopupType.DOUBLE.ToString());
		if (spriteName != null)
		{
			entityData.TitleIconPath = spriteName;
		}

		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}
	/// <summary>
	/// The args overloads that take no sprite forward here with a null spriteName.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string textkey, string[] args, string spriteName, Action okAction, Action cancelAction)
	{
		var title = TextManager.Instance[textkey + ".Title"];
		var message = string.Format(TextManager.Instance[textkey + ".Contents"], args);
		var entityData = MakeEntityData(title, message, okAction, cancelAction, AlertPopupType.DOUBLE.ToString());
		if (spriteName != null)
		{
			entityData.TitleIconPath = spriteName;
		}
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}
	/// <summary>
	/// Custom button texts go on the plain alert panel here, whereas
	/// ShowTextButtonAlertPopupTextKey opens the text-button panel.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string textkey, string okayText, string cancelText, Action okAction, Action cancelAction)
	{
		var title = TextManager.Instance[textkey + ".Title"];
		var message = TextManager.Instance[textkey + ".Contents"];
		var entityData = MakeEntityData(title, message, okayText, cancelText, okAction, cancelAction, AlertPopupType.DOUBLE.ToString());
		GUIController.Instance.OpenEntityPopup("Popup/AlertPopupPanel", entityData);
	}

	/// <summary>
	/// Title and message are used as given, with no TextManager lookup.
	/// </summary>
	public static void ShowAlertPopupOKCancel(string title, string msg, Action okAction)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertPopupPanel",
			MakeEntityData(title, msg, okAction, AlertPopupType.DOUBLE.ToString())
		);
	}

	public static void ShowAlertPopupOKCancel(string title, string msg, Action okAction, Action cancelAction)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertPopupPanel",
			MakeEntityData(title, msg, okAction, cancelAction, AlertPopupType.DOUBLE.ToString())
		);
	}

	/// <summary>
	/// Adds reward_msg through the six-argument builder and opens the reward alert panel; cancel is
	/// null.
	/// </summary>
	public static void ShowRewardAlertPopupOKCancel(string title, string msg, string reward_msg, Action okAction)
	{
		GUIController.Instance.OpenEntityPopup(
			"Popup/AlertRewardPopupPanel",
			MakeEntityData(title, msg, reward_msg, okAction, null, AlertPopupType.DOUBLE.ToString())
		);
	}

	/// <summary>
	/// Chains to the four-argument overload with a null style, which in turn reaches the
	/// five-argument builder. The result has no cancel action and the default Style.
	/// </summary>
	private static PopupEntityMetaData MakeEntityData(string title, string msg, Action okAction)
	{
		return MakeEntityData(title, msg, okAction, null);
	}

	private static PopupEntityMetaData MakeEntityData(string title, string msg, Action okAction, string style)
	{
		return MakeEntityData(title, msg, okAction, null, style);
	}



	/// <summary>
	/// Works like the five-argument builder, plus the reward message.
	/// </summary>
	private static PopupEntityMetaData MakeEntityData(string title, string msg, string reward_msg, Action okAction, Action cancelAction, string style)
	{
		var entityData = new PopupEntityMetaData
		{
			Title = title,
			Message = msg,
			SetRewardMessage = reward_msg,
			OkayAction = okAction,
			CancelAction = cancelAction,
			SoundType = SoundType.NORMAL_POPUP.ToString()
		};

		// A null style is skipped, so the metadata keeps its own default instead of being set to
		// null.
		if (style != null)
		{
			entityData.Style = style;
		}

		return entityData;
	}

	private static PopupEntityMetaData MakeEntityData(string title, string msg, Action okAction, Action cancelAction, string style)
	{
		var entityData = new PopupEntityMetaData
		{
			Title = title,
			Message = msg,
			OkayAction = okAction,
			CancelAction = cancelAction,
			SoundType = SoundType.NORMAL_POPUP.ToString()
		};

		if (style != null)
		{
			entityData.Style = style;
		}

		return entityData;
	}

	/// <summary>
	/// This builder is used when button labels are supplied; the labels may be null.
	/// </summary>
	private static PopupEntityMetaData MakeEntityData(string title, string msg, string okayText, string cancelText, Action okAction, Action cancelAction, string style)
	{
		var entityData = new PopupEntityMetaData
		{
			Title = title,
			Message = msg,
			OkayButtonText = okayText,
			CancelButtonText = cancelText,
			OkayAction = okAction,
			CancelAction = cancelAction,
			SoundType = SoundType.NORMAL_POPUP.ToString()
		};

		if (style != null)
		{
			entityData.Style = style;
		}

		return entityData;
	}
}
