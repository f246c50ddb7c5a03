/*
 * Holds the train popup controller and its typed metadata. TrainPopupEntityMetaData wraps string
 * keys in typed properties: price type, price value, previous and real actor, popup type and a
 * retrain callback. Its constructor sets the default icon, title and message. The controller reads
 * "price_type" and "price_value" from that same metadata in Init and passes them to
 * TrainPopupView.
 */
using Telreto.FxR.GUI;
using System;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class TrainPopupController : PopupController
    {
        // ------------------------------------------------------------------------------
        #region variables
        // ------------------------------------------------------------------------------

        TrainPopupView trainPopupView;
        // ------------------------------------------------------------------------------
        #endregion
        // ------------------------------------------------------------------------------
        #region methods
        // ------------------------------------------------------------------------------

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            // The view is cast after base.Init. If the view is not a TrainPopupView, the price
            // step is skipped.
            trainPopupView = this.view as TrainPopupView;
            if (trainPopupView != null)
            {
                if (metadata["price_type"] != null)
                {
                    // The sprite name is built by prefixing the stored value. For example, "coin"
                    // would become "pop_icon_coin".
                    trainPopupView.SetSprite("pop_icon_" + metadata["price_type"]);
                }
                if (metadata["price_value"] != null)
                {
                    // The value must be a boxed int, or this unboxing throws.
                    trainPopupView.SetPrice((int)metadata["price_value"]);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        // ------------------------------------------------------------------------------
        #endregion
    }

    /// <summary>
    /// 트레인용 메타데이터입니다.
    /// </summary>
    public class TrainPopupEntityMetaData : PopupEntityMetaData
    {
        /// <summary>
        /// 열거형 트레인 팝업 결과 타입
        /// </summary>
        public enum TrainResultType
        {
            /// <summary>
            /// Result kinds a train popup can report.
            /// </summary>
            RETRAIN,
            OK,
        }

        /// <summary>
        /// Stored under "price_type", the same key TrainPopupController reads for the icon sprite.
        /// </summary>
        public string PriceType
        {
            get
            {
                return this["price_type"] as string;
            }
            set
            {
                this["price_type"] = value;

            }
        }

        /// <summary>
        /// Unboxes "price_value". The getter throws when the stored value is null or not an int.
        /// </summary>
        public int PriceValue
        {
            get
            {
                return (int)this["price_value"];
            }
            set
            {
                this["price_value"] = value;
            }
        }

        /// <summary>
        /// Read back with an as-cast, so a missing or differently typed value gives null rather
        /// than an exception.
        /// </summary>
        public TemporalActorInfo PrevActor
        {
            get
            {
                return this["prev_actor"] as TemporalActorInfo;
            }
            set
            {
                this["prev_actor"] = value;
            }
        }

        public ActorModel RealActor
        {
            get
            {
                return this["actor_to_use"] as ActorModel;
            }
            set
            {
                this["actor_to_use"] = value;
            }
        }

        /// <summary>
        /// The setter stores the value upper-cased, so reads return, for example, "RETRAIN" for
        /// "retrain". A null assignment throws.
        /// </summary>
        public string TrainPopupType
        {
            get
            {
                return this["train_type"] as string;
            }
            set
            {
                this["train_type"] = value.ToUpper();
            }
        }

        /// <summary>
        /// Callback kept in the metadata. The getter returns null when none was stored.
        /// </summary>
        public Action Retrain
        {
            get
            {
                return this["retrain"] as Action;
            }
            set
            {
                this["retrain"] = value;
            }
        }

        #region constructor
        /// <summary>
        /// Sets default icon, title and message text. Callers assigning these properties after
        /// construction replace the defaults.
        /// </summary>
        public TrainPopupEntityMetaData()
        {
            TitleIconPath = "pop_icon_train";
            Title = TextManager.Instance["Inventory.TrainPopup.Title"];
            Message = TextManager.Instance["Inventory.TrainPopup.Contents"];
        }
        #endregion
    }
}
