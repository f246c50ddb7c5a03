/*
 * Controls one inventory list entry, which holds either an actor or a weapon. SetItemInfo passes
 * the model to the view, stores it and clears the other model field. When an entry is selected,
 * the list controller found under the sender's root is centred on that entry's model.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class InventoryItemController : ControllerBase, ItemControllerBase
    {
        // Reference
        InventoryItemView inventoryItemView;

        ActorModel actorModel;
        WeaponModel weaponModel;

        int count;

        public ActorModel ActorModel
        {
            get { return actorModel; }
        }

        public WeaponModel WeaponModel
        {
            get { return weaponModel; }
        }

        public int Count
        {
            get { return count; }
            set { count = value; }
        }

        #region Initialize
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            inventoryItemView = this.view as InventoryItemView;
        }


        /// <summary>
        /// 모델로 아이템정보 설정
        /// </summary>
        public void SetItemInfo(ModelBase modelToUse)
        {
            // Dispatch uses the exact runtime type, so any other model type, including subclasses,
            // leaves the entry unchanged.
            if (modelToUse.GetType() == typeof(ActorModel))
            {
                SetItemInfo(modelToUse as ActorModel);
            }
            else if (modelToUse.GetType() == typeof(WeaponModel))
            {
                SetItemInfo(modelToUse as WeaponModel);
            }
        }


        #endregion

        #region Events
        /// <summary>
        /// 엑터 정보 설정
        /// </summary>
        void SetItemInfo(ActorModel actorModel)
        {
            // The view is null if Init has not run or the view is of another type; the model is
            // stored either way.
            if (inventoryItemView != null)
            {
                inventoryItemView.SetItemInfo(actorModel);
            }

            // Clearing the weapon keeps ActorModel and WeaponModel from both being set through
            // these setters.
            this.weaponModel = null;
            this.actorModel = actorModel;
        }

        /// <summary>
        /// 무기 정보 설정
        /// </summary>
        void SetItemInfo(WeaponModel weaponModel)
        {
            if (inventoryItemView != null)
            {
                inventoryItemView.SetItemInfo(weaponModel);
            }

            this.weaponModel = weaponModel;
            this.actorModel = null;
        }

        /// <summary>
        /// 아이템 리스트의 아이템이 선택됨 --> 정보 뿌려주기
        /// </summary>
        public void OnItemSelected(GameObject sender)
        {
            // Reads the models from the sender's controller, which may belong to another entry
            // than this one.
            InventoryItemController controller = sender.GetComponent<InventoryItemController>();
            // The list controller is searched under the sender's scene root. The actor wins if
            // both models are set, and nothing happens when neither is.
            InventoryListController listController = controller.transform.root.GetComponentInChildren<InventoryListController>();

            if (controller.ActorModel != null)
            {
                listController.SetCenterForList(controller.ActorModel);
            }
            else if(controller.WeaponModel != null)
            {
                listController.SetCenterForList(controller.WeaponModel);
            }
        }
        #endregion
    }
}
