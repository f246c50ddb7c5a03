/*
 * Builds bucketed player-state values for analytics events. A static table maps info keys such as
 * "ap" or "ruby" to getters that read the model manager and turn the raw number into a range
 * string through CreateRangedString. GetInfos looks the keys up and collects the results into a
 * Hashtable. GetRangedSet with GetRangeSize makes "ranged_"-prefixed key/value pairs whose bucket
 * width is picked from the name, and DictionaryFactory packs such pairs into a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Telreto.FxR;

public class StatisticsInfoHelper
{
    /// <summary>
    /// Filled once by the static constructor and only read afterwards. Its keys are the type
    /// strings that GetInfos accepts.
    /// </summary>
    private static Dictionary<string, Func<object>> _getInfoFuncTable;

    static StatisticsInfoHelper()
    {

        // Dictionary.Add throws on a repeated key, so each info key here must be unique or the
        // type initializer fails.
        Dictionary<string, Func<object>> infoFuncTable = new Dictionary<string, Func<object>>();

        infoFuncTable.Add("ap", GetAp);
        infoFuncTable.Add("ap_cool_time", GetApCoolTime);

        infoFuncTable.Add("ruby", GetRuby);
        infoFuncTable.Add("crystal", GetCrystal);

        infoFuncTable.Add("game_friend_count", GetGameFriendCount);
        infoFuncTable.Add("total_friend_count", GetTotalFriendCount);

        infoFuncTable.Add("invited_count", GetInvitedCount);

        infoFuncTable.Add("revival", GetRevivalCount);
        infoFuncTable.Add("berserk", GetBerserkCount);
        infoFuncTable.Add("shield", GetShieldCount);
        infoFuncTable.Add("rubyplus", GetRubyplusCount);
        infoFuncTable.Add("magnet", GetMagnetCount);

        infoFuncTable.Add("character_count", GetCharacterCount);
        infoFuncTable.Add("weapon_count", GetWeaponCount);

        // The four gotcha entries return plain int counts from GetGotchaCount, not range strings
        // like the other entries.
        infoFuncTable.Add("gotcha_s_count", GetCountOfSRankGotcha);
        infoFuncTable.Add("gotcha_a_count", GetCountOfARankGotcha);
        infoFuncTable.Add("gotcha_weapon_count", GetCountOfWeaponGotcha);
        infoFuncTable.Add("gotcha_char_count", GetCountOfCharacterGotcha); 

        _getInfoFuncTable = infoFuncTable;
    }

    public static Hashtable GetInfos(params string[] infoTypes)
    {
        Hashtable infos = new Hashtable();

        foreach (string type in infoTypes)
        {
            // Null or unknown types are logged as a warning and left out, so the result holds only
            // recognized keys. A repeated type is evaluated again and overwrites its earlier
            // value.
            if (type != null && _getInfoFuncTable.ContainsKey(type))
            {
                infos[type] = _getInfoFuncTable[type].Invoke();
            }
            else
            {
                UnityEngine.Debug.LogWarning(string.Format("{0} is not valid type.", type));
            }
        }

        return infos;
    }

    /// <summary>
    /// Buckets an integer into a "begin~end" string of stepSize width, and zero returns "0" alone.
    /// For positive values, begin is value rounded down to a multiple of stepSize but at least 1: 7
    /// with step 5 gives "5~9", and 3 gives "1~5". Negative values move down one step and add 1: -5
    /// with step 10 gives begin -9 and "-9~0". A stepSize of 0 throws DivideByZeroException for any
    /// nonzero value.
    /// </summary>
    public static string CreateRangedString(int value, int stepSize)
    {
        if (value == 0) return "0";
 
        int begin = 0;

        if (value > 0)
        {
            begin = Math.Max(1, value / stepSize * stepSize);
        }
        else
        {
            begin = (value / stepSize - 1) * stepSize + 1;
        }

        int end = begin + stepSize - 1;

        return string.Format("{0}~{1}", begin, end);
    }

    /// <summary>
    /// Begin is the truncated quotient times stepSize, moved one step lower when value is not
    /// positive, and end is begin plus stepSize. Both print with two decimals in the current
    /// culture: 45 with step 30 gives "30.00~60.00", and 0 takes the lower branch and gives
    /// "-30.00~0.00".
    /// </summary>
    public static string CreateRangedString(float value, float stepSize)
    {
        float begin = 0;

        if (value > 0)
        {
            begin = (int)(value / stepSize) * stepSize;
        }
        else
        {
            begin = ((int)(value / stepSize) - 1) * stepSize;
        }

        float end = begin + stepSize;

        return string.Format("{0:F2}~{1:F2}", begin, end);
    }
    #region Getting info from model manager
    private static object GetInvitedCount()
    {
        int count = ModelManager.Instance.FriendsStorage.InvitedCount;

        return CreateRangedString(count, 10);
    }

    private static object GetAp()
    {
        int ap = ModelManager.Instance.ApModel.Ap;

        return CreateRangedString(ap, 5);
    }

    private static object GetApCoolTime()
    {
        // The cooldown timer is a double narrowed to float and bucketed into 30-wide ranges.
        double apCoolTime = ModelManager.Instance.ApModel.ApGetTimer;

        return CreateRangedString((float)apCoolTime, 30f);
    }

    private static object GetRuby()
    {
        int ruby = ModelManager.Instance.UserDataStorage.Money;

        return CreateRangedString(ruby, 100);
    }

    private static object GetCrystal()
    {
        int crystal = ModelManager.Instance.UserDataStorage.Cash;

        return CreateRangedString(crystal, 10);
    }

    private static object GetGameFriendCount()
    {
        int appFriendCount = ModelManager.Instance.FriendsStorage.AppFriends.Count;
        return CreateRangedString(appFriendCount, 10);
    }

    private static object GetTotalFriendCount()
    {
        // Both friend lists are counted together in buckets of 30, so 45 friends gives "30~59".
        int totalFriendCount = ModelManager.Instance.FriendsStorage.KakaoOnlyFriends.Count + ModelManager.Instance.FriendsStorage.AppFriends.Count;
        return CreateRangedString(totalFriendCount, 30);
    }

    private static object GetRevivalCount()
    {
        int revivalCount = ModelManager.Instance.ItemStorage.RevivalCount;
        return CreateRangedString(revivalCount, 5);
    }

    private static object GetBerserkCount()
    {
        int berserkCount = ModelManager.Instance.ItemStorage.BerserkCount;
        return CreateRangedString(berserkCount, 5);
    }

    private static object GetShieldCount()
    {
        int shieldCount = ModelManager.Instance.ItemStorage.ShieldCount;
        return CreateRangedString(shieldCount, 5);
    }

    private static object GetRubyplusCount()
    {
        int rubyplusCount = ModelManager.Instance.ItemStorage.RubyplusCount;
        return CreateRangedString(rubyplusCount, 5);
    }

    private static object GetMagnetCount()
    {
        int magnetCount = ModelManager.Instance.ItemStorage.MagnetCount;
        return CreateRangedString(magnetCount, 5);
    }

    private static object GetCharacterCount()
    {
        int characterCount = ModelManager.Instance.InventoryStorage.Actors.Count;
        return CreateRangedString(characterCount, 5);
    }

    private static object GetWeaponCount()
    {
        int weaponCount = ModelManager.Instance.InventoryStorage.Weapons.Count;
        return CreateRangedString(weaponCount, 5);
    }

    /// <summary>
    /// Counts the gotcha models matching checkFunc in the bronze, silver, gold and special lists
    /// and adds the four counts. A model held in more than one list is counted once per list.
    /// </summary>
    private static int GetGotchaCount(Func<GotchaModel, bool> checkFunc)
    {
        int result = 0;
        GotchaStorage gotechaStorage = ModelManager.Instance.GotchaStorage;

        result += gotechaStorage.BronzeGotchaModelList.Count(checkFunc);
        result += gotechaStorage.SilverGotchaMomdelList.Count(checkFunc);
        result += gotechaStorage.GoldGotchaModelList.Count(checkFunc);
        result += gotechaStorage.SpecialGotchaModelList.Count(checkFunc);

        return result;
    }

    private static object GetGotchaCountByRank(string rank)
    {
        // Rank is lower-cased before the comparison, so "S" and "s" both match the "s" passed by
        // the S-rank getter.
        return GetGotchaCount(o => (o.Rank.ToLower() == rank));
    }

    private static object GetCountOfSRankGotcha()
    {
        return GetGotchaCountByRank("s");
    }

    private static object GetCountOfARankGotcha()
    {
        return GetGotchaCountByRank("a");
    }

    private static object GetGotchaCountByType(GotchaType gotchaType)
    {
        return GetGotchaCount(o => (o.GotchaType == gotchaType));
    }

    private static object GetCountOfWeaponGotcha()
    {
        return GetGotchaCountByType(GotchaType.WEAPON);
    }

    private static object GetCountOfCharacterGotcha()
    {
        return GetGotchaCountByType(GotchaType.ACTOR);
    }
    #endregion

    public static KeyValuePair<string, string> GetRangedSet(string name, int value)
    {
        return GetRangedSet(name, value, GetRangeSize(name));
    }

    /// <summary>
    /// The int bucket size is turned into a double by formatting and parsing it, then the double
    /// formatter is used.
    /// </summary>
    public static KeyValuePair<string, string> GetRangedSet(string name, double value)
    {
        return GetRangedSet(name, value, double.Parse(GetRangeSize(name).ToString()));
    }

    /// <summary>
    /// Returns the key "ranged_"+name and a "low~high" value, where low is value rounded down to a
    /// multiple of rangeSize by integer division: 12 with size 5 gives "10~14". A rangeSize of 0
    /// throws DivideByZeroException.
    /// </summary>
    public static KeyValuePair<string, string> GetRangedSet(string name, int value, int rangeSize)
    {
        string nameKey = "ranged_" + name;
        string nameValue = string.Format("{0}~{1}", (value / rangeSize) * rangeSize, (value / rangeSize + 1) * rangeSize - 1);

        return new KeyValuePair<string, string>(nameKey, nameValue);
    }

    public static KeyValuePair<string, string> GetRangedSet(string name, long value, long rangeSize)
    {
        string nameKey = "ranged_" + name;
        string nameValue = string.Format("{0}~{1}", (value / rangeSize) * rangeSize, (value / rangeSize + 1) * rangeSize - 1);

        return new KeyValuePair<string, string>(nameKey, nameValue);
    }

    /// <summary>
    /// Both value and rangeSize are truncated to int before dividing, while the multiply uses the
    /// original rangeSize: 12.7 with 5 gives "10~14". A rangeSize below 1 truncates to 0, and the
    /// integer division then throws DivideByZeroException. The double overload below works the same
    /// way.
    /// </summary>
    public static KeyValuePair<string, string> GetRangedSet(string name, float value, float rangeSize)
    {
        string nameKey = "ranged_" + name;
        string nameValue = string.Format("{0}~{1}", ((int)value / (int)rangeSize) * rangeSize, ((int)value / (int)rangeSize + 1) * rangeSize - 1);

        return new KeyValuePair<string, string>(nameKey, nameValue);
    }

    public static KeyValuePair<string, string> GetRangedSet(string name, double value, double rangeSize)
    {
        string nameKey = "ranged_" + name;
        string nameValue = string.Format("{0}~{1}", ((int)value / (int)rangeSize) * rangeSize, ((int)value / (int)rangeSize + 1) * rangeSize - 1);

        return new KeyValuePair<string, string>(nameKey, nameValue);
    }

    /// <summary>
    /// Builds the dictionary from the pairs in order. When a key repeats, the first pair's value is
    /// kept and later ones are ignored.
    /// </summary>
    public static Dictionary<string, string> DictionaryFactory(params KeyValuePair<string,string>[] pairs)
    {
        Dictionary<string, string> returnDict = new Dictionary<string, string>();

        for (int i = 0; i < pairs.Length; i++)
        {
            if (!returnDict.ContainsKey(pairs[i].Key))
                returnDict.Add(pairs[i].Key, pairs[i].Value);
        }

        return returnDict;
    }

    /// <summary>
    /// Chooses a bucket width by testing the name against lower-cased award type names in order,
    /// and the first match wins. The enum-name checks are substring matches, so "money_spent" gives
    /// 500. Exactly "present_point" gives 100, while other names containing it give 10. Unmatched
    /// names fall back to 5.
    /// </summary>
    private static int GetRangeSize(string type)
    {
        if (type.Contains(AwardTypeEnum.Ap.ToString().ToLower())) return 5;
        else if (type.Contains(AwardTypeEnum.Berserk.ToString().ToLower())) return 3;
        else if (type.Contains(AwardTypeEnum.Cash.ToString().ToLower())) return 20;
        else if (type.Contains(AwardTypeEnum.Money.ToString().ToLower())) return 500;
        else if (type.Contains(AwardTypeEnum.Revival.ToString().ToLower())) return 3;
        else if (type.Equals("present_point")) return 100;
        else if (type.Contains(AwardTypeEnum.Present_point.ToString().ToLower())) return 10;
        else return 5;
    }
}
