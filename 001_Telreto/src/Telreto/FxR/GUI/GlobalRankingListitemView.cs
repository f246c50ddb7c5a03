/*
 * Shows one row of a ranking list: avatar, rank, score, name, a tag marking the player's own row,
 * and a crown or medal sprite for top places.
 */
using UnityEngine;


namespace Telreto.FxR.GUI
{
	public class GlobalRankingListitemView : ViewBase 
	{
		[SerializeField]
		private LazyTexture face;

		[SerializeField]
		private UILabel2 rank;

		[SerializeField]
		private UILabel2 score;

		[SerializeField]
		private UILabel2 nickName;

		[SerializeField]
		private UITexture myTag;

		[SerializeField]
		private UISprite crown;

		public GlobalRankingListitemView() {}

		public override void Init()
		{
			base.Init ();
		}

		public void SetItemInfo(string userId, long score, bool mine, string profileUrl)
		{
			// A null or empty profile URL hides the avatar object instead of loading a texture.
			if(!string.IsNullOrEmpty(profileUrl))
			{
				face.SetTexture(profileUrl);
				face.gameObject.SetActive(true);
			}
			else
			{
				face.gameObject.SetActive(false);
			}

			this.score.text = score.ToString();

			// Rows with a null or empty user id fall back to a localized placeholder name.
			if(string.IsNullOrEmpty(userId))
			{
				nickName.text = TextManager.Instance["GlobalRanking.MainRanking.NoNameUser"];
			}
			else
			{
				nickName.text = userId;
			}
			
			myTag.enabled = mine;
		}

		public void SetRankInfo(int idx)
		{
			rank.text = idx.ToString();
		}
		
		public void SetCrown(bool setting)
		{
			crown.enabled = setting;
		}
		
		//아랫 부분의 메서드는 상위 3인 그 중 메달리스트에게 메달 이미지를 씌워주는 역할.
		public void SetCrown(bool setting, int medalStanding)
		{
			crown.enabled = setting;

			// Only standings 0, 1 and 2 change the sprite; any other value keeps the previous
			// spriteName while the enabled flag is still applied.
			switch(medalStanding)
			{
				case 0:
				crown.spriteName = "common_icon_gold";
				break;

				case 1:
				crown.spriteName = "common_icon_silver";
				break;

				case 2:
				crown.spriteName = "common_icon_bronze";
				break;
			}
		}
	}
}
