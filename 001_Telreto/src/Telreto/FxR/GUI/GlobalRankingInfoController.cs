/*
 * Fills a ranking info popup: Init sets a banner image from the cached
 * "config_global_ranking_info" table, then sets the user's status text.
 */
using Telreto.FxR.Api;

namespace Telreto.FxR.GUI
{
    public class GlobalRankingInfoController : PopupController
    {
        GlobalRankingInfoView globalRnkingInfoView;
        
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            globalRnkingInfoView = view as GlobalRankingInfoView;
            
            
            SetGotchaBanner();
            SettingInfo();
        }
        
        /// <summary>
        /// The banner is set only when both the cached table and its "global_ranking_info_url"
        /// entry are present; that string is handed to the view as the banner image id.
        /// </summary>
        private void SetGotchaBanner()
        {
            var cache = ApiManager.Instance.Cache;

            if (cache["config_global_ranking_info"] != null)
            {
                System.Collections.Hashtable gotchaHash = cache["config_global_ranking_info"] as System.Collections.Hashtable;

                if (gotchaHash["global_ranking_info_url"] != null)
                {
                    string bannerImageId = gotchaHash["global_ranking_info_url"] as string;
                    globalRnkingInfoView.SetBannerImage(bannerImageId);
                }
            }
        }

        /// <summary>
        /// inProgress is true only when the privacy type is Self. The inner check repeats the outer
        /// one, so explain is "NotAgree" in that case and stays null otherwise.
        /// </summary>
        private void SettingInfo()
        {

            bool inProgress = false;
            string explain = null;
            if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self)
            {
                inProgress = true;
                if (ModelManager.Instance.UserDataStorage.Privacy_type == UserDataStorage.PrivacyType.Self)
                {
                    explain = "NotAgree";
                }
                else
                {
                    explain = "NotPlay";
                }
            }
            
            globalRnkingInfoView.SetMyStat(inProgress, explain);
        }
    }
}
