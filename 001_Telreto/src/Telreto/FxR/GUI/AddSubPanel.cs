/*
 * Loads a list of GUI prefabs by path and instantiates each one as a child of this object. This
 * happens the first time Awake runs or the first time the parameterless AddSubPanels is called.
 * The _isAdded flag stops that full pass from repeating, but the single-index overload has no such
 * guard.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class AddSubPanel : MonoBehaviour
    {
        [SerializeField] bool _isAdded;
        [SerializeField] List<string> subPanelPathList = new List<string>();

        public void AddSubPanels()
        {
            if (_isAdded)
                return;

            for(int i = 0; i < subPanelPathList.Count; i++)
            {
                AddSubPanels(i);
            }

            _isAdded = true;
        }

        public void AddSubPanels(int target)
        {
            if(target < subPanelPathList.Count)
            {
               // Paths are taken relative to the OutGame folder, and a resource that fails to load
               // is skipped without an error.
               Component subResource = ResourceManager.Instance.LoadGUIResource("OutGame/" + subPanelPathList[target]);
                GameObject subPrefab = subResource == null ? null : subResource.gameObject;
                if (subPrefab == null)
                    return;

                GameObject subObj = Instantiate(subPrefab) as GameObject;
                subObj.transform.parent = transform;
                // Each local coordinate is divided by the instance's own scale before the scale is
                // reset to 1. For example, position (10, 4, 0) with scale (2, 2, 1) becomes (5, 2,
                // 0).
                subObj.transform.localPosition = new Vector3(subObj.transform.localPosition.x / subObj.transform.localScale.x, subObj.transform.localPosition.y / subObj.transform.localScale.y, subObj.transform.localPosition.z / subObj.transform.localScale.z);
                subObj.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        void Awake()
        {
            if (!_isAdded)
                AddSubPanels();
        }
    }
}
