/*
 * Gives typed get and set access to the tooltip entries of the EntityMetaData key-value store, and
 * defines the arrow directions used by the tooltip view and TooltipController.
 */
using UnityEngine;
using Telreto.FxR.GUI;
using System;

namespace Telreto.FxR.GUI
{
    public class TooltipEntityMetadata : EntityMetaData
    {
        public string SkinName
        {
            // Reference-type getters use as, so a stored value of another type reads as null
            // instead of throwing.
            get { return this["actor_skin"] as string; }
            set { this["actor_skin"] = value; }
        }

        public string Message
        {
            get { return this["msg"] as string; }
            set { this["msg"] = value; }
        }

        public int TooltipNum
        {
            // Value-type getters unbox with a direct cast, so the stored object must be exactly
            // that type or the read throws.
            get { return (int)this["tooltip_number"]; }
            set { this["tooltip_number"] = value; }
        }

        public string Direction
        {
            get { return this["direction"] as string; }
            set { this["direction"] = value; }
        }

        public Vector2 ArrowPosition
        {
            get { return (Vector2)this["arrow_position"]; }
            set { this["arrow_position"] = value; }
        }

        public Vector3 ArrowOffset
        {
            get { return (Vector3)this["arrow_offset"]; }
            set { this["arrow_offset"] = value; }
        }

        public bool Skippable
        {
            get { return (bool)this["skippable"]; }
            set { this["skippable"] = value; }
        }

        public string TargetName
        {
            get { return this["target_name"] as string; }
            set { this["target_name"] = value; }
        }

        public Action SkipAction
        {
            get { return this["skip_action"] as Action; }
            set { this["skip_action"] = value; }
        }

        public Action NextAction
        {
            get { return this["next_action"] as Action; }
            set { this["next_action"] = value; }
        }

        public string PositionType
        {
            get { return this["position_type"] as string; }
            set { this["position_type"] = value; }
        }

        /// <summary>
        /// InGameTooltipView rotates the arrow by 90 degrees times this value; NONE (-1) is the
        /// fallback TooltipController uses to show no arrow.
        /// </summary>
        public enum ArrowDirection
        {
            BOTTOM = 0, RIGHT = 1, TOP = 2, LEFT = 3, NONE = -1
        }
    }
}
