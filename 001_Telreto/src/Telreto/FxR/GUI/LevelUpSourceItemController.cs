/*
 * Shows one ingredient slot on the level-up screen. SetSourceModel takes the level, rank and image
 * from an actor, weapon or trophy model and passes them to the item view, and SetEmpty blanks the
 * slot. Init must run first, because both methods use the view it stores.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class LevelUpSourceItemController : ControllerBase
    {
        LevelUpSourceItemView itemView;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            itemView = view as LevelUpSourceItemView;
        }

        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void SetSourceModel(ModelBase model)
        {
            // The type match is exact. Trophies also show their selected count next to their owned
            // count, and any other type is logged and the slot is shown empty.
            if (model.GetType() == typeof(ActorModel))
            {
                ActorModel actorModel = model as ActorModel;
                itemView.SetItemInfo(actorModel.Level, actorModel.Rank, actorModel.skinName);
            }
            else if (model.GetType() == typeof(WeaponModel))
            {
                WeaponModel weaponModel = model as WeaponModel;
                itemView.SetItemInfo(weaponModel.Level, weaponModel.Rank, weaponModel.keyImageValue);
            }
            else if (model.GetType() == typeof(TrophyModel))
            {
                TrophyModel trophyModel = model as TrophyModel;
                itemView.SetItemInfo(trophyModel.Level, trophyModel.Rank, trophyModel.SkinName);
                itemView.SetItemCount(trophyModel.SelectedCount, trophyModel.Count);
            }
            else
            {
                Debug.Log("NOT HANDLED MODEL TYPE" + model.GetType());
                this.SetEmpty();
            }
        }

        public void SetEmpty()
        {
            itemView.SetItemEmpty();
        }
    }
}
