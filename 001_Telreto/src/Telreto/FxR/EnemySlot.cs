/*
 * Holds the current stage's enemy SlotModel objects as children of this GameObject and groups them
 * by Id. LoadEnemySlotData destroys any models from a previous load and loads the list for the
 * stage named in GamePlayStorage. It then reparents each model here and rebuilds the dictionary.
 * Init only sets a flag, so the accessors return whatever the last load produced, or null for the
 * list before any load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR
{
    public class EnemySlot : MonoBehaviour
    {
        private List<SlotModel> enemyInfoList;
        private bool isInited;

        private Dictionary<string, List<SlotModel>> enemyInfoDictionary
            = new Dictionary<string, List<SlotModel>>();
        public List<SlotModel> EnemyInfoList
        {
            get { Init();
                return enemyInfoList;
            }
        }

        public Dictionary<string, List<SlotModel>> EnemyInfoDictionary
        {
            get
            {
                Init();
                return enemyInfoDictionary;
            }
        }

        #region Unity Functions

        private void Start()
        {
            Init();
        }

        #endregion

        private void Init()
        {
            if (isInited)
            {
                return;
            }

            isInited = true;
        }

        #region Public Functions

        public void LoadEnemySlotData()
        {
            // On the first load the list is still null, so there is nothing to destroy.
            if (enemyInfoList != null)
            {
                foreach (SlotModel model in enemyInfoList)
                {
                    GameObject.DestroyImmediate(model.gameObject);
                }
            }
            enemyInfoList = ResourceManager.Instance.LoadStageEnemyModelList(ModelManager.Instance.GamePlayStorage.StageName);

            // The dictionary is cleared so that no key points to models that were just destroyed.
            enemyInfoDictionary.Clear();
            foreach (SlotModel model in enemyInfoList)
            {
                model.transform.parent = this.transform;
                // Models that share an Id go into one list in load order, so two models with Id
                // "A" give one key holding both.
                if (!enemyInfoDictionary.ContainsKey(model.Id))
                {
                    enemyInfoDictionary[model.Id] = new List<SlotModel>();
                }
                enemyInfoDictionary[model.Id].Add(model);
            }
        }

        #endregion
    }
}
