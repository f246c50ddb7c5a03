/*
 * Shows a split popup for one forge source item. Init fills the fixed captions from TextManager,
 * and the caller then sets the item's name, its thumbnail and the counts. SetSelectCount keeps the
 * count text, the input field and the slider position in step.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ForgeSourceDivPopupView : PopupView
    {
        public ForgeSourceDivPopupView()
        {
        }

        public override void Init()
        {
            base.Init();

            divLabel.text = TextManager.Instance["Forge.ForgeDiv.DivButton"];
            titleLabel.text = TextManager.Instance["Forge.ForgeDiv.Title"];
            curCountTitleLabel.text = TextManager.Instance["Forge.ForgeDiv.CurrentCount"];
            useCountTitleLabel.text = TextManager.Instance["Forge.ForgeDiv.UseCount"];
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Writes both numbers as text and moves the slider to selectCount/maxCount, e.g. 3 of 12
        /// gives 0.25. A maxCount of zero puts the slider at 0 instead of dividing by zero.
        /// </summary>
        public void SetSelectCount(int maxCount, int selectCount)
        {
            curCountValueLabel.text = maxCount.ToString();
            useCountValueInput.text = selectCount.ToString();
            if (maxCount == 0)
            {
                useScrollBar.sliderValue = 0;
            }
            else
            {
                useScrollBar.sliderValue = (float)selectCount / (float)maxCount;
            }
        }

        public void SetName(string name)
        {
            nameLabel.text = (name);
        }

        public void SetSkin(string path)
        {
            itemTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(path);
        }

        [SerializeField]
        private UITexture itemTexture;

        [SerializeField]
        private UILabel2 nameLabel;

        [SerializeField]
        private UILabel2 curCountTitleLabel;

        [SerializeField]
        private UILabel2 curCountValueLabel;

        [SerializeField]
        private UILabel2 useCountTitleLabel;

        [SerializeField]
        private UILabel2 divLabel;

        /// <summary>
        /// Public, unlike the other fields, so code outside the view can read or change the entered
        /// count directly.
        /// </summary>
        [SerializeField]
        public UIInput2 useCountValueInput;

        [SerializeField]
        private UISlider useScrollBar;
    }
}
