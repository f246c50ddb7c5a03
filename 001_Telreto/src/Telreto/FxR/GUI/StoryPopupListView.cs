/*
 * List container view that adds nothing beyond base initialization.
 */
using UnityEngine;
using Telreto.FxR;

namespace Telreto.FxR.GUI
{
	public class StoryPopupListView : ViewBase
	{
		public override void Init()
		{
			base.Init();
		}
	}
}
