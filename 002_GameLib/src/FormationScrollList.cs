/*
 * Runs a recycling scroll list: a fixed pool of item objects is rebound to data indices as the
 * content scrolls, instead of creating one object per data entry. StartUpdataDragInfo stores the
 * data count, the binding callback and an optional prefab path, sizes the content, and restarts
 * the InitItemGameObjectList coroutine. That coroutine fills or reuses the pool, positions the
 * content at the jump index and ends by calling OnUpdate. OnUpdate repositions every item,
 * compares the scroll offset with the tracked top index and rebinds the slots that wrap from one
 * end to the other. Each item's GameObject name holds its data index as text, and RefreshItem and
 * UpdateCirclePos parse it back.
 */
using HonorFore.GUI.AorUI.Core;
using HonorFore.Asset;
using HonorCore;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

namespace GameLib
{
    /// <summary>
    /// The GridLayoutGroup is kept disabled. It only supplies cellSize, spacing and
    /// constraintCount, and its RectTransform serves as the scrolled content whose anchoredPosition
    /// drives the index math.
    /// </summary>
    class FormationScrollList : AorUIComponent
    {
        /// <summary>
        /// Picks how the first build of the pool spreads item creation across frames (see the
        /// switch in InitItemGameObjectList).
        /// </summary>
        private ScrollItemLoadType itemLoadType = ScrollItemLoadType.All;


        public ScrollItemLoadType ItemLoadType
        {
            get { return itemLoadType; }
            set { itemLoadType = value; }
        }

        private ScrollRect view;
        /// <summary>
        /// Used only in horizontal mode: an item outside the visible index range is lowered by this
        /// amount per cell of distance from the nearer visible edge.
        /// </summary>
        public float offsetY;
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

        private GridLayoutGroup grid;

        /// <summary>
        /// Lazily takes the first GridLayoutGroup among the ScrollRect's descendants, inactive ones
        /// included. SetGrid can replace it.
        /// </summary>
        public GridLayoutGroup Grid
        {
            get
            {
                if (grid == null)
                {
                    GridLayoutGroup[] tmp = View.transform.GetComponentsInChildren<GridLayoutGroup>(true);
                    if (tmp.Length > 0)
                    {
                        grid = tmp[0];
                    }
                    else
                    {
                        Log.Warning("此处有多个包含GridLayoutGroup子节点,仅使用第一个");
                    } 
                }
                return grid;
            }
        }
        /// <summary>
        /// Added to the number of cells that fit in the viewport to give the pool size. It is
        /// subtracted again wherever only the visible count matters.
        /// </summary>
        private int ShowOffect = 3;

        /// <summary>
        /// Row pitch, cell height plus vertical spacing, truncated to a whole number. For example,
        /// cellSize.y 100.6 and spacing.y 10 give 110.
        /// </summary>
        private float high { get { return (int)(Grid.cellSize.y + Grid.spacing.y); } }

        /// <summary>
        /// Calls GetComponent on every access, not cached.
        /// </summary>
        private RectTransform trans { get { return GetComponent<RectTransform>(); } }

        /// <summary>
        /// Column pitch, cell width plus horizontal spacing, truncated the same way as high.
        /// </summary>
        private float weight { get { return (int)(Grid.cellSize.x + Grid.spacing.x); } }

        public GameObject itemPref;
        /// <summary>
        /// When no template is assigned, the first child of this transform is used as the template.
        /// </summary>
        public GameObject ItemPref
        {
            get 
            {
                if (itemPref == null)
                {
                    itemPref = transform.GetChild(0).gameObject;
                }
                return itemPref; 
            }
        }
        
        /// <summary>
        /// Pool size, recomputed from the current rect on every access. Vertical example: height
        /// 500 and pitch 110 give (int)4.54 = 4 visible cells, plus 3, for 7 pooled items. With
        /// neither scroll direction enabled it is just 3.
        /// </summary>
        public int loopcount
        {
            get
            {
                int i = 0;
                if (View.horizontal)
                    i = (int)(trans.rect.width / weight);
                else if (View.vertical)
                    i = (int)(trans.rect.height / high);
                return i + ShowOffect;
            }
        }

