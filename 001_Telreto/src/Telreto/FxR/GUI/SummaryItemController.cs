/*
 * Passes summary data to the SummaryItemView on the same object, fetching the view on demand when
 * SetView is called before Init.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class SummaryItemController : ControllerBase
    {
        SummaryItemView summaryItemView;
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            summaryItemView = transform.GetComponent<SummaryItemView>();
        }
        public void SetView(SummaryData data, bool showIconBackground)
        {
            if(summaryItemView == null)
            {
                summaryItemView = transform.GetComponent<SummaryItemView>();
            }

            // Does nothing when no view component is present.
            if(summaryItemView != null)
            {
                summaryItemView.SetView(data, showIconBackground);
            }
        }
    }
}
