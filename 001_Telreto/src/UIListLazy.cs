/*
 * Builds list rows lazily: only items whose indices fall inside the panel's clip range stay active
 * as children, and the rest are deactivated and pooled. Each Update derives the visible index
 * range from the clip range, trims items that left either end, then fills the front or back
 * through GetListItem. _visibleItems holds consecutive indices starting at _offset. Vertical lists
 * place index 0 at the top. Bounds, SetVisibleIdx and TargetPos share this cell geometry, so
 * dragging and centering code can scroll to any index.
 */
using System.Collections.Generic;
using Telreto.FxR.GUI;
using UnityEngine;

public class UIListLazy : MonoBehaviour {
    #region nested ////////////////////////////////////////////////////////

    public enum ArrangementEnum {
        Horizontal,

        Vertical,
    }

    public enum Alignment {
        Front,
        Center,
        End,
    }

    /// <summary>
    /// Start is the first index and Length the number of indices.
    /// </summary>
    private struct Range {
        public int Start;
        public int Length;
    }

    #endregion //////////////////////////////////////////////////////////////

    #region variables ////////////////////////////////////////////////////////

    [SerializeField] private ArrangementEnum _arrangement = ArrangementEnum.Horizontal;

    [SerializeField] private ListControllerBase2 _dataSource = null;

    [SerializeField] private Bounds _bounds;

    [SerializeField] private UIPanel _listPanel = null;

    [SerializeField] private Range _visibleIndexRange;

    /// <summary>
    /// The index of _visibleItems[0].
    /// </summary>
    [SerializeField] private int _offset;

    [SerializeField] private List<Transform> _visibleItems;

    /// <summary>
    /// Deactivated items reused by GetListItem before the data source is asked for a fresh one.
    /// </summary>
    [SerializeField] private List<Transform> _itemPool = new List<Transform>();

    private bool _isBoundsChanged = true;

    #endregion //////////////////////////////////////////////////////////////

    #region properties ////////////////////////////////////////////////////////

    public List<Transform> VisibleItems {
        get {
            return _visibleItems;
        }
    }

    public ArrangementEnum Arrangement {
        set {
            _arrangement = value;
        }

        get {
            return _arrangement;
        }
    }

    /// <summary>
    /// Set Data Source to UIPanel
    /// </summary>
    public ListControllerBase2 DataSource {
        get {
            return _dataSource;
        }

        // The setter registers this list with the new source, so a null value cannot be assigned.
        set {
            _dataSource = value;
            _dataSource.UiList = this;

            RefreshAll();
        }
    }

    

    // Dragpanel이 보기 위해서 테이블의 전체 크기를 BoundingBox 형태로 알려준다.
    public Bounds Bounds {
        get {
            // Bounds begin at the origin, as item positions do; with cell (100, 80, 0) and 10
            // horizontal items the size is (1000, 80, 0), centered at (500, 40, 0).
            if (_isBoundsChanged) {
                var cellSize = _dataSource.GetCellSize();

                var itemCount = _dataSource.GetListItemCount();
                var boundSize = cellSize;
                if (_arrangement == ArrangementEnum.Horizontal)
                    boundSize.x *= itemCount;
                else
                    boundSize.y *= itemCount;

                _bounds = new Bounds(new Vector3(boundSize.x / 2.0f, boundSize.y / 2.0f, boundSize.z / 2.0f), boundSize);
                _isBoundsChanged = false;
            }

            return _bounds;
        }

        // An assigned value holds until RefreshAll marks the bounds stale again.
        set {
            _bounds = value;
            _isBoundsChanged = false;
        }
    }

    public int VisibleStartIndex {
        get {
            return GetVisibleIndexRange().Start;
        }
    }

    public int ItemCount {
        get {
            return _dataSource.GetListItemCount();
        }
    }

    public Vector3 CellSize {
        get {
            return _dataSource.CellSize;
        }

        set {
            _dataSource.CellSize = value;
        }
    }

    #endregion //////////////////////////////////////////////////////////////

    #region funcitons ////////////////////////////////////////////////////////

    /// <summary>
    /// Pools every visible item; _offset is kept, so the next Update refills from the source
    /// starting there.
    /// </summary>
    public void RefreshAll() {
        _isBoundsChanged = true;

        // 현재 상태의 VisibleItem들을 강제적으로 리프레쉬 시킴
        RemoveVisibleItemRange(0, _visibleItems.Count);
    }
    
    public void RefreshAllManualBounds() {

        // 현재 상태의 VisibleItem들을 강제적으로 리프레쉬 시킴
        RemoveVisibleItemRange(0, _visibleItems.Count);
    }

