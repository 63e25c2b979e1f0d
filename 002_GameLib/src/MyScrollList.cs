/*
 * Shows a long list in a ScrollRect whose content has a GridLayoutGroup while keeping only
 * loopcount item objects, which are moved and refilled as the content scrolls. StartUpdataDragInfo
 * stores the data count and the UpItem fill callback, sizes the content and starts the
 * InitItemGameObjectList coroutine. That coroutine fills each pool slot through SetItem, which
 * places the item with SetItemPosition and fills it through UpItem. While InInit is set OnUpdate
 * does nothing. Afterwards OnUpdate reads the content offset each frame and moves whole lines of
 * the pool from one end to the other. Each placed item is named with its data index d and sits in
 * slot d % loopcount, and the Grid stays disabled while items are placed by hand.
 */
using HonorCore;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameLib
{
    public class MyScrollList : AorUIComponent
    {
        /// <summary>
        /// Paces creation and refresh: Single yields a frame after each item, Line yields after the
        /// last item of each line, and All, listed only in RefreshItem, never yields.
        /// </summary>
        private ScrollItemLoadType itemLoadType = ScrollItemLoadType.Line;
        public ScrollItemLoadType ItemLoadType
        {
            get
            {
                return itemLoadType;
            }
            set
            {
                itemLoadType = value;
            }
        }

        /// <summary>
        /// Extra lines the pool holds beyond those that fit in the viewport; loopcount adds it, and
        /// several places subtract wcount * ShowOffect to get back the number of items that fit on
        /// screen.
        /// </summary>
        private int ShowOffect = 3;

        /// <summary>
        /// Data index of the first pooled line. It starts as GetJumpTrueIndex's result and OnUpdate
        /// moves it by wcount, so it stays a multiple of wcount.
        /// </summary>
        [SerializeField]
        private int index;

        public int NowIndex
        {
            get { return index; }
        }

        /// <summary>
        /// Converts the content offset into a line number. Vertical uses anchoredPosition.y and
        /// horizontal negates x, since content moves left. E.g., y 250 with high 111 gives 2, a
        /// line count rather than a data index.
        /// </summary>
        public int NowShowIndex()
        {
            float show = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float itemLen = View.horizontal ? weight : high;
            return (int)(show / itemLen);
        }

        public int DataCount { get; private set; }

        public System.Action<int, GameObject> CustomDrawListItem;

        public bool ItemSortIsInverse = false;

        public GameObject itemPref;

        public GameObject ItemPref
        {
            get
            {
                // Falls back to the first child of this object when no prefab was assigned; it is
                // used only when no prefPath is given.
                if (itemPref == null)
                {
                    itemPref = transform.GetChild(0).gameObject;
                }
                return itemPref;
            }
        }

        private ScrollRect view;

        public ScrollRect View
        {
            get
            {
                if (view == null)
                {
                    view = GetComponent<ScrollRect>();
                }
                return view;
            }
        }

        public float scaleOffset;

        private GridLayoutGroup grid;

        public GridLayoutGroup Grid
        {
            get
            {
                if (grid == null)
                {
                    // Searches inactive children too and takes the first GridLayoutGroup found. If
                    // none exists, grid stays null, a warning is logged and the search repeats on
                    // each access.
                    GridLayoutGroup[] grids = View.transform.GetComponentsInChildren<GridLayoutGroup>(true);
                    if (grids.Length != 0)
                    {
                        grid = grids[0];
                    }
                    else
                    {
                        Log.Warning("此处有多个包含GridLayoutGroup子节点,仅使用第一个");
                    }
                }
                return grid;
            }
        }

        private float high
        {
            get
            {
                // Line stride on the vertical axis: cell height plus spacing, truncated, plus one.
                // E.g., cellSize.y 100.4 and spacing.y 10 give (int)110.4 + 1 = 111. The extra
                // unit makes every content length and position computed from it slightly larger
                // than the raw grid.
                return (int)(Grid.cellSize.y + Grid.spacing.y) + 1;
            }
        }

        private RectTransform trans
        {
            get
            {
                return GetComponent<RectTransform>();
            }
        }

        private float weight
        {
            get
            {
                // Same stride on the horizontal axis, built from cellSize.x and spacing.x.
                return (int)(Grid.cellSize.x + Grid.spacing.x) + 1 ;
            }
        }

        public int loopcount
        {
            get
            {
                // Pool size: lines that fit in the viewport, plus ShowOffect, times items per
                // line. E.g., height 500, high 111 and wcount 2 give (4 + 3) * 2 = 14. With
                // neither scroll direction enabled the fitting count is 0, which leaves 3 *
                // wcount.
                int count = 0;
                if (View.horizontal)
                {
                    count = (int)(trans.rect.width / weight);
                }
                else if (View.vertical)
                {
                    count = (int)(trans.rect.height / high);
                }
                return (count + ShowOffect) * wcount;
            }
        }

        public int maxShowCount
        {
            get
            {
                // Unlike loopcount, this counts only whole lines that fit, without the extra lines
                // and without multiplying by wcount.
                int count = 0;
                if (View.horizontal)
                {
                    count = (int)(trans.rect.width / weight);
                }
                else if (View.vertical)
                {
                    count = (int)(trans.rect.height / high);
                }
                return count;
            }
        }

        public int wcount
        {
            // Taken as the number of items side by side across the scroll direction; all line
            // arithmetic divides data indices by it, so it must be at least 1.
            get { return Grid.constraintCount; }
        }

        /// <summary>
        /// Pool slots indexed by data index % loopcount; a slot stays null while its asynchronous
        /// load is pending.
        /// </summary>
        public List<GameObject> Items;

        /// <summary>
        /// Fills one item for a data index; SetItemPosAction, when set, runs after every placement.
        /// </summary>
        private Action<Transform, int> UpItem;

        private Action<Transform, int> SetItemPosAction;

        public System.Action InitItemFinish;

        public System.Action FirstInitItemFinish;

        public bool alwaysEnableScroll;

        /// <summary>
        /// True from the start of InitItemGameObjectList until its last step. OnUpdate skips while
        /// it is set, and OnEnable restarts the coroutine if it is still set.
        /// </summary>
        private bool InInit = false;

        private bool isSetPos = false;

        public bool IsInitNotDrag = false;

        /// <summary>
        /// 第一次初始化时总共需要加载的item数量
        /// </summary>
        private int m_targetCount;

        /// <summary>
        /// 以完成的item数量
        /// </summary>
        private int m_currentCount = 0;

        /// <summary>
        /// When null or empty, items are cloned from ItemPref at once; otherwise they load
        /// asynchronously through ResourceTool.CreatObj.
        /// </summary>
        private string prefPath = null;

        private int jumpIndex = 0;

        /// <summary>
        /// Direction in which content moves to reveal later lines: left for horizontal, up for
        /// vertical, zero when neither is enabled.
        /// </summary>
        private Vector3 move
        {
            get
            {
                Vector3 vec = Vector3.zero;
                if (View.horizontal)
                {
                    vec = Vector3.left;
                }
                else if (View.vertical)
                {
                    vec = Vector3.up;
                }
                return vec;
            }
        }

        /// <summary>
        /// Direction in which successive items of one line are laid out: down when scrolling
        /// horizontally, right when scrolling vertically.
        /// </summary>
        private Vector3 cellmove
        {
            get
            {
                Vector3 vec = Vector3.zero;
                if (View.horizontal)
                {
                    vec = Vector3.down;
                }
                else if (View.vertical)
                {
                    vec = Vector3.right;
                }
                return vec;
            }
        }

        /// <summary>
        /// realTime is the last MoveAnim timestamp in milliseconds and dTime the gap since the
        /// previous frame; both return to 0 whenever no move is running.
        /// </summary>
        private long realTime;

        private long dTime;

        /// <summary>
        /// Remaining distance and seconds of the eased move queued by ResetItemListShow.
        /// </summary>
        private float moveDis;

        private float moveTime;

        /// <summary>
        /// Fraction of the first visible line already scrolled past, updated on each OnUpdate.
        /// </summary>
        public float FirstItemShowRatio;

        private bool isUp;

        private bool isDown;

        public void DelayStartUpdataDragInfo(int datacount, Action<Transform, int> up, string _prefPath = null, int _jumpIndex = 0, CallBack _AfterSetContentSize = null)
        {
            // Hands the same arguments to StartUpdataDragInfo through GameUtils.DelayFrameExcute
            // with 1. setPos and _isSetPos take their defaults, so no position hook is set and the
            // content is moved to the jump index.
            GameUtils.DelayFrameExcute(1, new CallBack(delegate ()
            {
                StartUpdataDragInfo(datacount, up, _prefPath, _jumpIndex, _AfterSetContentSize);
            }));
        }
        /// <summary>
        /// Replaces the grid used for all layout math; returns false and keeps the current grid
        /// when the transform has no GridLayoutGroup.
        /// </summary>
        public bool SetGrid(Transform _tran)
        {
            if (_tran.gameObject.GetComponent<GridLayoutGroup>() == null)
            {
                return false;
            }
            grid = _tran.gameObject.GetComponent<GridLayoutGroup>();
            return true;
        }
        public void StartUpdataDragInfo(int datacount, Action<Transform, int> up, string _prefPath = null, int _jumpIndex = 0, CallBack _AfterSetContentSize = null, Action<Transform, int> setPos = null, bool _isSetPos = true)
        {
            // Unity cannot start coroutines on an inactive object, so nothing is stored while the
            // list is hidden.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // All loopcount pool slots are built on the first pass, including hidden ones, so
            // FirstInitItemFinish fires once that many asynchronously loaded items have arrived.
            m_targetCount = loopcount;
            m_currentCount = 0;
            Grid.enabled = false;
            DataCount = datacount;
            prefPath = _prefPath;
            isSetPos = _isSetPos;
            jumpIndex = _jumpIndex;
            UpItem = up;
            SetItemPosAction = setPos;
            // Zeroed so leftover inertia does not move the content during the rebuild;
            // InitItemGameObjectList restores 0.135, the ScrollRect default.
            View.decelerationRate = 0;
            if (!alwaysEnableScroll && !IsInitNotDrag)
            {
                // loopcount - wcount * ShowOffect is the number of items that fit in the viewport,
                // and scrolling is enabled only when the data exceeds it. E.g., with 8 fitting
                // items, 8 entries leave it off and 9 turn it on.
                View.enabled = datacount > loopcount - wcount * ShowOffect;
            }
            setPanelSize(_AfterSetContentSize);

            if (Items != null)
            {
                // Hides pool items beyond the new data count before the rebuild runs, so stale
                // items are not shown during its first frame.
                int count = Mathf.Min(loopcount, DataCount);
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i] != null)
                    {
                        Items[i].SetActive(i < count);
                    }
                }
            }

            // Both coroutines were started by name, so stopping them by name ends a running
            // refresh or rebuild before the new rebuild begins.
            StopCoroutine("RefreshItem");
            StopCoroutine("InitItemGameObjectList");
            StartCoroutine("InitItemGameObjectList");
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Deactivating the GameObject stops its coroutines but leaves InInit true, so an
            // interrupted rebuild starts again here.
            if (InInit)
            {
                StopCoroutine("InitItemGameObjectList");
                StartCoroutine("InitItemGameObjectList");
            }
        }

        private IEnumerator InitItemGameObjectList()
        {
            InInit = true;
            // The rest of the rebuild runs on the next frame.
            yield return null;
            if (IsInitNotDrag)
            {
                View.enabled = false;
            }

            if (Items == null)
            {
                Items = new List<GameObject>();
            }
            Items = GameUtils.SetListSize(Items, loopcount);
            int _Index = GetJumpTrueIndex(jumpIndex);
            // offest shifts the filled window so it never runs past the end of the data. With
            // DataCount 20, loopcount 14 and _Index 10, 20 - 10 < 14, so offest is 4 and the loop
            // fills data 6..19. With DataCount below loopcount, offest equals _Index and the loop
            // fills 0..loopcount-1, hiding the extras.
            int offest = 0;
            if (DataCount < loopcount)
            {
                offest = _Index;
            }
            else if ((DataCount - _Index) < loopcount)
            {
                offest = loopcount - (DataCount - _Index);
            }
            if (isSetPos)
            {
                // showMax is the first data index of the final screen. Jumping to or past it snaps
                // to the end (vertical 0, horizontal 1). Otherwise the content moves by whole
                // lines: _Index 6, wcount 2 and high 111 give y = 3 * 111 = 333.
                int showMax = DataCount - (loopcount - ShowOffect * wcount);
                if (showMax > 0 && jumpIndex >= showMax)
                {
                    if (View.vertical)
                    {
                        View.verticalNormalizedPosition = 0;
                    }
                    if (View.horizontal)
                    {
                        View.horizontalNormalizedPosition = 1;
                    }
                }
                else
                {
                    float itemLen = View.horizontal ? weight : high;
                    Grid.GetComponent<RectTransform>().anchoredPosition = _Index / wcount * itemLen * move;
                }
            }
            for (int i = 0; i < loopcount; i++)
            {
                int tampIndex = _Index + i - offest;
                // Each data index maps to a fixed slot, so OnUpdate can find the slot to recycle
                // from the data index alone.
                int poolIndex = tampIndex % loopcount;
                SetItem(tampIndex, poolIndex, prefPath);

                // In the asynchronous path the slot is still empty here, and the load callback
                // sorts the item when it arrives.
                if (Items[poolIndex] != null)
                {
                    SortItemSiblingIndex(tampIndex);
                }

                switch (ItemLoadType)
                {
                    case ScrollItemLoadType.Single:
                        yield return null;
                        break;
                    case ScrollItemLoadType.Line:
                        // A remainder of wcount - 1 marks the last item of a line. Excluding
                        // tampIndex 0 only matters when wcount is 1.
                        if (tampIndex != 0 && (tampIndex % wcount) == (wcount - 1))
                        {
                            yield return null;
                        }
                        break;
                }
            }
            if (IsInitNotDrag)
            {
                View.enabled = DataCount > loopcount - wcount * ShowOffect;
            }
            // One frame later, inertia is restored, index takes the aligned start and
            // InitItemFinish fires. Asynchronous loads may still be pending then;
            // FirstInitItemFinish tracks those.
            yield return null;
            View.decelerationRate = 0.135f;
            index = _Index;
            if (InitItemFinish != null)
            {
                InitItemFinish();
            }
            InInit = false;
        }

        /// <summary>
        /// tampIndex is the data index and poolIndex is its pool slot. Every item's name is set to
        /// its data index, and RefreshItem and UpdateItemSort read that name back.
        /// </summary>
        private void SetItem(int tampIndex, int poolIndex, string prefPath)
        {
            // Only empty slots get a new object; a filled slot is renamed and refilled in place by
            // the last branch.
            if (Items[tampIndex % loopcount] == null)
            {
                //CreatObj
                if (!String.IsNullOrEmpty(prefPath))
                {
                    ResourceTool.CreatObj(prefPath, delegate (GameObject go)
                    {
                        // Unity's overloaded == makes this true if the list was destroyed before
                        // the load finished. The loaded object is then destroyed and the callback
                        // throws.
                        if (this == null || this.gameObject == null)
                        {
                            Destroy(go);
                            throw new Exception("Item预制件加载错误");
                        }
                        //向ScrollView中添加加载的Item
                        go.SetActive(true);

                        go.transform.SetParent(Grid.transform, false);
                        go.transform.localScale = Vector3.one;
                        // Anchors the item to the grid's top-left corner, which is the origin
                        // SetItemPosition's coordinates assume, and sizes it to one cell.
                        go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                        go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                        go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
                        Items[poolIndex] = go;

                        go.name = tampIndex.ToString();
                        go.SetActive(tampIndex < DataCount);

                        if (tampIndex < DataCount)
                        {
                            //更新Item信息
                            UpItem(Items[poolIndex].transform, tampIndex);
                        }
                        //setModelPos
                        SetItemPosition(Items[poolIndex].transform, tampIndex);
                        SortItemSiblingIndex(tampIndex);

                        // Only this asynchronous path counts toward m_targetCount, so
                        // FirstInitItemFinish fires only when items are loaded by path.
                        m_currentCount++;
                        if (m_currentCount == m_targetCount && FirstInitItemFinish != null)
                        {
                            FirstInitItemFinish();
                        }
                    });
                }
                else
                {
                    GameObject go = UIUtils.AddChild(ItemPref);
                    go.SetActive(true);
                    //向ScrollView中添加加载的Item
                    go.transform.SetParent(Grid.transform, false);
                    go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                    go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                    go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
                    // Appends when the list is shorter than the slot index and otherwise fills the
                    // slot. Sibling sorting for this path is done by the init loop right after
                    // SetItem returns.
                    if (poolIndex + 1 > Items.Count)
                    {
                        Items.Add(go);
                    }
                    else
                    {
                        Items[poolIndex] = go;
                    }
                    go.name = tampIndex.ToString();
                    go.SetActive(tampIndex < DataCount);
                    if (tampIndex < DataCount)
                    {
                        //更新Item信息
                        UpItem(Items[poolIndex].transform, tampIndex);
                    }
                    //setModelPos
                    SetItemPosition(Items[poolIndex].transform, tampIndex);
                }
            }
            else
            {
                Items[poolIndex].SetActive(true);
                Items[poolIndex].name = tampIndex.ToString();
                // Items beyond the data count stay pooled but hidden and are not filled.
                Items[poolIndex].SetActive(tampIndex < DataCount);
                if (tampIndex < DataCount)
                {
                    //更新Item信息
                    UpItem(Items[poolIndex].transform, tampIndex);
                }
                //setModelPos
                SetItemPosition(Items[poolIndex].transform, tampIndex);
            }
        }

        private void setPanelSize(CallBack _AfterSetContentSize = null)
        {
            Vector2 size = Vector2.zero;
            // Across the scroll axis the size is stride * wcount minus one spacing; along it,
            // stride * line count minus one spacing. Vertical example: weight 201, wcount 2 and
            // spacing 10 give x 392; DataCount 5 and high 111 give 3 lines, so y is 323. For
            // horizontal the strides are picked swapped and the components are swapped back below.
            size.x = (View.horizontal ? high : weight) * wcount - (View.horizontal ? Grid.spacing.y : Grid.spacing.x);
            size.y = (View.horizontal ? weight : high) * (int)Math.Ceiling((float)DataCount / (float)wcount) - (View.horizontal ? Grid.spacing.x : Grid.spacing.y);
            if (View.horizontal)
            {
                float ftem = size.x;
                size.x = size.y;
                size.y = ftem;
            }
            Grid.GetComponent<RectTransform>().sizeDelta = size;
            if (_AfterSetContentSize != null)
            {
                _AfterSetContentSize();
                _AfterSetContentSize = null;
            }
        }

        private void MoveAnim()
        {
            // Eases the content toward moveDis over moveTime seconds using wall-clock
            // milliseconds. The first frame only records realTime because dTime is still 0. Later
            // frames move by the fraction dTime over the remaining time: moveDis 100, moveTime 0.5
            // and dTime 20 give t 0.04, moving 4 units and leaving 96 units over 0.48 s.
            // Vector3.Lerp clamps t to 1, so the final frame lands on the end point.
            if (moveDis == 0 || moveTime < 0)
            {
                dTime = 0;
                realTime = 0;
                return;
            }
            if (realTime > 0)
            {
                dTime = TimeKit.CurrentTimeMillis() - realTime;
            }
            realTime = TimeKit.CurrentTimeMillis();
            if (dTime == 0)
            {
                return;
            }
            float nowShow = View.horizontal ? -Grid.transform.localPosition.x : Grid.transform.localPosition.y;
            Vector3 endPos = Grid.transform.localPosition + moveDis * (View.horizontal ? Vector3.right : Vector3.up);
            Vector3 nextPos = Vector3.Lerp(Grid.transform.localPosition, endPos, (dTime / (moveTime * 1000f)));
            // A step that would reach zero or below on the scroll axis cancels the rest of the
            // move instead of being applied.
            if ((View.horizontal && nextPos.x <= 0) || (View.vertical && nextPos.y <= 0))
            {
                moveDis = 0;
                moveTime = 0;
                return;
            }
            Grid.transform.localPosition = nextPos;
            moveDis = View.horizontal ? endPos.x - Grid.transform.localPosition.x : endPos.y - Grid.transform.localPosition.y;
            moveTime -= dTime / 1000f;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Skips while the pool is being rebuilt or has never been built.
            if (InInit || Items == null || Items.Count <= 0)
            {
                return;
            }
            MoveAnim();
            UpdateCirclePos();
            float show = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float itemLen = View.horizontal ? weight : high;
            int showIndex = (int)(show / itemLen);
            // E.g., show 250 and itemLen 111 give showIndex 2 and a ratio of 28 / 111 ≈ 0.25. A
            // negative show, from pulling past the start, changes nothing.
            FirstItemShowRatio = (show % itemLen) / itemLen;
            if (showIndex == index || showIndex < 0)
            {
                return;
            }
            // The grid stays disabled while items are placed by SetItemPosition.
            Grid.enabled = false;
            //ChangeIndex
            do
            {
                //UpdateScrollView
                isUp = (show > ((index / wcount + 1) * itemLen) && index + loopcount < DataCount);
                if (isUp)
                {
                    for (int i = 0; i < wcount && i < Items.Count; i++)
                    {
                        int dataIndex = index + i + loopcount;
                        int poolIndex = dataIndex % loopcount;

                        // A slot can still be empty while its load is pending. Returning leaves
                        // index unchanged, so the same line is tried again next frame.
                        if (Items == null || Items.Count <= poolIndex || Items[poolIndex] == null)
                        {
                            return;
                        }

                        //upgridItem
                        SetItemPosition(Items[poolIndex].transform, dataIndex);

                        Items[poolIndex].name = dataIndex.ToString();
                        Items[poolIndex].SetActive(dataIndex < DataCount);

                        SortItemSiblingIndex(dataIndex);

                        if (dataIndex < DataCount)
                        {
                            UpItem(Items[poolIndex].transform, dataIndex);
                        }
                    }

                    index += wcount;
                }

                // The mirror case: the content sits before the first pooled line and earlier data
                // exists. The slots of index - wcount + i belong to the last line, so that line
                // moves to the front. E.g., index 2: data 0 and 1 replace 14 and 15 in slots 0 and
                // 1, and index returns to 0.
                isDown = (show < (index / wcount * itemLen) && index > 0);
                if (isDown)
                {
                    for (int i = 0; i < wcount && i < Items.Count; i++)
                    {
                        int dataIndex = index + i - wcount;
                        int poolIndex = dataIndex % loopcount;

                        if (Items == null || Items.Count <= poolIndex || Items[poolIndex] == null)
                        {
                            return;
                        }

                        //upgridItem
                        SetItemPosition(Items[poolIndex].transform, dataIndex);

                        Items[poolIndex].name = dataIndex.ToString();
                        Items[poolIndex].SetActive(dataIndex < DataCount);

                        SortItemSiblingIndex(dataIndex);
                        if (dataIndex < DataCount)
                        {
                            UpItem(Items[poolIndex].transform, dataIndex);
                        }
                    }

                    index -= wcount;
                }
            } while (showIndex != index && (isUp || isDown));
        }

        /// <summary>
        /// 返回值小于0代表在后方,大于0代表在前方,出于0代表极点
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public int IsInShowItem(int i)
        {
            // Example with index 10, loopcount 14 and wcount 2, where 8 items fit on screen: i 9
            // returns 1, i 18 returns 0, and i 19 returns -1 because 19 > 10 + 8.
            if (index > i)
            {
                return 1;
            }
            else if (i > index + loopcount - ShowOffect * wcount/*预留一行做跳转*/)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// 刷新ItemList显示
        /// </summary>
        /// <param name="jumpIndex">要设置的Item序号</param>
        public void ResetItemListShow(int jumpIndex = 0, float amendment = 0, float offectTime = 0)
        {
            // Rebuilds the pool around a new jump index, reusing the data count, callbacks and
            // prefPath of the last StartUpdataDragInfo call. A nonzero offectTime also queues a
            // MoveAnim of amendment units over that many seconds.
            Grid.enabled = false;
            this.jumpIndex = jumpIndex;
            StopCoroutine("InitItemGameObjectList");
            StartCoroutine("InitItemGameObjectList");
            if (offectTime == 0)
            {
                return;
            }
            moveDis = amendment;
            moveTime = offectTime;
        }

        public int GetJumpTrueIndex(int ind)
        {
            //移动到对应序号
            if (ind < 0)
            {
                // Negatives become 0, the value is rounded down to a line start, and then it steps
                // back line by line until the items that fit on screen end at or before DataCount,
                // but never below 0. E.g., wcount 2, 8 fitting items, DataCount 20 and ind 17 give
                // 16, then 14, then 12, since 12 + 8 = 20 is not over 20.
                ind = 0;
            }
            int _targetIndex = ind;
            if (_targetIndex % wcount > 0)
            {
                _targetIndex -= _targetIndex % wcount;
            }

            //画面居低
            while (_targetIndex + loopcount - wcount * ShowOffect /*预留一行做跳转*/ > DataCount)
            {
                _targetIndex -= wcount;
            }
            while (_targetIndex < 0)
            {
                _targetIndex += wcount;
            }
            return _targetIndex;
        }

        /// <summary>
        /// 设置GridItem预制件位置
        /// </summary>
        /// <param name="tran">GridItem预制件Transform</param>
        /// <param name="value">下标</param>
        public void SetItemPosition(Transform tran, int value)
        {
            float spacingLen = (View.horizontal ? Grid.spacing.x : Grid.spacing.y);
            float spacingHigh = (View.horizontal ? Grid.spacing.y : Grid.spacing.x);
            //竖直往下加  横向往左加
            Vector3 pos = (value / wcount * (View.horizontal ? weight : high) - spacingLen) * move;
            pos.x -= weight / 2f;
            //横向往下加  竖直往右加
            Vector3 coll = (value % wcount * (View.horizontal ? high : weight) - spacingHigh) * cellmove;
            coll.y -= high / 2f;
            pos.x -= spacingLen / 2f;
            coll.y -= spacingHigh / 2f;
            //更新Scrollview的Transform
            tran.localPosition = -pos + coll;
            // The hook runs after the default position is set, so it can override that position.
            if (SetItemPosAction != null)
            {
                SetItemPosAction(tran, value);
            }
        }

        /// <summary>
        /// Acts only when ItemSortIsInverse is set, and the slot must already hold an object.
        /// Sibling index loopcount - (data index - NowIndex) gives later items lower draw order:
        /// with loopcount 14 and NowIndex 10, item 12 gets 12 and item 13 gets 11, so earlier items
        /// draw on top.
        /// </summary>
        public void SortItemSiblingIndex(int nowItemIdex)
        {
            int poolIndex = nowItemIdex % loopcount;
            if (!ItemSortIsInverse)
            {
                return;
            }
            GameObject go = Items[poolIndex];
            int sort = loopcount - (nowItemIdex - NowIndex);
            go.transform.SetSiblingIndex(sort);
        }
        public void RefreshAllShowItem(int _dataCount)
        {
            // Changes the count, resizes the content and re-evaluates scrolling. When the data no
            // longer fills the pool, the content jumps to normalized position 1 on each enabled
            // axis. Pool items keep their data indices and are only refilled or hidden.
            DataCount = _dataCount;
            setPanelSize(null);
            if (!alwaysEnableScroll)
            {
                View.enabled = DataCount > loopcount - wcount * ShowOffect;
            }
            if (DataCount < loopcount)
            {
                if (View.vertical)
                {
                    View.verticalNormalizedPosition = 1;
                }
                if (View.horizontal)
                {
                    View.horizontalNormalizedPosition = 1;
                }
            }
            RefreshAllShowItem();
        }
        public void RefreshAllShowItem()
        {
            StartCoroutine("RefreshItem");
        }
        /// <summary>
        /// 遍历列表 update更新item显示
        /// </summary>
        private IEnumerator RefreshItem()
        {
            if (Items == null)
            {
                yield break;
            }
            setPanelSize(null);
            // Reads each item's data index back from its name, so items keep their positions.
            // Items past DataCount are hidden and the rest are refilled through UpItem. Line
            // pacing here counts the pool position i, not the data index.
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == null)
                {
                    continue;
                }
                int _trueIndexlin = StringUtils.Str2Int(Items[i].name);
                Items[i].SetActive(_trueIndexlin < DataCount);
                if (_trueIndexlin < DataCount)
                {
                    UpItem(Items[i].transform, _trueIndexlin);
                }
                switch (ItemLoadType)
                {
                    case ScrollItemLoadType.All:
                        break;
                    case ScrollItemLoadType.Single:
                        yield return null;
                        break;
                    case ScrollItemLoadType.Line:
                        if (i != 0 && (i % wcount) == (wcount - 1))
                        {
                            yield return null;
                        }
                        break;
                }
            }
        }

        private void UpdateItemSort()
        {
            // Walks items in ascending data index. Those before centerObjIndex are moved to the
            // end, so the one just before it draws topmost. The rest are moved to the front, so
            // higher indices draw lowest. centerObj, when set, is drawn last of all. Every slot
            // must hold an object whose name parses as an integer.
            List<GameObject> new_Items = Items.OrderBy(v => Convert.ToInt32(v.gameObject.name)).ToList();

            for (int i = 0; i < new_Items.Count; i++)
            {
                int item_index = Convert.ToInt32(new_Items[i].gameObject.name);
                SortItemSiblingIndex(new_Items[i].transform, item_index);
            }
            if (centerObj != null)
            {
                centerObj.transform.SetAsLastSibling();
            }
        }

        public void SortItemSiblingIndex(Transform tran,int nowItemIdex)
        {
            if(nowItemIdex < centerObjIndex)
            {
                tran.SetAsLastSibling();
            }
            else
            {
                tran.SetAsFirstSibling();
            }
        }

        public void SetDataCount(int count)
        {
            // Updates only the count and the content size; pooled items are not refilled or hidden
            // until a refresh or rebuild.
            DataCount = count;
            setPanelSize(null);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopCoroutine(InitItemGameObjectList());
        }

        private GameObject centerObj;
        /// <summary>
        /// centerObjIndex splits the ordering done by UpdateItemSort, and centerObj is raised above
        /// all items there.
        /// </summary>
        private int centerObjIndex;
        private Vector3 centerVec;

        /// <summary>
        /// 当前显示中心的浮点序号
        /// </summary>
        /// <returns></returns>
        public float NowShowCenterFloatIndex()
        {
            // Returns the scroll offset in lines, including the fraction, clamped to 0..DataCount
            // + 1. E.g., y 250 with high 111 gives about 2.25.
            float show = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float itemLen = View.horizontal ? weight : high;
            return Mathf.Clamp(show / itemLen, 0f, DataCount + 1);
        }

        private void UpdateCirclePos()
        {
        }
    }
}
