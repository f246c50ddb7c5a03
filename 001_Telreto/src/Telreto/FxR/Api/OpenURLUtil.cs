/*
 * Opens web pages in the device browser, first filling a "{user_id}" placeholder with the
 * signed-in user's ID. OpenCs builds the support address for the current locale and then goes
 * through OpenURL, so a placeholder inside a configured link is replaced too.
 */
using System.Collections;
using UnityEngine;

namespace Telreto.FxR.Api
{
    public static class OpenURLUtil
    {
        public static void OpenURL(string url)
        {
            string preparedUrl = url;
            // Only urls that contain the literal placeholder are rewritten; all others go straight
            // to Application.OpenURL.
            if (preparedUrl.Contains("{user_id}"))
            {
                preparedUrl = ReplaceUserId(preparedUrl);
            }
            Application.OpenURL(preparedUrl);
        }

        private static string ReplaceUserId(string url)
        {
            // If the model or its user storage is not ready, the url is returned with the
            // placeholder still in it.
            if (ModelManager.Instance != null && ModelManager.Instance.UserDataStorage != null)
            {
                return url.Replace("{user_id}", ModelManager.Instance.UserDataStorage.UserId);
            }
            return url;
        }

        public static void OpenCs()
        {
            string ticketURL = string.Empty;
            // For the Japanese locale, the FAQ link comes from the cached "config_ui" table with
            // the raw, unescaped user ID appended. If the table or key is missing, ticketURL stays
            // empty and that empty string is opened.
            if (LocalizationManager.Instance.IsLocaleType(Telreto.FxR.Locale.LocaleType.ja_JP))
            {
                Common.MemoryKeyValueCache cache = ApiManager.Instance.Cache;
                Hashtable configuiHash = cache["config_ui"] as Hashtable;
                if (configuiHash != null && configuiHash.ContainsKey("FAQ_url"))
                {
                    ticketURL = configuiHash["FAQ_url"] as string;
                    ticketURL += ModelManager.Instance.UserDataStorage.UserId;
                }
            }
            else
            {
                // Other locales URL-escape each query value, sending the user ID and the client,
                // mobile and OS versions as p1 to p4.
                ticketURL = "http://support.example/mobile/reception?type=1&opt=1&gamecode=GAME_CODE" +
                    "&p1=" + WWW.EscapeURL(ModelManager.Instance.UserDataStorage.UserId) +
                    "&p2=" + WWW.EscapeURL(ModelManager.Instance.SettingStorage.Version.Client) +
                    "&p3=" + WWW.EscapeURL(ModelManager.Instance.SettingStorage.Version.Mobile) +
                    "&p4=" + WWW.EscapeURL(ModelManager.Instance.SettingStorage.Version.Os_ver);
            }
            OpenURL(ticketURL);
        }
    }
}
