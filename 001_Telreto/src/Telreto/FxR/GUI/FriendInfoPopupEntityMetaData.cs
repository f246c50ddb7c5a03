namespace Telreto.FxR.GUI
{
    /// <summary>
    /// The bool and int getters cast directly, so Init must check that "ranking" is present before
    /// reading Ranking.
    /// </summary>
    public class FriendInfoPopupEntityMetaData : PopupEntityMetaData
    {
        public string UserId
        {
            get { return this["user_id"] as string; }
            set { this["user_id"] = value; }
        }
        public bool UseSocialCode
        {
            get { return (bool) this["use_social_code"]; }
            set { this["use_social_code"] = value; }
        }
        public int Ranking
        {
            get { return (int) this["ranking"]; }
            set { this["ranking"] = value; }
        }
    }
}