    /// <summary>
    /// panelPos + clip center stays constant, so the clip window stays put on screen while the
    /// content slides. With cellSize.x 100 and idx 3, Center gives 350; Front with clip width 400
    /// gives 350 + 200 - 50 = 500, placing cell 3 at the left edge.
    /// </summary>
    public void SetVisibleIdx(int idx, Alignment alignment = Alignment.Front) {
        if (_arrangement == ArrangementEnum.Horizontal) {
            var range = _listPanel.clipRange;
            var panelPos = _listPanel.transform.localPosition;
            float origPos = panelPos.x + range.x;

            var cellSize = DataSource.CellSize;

            float resultPos = cellSize.x * idx + cellSize.x / 2.0f;

            if (alignment == Alignment.Front) {
                resultPos += (range.z / 2.0f) - (cellSize.x / 2.0f);
            }
            else if (alignment == Alignment.End) {
                resultPos -= (range.z / 2.0f) - (cellSize.x / 2.0f);
            }

            range.x = resultPos;

            _listPanel.clipRange = range;
            panelPos.x = -resultPos + origPos;
            _listPanel.transform.localPosition = panelPos;


            // An active SpringPanel on this object gets the new position as its target, so it does
            // not pull the panel back.
            var sp = GetComponent<SpringPanel>();
            if (sp != null) {
                sp.target = panelPos;
            }
        }
        else {
            var itemCount = _dataSource.GetListItemCount();
            var range = _listPanel.clipRange;
            var panelPos = _listPanel.transform.localPosition;
            float origPos = panelPos.y + range.y;

            var cellSize = DataSource.CellSize;

            // Mirrors the vertical item layout: with 20 items and cellSize.y 100, index 11 is
            // centered at 100 * 9 - 50 = 850.
            float resultPos = cellSize.y * (itemCount - idx) - cellSize.y / 2.0f;

            if (alignment == Alignment.Front) {
                resultPos -= (range.w / 2.0f) - (cellSize.y / 2.0f);
            }
            else if (alignment == Alignment.End) {
                resultPos += (range.w / 2.0f) - (cellSize.y / 2.0f);
            }

            range.y = resultPos;

            _listPanel.clipRange = range;
            panelPos.y = -resultPos + origPos;
            _listPanel.transform.localPosition = panelPos;

            var sp = GetComponent<SpringPanel>();
            if (sp != null) {
                sp.target = panelPos;
            }
        }
    }

    /// <summary>
    /// Same math as SetVisibleIdx, but it only returns the panel position without touching the
    /// panel.
    /// </summary>
    public Vector3 TargetPos(int idx, Alignment alignment) {
        if (_arrangement == ArrangementEnum.Horizontal) {
            var range = _listPanel.clipRange;
            var panelPos = _listPanel.transform.localPosition;
            float origPos = panelPos.x + range.x;

            var cellSize = DataSource.CellSize;

            float resultPos = cellSize.x * idx + cellSize.x / 2.0f;

            if (alignment == Alignment.Front) {
                resultPos += (range.z / 2.0f) - (cellSize.x / 2.0f);
            }
            else if (alignment == Alignment.End) {
                resultPos -= (range.z / 2.0f) - (cellSize.x / 2.0f);
            }

            panelPos.x = -resultPos + origPos;
            return panelPos;
        }
        else {
            var itemCount = _dataSource.GetListItemCount();
            var range = _listPanel.clipRange;
            var panelPos = _listPanel.transform.localPosition;
            float origPos = panelPos.y + range.y;

            var cellSize = DataSource.CellSize;

            float resultPos = cellSize.y * (itemCount - idx) - cellSize.y / 2.0f;

            if (alignment == Alignment.Front) {
                resultPos -= (range.w / 2.0f) - (cellSize.y / 2.0f);
            }
            else if (alignment == Alignment.End) {
                resultPos += (range.w / 2.0f) - (cellSize.y / 2.0f);
            }

            panelPos.y = -resultPos + origPos;
            return panelPos;
        }
    }

