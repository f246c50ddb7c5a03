/*
 * Typed metadata for the summary popup, plus the option and data classes it carries. SummaryItems
 * and OpenOption wrap the "summary_items" and "summary_option" entries. SummaryOpenOption is
 * serializable, so controllers can set it in the inspector. SummaryData is filled in its
 * constructors and read through getters; only the semi-transparency flag can be changed later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class SummaryPopupEntityMetaData : PopupEntityMetaData
    {
        public List<SummaryData> SummaryItems
        {
            get { return this["summary_items"] as List<SummaryData>;}
            set { this["summary_items"] = value; }
        }
        public SummaryOpenOption OpenOption
        {
            get {
                // A missing option yields a fresh default instance on each call, so edits to it
                // are not stored unless the property is set.
                if(this["summary_option"] != null)
                {
                    return (SummaryOpenOption)this["summary_option"];
                }
                else
                {
                    return new SummaryOpenOption();
                }
            }
            set { this["summary_option"] = value; }
        }
    }

    [System.Serializable]
    public class SummaryOpenOption
    {
        /// <summary>
        /// Pivot and position passed to SetAnchorPosition.
        /// </summary>
        public UIWidget.Pivot pivot;
        public Vector2 position;
        /// <summary>
        /// The arrow fields are read together when the popup passes the whole option to
        /// SetArrowVisible.
        /// </summary>
        public bool showArrow;
        public bool useFixedArrowOffset;
        public float arrowOffsetValue;
        public ArrowPosition arrowPosition;
        public bool showIconBackground;

        public enum ArrowPosition
        {
            UP,
            DOWN,
            LEFT,
            RIGHT
        }
    }
    public class SummaryData
    {
        private SummaryIconType iconType;
        private string itemName;
        private string mainTitle;
        private string subTitle;
        private string message;
        private bool transparent;
        public SummaryData(SummaryIconType type, string iconName, string title, string subTitle)
        {
            // Starts opaque; this four-argument constructor uses an empty message.
            transparent = false;
            this.iconType = type;
            this.itemName = iconName;
            this.mainTitle = title;
            this.subTitle = subTitle;
            this.message = string.Empty;
        }
        public SummaryData(SummaryIconType type, string iconName, string title, string subTitle, string message)
        {
            transparent = false;
            this.iconType = type;
            this.itemName = iconName;
            this.mainTitle = title;
            this.subTitle = subTitle;
            this.message = message;
        }
        public SummaryIconType IconType
        {
            get { return this.iconType; }
        }
        public string ItemName
        {
            get { return this.itemName; }
        }
        public string MainTitle
        {
            get { return this.mainTitle; }
        }
        public string SubTitle
        {
            get { return this.subTitle; }
        }
        public string Message
        {
            get { return this.message; }
        }
        public bool SemiTransparent
        {
            get { return this.transparent; }
        }
        /// <summary>
        /// The only field that can change after construction.
        /// </summary>
        public void SetSemitransparent(bool val)
        {
            this.transparent = val;
        }
    }
}
