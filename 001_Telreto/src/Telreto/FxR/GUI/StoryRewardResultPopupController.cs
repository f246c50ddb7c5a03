/*
 * Shows one story reward from the metadata entries "skin_name" and "amount", then closes itself as
 * if OK were pressed after duration seconds (1 by default).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class StoryRewardResultPopupController : PopupController
    {
        StoryRewardResultPopupView storyRewardResultPopupView;

        [SerializeField] float duration = 1f;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            storyRewardResultPopupView = view as StoryRewardResultPopupView;

            string skinName = metaData["skin_name"] as string;
            // Unboxing requires "amount" to be stored as an int.
            int amount = (int)metaData["amount"];
            storyRewardResultPopupView.SetRewardItem(skinName, amount);

            StartCoroutine(RewardCoroutine(duration));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        IEnumerator RewardCoroutine(float waitSec)
        {
            yield return new WaitForSeconds(waitSec);
            OnOkayPressed();
        }
    }
}
