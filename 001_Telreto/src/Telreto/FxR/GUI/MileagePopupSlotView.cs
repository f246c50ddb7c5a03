/*
 * Shows one mileage reward slot: a numbered item image, the reward's name and amount, and the
 * mileage needed. SetRewarded shows the rewarded frame and group, and can play an elastic scale-in
 * before calling back.
 */
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
    public class MileagePopupSlotView : ViewBase
    {
        [SerializeField]
        private GameObject rewardGroup;
        [SerializeField]
        private UISprite backgroundFrame;

        [SerializeField]
        private UITexture itemTexture;

        [SerializeField]
        private UILabel2 nameLabel;
        [SerializeField]
        private UILabel2 hurdleLabel;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The image name comes from the zero-based index, plus one and padded to two digits: index
        /// 0 gives "Mileage_01" and index 9 gives "Mileage_10".
        /// </summary>
        public void SetMileageReward(int index, MileageStorage.GotchaMileageReward reward)
        {
            string itemResourceName = string.Format("Mileage_{0:00}", index + 1);
            itemTexture.mainTexture = ResourceManager.Instance.LoadSkinResource(itemResourceName, false);
            itemTexture.MakePixelPerfect();

            nameLabel.text = string.Format("{0} {1}", reward.presentName, reward.presentAmount);
            hurdleLabel.text = string.Format("{0}", reward.gotchaMileage);
        }

        /// <summary>
        /// The background frame and reward group follow isRewarded. With animation, the group
        /// starts at five times its size and tweens to normal size over 0.7 seconds with an elastic
        /// ease. The callback runs only on that animated path, so without animation it is never
        /// called.
        /// </summary>
        public void SetRewarded(bool isRewarded, bool withAnim, System.Action onCompeteRewardAnimtion)
        {
            backgroundFrame.gameObject.SetActive(isRewarded);
            rewardGroup.SetActive(isRewarded);

            if (isRewarded && withAnim)
            {
                rewardGroup.transform.localScale = new Vector3(5f, 5f, 5f);
                HOTween.To(rewardGroup.transform, 0.7f, new TweenParms()
                    .Prop("localScale", Vector3.one)
                    .Ease(EaseType.EaseOutElastic)
                    .OnComplete(()=>
                    {
                        if (onCompeteRewardAnimtion != null)
                        {
                            onCompeteRewardAnimtion();
                        }
                    }));
            }
        }
    }
}