    /// <summary>
    /// Example: new range 5..8, _offset 3 with items 3..6: two are pooled from the front, _offset
    /// becomes 5, and then items 7 and 8 are appended.
    /// </summary>
    public void Update() {
        var newVisibleRange = GetVisibleIndexRange();

        // delete invaild item to const output
        if (_offset < newVisibleRange.Start) {

            int notUsedCurIdx = 0;
            int removeCount = Mathf.Min(_visibleItems.Count, newVisibleRange.Start - _offset);
            RemoveVisibleItemRange(notUsedCurIdx, removeCount);
            _offset = newVisibleRange.Start;
        }

        // Trims the back when the range's end falls before the last visible index.
        if (newVisibleRange.Start + newVisibleRange.Length < _offset + _visibleItems.Count) {
            int removeCount = _offset + _visibleItems.Count - (newVisibleRange.Start + newVisibleRange.Length);
            int notUsedCurIdx = _visibleItems.Count - removeCount;
            RemoveVisibleItemRange(notUsedCurIdx, removeCount);
        }

        // inserting item to scroll up
        while (newVisibleRange.Start < _offset) {
            --_offset;

            // 유효한 Index인지 확인(폰트에 따라 쓰레기 값이 들어옴)
            if (0 <= _offset && _offset < ItemCount) {
                Transform listItem = GetListItem(_offset);
                listItem.gameObject.SetActive(true);

                _visibleItems.Insert(0, listItem);
            }
        }

        // inserting item to scroll down
        while (_offset + _visibleItems.Count < newVisibleRange.Start + newVisibleRange.Length) {
            Transform listItem = GetListItem(_offset + _visibleItems.Count);
            listItem.gameObject.SetActive(true);

            _visibleItems.Add(listItem);
        }
    }

    /// <summary>
    /// Reuses the oldest pooled item, or passes null so the data source can create one.
    /// </summary>
    private Transform GetListItem(int idx) {
        var cellSize = DataSource.GetCellSize();

        Transform item = null;

        if (_itemPool.Count > 0) {
            item = _itemPool[0];
            _itemPool.RemoveAt(0);
        }

        item = DataSource.GetListItem(idx, item);
        // Changing the parent keeps the world scale, which can alter localScale, so the scale is
        // reset below.
        item.parent = transform;

        if (Arrangement == ArrangementEnum.Horizontal) {
            item.localPosition = new Vector3(cellSize.x / 2.0f + cellSize.x * idx, cellSize.y / 2.0f, 0);
        }
        else {
            var itemCount = DataSource.GetListItemCount();
            // Vertical positions count from the bottom, so index 0 ends up as the highest cell.
            item.localPosition = new Vector3(cellSize.x / 2.0f, cellSize.y / 2.0f + cellSize.y * (itemCount - idx - 1), 0);
        }

        item.localScale = new Vector3(1f,1f,1f);

        return item;
    }

    /// <summary>
    /// start and count are clamped before the loop; pooled items are deactivated, not destroyed.
    /// </summary>
    private void RemoveVisibleItemRange(int start, int count) {
        start = Mathf.Max(0, start);
        count = Mathf.Min(count, _visibleItems.Count);
        for (int i = start; i < start + count; i++) {
            _visibleItems[i].gameObject.SetActive(false);
            _itemPool.Add(_visibleItems[i]);
        }

        _visibleItems.RemoveRange(start, count);
    }

    private Range GetVisibleIndexRange() {
        var visibleArea = GetVisibleArea();
        var cellSize = DataSource.GetCellSize();
        var itemCount = DataSource.GetListItemCount();

        if (_arrangement == ArrangementEnum.Horizontal) {
            // The left clip edge divided by cell width gives the first index; with x 500, width
            // 400 and cellSize.x 100 the result is start 3 and length 4 + 2 = 6, so indices 3..8.
            _visibleIndexRange.Start = (int)((visibleArea.x - visibleArea.z / 2.0f) / cellSize.x);
            _visibleIndexRange.Length = (int)(visibleArea.z / cellSize.x) + 2;
        }
        else {
            _visibleIndexRange.Start = (int)((visibleArea.y - visibleArea.w / 2.0f) / cellSize.y);
            _visibleIndexRange.Length = (int)(visibleArea.w / cellSize.y) + 3;
            // Flips the bottom-based index to a top-based one; with 20 items, y 500, height 400
            // and cellSize.y 100 the bottom index is 3 and the length 7, so the start is 20 - 3 -
            // 7 + 1 = 11.
            _visibleIndexRange.Start = itemCount - _visibleIndexRange.Start - _visibleIndexRange.Length + 1; // 0~ [itemCount - 1]
        }

        _visibleIndexRange.Start = Mathf.Max(0, _visibleIndexRange.Start);

        // Trims the length so the range stops at the last item.
        if (_visibleIndexRange.Start + _visibleIndexRange.Length >= itemCount)
            _visibleIndexRange.Length = itemCount - _visibleIndexRange.Start;

        return _visibleIndexRange;
    }

    private Vector4 GetVisibleArea() {
        return _listPanel.clipRange;
    }

    #endregion

}
