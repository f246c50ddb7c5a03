/*
 * Draws one source slot of the level-up screen in one of three states: SetItemInfo shows an
 * inventory item (rank, level, thumbnail), SetItemCount shows only a count, and SetItemEmpty hides
 * everything. Init starts every slot empty. Each setter switches the other state's widgets on or
 * off itself, so they can be called in any order.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class LevelUpSourceItemView : ViewBase
	{
		[SerializeField] UISprite rankIcon;
		[SerializeField] UILabel2IntCache levelLabel;
		[SerializeField] UILabel2 countLabel;
		[SerializeField] UITexture sourceTexutre;
		[SerializeField] Color countLabelColor;
		[SerializeField] private UISprite selectFrame;

		public override void Init()
		{
			base.Init();
			SetItemEmpty();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public void SetItemInfo(int level, string rank, string skinName)
		{ 
			// Set Item Type : Inventory Weapon
			rankIcon.gameObject.SetActive(true);
			levelLabel.gameObject.SetActive(true);
			// SetItemCount does not touch the thumbnail, so a texture shown by this call stays
			// visible after switching to the count state.
			sourceTexutre.gameObject.SetActive(true);
			selectFrame.gameObject.SetActive(true);
			countLabel.gameObject.SetActive(false);

			levelLabel.IntValue = level;

			sourceTexutre.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
			rankIcon.spriteName = ModelManager.Instance.RankDataStorage.GetIconName(rank);
		}

		public void SetItemCount(int count, int maxCount)
		{ 
			// Set Item Type : Equipped Weapon
			rankIcon.gameObject.SetActive(false);
			levelLabel.gameObject.SetActive(false);
			countLabel.gameObject.SetActive(true);
			selectFrame.gameObject.SetActive(true);

			// With maxCount 1 only the bare count is shown; otherwise count 2 and maxCount 5 give
			// "2/5", built as "[RGB]2[-]/5" and passed with countLabelColor to
			// StringUtil.Coloring.
			if (maxCount == 1)
			{
				countLabel.text = count.ToString();
			}
			else
			{
				countLabel.text = StringUtil.Coloring(string.Format("[RGB]{0}[-]/{1}", count, maxCount), countLabelColor);
			}
		}

		public void SetItemEmpty()
		{
			rankIcon.gameObject.SetActive(false);
			levelLabel.gameObject.SetActive(false);
			sourceTexutre.gameObject.SetActive(false);
			countLabel.gameObject.SetActive(false);
			selectFrame.gameObject.SetActive(false);
		}
	}
}
