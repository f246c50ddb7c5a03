/*
 * Builds the summary popup from SummaryPopupEntityMetaData: it adds one item per SummaryData, then
 * sizes and anchors the panel and sets the arrow from OpenOption. Any left mouse press in a frame
 * closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class SummaryPopupController : PopupController
    {
        SummaryPopupView summaryPopupView;
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            summaryPopupView = view as SummaryPopupView;

            SummaryPopupEntityMetaData summarymeta = metaData as SummaryPopupEntityMetaData;
            // Items are added before ResizePanel so that the size takes them into account.
            SetSummaryItems(summarymeta.SummaryItems, summarymeta.OpenOption.showIconBackground);
            summaryPopupView.ResizePanel();
            summaryPopupView.SetAnchorPosition(summarymeta.OpenOption.position, summarymeta.OpenOption.pivot);
            summaryPopupView.SetArrowVisible(summarymeta.OpenOption);
        }
        void SetSummaryItems(List<SummaryData> items, bool showIconBackground)
        {
            // A null or empty list adds no items.
            if(items == null)
            {
                return;
            }
            if(items.Count <= 0)
            {
                return;
            }

            // The item prefab is loaded once and instantiated per entry; each view is added to the
            // popup and its controller fills it.
            GameObject itemResource = ResourceManager.Instance.LoadGUIResource("OutGame/Popup/SummaryPopup/SummaryItem").gameObject;
            foreach(SummaryData data in items)
            {
                GameObject summaryItemObject = GameObject.Instantiate(itemResource) as GameObject;
                SummaryItemView view = summaryItemObject.GetComponentInChildren<SummaryItemView>();
                summaryPopupView.AddItem(view);
                SummaryItemController controller = summaryItemObject.GetComponentInChildren<SummaryItemController>();
                controller.SetView(data, showIconBackground);
            }
        }

        void Update()
        {
            // Closes on any press, including one on the popup itself.
            if(Input.GetMouseButtonDown(0))
            {
                OnCloseButtonPressed();
            }
        }
    }
}
