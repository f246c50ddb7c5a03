/*
 * One row of the friend boast list, showing the friend's face, name and a rank number, with a
 * boast button. Data is looked up by user id in FriendsStorage. The button can be made
 * uninteractive and tinted.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class FriendBoastListItemView : ViewBase
    {

        [SerializeField]
        LazyTexture face;
        [SerializeField]
        UILabel2 Rank;
        [SerializeField]
        UILabel2 NickName;
        [SerializeField]
        UILabel2 buttonLabel;
        [SerializeField]
        Color disabled;
        [SerializeField]
        GameObject button;
        [SerializeField]
        UISprite buttonSprite;
       
        /// <summary>
        /// Opaque white, which leaves the button sprite untinted when enabled.
        /// </summary>
        private Color enabledColor = new Color(1f, 1f, 1f, 1f);

        public override void Init()
        {
            base.Init();
            buttonLabel.text = TextManager.Instance["Boast.Title"];
        }

        /// <summary>
        /// A null id leaves the row unchanged. For any other id, the friend is fetched from
        /// FriendsStorage and the face is hidden when the profile url is empty.
        /// </summary>
        public void SetItemInfo(string userid)
        {
            if (userid != null)
            {
                FriendModel friend = ModelManager.Instance.FriendsStorage[userid];

                if (!string.IsNullOrEmpty(friend.ProfileImageUrl))
                {
                    face.SetTexture(friend.ProfileImageUrl);
                    face.gameObject.SetActive(true);
                }
                else
                {
                    face.gameObject.SetActive(false);
                }

                NickName.text = friend.Name;
            }
        }

        /// <summary>
        /// The number is shown as given. Any conversion from a zero-based index to a display rank
        /// is up to the caller.
        /// </summary>
        public void SetRankInfo(int idx)
        {
			Rank.text = idx.ToString();
        }

        public void SetButtonEnable(bool enable)
        {
            // Turning off the BoxCollider stops clicks. The sprite switches to the serialized
            // disabled colour as a visual cue.
            button.GetComponent<BoxCollider>().enabled = enable;
            buttonSprite.color = (enable == true) ? enabledColor : disabled;
        }
    }
}
