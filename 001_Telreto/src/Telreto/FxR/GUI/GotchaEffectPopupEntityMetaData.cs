/*
 * Gives typed access to three values that the popup metadata stores under string keys through its
 * indexer. GotchaEffectPopupController reads them in its Init.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Telreto.FxR.GUI
{
    public class GotchaEffectPopupEntityMetaData : PopupEntityMetaData
    {
        public ArrayList GotchaResultList
        {
            get
            {
                return this["gotcha_result_List"] as ArrayList;
            }
            set
            {
                this["gotcha_result_List"] = value;
            }
        }

        public int GotchaRetryPrice
        {
            get
            {
                // Unlike the two "as" casts, this unboxing cast succeeds only if the stored value
                // is a boxed int.
                return (int)this["gotcha_retry_price"];
            }
            set
            {
                this["gotcha_retry_price"] = value;
            }
        }

        public Action GotchaRetryAction
        {
            get
            {
                return this["retry_action"] as Action;
            }
            set
            {
                this["retry_action"] = value;
            }
        }
    }
}
