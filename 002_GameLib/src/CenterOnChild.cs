/*
 * Snaps a horizontal grid inside an AorScrollRect so that one cell sits centered in the viewport.
 * OnStart wires the drag events and builds the list of content x offsets that center each cell.
 * After a drag ends, the list is rebuilt and the nearest offset is chosen. OnUpdate then eases the
 * content toward that offset each frame until it is within 0.01. A CenterOnIndex call made before
 * setup finishes is stored and replayed at the end of OnStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class CenterOnChild : HonorFore.App.MonoSwitch
    {
        public float centerSpeed = 9f;
        /// <summary>
        /// Content x offset that centers each cell, in order; filled by ReCenter and indexed by
        /// CenterOnIndex and FindClosestPos.
        /// </summary>
        private List<float> _childrenPos = new List<float>();
        private AorScrollRect _scrollView;
        private Transform _container;
        public System.Action<GameObject> onCenter;
        private GridLayoutGroup grid;

        private float nextPageThreshold;

        private RectTransform _rectContainer;
        private float _targetPos;
        private bool _centering;

        private bool _InitFinish = false;
        private int cacheIndex = -1;

        protected override void OnStart()
        {
            base.OnStart();
            _scrollView = GetComponent<AorScrollRect>();
            if (_scrollView == null)
            {
                return;
            }

            _container = _scrollView.content;
            _rectContainer = _container.GetComponent<RectTransform>();
            grid = _container.GetComponent<GridLayoutGroup>();

            if (grid == null)
            {
                return;
            }

            // Unrestricted movement means the scroll rect applies no elastic or clamped bounds of
            // its own, so the lerp in OnUpdate alone decides where the content comes to rest.
            _scrollView.movementType = ScrollRect.MovementType.Unrestricted;
            _scrollView.onEndDragUnityEvent.AddListener(OnEndDrag);
            _scrollView.onDragUnityEvent.AddListener(OnDrag);
            
			ReCenter ();
            _InitFinish = true;
            // A CenterOnIndex call that arrived before setup finished is applied now.
            if (cacheIndex != -1)
            {
				CenterOnIndex (cacheIndex);
            }
        }

        public void CenterOnIndex(int index)
        {
			if (_InitFinish) 
            {
				// Once initialized, indexes past the end of the offset list are ignored.
				if (_childrenPos.Count > index) {
					_centering = true;
					_targetPos = FindClosestPos (_childrenPos [index]);
				}
            }
            else
            {
                cacheIndex = index;
            }
        
        }

        protected override void OnUpdate()
        {
            if (_centering)
            {
                Vector3 pos = _rectContainer.anchoredPosition;
                // Each frame moves centerSpeed*deltaTime of the remaining gap, e.g. 9 * 0.016 ≈
                // 14% at 60 fps, so the motion slows as it nears the target.
                pos.x = Mathf.Lerp(_rectContainer.anchoredPosition.x, _targetPos, centerSpeed * Time.deltaTime);
                _rectContainer.anchoredPosition = pos;

                if (Mathf.Abs(_rectContainer.anchoredPosition.x - _targetPos) < 0.01f)
                {
                    _centering = false;
                }
            }
            base.OnUpdate();
        }

        public void ReCenter()
        {
            _childrenPos.Clear();
            // Offset that puts the first cell's center at the viewport center: a 600-wide viewport
            // with 200-wide cells gives 200, and with spacing 20 the next entries are -20 and
            // -240.
            float startPos = (_scrollView.GetComponent<RectTransform>().rect.width / 2) - (grid.cellSize.x / 2);
            nextPageThreshold = grid.cellSize.x / 2;
            nextPageThreshold = Mathf.Abs(nextPageThreshold);
            _childrenPos.Add(startPos);
            // The first offset is always added; each active child among the first childCount-1
            // adds one more, one cell plus spacing further left.
            for (int i = 0; i < _container.childCount-1; i++)
            {
                if (_container.GetChild(i).gameObject.activeSelf)
                {
                    startPos -= grid.cellSize.x + grid.spacing.x;
                    _childrenPos.Add(startPos);
                }
            }
        }

        public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            ReCenter();
            _centering = true;
            _targetPos = FindClosestPos(_container.localPosition.x);
        }

        public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            _centering = false;
        }

        float FindClosestPos(float currentPos)
        {
            int closestPosIndex = 0;
            float closestPos = 0f;
            float distance = float.PositiveInfinity;
            for (int i = 0; i < _childrenPos.Count; i++)
            {
                float childPosition = _childrenPos[i];
                var tempChildPosition = Mathf.Abs(childPosition - currentPos);
                // A later entry wins only if it is closer by more than half a cell
                // (nextPageThreshold). With offsets 200 and -20, cell 200 and position 80, the
                // distances are 120 and 100; 100+100 is not below 120, so 200 is kept.
                if ((tempChildPosition + nextPageThreshold) < distance)
                {
                    distance = tempChildPosition;
                    closestPos = childPosition;
                    closestPosIndex = i;
                }
            }

            // onCenter receives the container child at the chosen list index.
            var go = _container.GetChild(closestPosIndex).gameObject;
            if (onCenter != null)
            {
                onCenter(go);
            }

            return closestPos;
        }
    }
}
