/*
 * Data source for a UIListLazy list. A subclass reports how many items exist and returns the row
 * transform for an index, with a recycled transform passed in, while MakeItemToAdd clones the
 * itemToAdd template as a new row. Both base data methods throw, so a subclass has to override
 * GetListItemCount and GetListItem.
 */
using UnityEngine;

namespace Telreto.FxR.GUI
{
    public class ListControllerBase2 : ControllerBase, UIListLazyDataSource
    {
        #region FIELDs


        [SerializeField]
        private Vector3 _cellSize;
        [SerializeField]
        private Transform itemToAdd;

        public UIListLazy UiList;
        #endregion

        #region PROPERTIES
        public Transform ItemToAdd
        {
            set { this.itemToAdd = value; }
        }
        public Vector3 CellSize
        {
            // Reads go through GetCellSize, so both return the serialized _cellSize.
            get { return this.GetCellSize(); }
            set { this._cellSize = value; }
        }

        #endregion

        #region METHODs


        public Vector3 GetCellSize()
        {
            return this._cellSize;
        }
        //////////////// 아래 부분이 필요함!////////////////
        //스크롤에 존재하는 아이템 리스트의 총 수를 반환
        public virtual int GetListItemCount()
        {
            throw new System.NotImplementedException();
        }

        //인덱스에 따라, 해당 인덱스에 원하는 리스트의 스크립트를 반환ㅏ
        public virtual Transform GetListItem(int idx, Transform recycle)
        {
            throw new System.NotImplementedException();
        }
        //////////////////////////////////////////////////

        public Transform MakeItemToAdd()
        {
            // Clones the template and runs Init(null) on its ControllerBase if it has one. When a
            // list is assigned, the clone is parented under the list's transform. The template
            // must be set beforehand, through the Inspector or ItemToAdd.
            Transform result = Instantiate(this.itemToAdd) as Transform;
            if( result.GetComponent<ControllerBase>() != null )
                result.GetComponent<ControllerBase>().Init(null);
            if(this.UiList != null)
                result.parent = this.UiList.transform;
            return result;
        }
        #endregion



    }

}
