/*
 * Shows a tutorial overlay image from the metadata and runs the okay_action callback when OK is
 * pressed, ignoring presses until the coroutine started in Init has enabled input.
 */
using UnityEngine;
using System.Collections;
using Telreto.FxR.GUI;
using System;

namespace Telreto.FxR
{
    public class OverlayTutorialPopupController : ControllerBase
    {
        private bool isSkipEnabled;
        private Action OnOkayAction;

        private OverlayTutorialPopupView overlayView;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);
            
            overlayView = view as OverlayTutorialPopupView;

            // as yields null if the entry is missing or is not an Action, and OnOkayPressed then
            // does nothing.
            OnOkayAction = metadata["okay_action"] as Action;

            overlayView.SetImange(metadata["overlay_image"] as Texture);

            StartCoroutine(EnableInputCoroutine());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        private IEnumerator EnableInputCoroutine()
        {
            yield return 1.0f;

            isSkipEnabled = true;
        }

        public void OnOkayPressed()
        {
            if(isSkipEnabled && OnOkayAction != null)
            {
                OnOkayAction();
            }
        }
    }
}
