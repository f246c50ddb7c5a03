/*
 * Turns server API status codes and plugin error codes into alert popups, so a caller can hand any
 * failed response here and stop. A positive code means the request itself failed and gets the
 * network-failure popup; zero and negative codes are matched against the ApiManager status
 * constants. The Hashtable overloads first handle the cases that need extra fields from the
 * response and fall back to the plain switch. The short overloads forward with null for the
 * missing arguments. Every HandleApiError overload and the plugin handler return true on all
 * paths, while the OK/Cancel variant returns false for codes it does not cover.
 */
using System;
using System.Collections;
using Telreto.FxR.Api;

public static class ErrorHandleUtil
{
    /// <summary>
    /// Covers only transport failures, full inventory and shortages, with a confirm button wired to
    /// OKaction. For every other code it returns false, so the caller must do its own handling, for
    /// example through one of the HandleApiError overloads.
    /// </summary>
    public static bool HandleApiErrorWithOKCancel(int errorCode, string errorMsg, System.Action OKaction)
    {
        if (errorCode > 0)
        {
            // The network popup here gets no callback, so OKaction does not run for transport
            // failures.
            PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.NetworkFailed", null);
            return true;
        }

        // Full and near-full inventory share one popup key, and OKaction runs only if the player
        // confirms.
        if (errorCode == ApiManager.STATUS_INVENTORY_FULL || errorCode == ApiManager.STATUS_INVENTORY_NEAR_FULL)
        {
            PopupUtil.ShowAlertPopupOKCancel("Error.InventoryFullErrorPopupIndex", OKaction);
            return true;
        }
        else if (errorCode == ApiManager.STATUS_NOT_ENOUGH_ERROR)
        {
            // The shortage kind is read from the message text, not from a response field; any
            // message without this exact phrase falls through to the crystal popup below.
            if (errorMsg.Contains("Not enough money"))
            {
                // With the ruby shop the popup offers OK/Cancel and runs OKaction; without it only
                // a text-and-icon alert is shown and OKaction is never called.
                if (Telreto.FxR.LocalizationManager.Instance.UseRubyShop())
                {
                    PopupUtil.ShowAlertPopupOKCancel("Error.NotEnoughErrorPopupRuby", OKaction, "common_ruby");
                }
                else
                {
                    PopupUtil.ShowAlertPopupTextNIcon("Error.NotEnoughErrorPopupRuby", "common_ruby");
                }
            }
            else
            {
                // The icon follows the player's stored crystal type.
                PopupUtil.ShowAlertPopupOKCancel("Error.NotEnoughErrorPopupCrystal", OKaction, Telreto.FxR.ModelManager.Instance.UserDataStorage.CrystalType);
            }

            return true;
        }

        return false;
    }
        
    public static bool HandleApiError(int errorCode, string errorMsg, Hashtable param)
    {
        return HandleApiError(errorCode, errorMsg, param, null);
    }

