/*
 * Holds one received gift read from a server Hashtable, together with a countdown to its expiry.
 * Init maps the raw keys onto typed fields. UpdateExpireTimer is meant to be called repeatedly
 * with the elapsed time, and it notifies any OnTimerChanged listener after each step.
 */
using UnityEngine;

using System.Collections;
using MicroLibrary;

namespace Telreto.FxR
{
    public class PresentModel : ModelBase
    {
        public enum SenderTypeEnum
        {
            Friend,
            Telreto,
        }

        public delegate void PresentExpireTimerChanged();

        public PresentExpireTimerChanged OnTimerChanged;

        public int Id;
        public string Item_id;

        public SenderTypeEnum SenderType;
        public string Sender;
        public AwardTypeEnum AwardType;
        public int Amount;
        public double ExpireTimer;

        public string Message;
        
        public PresentModel()
        {
        }

        public void UpdateExpireTimer(double deltaTime)
        {
            // The timer is not clamped, so it goes below zero once more time has passed than
            // remained. Every call fires the callback, even when deltaTime is zero.
            ExpireTimer -= deltaTime;

            if (this.OnTimerChanged != null)
                this.OnTimerChanged();
        }

        public override void Init(Hashtable table)
        {
            // Numbers arrive boxed as double, so they are unboxed as double first and then
            // truncated to int. A missing id, amount or timeout makes the unbox throw.
            this.Id = (int)((double)table["id"]);
            this.Item_id = table["item_id"] as string;
            this.Sender = table["from"] as string;
            // Only the exact sender "telreto" counts as a system gift; every other sender,
            // including null, is treated as a friend.
            this.SenderType = this.Sender == "telreto" ? SenderTypeEnum.Telreto : SenderTypeEnum.Friend;
            this.AwardType = this.ToAwardTypeEnum(table["type"] as string);
            this.Amount = (int)((double)table["amount"]);
            this.ExpireTimer = (double)table["timeout"];
            this.Message = table["info"] as string;
        }

        public AwardTypeEnum ToAwardTypeEnum(string awardType)
        {
            // Text that does not parse as an AwardTypeEnum gets None, which is passed as the
            // fallback.
            return EnumParser.Parse<AwardTypeEnum>(awardType.ToUpperStart(), AwardTypeEnum.None);
        }

        
    }
}
