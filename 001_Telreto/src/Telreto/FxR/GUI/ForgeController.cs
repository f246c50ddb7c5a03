/*
 * Runs the forge screen's two tabs, level-up and rank-up, each a child root with its own
 * controller, plus an optional fever banner. Init caches both tab controllers and sets the banner
 * from the training fever state. It keeps the banner in step through the fever manager's change
 * event until OnDestroy. It then picks the opening tab from metadata: an explicit tab key, else a
 * model type and inventory key that preselect an item, else level-up. Switching tabs toggles the
 * roots, clears the hidden tab's target item and hides, then destroys, the banner.
 */
using System.Collections;
using Telreto.FxR.Api;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ForgeController : ControllerBase
    {
        [SerializeField]
        private GameObject levelUpRoot;

        [SerializeField]
        private GameObject rankUpRoot;

        [SerializeField]
        private FeverLongBannerView feverBanner;

        /// <summary>
        /// Tab keys that ChangeTab accepts and that the "selected_forge_tab" metadata value is
        /// compared against.
        /// </summary>
        public static string LEVEL_UP = "LEVEL_UP";
        public static string RANK_UP = "RANK_UP";

        private RankUpController rankUpController;
        private LevelUpController levelUPController;


        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);


            // Both must be cached before any tab change, because each tab handler resets the other
            // tab's target item.
            this.rankUpController = this.rankUpRoot.GetComponent<RankUpController>();
            this.levelUPController = this.levelUpRoot.GetComponent<LevelUpController>();

            // Called once for the initial state, then again on every fever state change.
            SetFeverBannerIcon();
            FeverManager.Instance.FeverStateChange += SetFeverBannerIcon;

            //로컬 푸시에서 들어온 경우 지정된 탭으로 이동
            if (metaData["selected_forge_tab"] != null)
            {
                // The tab is switched twice here: ChangeTab below acts at once, and the coroutine
                // switches again 0.1 s later. A value other than RANK_UP, or one that is not a
                // string, sends the coroutine to level-up, while ChangeTab ignores it.
                var selectedForgeTab = metaData["selected_forge_tab"] as string;
                if (selectedForgeTab == RANK_UP)
                {
                    StartCoroutine(SelectRankUpModelCoroutine(null));
                }
                else
                {
                    StartCoroutine(SelectLevelUpModelCoroutine(null));
                }

                ChangeTab(metaData["selected_forge_tab"] as string);
            }

            //레벨업이 끝나고 UILabel에서 탭 눌러서 들어오는 경우 해당 상안으로 이동
            else if (metaData["selected_model_type"] != null && metaData["selected_model_inven_key"] != null)
            {
                var selected_model_type = metaData["selected_model_type"] as string;
                var selected_inventory_key = metaData["selected_model_inven_key"] as string;

                // A maxed model goes to rank-up and any other model to level-up, with that model
                // preselected. An unknown type, or a key not found in the inventory, leaves no tab
                // selected here.
                if (selected_model_type == "Actor")
                {
                    var actorModel = ModelManager.Instance.InventoryStorage.GetActorByKey(selected_inventory_key);
                    if (actorModel != null)
                    {
                        if (actorModel.IsMaxLevel)
                        {
                            StartCoroutine(SelectRankUpModelCoroutine(actorModel));
                        }
                        else
                        {
                            StartCoroutine(SelectLevelUpModelCoroutine(actorModel));
                        }
                    }
                }
                else if (selected_model_type == "Weapon")
                {

                    var weaponModel = ModelManager.Instance.InventoryStorage.GetWeaponByKey(selected_inventory_key);
                    if (weaponModel != null)
                    {
                        if (weaponModel.IsMaxLevel)
                        {
                            StartCoroutine(SelectRankUpModelCoroutine(weaponModel));
                        }
                        else
                        {
                            StartCoroutine(SelectLevelUpModelCoroutine(weaponModel));
                        }
                    }
                }

            }
            else
            {
                ChangeTab(LEVEL_UP);
            }


        }

        private IEnumerator SelectLevelUpModelCoroutine(IngredientModel selectedModel = null)
        {
            // The tab switch and target selection run 0.1 s of scaled game time after Init, not
            // within it.
            yield return new WaitForSeconds(0.1f);

            ChangeTab(LEVEL_UP);

            if (selectedModel != null)
            {
                levelUPController.SetTargetItem(selectedModel, true);
            }
        }

        private IEnumerator SelectRankUpModelCoroutine(IngredientModel selectedModel = null)
        {
            yield return new WaitForSeconds(0.1f);

            ChangeTab(RANK_UP);

            if (selectedModel != null)
            {
                rankUpController.SetTargetItem(selectedModel);
            }


        }

        /// <summary>
        /// ChangeTab also calls this with a null sender.
        /// </summary>
        private void OnLevelUpTabButtonPressed(GameObject sender)
        {
            this.levelUpRoot.SetActive(true);
            this.rankUpRoot.SetActive(false);
            rankUpController.ResetTargetItem();

            // After Destroy, Unity's overloaded null check treats the banner as null, so later tab
            // switches and fever changes skip it. Every tab switch, including the one Init makes,
            // removes the banner this way.
            if (this.feverBanner != null)
            {
                this.feverBanner.HideBanner(() =>
                {
                    Destroy(this.feverBanner.gameObject);
                });
            }
        }

        private void OnRankUpTabButtonPressed(GameObject sender)
        {

            this.levelUpRoot.SetActive(false);
            this.rankUpRoot.SetActive(true);
            levelUPController.ResetTargetItem();

            if (this.feverBanner != null)
            {
                this.feverBanner.HideBanner(() =>
                {
                    Destroy(this.feverBanner.gameObject);
                });
            }
        }

        private void ChangeTab(string tabTag)
        {
            if (tabTag == LEVEL_UP)
            {
                OnLevelUpTabButtonPressed(null);
            }
            else if (tabTag == RANK_UP)
            {
                OnRankUpTabButtonPressed(null);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            FeverManager.Instance.FeverStateChange -= SetFeverBannerIcon;
        }

        private void SetFeverBannerIcon()
        {
            // The banner shows only while the training fever is active, with the fever manager's
            // event title and sub message as its labels.
            var isInFeverTime = FeverManager.Instance.CheckFeverState(FeverType.TRAINING);
            if (this.feverBanner != null)
            {
                feverBanner.SetMainLabel(FeverManager.Instance.EventTitle);
                feverBanner.SetSubLabel(FeverManager.Instance.EventSubMessage);
                this.feverBanner.gameObject.SetActive(isInFeverTime);
            }
        }

    }
}
