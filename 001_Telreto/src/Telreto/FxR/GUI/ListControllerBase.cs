/*
 * Base for scrolling lists that show a window of at most MAX_COUNT (12) pooled rows over a longer
 * data list of MAX_SIZE items. startList and endList bound the data range on show, and matcher
 * holds each row child's offset from startList. AddItemToStart and AddItemToEnd shift that window
 * by addingAmount + precount and recycle the row that falls off. UpdateList shifts the window when
 * the panel scrolls past 70% or under 30% of it, and LazySetCenter shifts it until a given data
 * index is inside, then centers on that row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Telreto.FxR.GUI
{
    public class ListControllerBase : ControllerBase
    {
        [SerializeField]
        protected UIGrid gridToUse;
        [SerializeField]
        protected ListItemAdd listItemAdd;
        [SerializeField]
        protected UICenterSystem centerSystem;
        [HideInInspector]
        public float cellSize;
        /// <summary>
        /// The visible data range is startList up to, but not including, endList; it starts as 0 to
        /// 12.
        /// </summary>
        protected int startList = 0;
        protected int endList = MAX_COUNT;
        [SerializeField]
        protected List<UISprite> shadows;
        /// <summary>
        /// Indexed by row child position, holding that row's offset from startList. Init replaces
        /// it with an empty list, and UpdateList does nothing until it holds MAX_COUNT entries.
        /// </summary>
        [SerializeField]
        protected List<int> matcher;

        public static int MAX_COUNT = 12;
        private static int CELLS_IN_PANEL = 5;

        /// <summary>
        /// These are computed once from MAX_COUNT's starting value of 12, giving 6, 3.6 and 8.4.
        /// LazySetCenter uses them as row offsets, and UpdateList uses them as multiples of
        /// cellSize.
        /// </summary>
        protected static int HALF_COUNT = MAX_COUNT / 2;
        protected static float SmallLimit = MAX_COUNT * 0.3f;
        protected static float BigLimit = MAX_COUNT * 0.7f;


        public event Action MaxSizeChanged;
        private int max_size = MAX_COUNT;

        /// <summary>
        /// The total item count, which also caps endList. Setting it shows the shadow sprites only
        /// when there is no center system and the size is 1 to 4, hides them otherwise, and then
        /// raises MaxSizeChanged.
        /// </summary>
        public int MAX_SIZE
        {
            get
            {
                return this.max_size;
            }
            set
            {
                max_size = value;
                if (shadows != null && max_size != 0 && centerSystem == null && max_size < CELLS_IN_PANEL)
                {
                    foreach (UISprite each in shadows)
                    {
                        each.gameObject.SetActive(true);
                    }
                }
                else
                {
                    foreach (UISprite each in shadows)
                    {
                        each.gameObject.SetActive(false);
                    }
                }

                if (MaxSizeChanged != null)
                    this.MaxSizeChanged();
            }
        }

        public UIGrid.Arrangement Arrange
        {
            get
            {
                return this.gridToUse.arrangement;
            }
        }

        /// <summary>
        /// Takes the grid's step along the scroll axis: the width for horizontal grids and the
        /// height otherwise.
        /// </summary>
        public void SetCellSize()
        {
            if (gridToUse != null)
            {
                //Cell사이즈에 따라 두개의 경우로 비교
                if (gridToUse.arrangement == UIGrid.Arrangement.Horizontal)
                    cellSize = gridToUse.cellWidth;
                else
                    cellSize = gridToUse.cellHeight;
            }
        }

        protected int selectedFriendIndex = -1;
        /// <summary>
        /// The number of rows moved per window step; precount is added on top of it.
        /// </summary>
        protected int addingAmount = 1;
        //처음 버튼이 눌려지는 텀이 존재합니다.
        public int precount = 0;


        /// <summary>
        /// LazySetCenter uses this to turn a data index into a position in matcher.
        /// </summary>
        public event Func<int, int> GetCount;
        protected float offset;
        public bool onMove;

        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);
            SetCellSize();
            matcher = new List<int>();
        }

        protected override void OnDestroy()
        {
        }

        protected virtual void InitList()
        {

        }

        public virtual int SortByCount(Transform a, Transform b)
        {
            throw new System.NullReferenceException();
        }

        //특정한 대상에게 정렬 Item리스트를 자동으로 이동
        public event Action SetItemInfosStart;
        public event Action SetItemInfosEnd;
        public event Action AfterList;

        /// <summary>
        /// Moves the window so the target index is inside it, then centers on it. Past endList, it
        /// steps forward (target - endList + 1) times; for example, endList 12 and target 15 gives
        /// 4 AddItemToEnd calls when addingAmount is 1. Before startList, it steps back once per
        /// index. Then a row offset under 3.6 steps back until the offset reaches 4 or startList
        /// reaches 0, and an offset over 8.4 steps forward down to 8 or until endList hits
        /// MAX_SIZE, so the target ends near the middle.
        /// </summary>
        public void LazySetCenter(int target)
        {
            int pickedIndex = target;

            if (GetCount == null)
            {
                Debug.LogError("Add GetCount Func in child class");
                return;
            }
            if ( pickedIndex >= startList && pickedIndex < endList )//만약 끝 지점이 아니라면
            {

            }
            else if (pickedIndex >= endList)
            {//누른 대상이 마지막 대상보다 더 뒤라면

                //끝지점에 누른 대상이 나올 때 까지 반복합니다.
                int tmp = endList;
                for (int i = 0; i < (pickedIndex - tmp) + 1; i += addingAmount)
                {
                    AddItemToEnd();
                }
            }
            else
            {//누른 대상이 첫지점보다 더 앞이라면
                for (int i = startList; i > pickedIndex; i -= addingAmount)
                {
                    AddItemToStart();
                }
            }
            int tmpi = -1;
            //눌려진 대상을 목록 중 몇번째에 있는 지를 계산
            tmpi = GetCount(pickedIndex);
            if (matcher[tmpi] < SmallLimit)//만약 목록과 일치하지 않다면 계산
            {
                if (startList > 0)
                {
                    for (int tmpj = matcher[tmpi]; tmpj < (int)((SmallLimit + 1)) && startList >0; ++tmpj)
                    {
                        AddItemToStart();
                    }
                }
            }
            else if( matcher[tmpi] > BigLimit )
            {
                if (endList < MAX_SIZE)
                {
                    for (int tmpj = matcher[tmpi]; tmpj > (int)(BigLimit) && endList < MAX_SIZE; --tmpj)
                    {
                        AddItemToEnd();
                    }
                }
            }

            //위치를 출력
            for (int i = 0; i < matcher.Count; i++)
            {
                // Centers on the row whose offset plus startList equals the target. While onMove
                // is set, UpdateList does nothing.
                if (matcher[i] + startList == pickedIndex)
                {
                    centerSystem.SetCenter(listItemAdd.transform.GetChild(i));
                    onMove = true;
                }
            }

        }

        public void UpdateList()
        {
            // Runs only with a full row pool and no centering move in progress.
            if (this.gridToUse != null && !onMove && matcher.Count == MAX_COUNT)
            {
                if (gridToUse.arrangement == UIGrid.Arrangement.Horizontal)
                {
                    // With cellSize 100, scrolling beyond 840 shifts the window forward and below
                    // 360 shifts it back. The panel is then moved by one step the other way,
                    // bringing its position back between the thresholds.
                    if (Math.Abs(listItemAdd.ListPanel.transform.localPosition.x) > cellSize * BigLimit
                        && endList != MAX_SIZE)
                    {
                        this.AddItemToEnd();
                        this.gridToUse.enabled = false;
                        listItemAdd.ListPanel.MoveRelative(new Vector3(cellSize * addingAmount, 0, 0));
                    }
                    else if (Math.Abs(listItemAdd.ListPanel.transform.localPosition.x) < cellSize * SmallLimit
                        && startList > 0)
                    {
                        this.AddItemToStart();
                        this.gridToUse.enabled = false;
                        listItemAdd.ListPanel.MoveRelative(new Vector3(-cellSize * addingAmount, 0, 0));
                    }
                }
                else
                {
                    if (listItemAdd.ListPanel.transform.localPosition.y > cellSize * BigLimit
                        && endList != MAX_SIZE)
                    {
                        this.AddItemToEnd();
                        this.gridToUse.enabled = false;

                        listItemAdd.ListPanel.MoveRelative(new Vector3(0, -cellSize * addingAmount, 0));
                    }
                    else if (listItemAdd.ListPanel.transform.localPosition.y < cellSize * SmallLimit
                        && startList > 0)
                    {
                        this.AddItemToStart();
                        this.gridToUse.enabled = false;

                        listItemAdd.ListPanel.MoveRelative(new Vector3(0, cellSize * addingAmount, 0));

                    }
                }
            }

        }

        /// <summary>
        /// 정렬된 List를 앞에 추가합니다. GetCount에 따라서 리스트의 적당한 부분을 보여줍니다.
        /// </summary>
        public void AddItemToStart()
        {
            // EndPoint is read before SetItemInfosStart is raised. AfterList is raised only after
            // the rows have shifted.
            int endPoint = listItemAdd.EndPoint;

            if (SetItemInfosStart != null)
                SetItemInfosStart();

            ListItemToStart(precount, endPoint);
            if (AfterList != null)
                AfterList(); 
        }

        /// <summary>
        /// Each pass clears the row whose offset equals endpoint and moves its entry to the end of
        /// matcher with offset 0, while every other row's offset goes up by one. For example,
        /// offsets 0..11 with endpoint 11 become 1..11 followed by 0. startList then drops by the
        /// step, and endList drops with it once the window spans MAX_COUNT or more.
        /// </summary>
        public void ListItemToStart(int pre, int endpoint)
        {
            for (int i = 0; i < addingAmount + pre; i++)
            {
                int tmpCount = -1;
                for (int j = 0; j < matcher.Count; j++)
                {
                    if (matcher[j] == endpoint)
                    {
                        listItemAdd.ClearAt(j);
                        tmpCount = j;
                    }
                    else
                        ++matcher[j];
                }
                if (tmpCount != -1)
                {
                    matcher.RemoveAt(tmpCount);
                    matcher.Add(0);
                }
            }

            //0이하로 내려가지 않게 하기.. 버튼이 중복으로 눌릴 떄 가끔씩 발생함.
            startList = ((0 > startList - addingAmount - pre) ? 0 : startList - addingAmount - pre);

            if (endList - startList >= MAX_COUNT)
                endList = endList - addingAmount - pre;
            else if (endList - startList > MAX_COUNT)
            {
                endList = startList + MAX_COUNT;
            }

            // The rows are re-laid out in the sorter's order after the offsets change.
            gridToUse.Reposition(gridToUse.SortBySorter);

        }
        /// <summary>
        /// 정렬된 List를 뒤에 추가합니다.
        /// </summary>
        public void AddItemToEnd()
        {
            // As in AddItemToStart, EndPoint is read before the event, and AfterList is raised
            // after the shift.
            int endPoint = listItemAdd.EndPoint;

            if (SetItemInfosEnd != null)
                SetItemInfosEnd();
            ListItemToEnd(precount, endPoint);

            if (AfterList != null)
                AfterList(); 

        }

        /// <summary>
        /// Mirrors ListItemToStart: each pass clears the row at offset 0, moves its entry to the
        /// end of matcher with offset endpoint, and lowers every other row's offset by one.
        /// startList advances by the step but is never left above endList - MAX_COUNT, and this
        /// check runs before endList moves.
        /// </summary>
        public void ListItemToEnd(int pre, int endpoint)
        {
            for (int i = 0; i < addingAmount + pre; i++)
            {
                int tmpCount = -1;
                for (int j = matcher.Count - 1; j >= 0; --j)
                {
                    if (matcher[j] == 0)
                    {
                        listItemAdd.ClearAt(j);
                        tmpCount = j;
                    }
                    else
                        --matcher[j];
                }
                if (tmpCount != -1)
                {
                    matcher.RemoveAt(tmpCount);
                    matcher.Add(endpoint);
                }
            }

            //가끔식 오류가 나서 startList가 endList - MAX_COUNT를 넘어서면 안됨..
            if ((startList > endList - MAX_COUNT) )
            {
                startList = endList - MAX_COUNT;
            }
            else
                startList = startList + addingAmount + pre;

            // endList advances by the step but stops at MAX_SIZE. For example, 12 with a step of 2
            // becomes 14, or 13 if MAX_SIZE is 13.
            endList = this.MAX_SIZE > addingAmount + endList + pre ? endList + addingAmount + pre : this.MAX_SIZE;
            gridToUse.Reposition(gridToUse.SortBySorter);

        }

        public void ShowMatcher()
        {
            string text = string.Empty;
            for (int i = 0; i < matcher.Count; ++i)
            {
                text += i + " ";
            }
            text += "\n";
            for (int i = 0; i < matcher.Count; ++i)
            {
                text += matcher[i] + " ";

            }
        }
    }
}
