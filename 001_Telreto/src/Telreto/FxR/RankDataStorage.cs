/*
 * Loads a table of rank definitions from a JSON text resource and answers per-rank lookups for
 * display and gameplay values. Reset, run from Init, parses the resource's "records" array into
 * RankData entries whose names are upper-cased. Each getter finds an entry by upper-casing the
 * requested rank and returns one field. When no entry matches, the getter returns a fixed fallback
 * after a log message.
 */
namespace Telreto.FxR
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;

    public class RankDataStorage : StorageBase
    {
        /// <summary>
        /// Resource name passed to ResourceManager when Reset loads the table.
        /// </summary>
        [SerializeField]
        private string rankJsonName;
        private string rankJson;
        private Hashtable rankHashTable;
        [SerializeField]
        private List<RankData> rankDatas = new List<RankData>();

        /// <summary>
        /// Matching ignores case on both sides: stored names are upper-cased in the RankData
        /// constructor and the query is upper-cased here, so "ss" finds "SS". Returns null after
        /// logging when no record matches; if names repeat, List.Find returns the first matching
        /// record.
        /// </summary>
        private RankData FindRankData(string rank)
        {
            RankData data = this.rankDatas.Find(r => r.Rank == rank.ToUpper());
            if (data == null)
            {
                Debug.Log(string.Format("Can not find rank data(rank:{0})", rank));
            }
            return data;
        }

        public string GetAuraPath(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.AuraPath;
            }
            return string.Empty;
        }

        public Color GetFontColor(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.FontColor;
            }
            return Color.black;
        }

        /// <summary>
        /// The base name comes from the record's "GotchaBaseName" field, which RankData keeps as
        /// PlatformName.
        /// </summary>
        public string GetGotchaBaseName(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.PlatformName;
            }
            return string.Empty;
        }

        public string GetGotchaEffectEndPath(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.GotchaEffectEnd;
            }
            return string.Empty;
        }

        public string GetGotchaEffectStartPath(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.GotchaEffectStart;
            }
            return string.Empty;
        }

        public string GetIconName(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.IconName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Falls back to 1 rather than 0 when the rank is unknown.
        /// </summary>
        public float GetOneKillBonus(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.OneKillBonus;
            }
            return 1f;
        }

        public string GetRibbonName(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.RibbonName;
            }
            return string.Empty;
        }

        public Color GetShadowColor(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.ShadowColor;
            }
            return Color.black;
        }

        /// <summary>
        /// An unknown rank sorts as 0.
        /// </summary>
        public int GetSortOrder(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.SortOrder;
            }
            return 0;
        }

        public bool CanRankUp(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.CanRankUp;
            }
            return false;
        }

        /// <summary>
        /// Strips double quotes, parses the rest as hex, and accepts only six digits, read as RGB
        /// with full alpha. "FF8000" gives red 0xFF, green 0x80, blue 0x00 and alpha 0xFF. Hex of
        /// any other length parses but returns black; text that is not hex throws FormatException
        /// in int.Parse before the length check.
        /// </summary>
        public static Color HexStringToColor(string colorString)
        {
            colorString = colorString.Replace("\"", string.Empty);
            int num = int.Parse(colorString, NumberStyles.AllowHexSpecifier);
            if (colorString.Length == 6)
            {
                // Shifting and then casting to byte keeps one 8-bit channel each; Color32 converts
                // implicitly to Color by dividing each channel by 255.
                return new Color32((byte) (num >> 0x10), (byte) (num >> 8), (byte) num, 0xff);
            }
            return Color.black;
        }

        public override void Init()
        {
            base.Init();
            this.Reset();
            Debug.Log("RankDataStorage => Init)");
        }

        public bool IsHigh(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.IsHigh;
            }
            return false;
        }

        /// <summary>
        /// True only when level exactly equals the rank's MaxLevel; an unknown rank gives false.
        /// </summary>
        public bool IsMaxLevel(string rank, int level)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return (data.MaxLevel == level);
            }
            return false;
        }

        /// <summary>
        /// Returns the maximum level as text, or an empty string for an unknown rank.
        /// </summary>
        public string GetMaxLevel(string rank)
        {
            RankData data = this.FindRankData(rank);
            if (data != null)
            {
                return data.MaxLevel.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Clearing first means a repeated Reset replaces the table instead of appending to it. The
        /// resource must decode to an object with a "records" array of objects, otherwise the
        /// lookup, cast or loop here throws.
        /// </summary>
        public void Reset()
        {
            this.rankDatas.Clear();
            this.rankJson = ResourceManager.Instance.LoadDataTextResource(this.rankJsonName, false);
            this.rankHashTable = MiniJSON.jsonDecode(this.rankJson) as Hashtable;
            ArrayList list = this.rankHashTable["records"] as ArrayList;
            foreach (Hashtable hashtable in list)
            {
                this.rankDatas.Add(new RankData(hashtable));
            }
        }

        [Serializable]
        private class RankData
        {
            [SerializeField]
            private string rank;
            [SerializeField]
            private Color fontColor;
            [SerializeField]
            private Color shadowColor;
            public readonly int SortOrder;
            public readonly int MaxLevel;
            public readonly float OneKillBonus;
            public readonly bool IsHigh;
            public readonly bool CanRankUp;
            public readonly string IconName;
            public readonly string PlatformName;
            public readonly string RibbonName;
            public readonly string AuraPath;
            public readonly string GotchaEffectStart;
            public readonly string GotchaEffectEnd;

            /// <summary>
            /// Numbers from the decoded JSON are unboxed as double and then narrowed. "IsHigh" and
            /// "CanRankUp" are stored as numbers, and any non-zero value means true. A missing
            /// "Name" makes ToUpper throw.
            /// </summary>
            public RankData(Hashtable rankDataTable)
            {
                this.rank = rankDataTable["Name"] as string;
                this.rank = this.rank.ToUpper();
                this.fontColor = RankDataStorage.HexStringToColor(rankDataTable["FontColor"] as string);
                this.shadowColor = RankDataStorage.HexStringToColor(rankDataTable["ShadowColor"] as string);
                this.SortOrder = (int) ((double) rankDataTable["SortOrder"]);
                this.MaxLevel = (int) ((double) rankDataTable["MaxLevel"]);
                this.OneKillBonus = (float) ((double) rankDataTable["OneKillBonus"]);
                this.IsHigh = ((int) ((double) rankDataTable["IsHigh"])) != 0;
                this.CanRankUp = ((int) ((double) rankDataTable["CanRankUp"])) != 0;
                this.IconName = rankDataTable["IconName"] as string;
                this.PlatformName = rankDataTable["GotchaBaseName"] as string;
                this.RibbonName = rankDataTable["RibbonName"] as string;
                this.AuraPath = rankDataTable["AuraPath"] as string;
                this.GotchaEffectStart = rankDataTable["GotchaEffectStart"] as string;
                this.GotchaEffectEnd = rankDataTable["GotchaEffectEnd"] as string;
            }

            public string Rank
            {
                get { return
                        this.rank;
                }
            }

            public Color FontColor
            {
                get { return
                        this.fontColor;
                }
            }

            public Color ShadowColor
            {
                get { return
                        this.shadowColor;
                }
            }
        }
    }
}
