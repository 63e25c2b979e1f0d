/*
 * Lays out a fixed pool of item objects along a circular arc and scrolls them endlessly over a
 * data set of any size. StartUpdataDragInfo stores the data count and callbacks, then restarts the
 * InitItemGameObjectList coroutine, which fills the pool through SetItem. Each item's name holds
 * its unwrapped data index, and its slot is that index modulo loopcount. Dragging and the
 * UITweenSpring momentum both add to mCenterPos. Each OnUpdate places every item on the arc from
 * the fractional centre index, and when the whole-item offset changes it renames the slots that
 * wrapped round and refills them through UpItem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using HonorCore;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

namespace GameLib
{
	/// <summary>
	/// mCenterPos is the scroll state every position is derived from: drag events write it
	/// directly, the spring added in Awake keeps moving it after release, and OnUpdate reads it
	/// every frame.
	/// </summary>
	class LoopScroolList : AorUIComponent, IDragHandler, IEventSystemHandler, IEndDragHandler
	{
		/// <summary>
		/// Scale that SetCenterObj gives to the centre item; every other item is reset to one.
		/// </summary>
		public Vector3 currentScale = Vector3.one;
		/// <summary>
		/// 初始角度-下面那一堆数值是本地转屏幕运算后的角度
		/// </summary>
		public float beginAngle = 90;

		/// <summary>
		/// 是否拖拽中
		/// </summary>
		bool isDrag = false;

		/// <summary>
		/// While enabled, the spring keeps calling MoveTo with a shrinking delta after a drag. It
		/// is disabled during init and during SelectItem's DOTween move, so only one of them writes
		/// mCenterPos at a time.
		/// </summary>
		UITweenSpring moveTween;

		/// <summary>
		/// 前后偏移值,以判断是否值改变
		/// </summary>
		public float OffsetAngle = 20;

		/// <summary>
		/// 滚动方向
		/// </summary>
		public ScrollType m_ScrollType = ScrollType.Horizontal;

		//圆心点
		public float mRadius;
		//自动对齐的坐标
		public float mNewRadius;

		//alpha偏移
		public float alphaOffset;
		//显示item是   偏移量
		int ShowOffect = 3;
		//当前的中心点
		private float mCenterPos;
		//动量
		public float Momentum = 10f;

		private UnityEngine.UI.GridLayoutGroup grid;
		public UnityEngine.GameObject itemPref;
		//缓存列表
		public List<UnityEngine.GameObject> Items;

		/// <summary>
		/// Kept parallel to Items: once an object is created, the same slot in both lists refers to
		/// it.
		/// </summary>
		public List<CanvasGroup> CanvasList;

		bool Horizontal
		{
			get
			{
				return m_ScrollType == ScrollType.Horizontal;
			}
		}
		bool Vertical
		{
			get
			{
				return m_ScrollType == ScrollType.Vertical;
			}
		}
		public enum ScrollType
		{
			Horizontal,
			Vertical,
		}

		//父节点GridLayoutGroup组件
		public UnityEngine.UI.GridLayoutGroup Grid
		{
			get
			{
				// The lookup includes inactive children and this object itself. If none is found,
				// grid stays null, a warning is logged and the search repeats on the next access.
				if (grid == null)
				{
					UnityEngine.UI.GridLayoutGroup[] grids = trans.GetComponentsInChildren<UnityEngine.UI.GridLayoutGroup>(true);
					if (grids.Length > 0)
						grid = grids[0];
					else
						Log.Warning("此处有多个包含GridLayoutGroup子节点,仅使用第一个");
				}
				return grid;
			}
		}

		/// <summary>
		/// item高度+间距
		/// </summary>
		private float high
		{
			get
			{
				// Vertical step per item, truncated to a whole number and then increased by one:
				// cell height 100 with spacing 10.5 gives 110 + 1 = 111.
				return (int)(Grid.cellSize.y + Grid.spacing.y) + 1;
			}
		}

		/// <summary>
		/// 父节点RectTransform组件
		/// </summary>
		private RectTransform trans
		{
			get
			{
				// Looked up again on every access; nothing is cached.
				return GetComponent<RectTransform>();
			}
		}

		/// <summary>
		/// item宽度加间距
		/// </summary>
		private float weight
		{
			get
			{
				// Horizontal step per item, rounded the same way as high. It also serves as a
				// fixed offset in GetItemPosition and SetItemPosition.
				return (int)(Grid.cellSize.x + Grid.spacing.x) + 1;
			}
		}

		UnityEngine.GameObject centerObj;
		/// <summary>
		/// MoveTo compares lastCenterObjIndex with centerObjIndex so the settle callback fires once
		/// per change of centre. centerObj, centerObjIndex and centerDataIndex are written by
		/// SetCenterObj.
		/// </summary>
		int lastCenterObjIndex;
		/// <summary>
		/// Last fractional centre index seen, so UpdateCirclePos can skip repositioning while
		/// nothing has scrolled.
		/// </summary>
		float centerObjIndexFloat;
		private int centerDataIndex;
		private int centerObjIndex;

		public UnityEngine.GameObject ItemPref
		{
			get
			{
				if (itemPref == null)
				{
					// Without an assigned prefab the first child serves as the template; GetChild
					// throws if this object has no children.
					itemPref = transform.GetChild(0).gameObject;
				}
				return itemPref;
			}
		}

		/// <summary>
		/// 瞬间显示的_item个数
		/// </summary>
		public int loopcount
		{
			get
			{
				// Pool size is the whole items that fit in the rect plus ShowOffect spares. Width
				// 600 with step 111 gives (int)5.4 = 5, plus 3 = 8. It is recomputed from the
				// current rect on every access, while Items is only resized in
				// InitItemGameObjectList.
				int num = 0;
				if (Horizontal)
				{
					num = (int)(trans.rect.width / weight);
				}
				else if (Vertical)
				{
					num = (int)(trans.rect.height / high);
				}
				return num + ShowOffect;
			}
		}

		/// <summary>
		/// 移动方向
		/// </summary>
		Vector3 move
		{
			get
			{
				// Axis that GetItemPosition lays consecutive items along. It is negated there, so
				// horizontal items run rightwards and vertical ones downwards.
				Vector3 direction = Vector3.zero;
				if (Horizontal)
				{
					direction = Vector3.left;
				}
				else if (Vertical)
				{
					direction = Vector3.up;
				}
				return direction;
			}
		}
		/// <summary>
		/// 卡片移动方向
		/// </summary>
		Vector3 cellmove
		{
			get
			{
				// Cross-axis direction for the fractional part of a position in GetItemPosition.
				Vector3 direction = Vector3.zero;
				if (Horizontal)
				{
					direction = Vector3.down;
				}
				else if (Vertical)
				{
					direction = Vector3.right;
				}
				return direction;
			}
		}

		int centerOffest
		{
			get
			{
				// Items between the top of the window and the centre: with loopcount 8 and
				// ShowOffect 3, (8 - 3) / 2 = 2.
				return (loopcount - ShowOffect) / 2;
			}
		}

		/// <summary>
		/// 显示数据格式数量
		/// </summary>
		public int DataCount { get; private set; }

		public int NowIndex
		{
			get
			{
				// The top index OnUpdate has last recycled to.
				return index;
			}
		}

		public float rad2deg = 57.29578f;
		/// <summary>
		/// 右0度角度
		/// </summary>
		public float RightAngle = 180;

		/// <summary>
		/// 水平左侧渲染初始角度
		/// </summary>
		public float LeftAngle;

		public int NowShowCenterIndex()
		{
			float offectPos = mCenterPos;
			float items = Horizontal ? weight : high;
			// With mCenterPos 250, step 111 and centerOffest 2 this gives (int)2.25 + 2 = 4. The
			// cast truncates toward zero, so an offset of -50 also gives a top of 0.
			return (int)(offectPos / items) + centerOffest;
		}

		public float NowShowCenterFloatIndex()
		{
			float offectPos = mCenterPos;
			float items = Horizontal ? weight : high;
			// Same as NowShowCenterIndex without truncation, e.g. 2.25 + 2 = 4.25; the fraction
			// drives smooth motion along the arc.
			return (offectPos / items) + centerOffest;
		}

		public int NowShowTopIndex()
		{
			float offectPos = mCenterPos;
			float items = Horizontal ? weight : high;
			// OnUpdate recycles slots whenever this differs from index.
			return (int)(offectPos / items);
		}

		void Awake()
		{
			// The spring feeds mCenterPos through MoveTo. momentumAmount is Momentum scaled by
			// 0.05, so the default 10 gives 0.5.
			moveTween = gameObject.AddComponent<UITweenSpring>();
			moveTween.OnCallBack = MoveTo;
			moveTween.IsUseCallBack = true;
			moveTween.momentumAmount = Momentum * 0.05f;
			moveTween.strength = 2.0f;
			moveTween.OnMoveEndBack = () =>
			{
				if (OnMoveTweenEndCallBack != null)
				{
					OnMoveTweenEndCallBack();
				}
			};
		}

		public void MoveTo(Vector3 delta)
		{
			//调整位置
			if (delta.magnitude < 3)
			{
				if (OnMoveTweenEndCallBack != null)
				{
					if (lastCenterObjIndex != centerObjIndex)
					{
						lastCenterObjIndex = centerObjIndex;
						if (OnMoveTweenEndCallBack != null)
							OnMoveTweenEndCallBack();
					}
				}
			}

			// Only the component along the scroll axis moves the list.
			if (Horizontal)
			{
				mCenterPos += delta.x;
			}
			if (Vertical)
			{
				mCenterPos += delta.y;
			}
		}

		/// <summary>
		///
		/// </summary>
		/// <param name="datacount">数据数量</param>
		/// <param name="up">回调</param>
		/// <param name="_prefPath">预制加载路径，不传则表示预制的节点已经有</param>
		/// <param name="_jumpIndex">起始跳转到的下标</param>
		public void StartUpdataDragInfo(int datacount, Action<Transform, int> up, string _prefPath = null, int _jumpIndex = 0, Action<Transform, int> centerCall = null, Action onMoveTweenEndCall = null)
		{
            // Coroutines cannot start on an inactive object, so the call returns before storing
            // anything.
            if (!gameObject.activeInHierarchy) return;

			// FirstInitItemFinish fires when this many entries have been filled, whether loaded,
			// made from the existing child or reused.
			m_targetCount = Mathf.Min(datacount, loopcount);
			m_currentCount = 0;

			// Turned off so the layout group does not override the arc positions set from
			// OnUpdate.
			Grid.enabled = false;
			DataCount = datacount;
			prefPath = _prefPath;
			jumpIndex = _jumpIndex;

			CenterItem = centerCall;
			UpItem = up;
			OnMoveTweenEndCallBack = onMoveTweenEndCall;

			// Entries left from an earlier call are shown only up to the new count, so surplus
			// slots stay hidden until init reuses them.
			if (Items != null)
			{
				var showCount = Mathf.Min(loopcount, DataCount);
				for (int i = 0; i < Items.Count; i++)
				{
					if (Items[i] != null)
						Items[i].SetActive(i < showCount);
				}
			}
			// Stopping by name halts a refresh or an earlier init still running, so two inits
			// never fill the pool at the same time.
			StopCoroutine("RefreshItem");
			StopCoroutine("InitItemGameObjectList");
			StartCoroutine("InitItemGameObjectList");
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Unity stops coroutines when the object is deactivated, so an init cut off midway
			// (InInit still true) is restarted from the beginning.
			if (InInit)
			{
				StopCoroutine("InitItemGameObjectList");
				StartCoroutine("InitItemGameObjectList");
			}
		}

		string prefPath;

		/// <summary>
		/// With 3 data entries and a pool of 8, FirstInitItemFinish fires at the third filled entry
		/// while the loop still goes on to fill all 8 slots.
		/// </summary>
		int m_targetCount;
		int m_currentCount;

		/// <summary>
		/// item
		/// </summary>
		int jumpIndex;

		/// <summary>
		/// Called with an item transform and a data index already wrapped into 0..DataCount-1.
		/// </summary>
		Action<Transform, int> UpItem;

		Action<Transform, int> CenterItem;

		Action OnMoveTweenEndCallBack;

		//移动到指定index
		public void SelectItem(int _index)
		{
			// Ignored until init has finished and the pool and steps are settled.
			if(InInit || !isInitEnd)
			{
				return;
			}

			// Duration is 0.1 s per item of distance: moving the centre from 4 to 10 takes 0.6 s.
			var toTheTime = Mathf.Abs(_index - NowShowCenterIndex()) * 0.1f;
			var items = Horizontal ? weight : high;

			moveTween.enabled = false;
			// The target (_index - centerOffest) * step is the mCenterPos at which
			// NowShowCenterIndex returns _index: (10 - 2) * 111 = 888, and 888 / 111 + 2 = 10.
			DOTween.To(() =>
			{
				return mCenterPos;
			}, x =>
			{
				mCenterPos = x;
			}, (_index - centerOffest) * items, toTheTime).OnComplete(()=> {
			        moveTween.enabled = true;
			    });
			
		}

		/// <summary>
		/// 调整层级
		/// </summary>
		public void SortItemSiblingIndex(Transform tran, int nowItemIdex)
		{
			//向右
			if (nowItemIdex < centerObjIndex)//最大的index
			{
				// Items before the centre index move to the end of the sibling list, which UGUI
				// draws last and so on top; the rest go to the front.
				tran.SetAsLastSibling();
			}
			else
			{
				tran.SetAsFirstSibling();
			}
		}

		public bool isNeedLook;

		public Vector3 lookPoint;

		/// <summary>
		/// Top index the pool currently represents. Init resets it to 0, and OnUpdate steps it one
		/// item at a time toward NowShowTopIndex.
		/// </summary>
		int index = 0;

		public Action InitItemFinish;
		public Action FirstInitItemFinish;

		/// <summary>
		/// InInit is true while the init coroutine runs, and isInitEnd becomes true only at its
		/// end. An interrupted init therefore keeps SelectItem blocked.
		/// </summary>
		bool InInit;
		bool isInitEnd;
		IEnumerator InitItemGameObjectList()
		{
			InInit = true;
			isInitEnd = false;

			isDrag = false;
			// Dragging and the spring are blocked while the pool is rebuilt, so mCenterPos cannot
			// move under it.
			moveTween.enabled = false;

			// The item at half the pool (4 of 8) anchors the circle. centerVec is placed mRadius
			// below it for horizontal lists, or mRadius to its right for vertical ones.
			var dataCount = loopcount / 2;
			var centerItemY = GetItemPosition(dataCount);

			if (Horizontal)
			{
				centerVec = centerItemY - new Vector3(0, mRadius);
			}
			else
			{
				centerVec = centerItemY + new Vector3(mRadius, 0);
			}
			yield return null;

			if (Items == null)
			{
				Items = new List<GameObject>();
			}
			if (CanvasList == null)
			{
				CanvasList = new List<CanvasGroup>();
			}

			Items = GameUtils.SetListSize<GameObject>(Items, loopcount);
			CanvasList = GameUtils.SetListSize<CanvasGroup>(CanvasList, loopcount);
			var combiner = new AsyncCombiner();
			// This extra handle is finished only after the fill loop and a frame wait, so the
			// completion call registered below cannot fire while handles are still being created.
			var combinerHandle = combiner.CreateAsyncHandle();
			combiner.AddCompletionCall(() =>
			{
				if (InitItemFinish != null)
				{
					InitItemFinish();
				}
			});
			for (int i = 0; i < loopcount; i++)
			{
				var dataIndex = i;
				// During init the data index and slot are both i, since i < loopcount.
				var slot = dataIndex % loopcount;

				SetItem(dataIndex, slot, prefPath, combiner.CreateAsyncHandle());
			}
			yield return null;
			combinerHandle.Finish();
			// Resetting index to 0 matches the names 0..loopcount-1 just given. If mCenterPos
			// already points elsewhere, the next OnUpdate steps index toward it.
			index = 0;
			UIUtils.AddCanvasGroup(transform);

			InInit = false;
			moveTween.enabled = true;
			isDrag = true;
            isInitEnd = true;
		}
			

		/// <summary>
		/// Fills one slot: a missing object is loaded from prefPath or cloned from ItemPref, and an
		/// existing one is reused. Every path names the object after the unwrapped index, passes
		/// the wrapped index to UpItem, counts toward m_targetCount and finishes asyncHandle.
		/// </summary>
		void SetItem(int dataIndex, int slot, string prefPath, AsyncCombiner.AsyncHandle asyncHandle)
		{
			//进入此判断是实例化对象
			if (Items[dataIndex % loopcount] == null)
			{
				if (!string.IsNullOrEmpty(prefPath))
				{
					ResourceTool.CreatObj(prefPath, (t) =>
					{
						// If this component was destroyed before the load callback arrives, the
						// new object is destroyed instead of joining the pool.
						if (this == null || this.gameObject == null)
						{
							GameObject.Destroy(t);
							return;
						}
						t.SetActive(true);
						t.transform.SetParent(Grid.transform, false);
						t.transform.localScale = Vector3.one;

						if(isNeedLook)
							Quaternion.LookRotation(Vector3.forward,lookPoint);

						// Each item is anchored at its parent's top-left corner and sized to the
						// grid cell.
						t.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
						t.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
						t.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
						Items[slot] = t;
						if (t.GetComponent<CanvasGroup>() == null)
						{
							t.AddComponent<CanvasGroup>();
						}
						CanvasList[slot] = t.GetComponent<CanvasGroup>();
						UIUtils.AddCanvasGroupSetIgnoreParentGroups(t.transform, false);
						t.name = dataIndex.ToString();
						// Negative indices wrap from the end: with DataCount 5, -2 becomes 3, and
						// -5 becomes 5, which the next modulo turns into 0. DataCount must be
						// non-zero, since both steps divide by it.
						if (dataIndex < 0)
						{
							dataIndex = DataCount - Mathf.Abs(dataIndex) % DataCount;
						}
						UpItem(Items[slot].transform, Mathf.Abs(dataIndex) % DataCount);
						m_currentCount++;
						if (m_currentCount == m_targetCount)
						{
							if (FirstInitItemFinish != null)
								FirstInitItemFinish();
						}
						asyncHandle.Finish();
					}, ELoadType.Sync);
				}
				else
				{
					var t = UIUtils.AddChild(ItemPref);
					t.SetActive(true);
					t.transform.SetParent(Grid.transform, false);
					t.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
					t.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
					t.GetComponent<RectTransform>().sizeDelta = new Vector2(Grid.cellSize.x, Grid.cellSize.y);
					if (isNeedLook)
						Quaternion.LookRotation(Vector3.forward, lookPoint);
					if (t.GetComponent<CanvasGroup>() == null)
					{
						t.AddComponent<CanvasGroup>();

					}
					// Appends when the list is shorter than slot + 1, otherwise overwrites that
					// slot.
					if (slot + 1 > Items.Count)
					{
						CanvasList.Add(t.GetComponent<CanvasGroup>());
						Items.Add(t);
					}
					else
					{
						CanvasList[slot] = t.GetComponent<CanvasGroup>();
						Items[slot] = t;
					}
					UIUtils.AddCanvasGroupSetIgnoreParentGroups(t.transform, false);
					t.name = dataIndex.ToString();
					if (dataIndex < 0)
					{
						dataIndex = DataCount - Mathf.Abs(dataIndex) % DataCount;
					}
					UpItem(Items[slot].transform, Mathf.Abs(dataIndex) % DataCount);
					m_currentCount++;
					if (m_currentCount == m_targetCount && FirstInitItemFinish != null)
						FirstInitItemFinish();
					asyncHandle.Finish();
				}
			}
			else//Old对象直接赋数据
			{
				// Reused objects are reactivated; UpdateCirclePos later hides those beyond the
				// visible arc.
				Items[slot].SetActive(true);
				Items[slot].name = dataIndex.ToString();
				if (dataIndex < 0)
				{
					dataIndex = DataCount - Mathf.Abs(dataIndex) % DataCount;
				}
				UpItem(Items[slot].transform, Mathf.Abs(dataIndex) % DataCount);
				m_currentCount++;
				if (m_currentCount == m_targetCount && FirstInitItemFinish != null)
					FirstInitItemFinish();
				asyncHandle.Finish();
			}
		}

		/// <summary>
		///
		/// </summary>
		/// <param name="tran"></param>
		/// <param name="value">offectPos+render计数器(0-1)（scale0-1），如果小于中心点则往前递增，反之往后</param>
		public void SetItemPosition(Transform tran, float value)
		{
			if (Horizontal)
			{
				// value counts items from the top of the window, and each unit turns OffsetAngle
				// degrees further round the circle of radius mRadius about pos. With beginAngle
				// 90, OffsetAngle 20 and value 2, the angle is 130°.
				var angle = beginAngle + OffsetAngle * value;
				//values是+-个数的循环
				var x = pos.x + mRadius * Mathf.Cos(angle * 3.14f / 180);
				var y = pos.y + mRadius * Mathf.Sin(angle * 3.14f / 180);
				// isRever mirrors the arc horizontally by negating x.
				tran.localPosition = new Vector3(isRever ? -x : x, y, 0);
				if (rotationPoint1 != null && rotationPoint2 != null)
				{
					// When both reference points are set, the item is tilted by the unsigned
					// world-space angle between point1→point2 and point1→item.
					var tiltAngle = Vector3.Angle(rotationPoint2.position - rotationPoint1.position, tran.position - rotationPoint1.position);
					tran.localEulerAngles = new Vector3(0, 0, tiltAngle);
				}
			}
			else
			{
				Vector3 offect = tran.localPosition - centerVec;
				// Vertical lists use the same angle-to-circle placement, without the tilt.
				var angle = beginAngle + OffsetAngle * value;
				//values是+-个数的循环
				var x = pos.x + mRadius * Mathf.Cos(angle * 3.14f / 180);
				var y = pos.y + mRadius * Mathf.Sin(angle * 3.14f / 180);
				var sqrt = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offect.y, 2));
				var dataz = (mRadius > 0 ? sqrt : -sqrt) - mRadius + weight;
				if (float.IsNaN(dataz))
				{
					dataz = 0;
				}
				tran.localPosition = new Vector3(isRever ? -x : x, y, 0);
			}
		}

		/// <summary>
		/// Circle centre in local space, set during init and read by the positioning methods.
		/// </summary>
		private Vector3 centerVec;
		public Vector3 pos;
		public bool isRever;
		public Transform rotationPoint1;
		public Transform rotationPoint2;

		public Vector3 GetItemPosition(float value)
		{
			float spaceX = Horizontal ? Grid.spacing.x : Grid.spacing.y;
			float spaceY = Horizontal ? Grid.spacing.y : Grid.spacing.x;
			var itemx = value;
			// Along-axis offset is (value mod loopcount) · step minus one spacing. It is then
			// shifted back by half a cell and half a spacing.
			Vector3 versStart = (itemx % loopcount * (Horizontal ? weight : high) - spaceX) * move;
			versStart.x -= weight / 2;
			Vector3 cellmoveVect = (value % 1 * (Horizontal ? high : weight) - spaceY) * cellmove;
			cellmoveVect.y -= high / 2;
			versStart.x -= spaceX / 2;
			cellmoveVect.y -= spaceY / 2;
			var vect = -versStart + cellmoveVect;
			if (Horizontal)
			{
				Vector3 offect = vect - centerVec;
				// The cross-axis coordinate becomes ±sqrt(r² − d²) − r minus one width, where d is
				// the distance from centerVec. With r 500, d 300 and width 111 that is 400 − 500 −
				// 111 = −211. When |d| exceeds |r| the root is NaN and the coordinate falls back
				// to 0.
				var sqrt = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offect.x, 2));
				var dataZ = (mRadius > 0 ? sqrt : -sqrt) - mRadius - weight;
				if (float.IsNaN(dataZ))
				{
					dataZ = 0;
				}
				vect = new Vector3(vect.x, dataZ, vect.z);
			}
			else
			{
				Vector3 offect = vect - centerVec;
				//z代表循环间距，旋转时会导致内外环效果
				var sqrt = Mathf.Sqrt(Mathf.Pow(mRadius, 2) - Mathf.Pow(offect.y, 2));
				// Same curve for vertical lists, with the width added instead of subtracted and
				// the result stored in x.
				var dataX = (mRadius > 0 ? sqrt : -sqrt) - mRadius + weight;
				if (float.IsNaN(dataX))
				{
					dataX = 0;
				}
				vect = new Vector3(dataX, vect.y, vect.z);
			}
			return vect;
		}

		public void RefreshAllShowItem(int _dataCount)
		{
			// DataCount is updated first so the refresh wraps indices against the new size.
			DataCount = _dataCount;
			RefreshAllShowItem();
		}

		public void RefreshAllShowItem()
		{
			StartCoroutine("RefreshItem");
		}

		/// <summary>
		/// 刷新所有的列表
		/// </summary>
		/// <returns></returns>
		IEnumerator RefreshItem()
		{
			if (Items == null)
			{
				yield break;
			}
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i] == null)
				{
					continue;
				}
				// The name holds the unwrapped index, so the same wrapping as SetItem finds the
				// current data entry. The coroutine has no yield besides its early exit, so it
				// completes within StartCoroutine.
				int itemIndex = StringUtils.Str2Int(Items[i].name);
				if (itemIndex < 0)
				{
					itemIndex = DataCount - Mathf.Abs(itemIndex) % DataCount;
				}
				UpItem(Items[i].transform, Mathf.Abs(itemIndex) % DataCount);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			StopCoroutine(InitItemGameObjectList());
		}

		bool isUp, isDown;

		bool isOnCenter = false;
		long realTime = 0, dTime = 0;
		float moveDis = 0;
		float moveTime = 0;
		bool isCanCall = false;

		protected override void OnUpdate()
		{
			base.OnUpdate();
			// Nothing runs until init has finished and the pool has entries.
			if (InInit || Items == null || Items.Count <= 0)
			{
				return;
			}
		
			UpdateCirclePos();
			// Disabled every frame so the layout group never reclaims the positions just set.
			Grid.enabled = false;

			//item循环
			int iOffect = NowShowTopIndex();//滑动偏移量
			if (iOffect == index)
				return;
			// index advances one item per pass until it equals iOffect, so a fling or tween that
			// skips several items still renames every slot in between.
			do
			{
				isUp = iOffect >= index + 1;
				if (isUp)//往上滑，必须在index+1添加一次，因为主体实质是index开始的
				{//移动超过1个index
					for (int i = -1; i < 1 && i < Items.Count; i++)
					{
						// One step up refreshes the slots for index - 1 and index + loopcount.
						// With loopcount 8 and index 0, slot 7 keeps name 7, and slot 0, whose
						// item scrolled off the start, is renamed 8.
						int tampIndex = index + i + loopcount;//计算找到的下一个tamp
						int nextIndex = Mathf.Abs(tampIndex) % loopcount;
						if (tampIndex < 0)
						{
							// Maps a negative index to its slot like a true modulo: with loopcount
							// 8, -1 goes to slot 7 and -8 to slot 0.
							nextIndex = (loopcount - nextIndex) % loopcount;
						}
						if (nextIndex < Items.Count && nextIndex >= 0)
						{
							//防止出现中断报错
							if (Items == null || Items.Count <= nextIndex || Items[nextIndex] == null)
							{
								// An unfilled slot ends the whole update; because index has not
								// advanced, the step is retried on a later frame.
								return;
							}
							Items[nextIndex].name = tampIndex.ToString();
							if (tampIndex < 0)
							{
								tampIndex = DataCount - Mathf.Abs(tampIndex) % DataCount;
							}
							UpItem(Items[nextIndex].transform, Mathf.Abs(tampIndex) % DataCount);
						}
					}
					index++;
				}
				isDown = iOffect <= index - 1;
				if (isDown)//往下滑，必须在index-1添加一次，因为主体实质是index开始的
				{
					for (int i = -1; i < 1 && i < Items.Count; i++)
					{
						// One step down renames the slots for index - 2 and index - 1. With
						// loopcount 8 and index 0, slot 6 is named -2 and slot 7 is named -1, then
						// index becomes -1.
						int tampIndex = index + i - 1;//计算找到的下一个tamp
						int nextIndex = Mathf.Abs(tampIndex) % loopcount;
						if (tampIndex < 0)
						{
							nextIndex = (loopcount - nextIndex) % loopcount;
						}
						if (nextIndex < Items.Count && nextIndex >= 0)
						{
							//防止出现中断报错
							if (Items == null || Items.Count <= nextIndex || Items[nextIndex] == null)
							{
								return;
							}
							Items[nextIndex].name = tampIndex.ToString();
							if (tampIndex < 0)
							{
								tampIndex = DataCount - Mathf.Abs(tampIndex) % DataCount;
							}
							UpItem(Items[nextIndex].transform, Mathf.Abs(tampIndex) % DataCount);
						}
					}
					index--;
				}
			} while (iOffect != index && (isUp || isDown));
		}


		void SetCenterObj(int _index)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				// Names must parse as integers, or Convert throws. The matching item takes
				// currentScale and sets centerObjIndex; the rest return to scale one.
				var itemindex = Convert.ToInt32(Items[i].gameObject.name);
				if (itemindex == _index)
				{
					centerObj = Items[i];
					centerObjIndex = _index;
					_index = Mathf.Abs(_index) % DataCount;
					centerDataIndex = _index;
					centerObj.transform.localScale = currentScale;
				}
				else
				{
					Items[i].transform.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// 开启数据更新
		/// </summary>
		public void UpdateCirclePos()
		{
			float centerIndex = NowShowCenterFloatIndex();//滑动偏移量
			// Skips all repositioning while the fractional centre is unchanged.
			if (centerIndex != centerObjIndexFloat)
			{
				centerObjIndexFloat = centerIndex;
				for (int i = 0; i < Items.Count; i++)
				{
                    if (Items[i] != null)
                    {
                        var tampIdex = StringUtils.ToInt( Items[i].gameObject.name);
                        // The argument counts from the top of the window: the centre item gets
                        // centerOffest and the top item 0.
                        SetItemPosition(Items[i].transform, tampIdex - centerIndex + centerOffest);

                        // Items more than centerOffest + 1 from the centre are hidden: with
                        // centerOffest 2, an item 3.2 away is hidden and one 2.9 away is shown.
                        if (Mathf.Abs(tampIdex - centerIndex) > (centerOffest + 1))
                        {
                            Items[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            Items[i].gameObject.SetActive(true);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// 开启数据更新
		/// </summary>
		public void RefreshCirclePos()
		{
			// Same placement as UpdateCirclePos but unconditional, which forces a layout even when
			// mCenterPos has not moved. Here every entry must be non-null.
			float centerIndex = NowShowCenterFloatIndex();//滑动偏移量
			{
				for (int i = 0; i < Items.Count; i++)
				{
					var tampIdex = Convert.ToInt32(Items[i].gameObject.name);
					SetItemPosition(Items[i].transform, tampIdex - centerIndex + centerOffest);

					if (Mathf.Abs(tampIdex - centerIndex) > (centerOffest + 1))
					{
						Items[i].gameObject.SetActive(false);
					}
					else
					{
						Items[i].gameObject.SetActive(true);
					}
				}
			}
		}

		private void UpdateItemSort()
		{
			if (Items[Items.Count - 1] != null)
			{
				// Sorting ascending and moving each item to the front leaves the highest index
				// first and the lowest last, so lower indices draw on top. The pass runs only when
				// the last pool entry exists.
				List<GameObject> sortItems = Items.OrderBy(v => Convert.ToInt32(v.gameObject.name)).ToList();
				for (int i = 0; i < sortItems.Count; i++)
				{
					if (sortItems[i] != null)
					{
						var tampIdex = Convert.ToInt32(sortItems[i].gameObject.name);
						sortItems[i].transform.SetAsFirstSibling();
					}
				}
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
		}

        public void OnDrag(PointerEventData eventData)
        {
            // Drags are ignored until init sets isDrag. Each event moves mCenterPos by the pointer
            // delta on the scroll axis and feeds the full delta to the spring, which continues the
            // motion after release.
            if (isDrag)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eName.MagicDragonDrag);
                moveTween.enabled = true;
                if (Horizontal)
                {
                    mCenterPos += eventData.delta.x;
                    moveTween.LerpMomentum(eventData.delta);
                }
                if (Vertical)
                {
                    mCenterPos += eventData.delta.y;
                    moveTween.LerpMomentum(eventData.delta);
                }
            }
        }
    }
}
