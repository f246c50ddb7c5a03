/*
 * Popup view that shows a sprite chosen by name and a price label such as "x 30" for a price of
 * 30. Init and OnDestroy only defer to the base class.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class TrainPopupView : PopupView
    {
        [SerializeField]
        private UISprite valuable;

        [SerializeField]
        private UILabel2 price;

        public override void Init()
        {
            base.Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

		public void SetSprite(string spriteName)
		{
			this.valuable.spriteName = spriteName;
		}

        public void SetPrice(int price)
        {
            this.price.text = string.Format("x {0}", price);
        }
    }
}