    /// <summary>
    /// Used when the response carries a param table. Cases that need its fields are handled here;
    /// everything else, including a null table, goes to the three-argument switch.
    /// </summary>
    public static bool HandleApiError(int errorCode, string errorMsg, Hashtable param, System.Action action)
    {
        if (errorCode > 0)
        {
            return HandleApiError(errorCode, errorMsg, action);
        }

        if (param != null)
        {
            switch (errorCode)
            {
                case ApiManager.STATUS_NOT_ENOUGH_ERROR:
                    // need and has must arrive boxed as double, as JSON-decoded numbers do; a
                    // missing key or any other boxed type makes the cast throw. The popup shows
                    // the shortfall: need 50 and has 20 give "30".
                    int need = (int)((double)param["need"]);
                    int has = (int)((double)param["has"]);
                    string type = param["type"] as string;
                    // type passes through ToUpperStart before it is compared with the exact
                    // strings "Money" and "Ap" and appended to the text key, e.g.
                    // Error.NotEnoughErrorPopup.Money.
                    type = StringUtil.ToUpperStart(type);
                    // Without the ruby shop, a money shortage shows only the shared ruby text with
                    // an icon and no button action.
                    if (Telreto.FxR.LocalizationManager.Instance.UseRubyShop() == false && type == "Money")
                    {
                        PopupUtil.ShowAlertPopupTextNIcon(
                            "Error.NotEnoughErrorPopupRuby",
                            Telreto.FxR.EnumToText.MatchSpriteName(type)
                        );
                    }
                    else
                    {
                        PopupUtil.ShowAlertPopupOKCancel(
                            "Error.NotEnoughErrorPopup." + type,
                            new string[] { (need - has).ToString() },
                            Telreto.FxR.EnumToText.MatchSpriteName(type),
                            () =>
                            {
                                // Mapping: "cash" in any letter case opens "crystal", "Money"
                                // opens "ruby2", "Ap" opens "coin", and any other type also falls
                                // back to "ruby2".
                                string pressed = null;
                                if (type.ToLower() == "cash")
                                {
                                    pressed = "crystal";
                                }
                                else if (type == "Money")
                                {
                                    pressed = "ruby2";
                                }
                                else if (type == "Ap")
                                {
                                    pressed = "coin";
                                }
                                else
                                {
                                    pressed = "ruby2";
                                }

                                // PressedPlus carries the chosen tab name to the shop popup,
                                // together with the normal popup sound.
                                var meta = new Telreto.FxR.GUI.PopupEntityMetaData
                                {
                                    PressedPlus = pressed,
                                    SoundType = Telreto.FxR.SoundType.NORMAL_POPUP.ToString()
                                };
                                // Shop data is loaded first, possibly from cache, and the shop
                                // popup opens only after that load succeeds. The tab name is
                                // passed through ShopInfoMatch.Reverse to get the type argument
                                // for LoadShopInfo.
                                Telreto.FxR.PageInfoUtil.LoadShopInfo(
                                    Telreto.FxR.GUI.ShopInfoMatch.Reverse(pressed),
                                    () => Telreto.FxR.GUI.GUIController.Instance.OpenEntityShopPopup(meta)
                                );
                            }
                        );
                    }
                    return true;
                // The ban date and reason fill the popup text. This variant shows no user ID,
                // unlike the generic STATUS_BANNED_USER handler below.
                case ApiManager.STATUS_BANNED_USER:
                    // Both fields are read with "as string", so a missing or non-string value
                    // becomes null in the text array.
                    string ban_date = param["ban_date"] as string;
                    string reason = param["reason"] as string;
                    PopupUtil.ShowAlertPopupTextKey("Error.BannedUserErrorPopup", new string[] { ban_date, reason }, action);
                    return true;
                case ApiManager.STATUS_TARGET_GAME_FRIEND_FULL:
                    // user_id fills the single placeholder of the friend-full text; a missing key
                    // gives null.
                    string userId = param["user_id"] as string;
                    PopupUtil.ShowAlertPopupTextKey("Error.TargetGameFriendFull", new string[] { userId }, action);
                    return true;
                default:
                    // Codes with no param-specific case, e.g. STATUS_INVALID_REQUEST, get the same
                    // handling as when there is no param table.
                    return HandleApiError(errorCode, errorMsg, action);
            }
        }


        return HandleApiError(errorCode, errorMsg, action);
    }
        
    public static bool HandleApiError(int errorCode, string errorMsg)
    {
        // Passes null for both the table and the callback, so no callback is attached to the
        // popup.
        return HandleApiError(errorCode, errorMsg, null, null);
    }

    // 에러 코드에 따른 에러창 처리로직. 자세한 건 Error.csv 참조.
    public static bool HandleApiError(int errorCode, string errorMsg, System.Action action)
    {
        // 서버 통신 관련 에러
        if (errorCode > 0)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.NetworkFailed", action);
            return true;
        }

