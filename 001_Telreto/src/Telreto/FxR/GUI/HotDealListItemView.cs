/*
 * Shows one hot-deal package row: ribbon, crystal amount and bonus, remaining stock, remaining
 * sale time, and a price with optional sale pricing. Once the package is sold out or expired, the
 * purchase button is swapped for a state label. Init sets loading texts and caches the child
 * widgets that are later faded. SetPurchaseInfo works out the sold-out and expired flags and hands
 * them to SetState. SetState picks the background sprite and button visibility, and sets the alpha
 * of every child widget not listed in disableIgnoreWidgets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Telreto.FxR.Util;

namespace Telreto.FxR.GUI
{
	public class HotDealListItemView : ViewBase
	{
		[SerializeField]
		private UISprite background;

		[SerializeField]
		private UISprite crystalIcon;

		[SerializeField]
		private UISprite ribbonBG;

		[SerializeField]
		private UILabel2 ribbonTextLabel;

		[SerializeField]
		private UILabel2 amountLabel;

		[SerializeField]
		private UILabel2 bonusLabel;

		[SerializeField]
		private UILabel2 stockTitleLabel;

		[SerializeField]
		private UILabel2 stockValueLabel;

		[SerializeField]
		private UILabel2 saleDateLabel;

		[SerializeField]
		private UILabel2 priceLabel;

		[SerializeField]
		private UILabel2 originPriceLabel;

		[SerializeField]
		private UISprite originPriceLine;

		[SerializeField]
		private UILabel2 salePriceLabel;

		[SerializeField]
		private UILabel2 saleRatioLabel;

		[SerializeField]
		private GameObject purchaseButton;

		[SerializeField]
		private UILabel2 stateLabel;

		[SerializeField]
		private Color disableColor;

		[SerializeField]
		private Color ribbonLimitOutlineColor;

		[SerializeField]
		private Color ribbonNormalOutlineColor;

		[SerializeField]
		private List<UIWidget> disableIgnoreWidgets;

		/// <summary>
		/// Filled in Init from GetComponentsInChildren, which includes this object and only active
		/// children; SetState before Init would iterate a null list.
		/// </summary>
		private List<UIWidget> subWidgets;

		public override void Init()
		{
			base.Init();

			if( stockTitleLabel != null )
			{
				stockTitleLabel.text = TextManager.Instance["Hotdeal.Package.StockTitle"];
			}
			if( priceLabel != null )
			{
				priceLabel.text = TextManager.Instance["Hotdeal.Package.PriceLoading"];
			}
			if( salePriceLabel != null )
			{
				salePriceLabel.text = TextManager.Instance["Hotdeal.Package.PriceLoading"];
			}

			subWidgets = new List<UIWidget>( transform.GetComponentsInChildren<UIWidget>() );
		}

		public void SetRibbonText( string text, bool isLimited )
		{
			if( ribbonTextLabel != null )
			{
				ribbonTextLabel.text = text;

				if( isLimited )
				{
					ribbonTextLabel.effectColor = ribbonLimitOutlineColor;
				}
				else
				{
					ribbonTextLabel.effectColor = ribbonNormalOutlineColor;
				}
			}

			if( ribbonBG != null )
			{
				if( isLimited )
				{
					ribbonBG.spriteName = "icon_bank_limited";
				}
				else
				{
					ribbonBG.spriteName = "icon_bank_sale";
				}
			}
		}

		public void SetMainItemAmount( int amount, int bonus )
		{
			if( crystalIcon != null )
			{
				crystalIcon.spriteName = CommonUtil.GetCrystalSpriteName();
			}

			if( amountLabel != null )
			{
				amountLabel.text = amount.ToString();
			}

			if( bonusLabel != null )
			{
				// Zero shows nothing; 50 shows "+50".
				if( bonus != 0 )
				{
					bonusLabel.text = String.Format( "+{0}", bonus );
				}
				else
				{
					bonusLabel.text = string.Empty;
				}
			}
		}

		public void SetPurchaseInfo( int purchasedCount, int purchsableCount, double purchaseEndDate )
		{
			// Example: 3 allowed and 1 bought leaves 2; 3 of 3 leaves 0 and marks the row sold
			// out.
			int remainCount = purchsableCount - purchasedCount;
			DateTime endDate = TimeUtil.UnixTimeStampToDateTime( purchaseEndDate ); 
			DateTime nowDate = TimeUtil.UnixTimeStampToDateTime( TimeUtil.UnixTimeNow() );
			TimeSpan remainDateTime = endDate - nowDate;

			bool soldout = false;
			bool expire = false;

			// Sold out and expired are only worked out inside these label blocks, so with a label
			// unassigned its flag stays false.
			if( stockValueLabel != null )
			{
				if( remainCount > 0 )
				{
					stockValueLabel.text = remainCount.ToString();
				}
				else
				{
					stockValueLabel.text = "0";
					soldout = true;
				}
			}

			if( saleDateLabel != null )
			{
				// An end time of zero means no limit. Otherwise whole days decide: 2 days 5 hours
				// shows the day count 2. A span of 30 hours has Days 1 and, like any positive span
				// under a day, shows the last-day text. A span of zero or less shows the over text
				// and expires the row.
				if( purchaseEndDate == 0 )
				{
					//무제한
					saleDateLabel.text = TextManager.Instance[ "Hotdeal.Package.UnlimitedRemainDay" ];
				}
				else if( remainDateTime.Days > 1 )
				{
					//1일 초과
					saleDateLabel.text = String.Format(TextManager.Instance["Hotdeal.Package.RemainDay"], remainDateTime.Days );
				}
				else
				{
					if( 0 < remainDateTime.TotalSeconds && remainDateTime.Days <= 1 )
					{
						//당일말
						saleDateLabel.text = TextManager.Instance["Hotdeal.Package.LastDay"];
					}
					else
					{
						//기간만료
						saleDateLabel.text = TextManager.Instance["Hotdeal.Package.DayOver"];
						expire = true;
					}
				}
			}

			SetState( soldout, expire );
		}

		/// <summary>
		/// Sold out wins over expired; both give the same disabled look and differ only in text.
		/// </summary>
		private void SetState( bool soldout, bool expire )
		{
			bool purchsable = true;
			string stateText = string.Empty;
			// Only the alpha of this colour is used, so a purchasable row gets alpha 1 and a
			// disabled one takes disableColor's alpha.
			Color color = Color.white;
			string bgSpriteName = "pop_bg_getruby1";

			if( soldout )
			{
				stateText = TextManager.Instance[ "Hotdeal.Package.State.SoldOut" ];
				purchsable = false;
				color = disableColor;
				bgSpriteName = "pop_bg_getruby2";
			}
			else if( expire )
			{
				stateText = TextManager.Instance[ "Hotdeal.Package.State.Expired" ];
				purchsable = false;
				color = disableColor;
				bgSpriteName = "pop_bg_getruby2";
			}
			

			if( purchaseButton != null )
			{
				purchaseButton.SetActive( purchsable );
			}

			if( stateLabel != null )
			{
				stateLabel.gameObject.SetActive( !purchsable );
				stateLabel.text = stateText;	
			}

			if( background != null )
			{
				background.spriteName = bgSpriteName;
			}

			SetChildWidgetsColor(color);
		}

		/// <summary>
		/// Keeps each widget's RGB and copies only the alpha, also to a label's outline colour, so
		/// the row fades without losing its tints.
		/// </summary>
		private void SetChildWidgetsColor( Color color )
		{
			foreach( UIWidget widget in subWidgets )
			{
				if( !disableIgnoreWidgets.Contains( widget ) )
				{
					Color widgetColor = widget.color;
					widgetColor.a = color.a;
					widget.color = widgetColor;
					UILabel2 label = widget.GetComponent<UILabel2>();
					if( label != null )
					{
						Color labelOutlineColor = label.effectColor;
						labelOutlineColor.a = color.a;
						label.effectColor = labelOutlineColor;
					}
				}
			}
		}

		/// <summary>
		/// Sale pricing is shown only when originPrice is non-empty and the ratio is non-zero. In
		/// that case marketPrice goes to the sale label, shown with the struck-through original
		/// price and a ratio such as "(30%)". Otherwise marketPrice goes to the plain price label.
		/// </summary>
		public void SetPrice( string marketPrice, string originPrice, int saleRaito )
		{
			bool sale = true;

			if( string.IsNullOrEmpty( originPrice ) || saleRaito == 0  )
			{
				sale = false;
			}

			if( priceLabel != null )
			{
				priceLabel.gameObject.SetActive( !sale );
				priceLabel.text = marketPrice;
			}

			if( salePriceLabel != null )
			{
				salePriceLabel.gameObject.SetActive( sale );
				salePriceLabel.text = marketPrice;
			}

			if( originPriceLabel != null )
			{
				originPriceLabel.gameObject.SetActive( sale );
				originPriceLabel.text = originPrice; 
			}

			if( saleRatioLabel != null )
			{
				saleRatioLabel.gameObject.SetActive( sale );
				saleRatioLabel.text = string.Format( "({0}%)", saleRaito );
			}

			if( originPriceLine != null )
			{
				originPriceLine.gameObject.SetActive( sale );
			}
		}
	}
}
