/*
 * Shows a vertical strip of images in a lazy list and can scroll it by itself. SetImageTexture
 * takes the textures, swaps the close button for a skip button, sizes square cells from the screen
 * aspect and the root's manual height, and sets the clip range. A coroutine sets the list bounds
 * one frame later. Each cell is filled through ImageItemController.SetTexture. Update scrolls by a
 * fixed step each frame while auto-flow is on, the panel sits below zero and isStopped is false;
 * dragging or pressing an image sets isStopped, and this class never clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telreto.FxR;
using Telreto.FxR.GUI;
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class ImageListController : ListControllerBase2
    {
        [SerializeField]
        private ImagePopupView imagePopupView;
        [SerializeField]
        private UIPanel panel;
        [SerializeField]
        private UIDraggablePanelForLazy lazyPanel;
        [SerializeField]
        private UIListLazy lazyList;
        [SerializeField]
        private GameObject skipButton;
        [SerializeField]
        private GameObject closeButton;
        [SerializeField]
        private List<Texture> textures = new List<Texture>();

        /// <summary>
        /// Public and not serialized; set by drags here and by ImageItemController presses.
        /// </summary>
        [NonSerialized]
        public bool isStopped;

        /// <summary>
        /// Inspector settings for auto-scroll: whether it runs and the step added to the panel's y
        /// each frame.
        /// </summary>
        [Serializable]
        private class AutoFlow
        {
            [SerializeField]
            private bool flowable;
            [SerializeField]
            private int flowValue;

            public bool Flowable { get { return flowable; } }
            public int FlowValue { get { return flowValue; } }
        }

        [SerializeField]
        private AutoFlow autoFlow;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // Any drag stops auto-scroll for good, as isStopped is never reset here.
            lazyPanel.onDragStarted =
                () => 
                {
                    isStopped = true;
                };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The drag handler is removed so the panel keeps no callback into a destroyed
            // controller.
            lazyPanel.onDragStarted = null;
        }

        #region ListController

        public override int GetListItemCount()
        {
            return textures.Count;
        }

        public override Transform GetListItem(int idx, Transform recycle)
        {
            if (recycle == null)
                recycle = MakeItemToAdd();

            ImageItemController itemController = recycle.GetComponent<ImageItemController>();
            itemController.SetTexture(textures[idx], lazyList);

            return recycle;
        }
        #endregion ListController
        
        public void SetImageTexture(List<Texture> list)
        {
            UIRoot rootRegion = GetRoot();
            
            closeButton.SetActive(false);
            skipButton.SetActive(true);
            skipButton.GetComponentInChildren<UILabel2>().text = TextManager.Instance["ImagePopup.Next"];
            
            imagePopupView.SetImagePopup();

            textures = list;

            float imageHeight = 0;
            float sumImagesHeight = 0;
            float clippedSize = 0;

            float aspectRatio = (float)Screen.width / (float)Screen.height;
            // Cell side is manualHeight times width over height; manualHeight 720 on a 16:9 screen
            // gives 1280.
            imageHeight = (float)rootRegion.manualHeight * aspectRatio;


			if (textures.Count > 0)
			{   
				lazyList.CellSize = new Vector3(imageHeight, imageHeight, 1); //셀의 크기

				for (int i = 0; i < textures.Count; i++)
				{
					// Adds each image's height at cell width, the same scaling ImageItemController
					// uses.
					sumImagesHeight += (float)textures[i].height * ((float)imageHeight / (float)textures[i].width);
				}

				// Empty space left in the cells: two 1280 cells holding images 720 tall give
				// 2*1280-1440 = 1120.
				clippedSize = textures.Count * lazyList.CellSize.y - sumImagesHeight;

				// With no textures, cell size and clip range stay unchanged and the height sum and
				// clippedSize stay 0.
				panel.clipRange = new Vector4(0, 0, imageHeight, rootRegion.manualHeight);
			}
            
            StartCoroutine(SetListBounds(imageHeight, sumImagesHeight, clippedSize));
            UiList.SetVisibleIdx(0, UIListLazy.Alignment.Front);
        }

        /// <summary>
        /// Waits one frame, then centers the bounds at half the width and half the summed height
        /// raised by clippedSize and refreshes them; an overlay button, if present, receives the
        /// same offset.
        /// </summary>
        private IEnumerator SetListBounds(float listWidth, float listHeight, float clippedSize)
        {
            yield return 1f;

			UiList.Bounds = new Bounds(new Vector3(listWidth / 2, listHeight / 2 +  clippedSize, 0.5f),
			                                     new Vector3(listWidth, listHeight, 1));

			UiList.RefreshAllManualBounds();

            if (GetComponentInChildren<ImagePopupOverlayButton>() != null)
            {
                GetComponentInChildren<ImagePopupOverlayButton>().additionalYValue = clippedSize;
            }
        }

        public void Update()
        {
            if (autoFlow.Flowable)
            {
                // Scrolls only while the panel's y is below zero; RestrictWithinBounds then keeps
                // it inside the list bounds.
                if (lazyPanel.transform.localPosition.y < 0 && !isStopped)
                {
                    lazyPanel.MoveRelative(new Vector3(0, autoFlow.FlowValue, 0));
                    lazyPanel.RestrictWithinBounds(true);
                }
            }
        }

        /// <summary>
        /// Null when no object has that name.
        /// </summary>
        private UIRoot GetRoot()
        {
            GameObject rootObject = GameObject.Find("UI Root (2D)");
            if (rootObject != null)
            {
                return rootObject.GetComponent<UIRoot>();
            }
            
            return null;
        }
    }
}
