/*
 * Small string helpers: capitalising, zero padding, digit extraction and parsing, bracketed colour
 * tags, user-ID display formatting and Unix-time conversion. The colour helpers work as a pair.
 * Coloring swaps [RGBn] placeholders for [RRGGBB] tags built by ColorToRGB, and IngnoreColoring
 * strips the placeholders and [-] closing tags.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;


public static class StringUtil
{
    /// <summary>
    /// A non-null target must have at least one character, since target[0] is read. Only the first
    /// character changes, so "abc" becomes "Abc".
    /// </summary>
    public static string ToUpperStart(string target)
    {
        return (target != null) ? target[0].ToString().ToUpper() + target.Substring(1, target.Length - 1) : null;
    }

    /// <summary>
    /// Zerofill(7, 3) gives "007". Numbers already at least length digits long come back unpadded.
    /// </summary>
    public static string Zerofill(int target, int length)
    {
        string str = target.ToString();
        return (str.PadLeft(length, '0'));
    }

    public static bool Contains(string[] array, string target)
    {
        foreach (string elem in array)
        {
            if (target == elem)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every non-digit is removed before parsing, so "Lv.12" gives 12 and a minus sign is dropped.
    /// Text with no digits leaves an empty string, and int.Parse then throws.
    /// </summary>
    public static int GetInt(string text)
    {
        var regex = new Regex(@"[^\d]");
        var _text = regex.Replace(text, System.String.Empty);
        return int.Parse(_text);
    }

    public static long GetLong(string text)
    {
        var regex = new Regex(@"[^\d]");
        string _text = regex.Replace(text, System.String.Empty);
        return long.Parse(_text);
    }

    /// <summary>
    /// Digits and dots are kept, so "x1.5" gives 1.5. float.Parse follows the current culture.
    /// </summary>
    public static float GetFloat(string text)
    {
        var regex = new Regex(@"[^\d.]");
        var _text = regex.Replace(text, System.String.Empty);
        return float.Parse(_text);
    }

    /// <summary>
    /// With colours {red, blue}, "[RGB0]a[-][RGB1]b[-]" becomes "[FF0000]a[-][0000FF]b[-]". The
    /// Contains check skips the loop when no placeholder is present.
    /// </summary>
    public static string Coloring(string text, Color[] colors)
    {
        if (text.Contains("[RGB"))
        {
            for (var i = 0; i < colors.Length; i++)
            {
                text = text.Replace("[RGB" + i + "]", "[" + ColorToRGB(colors[i]) + "]");
            }
        }

        return text;
    }

    public static string Coloring(string text, Color color)
    {
        if (text.Contains("[RGB"))
        {
            text = text.Replace("[RGB]", "[" + ColorToRGB(color) + "]");
        }

        return text;
    }

    /// <summary>
    /// The pattern matches a single digit, so [RGB0] to [RGB9] are removed but a bare [RGB] tag is
    /// kept.
    /// </summary>
    public static string IngnoreColoring(string text)
    {
        var regex = new Regex(@"\[RGB\d\]");
        var _text = regex.Replace(text, System.String.Empty);
        _text = _text.Replace("[-]", System.String.Empty);
        return _text;
    }

    /// <summary>
    /// Numeric IDs are zero-filled to nine digits with group separators, so "12345" gives
    /// "000,012,345". Input that does not convert to Int32 is returned unchanged, and null or empty
    /// input gives an empty string.
    /// </summary>
    public static string GetUserID(string userID)
    {
        if (userID != null && userID != string.Empty)
        {
            try
            {
                int num = System.Convert.ToInt32(userID);
                return string.Format("{0:000,000,000}", num);
            }
            catch (Exception)
            {
                return userID;

            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Each channel is scaled from 0-1 to 0-255 and truncated, so 0.5 becomes 127, written as "7F".
    /// </summary>
    private static string ColorToRGB(Color color)
    {
        int r = (int)(color.r * 255);
        int g = (int)(color.g * 255);
        int b = (int)(color.b * 255);

        string x_r = r.ToString("X2");
        string x_g = g.ToString("X2");
        string x_b = b.ToString("X2");

        return x_r + x_g + x_b;
    }


    public static string UnixTimeStampToDateTime(double unixTimeStamp)
    {
        // unix time은 1970년 01월 01일 00:00:00을 기준으로 현재 시간까지의 초를 의미합니다.
        // 현재 시작 시간도 로컬타임을 구해서 적용해야 합니다(.ToLocalTime())
        
        // 1970년 1월 1일 자정에 해당
        System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        // The epoch value has Unspecified kind, which ToLocalTime treats as UTC, so 0 shows as
        // "1970-01-01 09:00:00" on a UTC+9 device.
        dtDateTime = dtDateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        return dtDateTime.ToString("yyyy-MM-dd HH:mm:ss");
    }

}
