/*
 * Message box header: Init fills the receive-all and receive-except-AP captions when those labels
 * are assigned, and SetCount shows the counts in a form such as "5 / 20".
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class MessageView : ViewBase
	{
		[SerializeField]
		private UILabel2 count;
		[SerializeField]
		private UILabel2 labelReceiveAll;
		[SerializeField]
		private UILabel2 labelReceiveExceptAP;
		
		public override void Init()
		{
			base.Init();

			if (labelReceiveAll != null)
			{
				labelReceiveAll.text = TextManager.Instance["Message.ReceiveAll"];
			}
			if (labelReceiveExceptAP != null)
			{
				labelReceiveExceptAP.text = TextManager.Instance["Message.ReceiveExceptAP"];
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetCount(int count, int max)
		{
			this.count.text = count + " / " + max;
		}
	}
}