        /// <summary>
        /// Same fit count as loopcount but without the extra cells, so 4 in the example above.
        /// </summary>
        public int showCount
        {
            get
            {
                int i = 0;
                if (View.horizontal)
                    i = (int)(trans.rect.width / weight);
                else if (View.vertical)
                    i = (int)(trans.rect.height / high);
                return i;
            }

        }

        /// <summary>
        /// Direction the content moves as the index grows: left for horizontal lists, up for
        /// vertical ones. Used both to place the content and to lay out items.
        /// </summary>
        private Vector3 move
        {
            get
            {
                Vector3 v = Vector3.zero;
                if (View.horizontal)
                    v = Vector3.left;
                else if (View.vertical)
                    v = Vector3.up;
                return v;
            }
        }

        /// <summary>
        /// Returns false and leaves the current grid unchanged when the transform has no
        /// GridLayoutGroup.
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

        /// <summary>
        /// Pool of item objects indexed by slot. Data index d is shown in slot d % loopcount.
        /// </summary>
        public List<GameObject> Items;

        /// <summary>
        /// Parallel to Items: each slot holds the CanvasGroup of the item in that slot, added when
        /// missing.
        /// </summary>
        public List<CanvasGroup> CanvasList;

        /// <summary>
        /// Cross-axis direction used by GetItemPosition: down for horizontal lists, right for
        /// vertical ones.
        /// </summary>
        private Vector3 cellmove
        {
            get
            {
                Vector3 v = Vector3.zero;
                if (View.horizontal)
                    v = Vector3.down;
                else if (View.vertical)
                    v = Vector3.right;
                return v;
            }
        }

        public int DataCount { get; private set; }

        /// <summary>
        /// The target is min(data count, pool size). The counter is raised only by items loaded
        /// from a prefab path, and FirstInitItemFinish fires when the two become equal.
        /// </summary>
        int m_targetCount;
        int m_currentCount;

        string prefPath = null;
        int jumpIndex = 0;

        /// <summary>
        /// Data index of the top cell the pool is currently aligned with. OnUpdate steps it one
        /// cell at a time toward NowShowTopIndex.
        /// </summary>
        int index;
        /// <summary>
        /// Binding callback that receives an item's transform and its data index. It is only called
        /// for indices below DataCount.
        /// </summary>
        Action<Transform, int> UpItem;

        /// <summary>
        /// 为true时不根据数据数量禁用ScrollRect
        /// </summary>
        public bool alwaysEnableScroll;

        public int NowIndex
        {
            get { return index; }
        }

        /// <summary>
        /// Scroll offset along the list axis divided by the pitch, truncated and clamped to [0,
        /// DataCount-1]. Horizontal offsets are negated because the content moves left. For
        /// example, anchoredPosition.y 250 with pitch 110 gives index 2.
        /// </summary>
        public int NowShowTopIndex()
        {
            var tmp = View.horizontal ?
                -Grid.GetComponent<RectTransform>().anchoredPosition.x :
                Grid.GetComponent<RectTransform>().anchoredPosition.y;
            var wh = View.horizontal ?
                weight : high;
            return Mathf.Clamp((int)(tmp / wh), 0, DataCount - 1);
        }

        /// <summary>
        /// Unrounded form of NowShowTopIndex. In the example above, 250 / 110 gives about 2.27.
        /// </summary>
        public float NowShowTopIndexFloat()
        {
            var tmp = View.horizontal ?
                -Grid.GetComponent<RectTransform>().anchoredPosition.x :
                Grid.GetComponent<RectTransform>().anchoredPosition.y;
            var wh = View.horizontal ?
                weight : high;
            return Mathf.Clamp(tmp / wh, 0, DataCount - 1);
        }

