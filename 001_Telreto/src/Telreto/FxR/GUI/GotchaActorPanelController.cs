/*
 * Shows an actor in a panel, with an optional retrain action in upgrade mode. The setters
 * initialize the view on demand, so they work even if the metadata Init has not run yet. The skill
 * icon button collects the actor's options from OptionStorage into summary entries and opens them
 * in a summary popup.
 */
using UnityEngine;
using System;

namespace Telreto.FxR.GUI
{
    public class GotchaActorPanelController : ControllerBase
    {
        [SerializeField]
        private SummaryOpenOption summaryOpenOption;

        private GotchaActorPanelView gotchaActorPanelView;
        private bool isInited = false;
        /// <summary>
        /// Set only by SetActorUpgrade; SetActor leaves any earlier callback in place.
        /// </summary>
        private Action retrain;
        private ActorModel actorModel;

        public override void Init(EntityMetaData metadata)
        {
            base.Init(metadata);

            Init();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The parameterless form only caches the view, which lets SetActor and SetActorUpgrade run
        /// before the metadata Init.
        /// </summary>
        public void Init()
        {
            gotchaActorPanelView = view as GotchaActorPanelView;
            isInited = true;
        }

        public void SetActor(ActorModel target)
        {
            if (!isInited)
            {
                Init();
            }
            gotchaActorPanelView.SetActorModel(target, false);
            actorModel = target;
        }

        public void SetActorUpgrade(ActorModel target, Action retrainAction)
        {
            if (!isInited)
            {
                Init();
            }
            // The true flag marks upgrade mode in the view, unlike the false passed by SetActor.
            gotchaActorPanelView.SetActorModel(target, true);
            retrain = retrainAction;
            actorModel = target;
        }

        public void OnRetrainButtonPressed()
        {
            if (null != retrain)
            {
                retrain();
            }
        }

        public void OnSkillIconPressed()
        {
            if (null == actorModel)
            {
                return;
            }

            // An actor with no options opens nothing.
            if (null == actorModel.OptionList || actorModel.OptionList.Count == 0)
            {
                return;
            }

            OptionStorage optionStorage = ModelManager.Instance.OptionStorage;
            System.Collections.Generic.List<SummaryData> dataList = new System.Collections.Generic.List<SummaryData>();
            foreach (string optionId in actorModel.OptionList)
            {
                // Option ids that OptionStorage cannot resolve are skipped instead of producing an
                // empty entry.
                OptionInfo info = optionStorage.GetInfo(optionId);
                if (null == info)
                {
                    continue;
                }

                string title = info.Name;
                string description = info.Description;
                SummaryData data = new SummaryData(SummaryIconType.CommonAtlas, info.IconBigSpriteName, title, description);
                dataList.Add(data);
            }

            // The popup opens only if at least one option was resolved, and it is shown as an
            // overlay with the serialized open option.
            if (dataList.Count > 0)
            {
                GUIController.Instance.OpenEntityPopup("Popup/SummaryPopup/SummaryPopup", new SummaryPopupEntityMetaData() { SummaryItems = dataList, isOverlayPanel = true, OpenOption = summaryOpenOption });
            }
        }
    }
}
