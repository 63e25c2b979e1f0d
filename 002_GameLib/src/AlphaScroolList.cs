/*
 * Runs a Unity UI scroll list that keeps a fixed pool of loopcount item objects under the
 * ScrollRect's GridLayoutGroup content. As the content scrolls, it rebinds those objects to new
 * data indices and bends them onto an arc, with alpha and scale changing by distance from the
 * center item. StartUpdataDragInfo stores the data count and callbacks, sizes the content, and
 * starts the InitItemGameObjectList coroutine. That coroutine fills the pool through SetItem and
 * then jumps to the requested index with SelectItem. Each OnUpdate recomputes the center, moves
 * items onto the arc, reorders siblings, and shifts the pool one step at a time until index
 * matches NowShowTopIndex. Every pooled object's name holds its current data index as text, and
 * the code parses the name back wherever it needs that index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Linq;

namespace GameLib
{
    class AlphaScroolList : HonorFore.GUI.AorUI.Core.AorUIComponent
    {
        #region 属性组件变量
        private ScrollRect view;
        /// <summary>
        /// Looks up the ScrollRect on this same GameObject on first use and caches it, so View can
        /// be read before any initialisation.
        /// </summary>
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

        //ScrollRect组件下对应的 Content节点的GridLayoutGroup组件
        private GridLayoutGroup grid;
        public GridLayoutGroup Grid
        {
            get
            {
                if (grid == null)
                {
                    // The search includes inactive children and takes the first GridLayoutGroup
                    // found as the content node. If none exists, grid stays null, a warning is
                    // logged, and the next access searches again.
                    var gridlis = View.transform.GetComponentsInChildren<GridLayoutGroup>(true);
                    if (gridlis.Length != 0)
                    {
                        grid = gridlis[0];
                    }
                    else
                    {
                        HonorCore.Log.Warning("此处有多个包含GridLayoutGroup子节点,仅使用第一个");
                    }
                }
                return grid;
            }
        }

        //循环计算偏移量 设置边界
        private float high { get { return (int)(Grid.cellSize.y + Grid.spacing.y)+1; } }
        //
        private RectTransform trans { get { return GetComponent<RectTransform>(); } }
        /// <summary>
        /// Row binder supplied to StartUpdataDragInfo; called with an item transform and the data
        /// index it now shows whenever a slot is bound to data below DataCount.
        /// </summary>
        private Action<Transform, int> UpItem;
        /// <summary>
        /// Step between items along the horizontal axis: the cell size plus spacing is truncated to
        /// an int and then 1 is added. For example, cell 100 and spacing 10.5 give 110 + 1 = 111;
        /// high does the same along the vertical axis.
        /// </summary>
        private float weight { get { return (int)(Grid.cellSize.x + Grid.spacing.x)+1; } }


        //中心位置物体
        public Transform centerPoint;

        //半径  
        public float mRadius;

        //透明度差  
        public float alphaOffset;

        //大小差  
        public float scaleOffset;

        //数据数量  
        public int DataCount { get; private set; }

        //当前拖到最顶部的index  
        public int NowIndex { get { return index; } }



        //计算Item偏移量时使用的 中心移动方向
        private Vector3 move
        {
            get
            {
                Vector3 direction = Vector3.zero;
                // Horizontal takes precedence if both scroll directions are enabled; with neither
                // enabled the vector is zero and every position computed with it collapses to the
                // origin.
                if (View.horizontal)
                {
                    direction = Vector3.left;
                }
                else if (View.vertical)
                {
                    direction = Vector3.up;
                }
                return direction;
            }
        }

        //计算Item偏移量时使用的 步进移动方向
        private Vector3 cellmove
        {
            get
            {
                // Perpendicular to move: down for horizontal lists, right for vertical ones; used
                // for the cross-axis part of an item's position.
                Vector3 direction = Vector3.zero;
                if (View.horizontal)
                {
                    direction = Vector3.down;
                }
                else if (View.vertical)
                {
                    direction = Vector3.right;
                }
                return direction;
            }
        }
        #endregion


        #region Item物体相关
        //是否总是启用滚动条
        public bool alwaysEnableScroll;

        //Item预设体
        public GameObject itemPref;
        public GameObject ItemPref
        {
            get
            {
                if (itemPref == null)
                {
                    // With no prefab assigned, the first child of this transform becomes the
                    // template; it is only used by SetItem's synchronous path when no prefPath is
                    // given.
                    itemPref = transform.GetChild(0).gameObject;

                }
                return itemPref;
            }
        }
        //实例化环形数据体的数量
        public int loopcount
        {
            get
            {
                int preNum = 0; //比如滚动面板横向预计实例化3个ItemPref，那这里loopcount值为3
                // Number of items that fit inside this RectTransform along the scroll axis, plus
                // ShowOffect extra slots. For example, height 500 / high 111 = 4, giving a
                // loopcount of 7; loopcount - ShowOffect is the visible count used throughout.
                if (View.horizontal)
                {
                    preNum = (int)(trans.rect.width / weight);
                }
                else if (View.vertical)
                {
                    preNum = (int)(trans.rect.height / high);
                }
                return preNum + ShowOffect;
            }
        }



        //上下面板之外预加载的物体
        private int ShowOffect = 3;

        //物体列表
        public List<GameObject> Items;
        /// <summary>
        /// Parallel to Items: CanvasList[i] is the CanvasGroup of Items[i], and UpdateCirclePos
        /// writes alpha through it, so both lists are filled at the same slot together.
        /// </summary>
        public List<CanvasGroup> CanvasList;
        #endregion
       


        #region 初始数据设置
        /// <summary>
        /// Pool window position: set to 0 when init ends, then moved by exactly one per recycling
        /// step in OnUpdate until it matches NowShowTopIndex; read from outside as NowIndex.
        /// </summary>
        private int index;

        //初始化完成后调用
        public Action InitItemFinish;
        /// <summary>
        /// Only raised on the prefPath path, when the number of completed asset callbacks reaches
        /// m_targetCount.
        /// </summary>
        public Action FirstInitItemFinish;

        //是否初始化不能滑动
        public bool IsInitNotDrag;

        //是否进入了初始化
        private bool InInit;

        //是否初始化完毕
        private bool isInitEnd;

        //记录中心物体的index
        private GameObject centerObj;
        /// <summary>
        /// Data index of the item treated as centered; UpdateCenter sets it each frame, and
        /// SetCenterObj finds the matching object by parsing item names.
        /// </summary>
        private int centerObjIndex;
        #endregion



        #region 控制数据设置
        //控制director
        private bool isUp;
        private bool isDown;
       


        //报告第一个item显示的比重
        public float FirstItemShowRatio;
        #endregion

        #region  切换按钮下走刷新 此时不需要非要载入所有的物体
        private int m_targetCount;
        /// <summary>
        /// Counts finished asynchronous item creations since the last StartUpdataDragInfo; compared
        /// against m_targetCount to raise FirstInitItemFinish once.
        /// </summary>
        private int m_currentCount;

        //运行时刷新缓存 是设置了Item预设体的object和 CanvasGroup组件
        private string prefPath;
        #endregion

        #region 边界判断条件
        //当前是否在显示中间
        private bool isOnCenter=false;
        //记录中心位置
        private Vector3 centerVec;
        #endregion



        #region 开始数据设置(开始刷新物体，可以从外部开始也可以从内部开始)
        /// <summary>
        /// 外部开始AlphaScroolList
        /// </summary>
        /// <param name="datacount">开始传入的数据数量</param>
        /// <param name="up">传送的设置宽高的回调</param>
        /// <param name="_prefPath">物体数据的预设体路径</param>
        /// <param name="_jumpIndex">移动到某个index</param>
        /// <param name="centerCall">当位于中心的Item改变时</param>
        public void StartUpdataDragInfo(int datacount, Action<Transform,int> up,string _prefPath=null,int _jumpIndex=0 , Action<Transform, int> centerCall= null)
        {
            // When inactive in the hierarchy nothing is stored, so the call must be repeated after
            // activation; OnEnable only restarts an init that had already begun.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
            // Expected number of created items: with 2 data entries and a pool of 7, only 2
            // creations are awaited.
            m_targetCount = Math.Min(datacount, loopcount);
            m_currentCount = 0;
            // The layout group stays off so it cannot reposition children; item positions come
            // only from SetItemPosition and UpdateCirclePos.
            Grid.enabled = false;
            DataCount = datacount;
            prefPath = _prefPath;
            jumpIndex = _jumpIndex;
            CenterItem = centerCall;
            UpItem = up;
            // Inertia is zeroed while the pool is being built and restored to 0.135 at the end of
            // InitItemGameObjectList.
            View.decelerationRate = 0f;
            if (!alwaysEnableScroll && !IsInitNotDrag)
            {
                // Dragging is only enabled when there is more data than the visible count
                // (loopcount - ShowOffect).
                View.enabled = (datacount > loopcount - ShowOffect);
            }
            SetPanelSize();
            if (Items != null)
            {
                // Slots beyond min(loopcount, DataCount) from a previous run are hidden before the
                // coroutine rebinds them.
                int VaildLength = Math.Min(loopcount, DataCount);
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i] == null)
                    {
                        continue;
                    }
                    Items[i].SetActive(i< VaildLength);
                }
            }
            // Stopping by string name only affects coroutines started by name, which is how both
            // of these are started in this class.
            StopCoroutine("RefreshItem");
            StopCoroutine("InitItemGameObjectList");
            StartCoroutine("InitItemGameObjectList");
        }
        #endregion


        //实例化载入Items
        protected override void OnEnable()
        {
            // Deactivating the object halts its coroutines, so an init that was interrupted is
            // started again from the beginning here.
            base.OnEnable();
            if (InInit)
            {
                StopCoroutine("InitItemGameObjectList");
                StartCoroutine("InitItemGameObjectList");
            }
        }

        //设置Content视图高度
        private void SetPanelSize()
        {
            Vector2 v2 = Vector2.zero;
            // Cross-axis size is one step minus spacing; main-axis size is one step per data item
            // plus the visible count, minus one spacing. For example, vertical, high 111, spacing
            // 10, DataCount 20, visible 4: 111 * 24 - 10 = 2654. This padding matches the
            // half-visible-count offset that SetItemPosition adds to each item.
            v2.x = (View.horizontal ? high : weight)-( View.horizontal ? Grid.spacing.y : Grid.spacing.x ) ;
            v2.y = ((View.horizontal ?weight: high)) * (DataCount + (loopcount-ShowOffect)) -(View.horizontal ? Grid.spacing.x : Grid.spacing.y);
            if (View.horizontal)
            {
                float temp = v2.x;
                v2.x = v2.y;
                v2.y = temp;
            }
            Grid.GetComponent<RectTransform>().sizeDelta = v2;
        }




        //获取跳转目的Index
        private int GetJumpTrueIndex(int ind)
        {
            // Negative targets become 0; the result is then clamped to 0..DataCount, where
            // DataCount itself means the end of the list and is handled by SelectItem's boundary
            // branch.
            if (ind <0)
            {
                ind = 0;
            }
            int trueIndex = ind;
            if (trueIndex%1!=0)
            {
                trueIndex = trueIndex - (trueIndex % 1);
            }
            trueIndex = Mathf.Clamp(trueIndex, 0,DataCount);
            return trueIndex;
        }
        private int jumpIndex;
        //跳转到某index
        public void SelectItem(int _index)
        {
            // Calls are ignored until the first init has finished; InitItemGameObjectList calls
            // this itself with jumpIndex once isInitEnd is set.
            if (InInit)
            {
                return;
            }
            if (!isInitEnd)
            {
                return;
            }
            float ind = GetJumpTrueIndex(_index);
            int NowIndex = NowShowCenterIndex();
            //临界条件
            if (ind >= DataCount)
            {
                // Jumping to or past the end snaps straight to the end without a tween: vertical 0
                // is the bottom, horizontal 1 is the right edge.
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
                //时间计算
                float aniTime = Mathf.Abs(ind - NowIndex) * 0.1f;//可以设置是否根据差值来设置时长
                // The extra tenth of a step keeps the target just past the boundary so the floored
                // center index lands on ind. For example, ind 5 and step 111 give 566.1 / 111 =
                // 5.1, which floors to 5.
                ind =ind +0.1f;
                var tampWeight = !View.horizontal ? high : weight;
                // Because move is up for vertical and left for horizontal, the target
                // anchoredPosition matches the sign flip used by the NowShow index methods. When
                // the DOTween tween completes, the center object is looked up again and reported
                // through CenterItem.
                Grid.GetComponent<RectTransform>().DOAnchorPos((ind * tampWeight) * move, aniTime).OnComplete(() =>
                {
                    if(CenterItem!=null)
                    {
                        // centerObjIndex has been kept current by UpdateCenter in OnUpdate while
                        // the tween ran, so this re-finds the object now holding that data index.
                        SetCenterObj(centerObjIndex);
                        if(CenterItem!=null)
                        {                         
                            CenterItem(centerObj.transform, centerObjIndex);
                        }
                    }
                });
            }

        }
        private Action<Transform,int> CenterItem;



        //配置一半。用于分割Item的排列顺序。在中心Index的Item之前的。以及之后的改变层级
        private int centerOffest { get { return (loopcount - ShowOffect) / 2; } }

        public void SortItemSiblingIndex(Transform tran, int nowItemIdex)
        {
            // Items before the center are pushed to the end of the sibling order and the rest to
            // the front; UpdateItemSort calls this in ascending index order.
            if (nowItemIdex < centerObjIndex)
            {
                tran.SetAsLastSibling();
            }
            else
            {
                tran.SetAsFirstSibling();
            }           
        }

        #region 核心计算方法
        //实例化数据Item并计算Item排列
        private IEnumerator InitItemGameObjectList()
        {
            // InInit blocks OnUpdate and SelectItem, and the first yield waits one frame before
            // the center is computed and slots are filled.
            InInit = true;
            isInitEnd = false;
            yield return null;
            UpdateCenter();           
            if (IsInitNotDrag)
            {
                View.enabled=false;
            }
            if (Items == null)
            {
                Items = new List<GameObject>();
            }
            if (CanvasList == null)
            {
                CanvasList = new List<CanvasGroup>();
            }
            // Both lists are passed through SetListSize with loopcount before the loop below
            // indexes them by slot.
            Items = Items.SetListSize(loopcount);
            CanvasList = CanvasList.SetListSize(loopcount);
            for (int i = 0;  i < loopcount; i++)
            {
                // At init the data index equals the slot index for 0..loopcount-1, because n %
                // loopcount only wraps once scrolling starts.
                int dataIndex = i;
                int slotIndex = dataIndex % loopcount;
                SetItem(dataIndex, slotIndex,prefPath);

            }        
            UpdateCenter();
            if (IsInitNotDrag)
            {
                // With IsInitNotDrag the view was disabled for the whole init and now follows the
                // same visible-count rule as StartUpdataDragInfo.
                View.enabled = (DataCount > loopcount-ShowOffect);
            }
            yield return null;
            View.decelerationRate = 0.135f;
            // The window restarts at the top; any jump is applied afterwards by SelectItem moving
            // the content.
            index = 0;
            UIUtils.AddCanvasGroup(transform);
            if (InitItemFinish != null)
            {
                InitItemFinish();
            }
            InInit = false;
            isInitEnd = true;
            // Runs after isInitEnd is set, otherwise SelectItem would return immediately.
            SelectItem(jumpIndex);
        }

        private void SetItem(int dataIndex, int slotIndex,string prefPath)
        {
            // A null slot is created; an existing one is only rebound. On the prefPath path the
            // slot stays null until the asset callback runs, and the loops elsewhere skip or stop
            // on null slots.
            if (Items[dataIndex % loopcount] == null)
            {

                if (!string.IsNullOrEmpty(prefPath))
                {
                    HonorFore.Asset.ResourceTool.CreatObj(prefPath, (go) =>
                    {
                        // The asset may arrive after this component was destroyed; Unity's
                        // overloaded == treats destroyed objects as null, and the new object is
                        // then destroyed instead of used.
                        if(this==null||gameObject == null)
                        {
                            UnityEngine.Object.Destroy(go);
                            return;
                        }
                        go.SetActive(true);
                        go.transform.SetParent(Grid.transform, false);
                        go.transform.localScale = Vector3.one;
                        // Anchoring to the top-left corner makes localPosition values from
                        // SetItemPosition measured from the content's top-left origin.
                        go.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                        go.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                        go.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
                        Items[slotIndex] = go;
                        if (go.GetComponent<CanvasGroup>() == null)
                        {
                            go.AddComponent<CanvasGroup>();
                        }
                        CanvasList[slotIndex] = (go.GetComponent<CanvasGroup>());
                        go.transform.AddCanvasGroupSetIgnoreParentGroups(false);
                        // The name carries the data index; RefreshItem, SetCenterObj,
                        // UpdateCirclePos and UpdateItemSort all parse it back, so it must stay an
                        // integer string.
                        go.name = dataIndex.ToString();

                        // When the pool is larger than DataCount the extra slots stay hidden and
                        // receive no UpItem call.
                        go.SetActive(dataIndex < DataCount);
                        if (dataIndex < DataCount)
                        {
                            UpItem(Items[slotIndex].transform, dataIndex);
                        }
                        else
                        {
                            HonorCore.Log.Error("???");
                        }

                        SetItemPosition(Items[slotIndex].transform, dataIndex);
                        m_currentCount++;
                        if (m_currentCount == m_targetCount&& FirstInitItemFinish!=null)
                        {
                            FirstInitItemFinish();
                        }                
                    });
                }
                else
                {
                    var tItem = UIUtils.AddChild(ItemPref, null, true);
                    tItem.SetActive(true);
                    tItem.transform.SetParent(Grid.transform, false);
                    tItem.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
                    tItem.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
                    tItem.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
                    if (tItem.GetComponent<CanvasGroup>() == null)
                    {
                        tItem.AddComponent<CanvasGroup>();
                    }
                    // The list may still be shorter than this slot, in which case both lists grow
                    // by appending; otherwise the slot is overwritten.
                    if (slotIndex + 1 > Items.Count)
                    {
                        CanvasList.Add(tItem.GetComponent<CanvasGroup>());
                        Items.Add(tItem);
                    }
                    else
                    {
                        CanvasList[slotIndex] = tItem.GetComponent<CanvasGroup>();
                        Items[slotIndex] = tItem;
                    }
                    tItem.transform.AddCanvasGroupSetIgnoreParentGroups(false);
                    tItem.name = dataIndex.ToString();

                    tItem.SetActive(dataIndex < DataCount);
                    if (dataIndex < DataCount)
                    {
                        UpItem(Items[slotIndex].transform, dataIndex);
                    }
                    else
                    {
                        HonorCore.Log.Error("??");
                    }

                    SetItemPosition(Items[slotIndex].transform, dataIndex);
                }             
            }
            else
            {
                // Reused slot: it is renamed, then shown only if the data index exists, rebound,
                // and moved to its row.
                Items[slotIndex].SetActive(true);
                Items[slotIndex].name = dataIndex.ToString();
                Items[slotIndex].SetActive(dataIndex < DataCount);
                if (dataIndex < DataCount)
                {
                    UpItem(Items[slotIndex].transform, dataIndex);
                }
                SetItemPosition(Items[slotIndex].transform, dataIndex);
            }
        }

        public void SetItemPosition(Transform tran, int value)
        {
            // space1 is the spacing along the scroll axis and space2 the spacing across it.
            var space1 = View.horizontal ? Grid.spacing.x : Grid.spacing.y;
            var space2 = View.horizontal ? Grid.spacing.y : Grid.spacing.x;

            /*中心垂直位置*/
            //中心设置1.5间隔差值
            Vector3 mainPos = ((value + (loopcount - ShowOffect) / 2) * (View.horizontal ? weight : high) - space1) * move;
            mainPos.x += -weight / 2;//居中 ？
                                  /*偏移垂直位置*/
            Vector3 posVec = ((value % 1) * (View.horizontal ? high : weight) - space2) * cellmove;
            posVec.y += -high / 2;//居中 ？
            mainPos.x -= space1 / 2;
            posVec.y -= space2 / 2;//居中 ？
            // Worked vertical case with step 111, spacing 10, visible 4 and value 0: mainPos
            // becomes (-60.5, 212) and posVec (-10, -60.5), so localPosition is (50.5, -272.5)
            // before the arc adjustment below.
            tran.localPosition = -mainPos + posVec;//Items的层级结构特性
            if (View.horizontal)
            {
                // Places the item on a circle of radius mRadius around centerVec: arcHeight =
                // sqrt(r² - d²) for the distance d along the scroll axis. When |d| > r the root is
                // NaN and the cross offset falls back to 0; a negative mRadius flips the curve.
                var offsetFromCenter = tran.localPosition - centerVec;
                float arcHeight = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offsetFromCenter.x, 2));
                float dis = (mRadius > 0 ? arcHeight : -arcHeight) - mRadius - weight;
                if (float.IsNaN(dis))
                {
                    dis = 0;
                }
                tran.localPosition = new Vector3(tran.localPosition.x, dis, tran.localPosition.z);
            }
            else
            {
                var offsetFromCenter = tran.localPosition - centerVec;
                float arcHeight = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offsetFromCenter.y, 2));
                // For example, r 300, weight 111: d 0 gives 300 - 300 + 111 = 111, and d 180 gives
                // 240 - 300 + 111 = 51, so items bend further away the farther they are from
                // center.
                float dis = (mRadius > 0 ? arcHeight : -arcHeight) - mRadius + weight;
                if (float.IsNaN(dis))
                {
                    dis = 0;
                }
                tran.localPosition = new Vector3(dis, tran.localPosition.y, tran.localPosition.z);
            }
        }
        /// <summary>
        /// Same straight-line position as SetItemPosition without the arc, but taking a float
        /// index. The fractional part moves the item across the axis by that fraction of a step;
        /// UpdateCenter uses it with NowShowCenterFloatIndex.
        /// </summary>
        public Vector3 GetItemPosition(float value)
        {
            var space1 = View.horizontal ? Grid.spacing.x : Grid.spacing.y;
            var space2 = View.horizontal ? Grid.spacing.y : Grid.spacing.x;

            /*中心垂直位置*/
            //中心设置1.5间隔差值
            Vector3 mainPos = ((value + (loopcount - ShowOffect) / 2) * (View.horizontal ? weight : high) - space1) * move;
            mainPos.x += -weight / 2;//居中 ？
                                  /*偏移垂直位置*/
            Vector3 posVec = ((value % 1) * (View.horizontal ? high : weight) - space2) * cellmove;
            posVec.y += -high / 2;//居中 ？
            mainPos.x -= space1 / 2;
            posVec.y -= space2 / 2;//居中 ？
            return -mainPos + posVec;
        }
        #endregion

        #region 刷新
        /// <summary>
        /// 刷新所有出现的Item
        /// </summary>
        /// <param name="_dataCount"></param>
        public void RefreshAllShowItem(int _dataCount)
        {
            // Updates the count and content size and applies the same drag rule as at start; when
            // the data no longer fills the pool, the view snaps back to the start (vertical 1 is
            // top, horizontal 0 is left).
            DataCount = _dataCount;
            SetPanelSize();
            if (!alwaysEnableScroll)
            {
                View.enabled = DataCount > loopcount - ShowOffect;
            }
            if (DataCount < loopcount)
            {
                if (View.vertical)
                {
                    View.verticalNormalizedPosition = 1;
                }
                if (View.horizontal)
                {
                    View.horizontalNormalizedPosition = 0;
                }
            }
            RefreshAllShowItem();
        }
        /// <summary>
        /// 刷新所有出现的Item(无中心)
        /// </summary>
        public void RefreshAllShowItem()
        {
            // Started by name so StartUpdataDragInfo can stop it with
            // StopCoroutine("RefreshItem").
            StartCoroutine("RefreshItem");
        }
        private IEnumerator RefreshItem()
        {
            if (Items == null)
            {
                yield break;
            }
            SetPanelSize();
            for (int j = 0; j < Items.Count; j++)
            {
                if (Items[j] == null)
                {
                    continue;
                }
                // Each slot keeps its current data index and position; it is only hidden or
                // rebound for the new DataCount.
                int a = Items[j].name.Str2Int();
                Items[j].SetActive(a < DataCount);
                if (a < DataCount)
                {
                    UpItem(Items[j].transform, a);
                }
            }
        }
        #endregion


        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopCoroutine(InitItemGameObjectList());
        }
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Nothing is moved while the pool is being built or before any slot exists.
            if (InInit || Items == null || Items.Count <= 0)
            {
                return;
            }
            UpdateCenter();//更新中心
            UpdateCirclePos();//更新所有物体的坐标
            //计算currGrid.GetComponent<RectTransform>().anchoredPosition 应该显示中间哪个物体 此时物体大小是用偏移量表示的 可能会有小数 比如index为3.5;
            //当前滚动强度
            //注意这里的anchoredPosition坐标应该是已经经过初始化SelectItem事件了
            float temppos = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float size = !View.horizontal ? high : weight;
            // Fraction of a step already scrolled: temppos 250 with size 111 gives 28 / 111 ≈
            // 0.25; overscroll past the start gives a negative value because C#'s % keeps the sign
            // of the dividend.
            FirstItemShowRatio = (temppos % size) / size;


            // Re-disabled every frame so the layout group never takes back control of child
            // positions.
            Grid.enabled = false;


            //对Items进行排序
            UpdateItemSort();

            //计算上一次要显示的index
            int CNIndex = NowShowTopIndex();  //判断算法应该是列表滚动物体
            if (CNIndex == index)
            {
                return;//如果目前正在显示的最顶层index与当前的index一样 结束Update
            }

            do // 如果没到顶部且下一个物体更加靠近中心 向下滚动
            {//判断算法应该是列表滚动物体                
                // Moves forward when the top index is at least centerOffest past index, but never
                // once index + centerOffest reaches DataCount.
                isUp = CNIndex >= index + centerOffest && index + centerOffest < DataCount;
                if (isUp)
                {
                    for (int i = -1; i< 1 && i < Items.Count; i++)
                    {
                        // Adding loopcount keeps n non-negative. For example, with loopcount 7 and
                        // index 0, i = -1 gives n 6 in slot 6, and i = 0 gives n 7 in slot 0, so
                        // slot 0 moves from data 0 to data 7.
                        int n = index + i + loopcount;
                        int slotIndex = n % loopcount;
                        if (slotIndex < Items.Count && slotIndex >= 0)
                        {
                            // A slot still awaiting its asset leaves the whole update early with
                            // index unchanged, so the shift is retried next frame.
                            if (Items == null || Items.Count <= slotIndex || Items[slotIndex] == null)
                            {
                                return;
                            }
                            SetItemPosition(Items[slotIndex].transform, n);
                            Items[slotIndex].name = n.ToString();
                            Items[slotIndex].SetActive(n < DataCount);
                            if (n < DataCount)
                            {
                                UpItem(Items[slotIndex].transform, n);
                            }
                        }
                    }
                    index++;
                }

                //根据偏移量位置超过阈值时候 同时判断是不是列表开头
                isDown = CNIndex < index + centerOffest - 1 && index > 0;// 如果没到底部且当前物体更加靠近中心 向上滚动 
                if (isDown)
                {
                    for (int i = -1; i< 1 && i < Items.Count; i++)
                    {
                        // Moving back rebinds data index - 2 and index - 1. With index 1, i = -1
                        // gives n = -1, and C#'s -1 % 7 = -1, so that slot is skipped by the range
                        // check.
                        int n = index + i - 1;
                        int slotIndex = n % loopcount;
                        if (slotIndex < Items.Count && slotIndex >= 0)
                        {
                            if (Items == null || Items.Count <= slotIndex || Items[slotIndex] == null)
                            {
                                return;
                            }
                            SetItemPosition(Items[slotIndex].transform, n);
                            Items[slotIndex].name = n.ToString();
                            Items[slotIndex].SetActive(n < DataCount);
                            if (n < DataCount)
                            {
                                UpItem(Items[slotIndex].transform, n);
                            }
                        }
                    }
                    index--;
                }


            }
            while (CNIndex != index && (isUp || isDown));
            // The rebinding above renamed slots, so the center object is found again from the new
            // names.
            UpdateCenter();//更新中心
        }





        #region 计算中心物体 与 Item视图位置变动
        //跟新中心Item前面无物体，修改Item物体间距，隐藏Item
        private void UpdateCenter()
        {
            //计算中心物体应该在中间物体preInde处
            float preInde = NowShowCenterFloatIndex();
            //计算此时中心物体应该处于的中间坐标
            centerVec = GetItemPosition(preInde);
            // The circle center used by the arc math sits mRadius off the item line: below it for
            // horizontal lists, to the right for vertical ones.
            if (View.horizontal)
            {
                centerVec -= new Vector3(0, mRadius, 0);
            }
            else
            {
                centerVec += new Vector3(mRadius, 0, 0);
            }
            if (Items == null)
            {
                return;
            }

            // This local shadows the index field; only centerObjIndex and centerObj are updated
            // here.
            int index = NowShowCenterIndex();
            centerObjIndex = index;
            SetCenterObj(centerObjIndex);
        }

        private void SetCenterObj(int _index)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == null)
                {
                    continue;
                }
                // Convert.ToInt32 throws FormatException if a name is not an integer string; when
                // no name matches, centerObj keeps its previous object.
                int itemIndex = Convert.ToInt32(Items[i].gameObject.name);
                if (itemIndex == _index)
                {
                    centerObj = Items[i];
                    centerObjIndex = _index;
                }
            }
        }
        /// <summary>
        /// 更新Item位置 作为圆：
        /// 横向 依次设置小点所在位置 y无限接近0 +默认的大小值 加最终安放在中心横线之上
        /// </summary>
        private void UpdateCirclePos()
        {
            //计算中心物体应该处于的中间坐标
            float preInde = NowShowCenterFloatIndex();
            // Recomputes each item's cross-axis arc offset from its current position and the
            // preInde found above. alpha is 1 - |itemIndex - preInde| * alphaOffset and scale is 1
            // + |itemIndex - preInde| * scaleOffset, so alphaOffset 0.3 at distance 2 gives alpha
            // 0.4.
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == null)
                {
                    continue;
                }
                int itemIndex = Convert.ToInt32(Items[i].gameObject.name);
                if (View.horizontal)
                {
                    var offsetFromCenter = Items[i].transform.localPosition - centerVec;
                    float arcHeight = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offsetFromCenter.x, 2));
                    float dis = (mRadius > 0 ? arcHeight : -arcHeight) - mRadius - weight;
                    if (float.IsNaN(dis))
                    {
                        dis = 0;
                    }
                    Items[i].transform.localPosition = new Vector3(Items[i].transform.localPosition.x, dis, Items[i].transform.localPosition.z);              
                    CanvasList[i].alpha= 1 -Mathf.Abs(itemIndex - preInde) * alphaOffset;//不可见就是0
                    Items[i].transform.localScale = Vector3.one * (1 + Mathf.Abs(itemIndex - preInde) * scaleOffset);
                }
                else
                {
                    var offsetFromCenter = Items[i].transform.localPosition - centerVec;
                    float arcHeight = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offsetFromCenter.y, 2));
                    float dis = (mRadius > 0 ? arcHeight : -arcHeight) - mRadius + weight;
                    if (float.IsNaN(dis))
                    {
                        dis = 0;
                    }
                    Items[i].transform.localPosition = new Vector3(dis, Items[i].transform.localPosition.y, Items[i].transform.localPosition.z);
                    CanvasList[i].alpha = 1 - Mathf.Abs(itemIndex - preInde) * alphaOffset;
                    Items[i].transform.localScale = Vector3.one * (1 + Mathf.Abs(itemIndex - preInde) * scaleOffset);
                }
            }
        }

        //根据所有Items ItemName 转int let format排列当前Items 得到当前显示的Item从下到上的物体层级顺序
        private void UpdateItemSort()
        {
            // Worked example with center 3 and items 0..6: 0, 1 and 2 are appended in turn, while
            // 3, 4, 5 and 6 each go to the front, giving 6 5 4 3 0 1 2. The center object then
            // moves last, giving 6 5 4 0 1 2 3.
            var itemporders = Items.OrderBy(v => Convert.ToInt32(v.gameObject.name)).ToList();//对Items排序
            for (int i = 0; i < itemporders.Count; i++)
            {
                int itemIndex = Convert.ToInt32(itemporders[i].gameObject.name);
                SortItemSiblingIndex(itemporders[i].transform, itemIndex);//实现中心位置偏后 赋值比较靠前
            }
            if (centerObj != null)
            {
                centerObj.transform.SetAsLastSibling();//移动中心物体到最后           
            }
        }
        #endregion

        #region 计算中心和第一个物体的显示position
        public int NowShowCenterIndex()
        {
            float ItemPos = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float step = !View.horizontal ? high : weight;
            // Floors the scroll offset in steps and clamps it to 0..DataCount+1; an offset of 250
            // with a step of 111 gives 2.
            return Mathf.Clamp(Mathf.FloorToInt(ItemPos / step), 0, DataCount + 1);
        }
        public float NowShowCenterFloatIndex()
        {
            float ItemPos = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float step = !View.horizontal ? high : weight;
            // Unrounded version of the same value, so an offset of 250 gives 2.25; used for alpha,
            // scale and the circle center.
            return Mathf.Clamp(ItemPos / step, 0, DataCount + 1);//最大最小
        }
        public int NowShowTopIndex()
        {
            float ItemPos = View.horizontal ? -Grid.GetComponent<RectTransform>().anchoredPosition.x : Grid.GetComponent<RectTransform>().anchoredPosition.y;
            float step = !View.horizontal ? high : weight;
            // Subtracts half the visible count from the center index and clamps it to 0..DataCount
            // - centerOffest; an offset of 250 with visible 4 gives 2 - 2 = 0.
            return Mathf.Clamp((int)(ItemPos / step) - (loopcount - ShowOffect) / 2, 0, DataCount - centerOffest);
        }

        #endregion
    }
}
