/*
 * Fills one row of the weekly ranking list. SetItemInfo takes a user id and whether the row is the
 * player's own. Own rows read the profile image, nickname and weekly score from the user data and
 * friends storages, and other rows read the friend model keyed by the id. SetRankInfo and SetCrown
 * set the rank number and medal icon separately, so callers set each part of a row.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class WeeklyRankingListItemView : ViewBase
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
        
        public override void Init()
        {
            base.Init();
        }

        public void SetItemInfo(string userId, bool mine)
        {
            // A null userId changes nothing, so a reused row keeps whatever it showed before.
            if(userId != null)
            {
                if (mine)
                {
                    UserDataStorage storage = ModelManager.Instance.UserDataStorage;
                    // With no profile image URL, the face object is hidden instead of being left
                    // showing an older texture.
                    if (string.IsNullOrEmpty(storage.ProfileImageUrl) == false)
                    {
                        this.face.SetTexture(storage.ProfileImageUrl);
                        this.face.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.face.gameObject.SetActive(false);
                    }

                    this.score.text = ModelManager.Instance.FriendsStorage.UseWeeklyInfo.my_score.ToString();
                    this.nickName.text = storage.Nickname;
                    this.myTag.enabled = true;
                }
                else
                {
					FriendModel friendModel = ModelManager.Instance.FriendsStorage[userId];

                    if (string.IsNullOrEmpty(friendModel.ProfileImageUrl) == false)
                    {
                        this.face.SetTexture(friendModel.ProfileImageUrl);
                        this.face.gameObject.SetActive(true);
                    }
                    else
                    {
                        this.face.gameObject.SetActive(false);
                    }
					this.score.text = friendModel.lastScore.ToString();
					this.nickName.text = friendModel.Name;
                    this.myTag.enabled = false;
                }
          
            }
        }

        public void SetRankInfo(int idx)
        {
            // The number is shown exactly as given; no offset from a zero-based index is applied
            // here.
            this.rank.text = idx.ToString();
        }

        public void SetCrown(bool setting)
        {
            this.crown.enabled = setting;
        }

        public void SetCrown(bool setting, int medalStanding)
        {
            this.crown.enabled = setting;


            // Standings 0, 1 and 2 pick the gold, silver and bronze icons. Any other value keeps
            // the previous sprite name.
            switch (medalStanding)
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