        /// <summary>
        /// Top position plus showCount, clamped to the last data index. With top 2.27 and 4 visible
        /// cells this gives 6.27.
        /// </summary>
        public float NowShowBottomIndexFloat()
        {
            var tmp = View.horizontal ?
                -Grid.GetComponent<RectTransform>().anchoredPosition.x :
                Grid.GetComponent<RectTransform>().anchoredPosition.y;
            var wh = View.horizontal ?
                weight : high;
            return Mathf.Clamp(tmp / wh + showCount, 0, DataCount - 1);
        }


        public Action InitItemFinish;  //jump时调用，便于第一次刷界面跳滚动
        public Action FirstInitItemFinish;  //jump初始化成功后并且第一页都加载后调用，便于第一次刷界面跳滚动
        /// <summary>
        /// 是否是初始化阶段不可拖动
        /// </summary>
        public bool IsInitNotDrag;

        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="up">刷界面的委托</param>
        public void StartUpdataDragInfo(int datacount, Action<Transform, int> up, string _prefPath = null, int _jumpIndex = 0, bool _isSetPos = true)
        {
            // Stores nothing while the object is inactive, so the call must be repeated after
            // activation. Deceleration is set to zero until initialization finishes, which stops
            // inertial scrolling from moving the content during the rebuild.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            //被中断的话这块会影响下一次

            m_targetCount = Mathf.Min(datacount, loopcount);
            m_currentCount = 0;

            Grid.enabled = false;
            DataCount = datacount;

            prefPath = _prefPath;
            jumpIndex = _jumpIndex;
            isSetPos = _isSetPos;
            UpItem = up;

            View.decelerationRate = 0f;

            if (!alwaysEnableScroll && !IsInitNotDrag)
            {
                // Scrolling is enabled only when the data exceeds the visible count. With 4
                // visible cells, 4 entries leave the ScrollRect disabled and 5 enable it.
                View.enabled = datacount > (loopcount - ShowOffect);
            }

            SetPanelSize();

            // Pooled items beyond min(pool size, data count) are hidden, so a smaller data set
            // does not keep showing stale cells.
            if (Items != null)
            {
                var minCount = Mathf.Min(loopcount, DataCount);
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i] == null) { continue; }
                    Items[i].SetActive(i < minCount);
                }
            }
           
            // Both coroutines are started by name, so they can also be stopped by name. This keeps
            // an unfinished earlier build or refresh from running alongside the new one.
            StopCoroutine("RefreshItem");
            StopCoroutine("InitItemGameObjectList");
            StartCoroutine("InitItemGameObjectList");
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // InInit stays true when the object was deactivated mid-build, which halts the
            // coroutine, so the build is restarted from the beginning here.
            if (InInit)
            {
                StopCoroutine("InitItemGameObjectList");
                StartCoroutine("InitItemGameObjectList");
            }
        }

        /// <summary>
        /// Sizes the content along the scroll axis as pitch × DataCount minus one trailing spacing,
        /// and across it as one cell. Vertical example: 20 entries, pitch 110 and spacing 10 give a
        /// height of 2190.
        /// </summary>
        void SetPanelSize()
        {
            Vector2 v = Vector2.zero;
            v.x = (View.horizontal ? high : weight) - (View.horizontal ? Grid.spacing.y : Grid.spacing.x);
            v.y = (View.horizontal ? weight : high) * DataCount - (View.horizontal ? Grid.spacing.x : Grid.spacing.y);
            if (View.horizontal)
            {
                //方向变化需要调换长宽
                var t = v.x;
                v.x = v.y;
                v.y = t;
            }

            Grid.GetComponent<RectTransform>().sizeDelta = v;
        }


        /// <summary>
        /// 错误的 ind
        /// </summary>
        int GetJumpTrueIndex(int ind)
        {
            // Negative jumps become 0, and the result is clamped to [0, DataCount], so a jump past
            // the end is capped at DataCount.
            if (ind < 0)
            {
                ind = 0;
            }

            var tempDataIndex = ind;

            if (tempDataIndex % 1 != 0)
            {
                tempDataIndex -= (tempDataIndex % 1);
            }
            tempDataIndex = Mathf.Clamp(tempDataIndex, 0, DataCount);
            return tempDataIndex;
        }

        /// <summary>
        /// Items before centerObjIndex are moved to the end of the sibling list, so they draw on
        /// top. All others are moved to the front.
        /// </summary>
        public void SortItemSiblingIndex(Transform tran, int nowItemIdex)
        {
            if (nowItemIdex < centerObjIndex)
            {
                tran.SetAsLastSibling();
            }
            else
            {
                tran.SetAsFirstSibling();
            }

        }

        /// <summary>
        /// Grid constraintCount, read as the number of cells per row when the Line load type
        /// decides where to yield.
        /// </summary>
        public int wcount { get { return Grid.constraintCount; } }

        bool InInit;
        bool isInitEnd;

        IEnumerator InitItemGameObjectList()
        {
            // InInit makes OnUpdate skip its work while the pool is half built, and lets OnEnable
            // detect an interrupted build.
            InInit = true;
            isInitEnd = false;
            if (IsInitNotDrag)
            {
                View.enabled = false;
            }
            //初始化list
            if (Items == null)
            {
                Items = new List<GameObject>();
            }
            if (CanvasList == null)
            {
                CanvasList = new List<CanvasGroup>();
            }

            Items = Items.SetListSize(loopcount);
            CanvasList = CanvasList.SetListSize(loopcount);

            //位置初始化
            var _Index = GetJumpTrueIndex(jumpIndex);

            //当数量少于一页显示时和最后显示时刻意造成上下偏移效果
            int offest = 0;
            // When the data fits in the pool, the offset equals the jump index, so filling starts
            // at data index 0. Near the end, the start is pulled back so the pool ends on the last
            // entry. Example: 20 entries, pool 7 and jump 16 give an offset of 3, so data indices
            // 13 to 19 are filled.
            if (DataCount < loopcount)
            {
                offest = _Index;
            }
            else if (DataCount - _Index < loopcount)
            {
                offest = loopcount - (DataCount - _Index);
            }

            var wh = View.horizontal ? weight : high;
            int v = 0;
            if (View.horizontal)
                v = (int)Mathf.Abs(Grid.GetComponent<RectTransform>().anchoredPosition.x / wh * move.x);//当前位置对应坐标第几格，和当前满显示多少格
            else if (View.vertical)
                v = (int)Mathf.Abs(Grid.GetComponent<RectTransform>().anchoredPosition.y / wh * move.y);
            // v becomes the top cell plus the visible count. When that reaches DataCount, the view
            // is at or past the end, and the normalized position is snapped to the end rather than
            // jumping.
            v += loopcount - ShowOffect;

            //如果页面继续向后进那么拉到最下边
            if (v >= DataCount)
            {
                if (View.vertical)
                    View.verticalNormalizedPosition = 0;
                if (View.horizontal)
                    View.horizontalNormalizedPosition = 1;
            }
            else//跳到某一页
            {
                if (isSetPos)
                {
                    // Places the content so the jump index sits at the top. Vertically that is y =
                    // index × pitch; horizontally it is a negative x.
                    Grid.GetComponent<RectTransform>().anchoredPosition = (_Index * wh * move);
                }
            }

            //item初始化
            if (Items[0] == null)//开始没有刷新过
            {
                for (int i = 0; i < loopcount; i++)
                {

                    //最后若是能显示完全的话这几句慎点
                    int dataIndex = _Index + i - offest;
                    // The slot formula must match the one OnUpdate uses when wrapping, so that
                    // every data index always lands in the same slot.
                    int slotIndex = dataIndex % loopcount;
                    SetItem(dataIndex, slotIndex, prefPath);
                    // Single fades each new cell in over one second, one cell per frame; a cell
                    // still loading from a prefab path is not faded. Line
                    // yields a frame after the last cell of each row (dataIndex % wcount == wcount
                    // - 1).
                    switch (ItemLoadType)
                    {
                        case ScrollItemLoadType.Single:
                            CanvasGroup cg = Items[slotIndex] != null ? Items[slotIndex].GetComponent<CanvasGroup>() : null;
                            if (cg != null)
                            {
                                cg.alpha = 0;
                                cg.DOFade(1, 1);
                            }
                            yield return null;
                            break;
                        case ScrollItemLoadType.Line:
                            if (dataIndex != 0 && dataIndex % wcount == wcount - 1)
                            {
                                yield return null;
                            }
                            break;
                        case ScrollItemLoadType.All:
                            break;
                    }
                }
                // Fires only on the first-build path, after every slot has been requested. Items
                // still loading from a prefab path may not exist yet.
                if (InitItemFinish != null) { InitItemFinish(); }
            }
            else    //曾经刷新过
            {
                for (int i = 0; i < loopcount; i++)
                {
                    //最后若是能显示完全的话这几句慎点
                    int dataIndex = _Index + i - offest;
                    int slotIndex = dataIndex % loopcount;
                    SetItem(dataIndex, slotIndex, prefPath);
                }
            }
            

            if (IsInitNotDrag)
            {
                View.enabled = DataCount > (loopcount - ShowOffect);
            }

            //阻尼初始化
            View.decelerationRate = 0.135f;
            // The index restarts at 0 and the OnUpdate call below walks it up to the real top
            // cell. For a jump, this rebinds slots on the way, one cell per step.
            index = 0;

            InInit = false;
            isInitEnd = true;

            OnUpdate();
            yield return null;
        }

        void SetItem(int dataIndex, int slotIndex, string prefPath)
        {
            // A null slot is filled with a new object, either loaded asynchronously from the
            // prefab path or copied from ItemPref. A filled slot is rebound in place.
            if (Items[dataIndex % loopcount] == null)
            {
                if (!String.IsNullOrEmpty(prefPath))
                {
                    ResourceTool.CreatObj(prefPath, delegate (GameObject go)
                    {
                        //打开下载窗口时关闭子物体，万一这个物体是打开窗口才创建的
                        if (this == null || this.gameObject == null)
                        {
                            GameObject.Destroy(go);
                            return;
                        }
                        go.SetActive(true);
                        go.transform.SetParent(Grid.transform, false);
                        go.transform.localScale = Vector3.one;
                        // The anchors are set to the top-left corner, which is the origin that
                        // GetItemPosition offsets from.
                        go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                        go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                        go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
                        Items[slotIndex] = (go);
                        if (go.GetComponent<CanvasGroup>() == null)
                        {
                            go.AddComponent<CanvasGroup>();
                        }
                        // The CanvasGroup is stored in the same slot as the item, keeping the two
                        // lists parallel.
                        CanvasList[slotIndex] = (go.GetComponent<CanvasGroup>());

                        // The name records the data index. OnUpdate, RefreshItem and
                        // UpdateCirclePos read it back as the item's identity.
                        go.name = dataIndex.ToString();
                        go.SetActive(dataIndex < DataCount);
                        if (dataIndex < DataCount)
                            UpItem(Items[slotIndex].transform, dataIndex);
                        SetItemPosition(Items[slotIndex].transform, dataIndex);

                        m_currentCount++;
                        if (m_currentCount == m_targetCount)//初始化完第一页数据
                        {
                            if (FirstInitItemFinish != null) { FirstInitItemFinish(); }
                        }
                    });
                }
                else
                {
                    var go = UIUtils.AddChild(this.ItemPref, null);
                    go.SetActive(true);
                    go.transform.SetParent(Grid.transform, false);
                    go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                    go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                    go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
                    if (go.GetComponent<CanvasGroup>() == null)
                    {
                        go.AddComponent<CanvasGroup>();
                    }

                    //这里修改逻辑给canvasValue赋值时其中一个值进不去，先采用笨方法解决
                    if (slotIndex + 1 > Items.Count)
                    {
                        CanvasList.Add(go.GetComponent<CanvasGroup>());
                        Items.Add(go);
                    }
                    else
                    {
                        CanvasList[slotIndex] = go.GetComponent<CanvasGroup>();
                        Items[slotIndex] = go;
                    }

                    go.name = dataIndex.ToString();
                    go.SetActive(dataIndex < DataCount);
                    if (dataIndex < DataCount)
                        UpItem(Items[slotIndex].transform, dataIndex);
                    SetItemPosition(Items[slotIndex].transform, dataIndex);
                }
            }
            else
            {
                Items[slotIndex].SetActive(true);
                Items[slotIndex].name = dataIndex.ToString();
                // The final active state follows whether the index is inside the data. Cells past
                // the end stay hidden but keep their slot.
                Items[slotIndex].SetActive(dataIndex < DataCount);
                if (dataIndex < DataCount)
                    UpItem(Items[slotIndex].transform, dataIndex);
                SetItemPosition(Items[slotIndex].transform, dataIndex);
            }
        }

        public void SetItemPosition(Transform tran, int value)
        {
            tran.localPosition = GetItemPosition(value);
            // Horizontal example: top 2.0, bottom 6.0, value 8 and offsetY 10 give min(6, 2) = 2
            // cells of distance, so the item drops 20 units.
            if (View.horizontal)
            {
                if (value < NowShowTopIndexFloat() || value > NowShowBottomIndexFloat())
                {
                    var floatCont = Mathf.Min(Mathf.Abs(value - NowShowTopIndexFloat()), Mathf.Abs(value - NowShowBottomIndexFloat()));
                    float yChange = offsetY * floatCont;
                    tran.localPosition -= new Vector3(0, yChange, 0);
                }
            }

        }

        /// <summary>
        /// Each unit of value moves the cell one pitch right and one pitch down, in either scroll
        /// direction. Vertical example with 100-unit cells and 10 spacing (pitch 110), value 2: v
        /// becomes (-170, 210), the cross offset becomes (210, -60), and the result is (380, -270).
        /// </summary>
        public Vector3 GetItemPosition(float value)
        {
            var sp = View.horizontal ? Grid.spacing.x : Grid.spacing.y;
            var crossSpacing = View.horizontal ? Grid.spacing.y : Grid.spacing.x;
            Vector3 v = (value * (View.horizontal ? weight : high) - sp) * move;
            v.x -= weight / 2;
            v.x -= weight;
            Vector3 crossOffset = (value * (View.horizontal ? high : weight) - crossSpacing) * cellmove;
            crossOffset.y -= high / 2;//以居中顺方向为准
            v.x -= sp / 2;
            crossOffset.y -= crossSpacing / 2;
            return -v + crossOffset;
        }

        /// <summary>
        /// Copied from the _isSetPos argument. When false, a jump does not move the content except
        /// for the end snap.
        /// </summary>
        bool isSetPos;

        public float yOffset;

        /// <summary>
        /// Use when only the data count changes but the pool stays. It resizes the content,
        /// re-evaluates scrolling, returns to the start when the data fits in the pool, then
        /// rebinds the existing items.
        /// </summary>
        public void RefreshAllShowItem(int _dataCount)
        {
            DataCount = _dataCount;
            SetPanelSize();


            if (!alwaysEnableScroll)
            {
                View.enabled = DataCount > (loopcount - ShowOffect);
            }
            if (DataCount < loopcount)
            {
                if (View.vertical)
                    View.verticalNormalizedPosition = 1;
                if (View.horizontal)
                    View.horizontalNormalizedPosition = 1;
            }

            RefreshAllShowItem();
        }

        public void RefreshAllShowItem()
        {
            StartCoroutine("RefreshItem");
        }

        /// <summary>
        /// Contains no yield return, so it runs to completion inside the StartCoroutine call. Each
        /// item keeps its current data index, read from its name, and is only re-shown or hidden
        /// and rebound.
        /// </summary>
        IEnumerator RefreshItem()
        {
            if (Items == null)
            {
                yield break;
            }
            SetPanelSize();
            for (int j = 0; j < Items.Count; j++)
            {
                if (Items[j] == null) { continue; }
                var _index = Items[j].name.Str2Int();
                Items[j].SetActive(_index < DataCount);
                if (_index < DataCount)
                    UpItem(Items[j].transform, _index);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopCoroutine(InitItemGameObjectList());
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // OnUpdate can run before the first build has created any items, so it waits until the
            // pool exists.
            if (InInit || Items == null  || Items.Count <= 0)
            {
                return;
            }

            //Update会在最开始刷新所有item之前进入,导致发现item为null
            UpdateCirclePos();

            var tmp =
                View.horizontal ?
                -Grid.GetComponent<RectTransform>().anchoredPosition.x :
                Grid.GetComponent<RectTransform>().anchoredPosition.y;
            var wh =
                View.horizontal ?
                weight : high;

            // Fraction of the top cell already scrolled past. An offset of 165 with pitch 110
            // gives 55 / 110 = 0.5.
            FirstItemShowRatio = (tmp % wh) / wh;

            // The layout group is disabled again here, which prevents it from overriding the
            // manually set item positions.
            Grid.enabled = false;

            var checkIndex = NowShowTopIndex();

            //进行刷新index，你拉个小于一格的距离他不会进行刷新，等满格们才刷新下一格进入视野的
            if (checkIndex == index)
            {
                return;
            }

            //反了只能循环到index
            do
            {
                // Scrolling forward re-uses the slots of the cells that left the top. Example:
                // index 0, offset 250, pitch 110, pool 7 and 20 entries. The first step rebinds
                // data 6 and 7 (slots 6 and 0). The second step rebinds 7 and 8 (slots 0 and 1),
                // leaving index at 2.
                isUp = tmp > ((index + 1) * wh) &&
                    index + loopcount < DataCount;
                if (isUp)
                {
                    for (int j = -1; j < 1 && j < Items.Count; j++)
                    {
                        // The j = -1 pass rebinds the cell just before the new one, so a cell that
                        // was skipped is still brought up to date.
                        int dataIndex = index + j + loopcount;

                        int _index = dataIndex % loopcount;
                        if (_index < Items.Count && _index >= 0)
                        {
                            if (Items == null)
                            {
                                return;
                            }
                            if (Items.Count <= _index)
                            {
                                return;
                            }
                            if (Items[_index] == null)
                            {
                                return;
                            }
                            SetItemPosition(Items[_index].transform, dataIndex);
                            Items[_index].name = dataIndex.ToString();
                            Items[_index].SetActive(dataIndex < DataCount);
                            if (dataIndex < DataCount)
                                UpItem(Items[_index].transform, dataIndex);
                        }
                    }
                    index++;
                }
                // Scrolling backward rebinds data index-2 and index-1. At index 1 the first of
                // these is -1; C# gives -1 % 7 = -1, so the bounds check skips it.
                isDown =
                    tmp < index * wh && index > 0;
                if (isDown)//反了只能循环到DataCount
                {
                    for (int i = -1; i < 1 && i < Items.Count; i++)
                    {
                        int dataIndex = index + i - 1;
                        int _index = dataIndex % loopcount;
                        if (_index < Items.Count && _index >= 0)
                        {
                            if (Items == null)
                            {
                                return;
                            }
                            if (Items.Count <= _index)
                            {
                                return;
                            }
                            if (Items[_index] == null)
                            {
                                return;
                            }
                            SetItemPosition(Items[_index].transform, dataIndex);
                            Items[_index].name = dataIndex.ToString();
                            Items[_index].SetActive(dataIndex < DataCount);
                            if (dataIndex < DataCount)
                                UpItem(Items[_index].transform, dataIndex);
                        }
                    }
                    index--;
                }
            } while (checkIndex != index && (isUp || isDown));
        }


        bool isUp;
        bool isDown;

        //这个用于存上下偏移的百分比
        public float FirstItemShowRatio;

        /// <summary>
        /// Parses each item's name as its data index and places it there.
        /// </summary>
        void UpdateCirclePos()
        {
            for (int j = 0; j < Items.Count; j++)
            {
                if (Items[j] == null) { continue; }
                int index = Convert.ToInt32(Items[j].gameObject.name);
                SetItemPosition(Items[j].transform, index);

            }
        }
        bool isOnCenter;
        GameObject centerObj;
        /// <summary>
        /// Split point used by SortItemSiblingIndex.
        /// </summary>
        int centerObjIndex;
        Vector3 centerVec;
    }
}