        // Codes at or below zero are matched here; each known status gets its own text key and,
        // unless noted, the caller's action as its callback.
        switch (errorCode)
        {
            case ApiManager.STATUS_MAINTENANCE:
                // Maintenance reuses the invalid-platform text. Like the version error, it quits
                // the application when dismissed and ignores action.
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.InvalidPlatformErrorPopup", UnityEngine.Application.Quit);
                return true;
            case ApiManager.STATUS_VERSION_ERROR:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.VersionErrorPopup", UnityEngine.Application.Quit);
                return true;
            case ApiManager.STATUS_DB_ERROR:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.DBErrorPopup", action);
                return true;
            case ApiManager.STATUS_INVALID_AUTH:
                // Auth failure ignores action. On dismissal it drops the registration when that
                // locale applies, marks the user logged out and empties the API cache so later
                // page loads request fresh data, then returns to the intro scene.
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.AuthenticationFailed", () => 
                    {
                        if(Telreto.FxR.LocalizationManager.Instance.UseKakaoLocale()){
                            Telreto.FxR.KakaoManager.Instance.ClearRegisteration();
                        }
                        Telreto.FxR.ModelManager.Instance.UserDataStorage.IsLogined = false;
                        Telreto.FxR.Api.ApiManager.Instance.Cache.Clear();
                        SceneLoadManager.Instance.LoadIntroScene();
                    });
                return true;
            case ApiManager.STATUS_INVALID_REQUEST:
                // errorMsg from the server fills the request-error text.
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.ReqErrorPopup", new string[] { errorMsg }, action);
                return true;
            case ApiManager.STATUS_INVITED_USER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.InvitedUserErrorPopup", action);
                return true;
            case ApiManager.STATUS_REGISTERED_USER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.JoinedUserErrorPopup", action);
                return true;
            case ApiManager.STATUS_NO_USER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.NoUserErrorPopup", action);
                return true;
            case ApiManager.STATUS_NOT_ENOUGH_ERROR:
                // Without a param table the shortage popup shows no amount, unlike the
                // param-driven case above.
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.NotEnoughErrorPopup.Default", action);
                return true;
            case ApiManager.STATUS_INVENTORY_FULL:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.InventoryFullErrorPopup", action);
                return true;
            case ApiManager.STATUS_INVALID_PLATFORM:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.InvalidPlatformErrorPopup", action);
                return true;
            case ApiManager.STATUS_INVALID_USER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.InvalidUserErrorPopup", action);
                return true;
            case ApiManager.STATUS_DUPLICATE_PAYMENT:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.DuplicatePaymentErrorPopup", action);
                return true;
            case ApiManager.STATUS_INVALID_COUPON:
                // Coupon errors are the only case in this switch that uses the variant without the
                // user ID.
                PopupUtil.ShowAlertPopupTextKey("Error.InvalidCouponErrorPopup", action);
                return true;
            case ApiManager.STATUS_MAILBOX_FULL:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.MailBoxFullErrorPopup", action);
                return true;
            case ApiManager.STATUS_UNREGISTERED_USER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.UnregisteredUserErrorPopup", action);
                return true;
            case ApiManager.STATUS_BANNED_USER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.BannedUserErrorPopup", action);
                return true;
            case ApiManager.STATUS_RECEIVED_AWARD:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.ReceivedAwardErrorPopup", action);
                return true;
            case ApiManager.STATUS_RECEIVED_TYPE_OF_COUPON:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.ReceivedTypeOfCouponErrorPopup", action);
                return true;
            case ApiManager.STATUS_UNKNOWN_ERROR:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.ServerUnknownErrorPopup", action);
                return true;
            case ApiManager.STATUS_PRODUCT_MODIFIED:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.ServerProductModified", action);
                return true;
            case ApiManager.STATUS_GAME_FRIEND_ALREADY_REQUEST:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.GameFriendAlreadyRequest", action);
                return true;
            case ApiManager.STATUS_GAME_FRIEND_FULL:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.GameFriendFull", action);
                return true;
            case ApiManager.STATUS_GAME_FRIEND_REQUEST_FULL:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.GameFriendRequestFull", action);
                return true;
            case ApiManager.STATUS_GAME_FRIEND_REQUEST_UNKNOWN:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.GameFriendRequestUnknown", action);
                return true;
            case ApiManager.STATUS_GAME_FRIEND_CANNOT_BE_ME:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.GameFriendCannotBeMe", action);
                return true;
            case ApiManager.STATUS_MAILBOX_NEAR_FULL:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.MailBoxNearFull", action);
                return true;
            case ApiManager.STATUS_STORY_DUE_OVER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.StoryDueDateOver", action);
                return true;
            case ApiManager.STATUS_GAME_FRIEND_REMOVE_OVER:
                PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.GameFriendRemoveOver", action);
                return true;
            default:
                // Unlisted codes, including STATUS_INVENTORY_NEAR_FULL, show the server's own
                // message under the title "Error".
                PopupUtil.ShowAlertPopupWithUserID("Error", errorMsg, action);
                return true;
        }
    }

    /// <summary>
    /// Maps plugin error codes to popups in fixed groups, comparing the numbers exactly as written.
    /// Any unmatched code reaches the fallback at the end, so the method always returns true.
    /// </summary>
    public static bool HandleKakakaoError(
        Telreto.Plugins.KakaoGameCenter.Error error,
        System.Action action = null)
    {
        // These four codes share the network-failure text with the API handlers above.
        if (error.Code == 6 || error.Code == 7 || error.Code == 2 || error.Code == 5)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.NetworkFailed", action);
            return true;
        }

        if (error.Code == -30)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.OverMessageLimit", action);
            return true;
        }

        if (error.Code == -31)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.OverUserMessageLimit", action);
            return true;
        }

        if (
            error.Code == -1000 ||
            error.Code == 4 ||
            error.Code == -13
            )
        {
            // This group clears the stored registration before showing the popup. On dismissal it
            // sends the player to the intro scene and ignores action.
            Telreto.Plugins.KakaoGameCenter.Kakao.Instance.ClearRegistration();
            PopupUtil.ShowAlertPopupTextKeyWithUserID(
                "Error.KakaoAuthenticationFailed",
                () => { SceneLoadManager.Instance.LoadIntroScene(); }
                );
            return true;
        }

        if (error.Code == -9798)
        {
            // This code quits the application when the popup closes.
            PopupUtil.ShowAlertPopupTextKeyWithUserID(
                "Error.KakaoMaintenanceFailed",
                UnityEngine.Application.Quit
                );
            return true;
        }

        if (error.Code == -17)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID(
                "Error.ServerInviteMessageBlocked",
                action
            );
            return true;
        }

        if (error.Code == -16)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID(
                "Error.ServerMessageBlocked",
                action
            );
            return true;
        }

        if (error.Code == -32)
        {
            PopupUtil.ShowAlertPopupTextKeyWithUserID(
                "Error.ServerOverDailyMessageLimit",
                action
            );
            return true;
        }

        // The fallback also clears the registration but, unlike the auth group, it keeps the
        // player in place and runs action.
        Telreto.Plugins.KakaoGameCenter.Kakao.Instance.ClearRegistration();
        PopupUtil.ShowAlertPopupTextKeyWithUserID("Error.KakaoErrorPopup", action);
        return true;
    }
}
