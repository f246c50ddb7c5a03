/*
 * Shows one bonus slot of a hot-deal package: either an empty frame, or an item picture with an
 * optional rank icon, an amount and a normal or limited background. SetModelInfo and SetItemInfo
 * both end in SetInfo; they differ in the height the picture may reach and in whether a rank is
 * shown. Every widget is optional and is skipped when unassigned.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
	public class HotDealListBonusView : ViewBase
	{
		[SerializeField]
		private UISprite emptyBG;
		
		[SerializeField]
		private UISprite limitedBG;
		
		[SerializeField]
		private UISprite normalBG;

		[SerializeField]
		private UISprite rankIcon;

		[SerializeField]
		private UILabel2 limitedLabel;

		[SerializeField]
		private UILabel2 amountLabel;

		[SerializeField]
		private UITexture itemTexture;

		[SerializeField]
		private float itemHeight = 40;

		private void Awake()
		{
			if( limitedLabel != null )
			{
				limitedLabel.text = TextManager.Instance["Hotdeal.Package.LimitedBonus"];
			}
		}

		/// <summary>
		/// Hides everything but the empty frame; the next SetInfo call turns the empty frame off
		/// again.
		/// </summary>
		public void SetEmpty()
		{
			if ( emptyBG != null )
			{
				emptyBG.gameObject.SetActive(true);
			}

			if ( normalBG != null )
			{
				normalBG.gameObject.SetActive(false);
			}

			if ( limitedBG != null )
			{
				limitedBG.gameObject.SetActive(false);
			}

			if ( itemTexture != null )
			{
				itemTexture.gameObject.SetActive(false);
			}

			if ( rankIcon != null )
			{
				rankIcon.gameObject.SetActive(false);
			}

			if ( amountLabel != null )
			{
				amountLabel.gameObject.SetActive(false);
			}

			if ( limitedLabel != null )
			{
				limitedLabel.gameObject.SetActive(false);
			}
		}

		public void SetModelInfo( string skinName, string rankName, int amount, bool isLimit )
		{
			// The height cap is the chosen background's Y scale, or itemHeight when that
			// background is unassigned.
			float texHeight = GetBackgroundHeight( isLimit );
			SetInfo( skinName, rankName, amount, isLimit, texHeight );
		}

		public void SetItemInfo( string skinName, int amount, bool isLimit )
		{
			SetInfo( skinName, null, amount, isLimit, itemHeight );
		}

		private void SetInfo( string skinName, string rankName, int amount, bool isLimit, float texHeight )
		{
			if ( emptyBG != null ) emptyBG.gameObject.SetActive( false );
			if ( itemTexture != null )
			{
				itemTexture.gameObject.SetActive(true);
				itemTexture.mainTexture = ResourceManager.Instance.LoadThumbResource(skinName);
				// MakePixelPerfect sets the scale to the texture's native size, which the next
				// lines shrink if it is too tall.
				itemTexture.MakePixelPerfect();

				Vector3 localScale = itemTexture.transform.localScale;
				// Only ever shrinks. A 60 by 80 picture with texHeight 40 gives a ratio of 0.5 and
				// a scale of 30 by 40, while a picture shorter than texHeight keeps its native
				// size. Z is reset to 1.
				float scaleRatio = texHeight/localScale.y;
				if( scaleRatio < 1  )
				{
					itemTexture.transform.localScale = new Vector3(localScale.x * scaleRatio, texHeight, 1);
				}
			}

			if ( rankIcon != null )
			{
				if( string.IsNullOrEmpty(rankName) )
				{
					rankIcon.gameObject.SetActive(false);
				}
				else
				{
					rankIcon.gameObject.SetActive(true);
					rankIcon.spriteName = ModelManager.Instance.RankDataStorage.GetIconName(rankName);
				}
			}

			if (amountLabel != null)
			{
				// An amount of 1 or less hides the label; 2 and up show the number.
				if( amount <= 1 )
				{
					amountLabel.gameObject.SetActive(false);
				}
				else
				{
					amountLabel.gameObject.SetActive(true);
					amountLabel.text = amount.ToString();
				}
			}

			if ( emptyBG != null )
			{
				emptyBG.gameObject.SetActive(false);
			}

			if ( normalBG != null )
			{
				normalBG.gameObject.SetActive(!isLimit);
			}

			if ( limitedBG != null )
			{
				limitedBG.gameObject.SetActive(isLimit);
			}

			if ( limitedLabel != null )
			{
				limitedLabel.gameObject.SetActive(isLimit);
			}
		}

		private float GetBackgroundHeight( bool isLimit )
		{
			if( isLimit )
			{
				if( limitedBG != null )
				{
					return limitedBG.transform.localScale.y;
				}
			}
			else
			{
				if( normalBG != null )
				{
					return normalBG.transform.localScale.y;
				}
			}

			return itemHeight;
		}
	}
}
