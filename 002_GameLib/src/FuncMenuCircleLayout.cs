/*
 * Arranges menu buttons into fixed slot objects, which are this object's own children, and
 * animates them in and out. Each registered button is reparented into a slot chosen by how many
 * buttons are shown. It gets icon and label offsets by its list position and loads a cloud sprite
 * named after its slot. GetIconOrderByCount maps a count of 1 to 6 to slot indexes, and SetShowNum
 * applies that mapping and hides the surplus. ShowBtnCircle then scales the first ShowBtnNum
 * buttons in or out one after another through a single DOTween sequence, so SetShowNum must run
 * first for any button to animate.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    public class FuncMenuCircleLayout : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Seconds between the start of one button's scale tween and the next in ShowBtnCircle.
        /// </summary>
        private float delay = 0.15f;

        /// <summary>
        /// 按钮子对象集合
        /// </summary>
        private List<Transform> mItemList = new List<Transform>();

        /// <summary>
        /// Number of buttons, counted from the front of mItemList, that SetShowNum placed and
        /// ShowBtnCircle animates.
        /// </summary>
        private int _showBtnNum = 0;

        public int ShowBtnNum
        {
            get { return _showBtnNum; }
        }

        public int ChildCount
        {
            get { return mItemList.Count; }
        }

        public bool AddChild(Transform tran)
        {
            if (mItemList == null)
            {
                mItemList = new List<Transform>();
            }

            // One button per slot: once the list holds as many buttons as this object has
            // children, new ones are refused.
            if (mItemList.Count == transform.childCount)
            {
                return false;
            }

            mItemList.Add(tran);
            // The new button goes into the slot whose index equals its list position.
            SetItemChild(ChildCount - 1, ChildCount - 1);

            return true;
        }

        public bool SetItemChild(int _listIndex, int _newIndex)
        {
            if (mItemList == null)
            {
                mItemList = new List<Transform>();
            }
            // Only the list index is range-checked here; _newIndex must be a valid child index of
            // this object.
            if (_listIndex >= mItemList.Count)
            {
                return false;
            }

            Transform _item = mItemList[_listIndex];
            Transform _parent = transform.GetChild(_newIndex);
            if (_parent == null)
            {
                return false;
            }


            // Passing false keeps the button's local layout values relative to the new slot, and
            // the position is then zeroed so the button sits at the slot's origin.
            _item.SetParent(_parent, false);
            _item.localPosition = Vector3.zero;
            
            var iconNode = _item.Find("Icon");
            if (iconNode != null)
            {
                // Offsets depend on list position (1-based), not on the slot, so a button keeps
                // its icon and label placement when it moves between slots.
                iconNode.localPosition = GetIconHeight(_listIndex + 1);
            }

            var writingNode = _item.Find("Writing");
            if (writingNode != null)
            {
                writingNode.localPosition = GetTextHeight(_listIndex + 1);
            }
            
            AorImage image = _item.GetComponent<AorImage>();
            // The sprite name is built from the slot, so slot 2 loads btn_cloud_03; the image is
            // resized to the sprite once loading finishes.
            image.LoadImage("Atlas/MapTownView/RGBA/MapTownViewAtlas_RGBA", "btn_cloud_0" + (_newIndex + 1), delegate(AorImage img)
            {
                img.SetNativeSize();
            });
            return true;
        }
        /// <summary>
        /// Icon offset for list positions 1 to 6; any other position gets zero.
        /// </summary>
        private Vector3 GetIconHeight(int _index)
        {
            Vector3 _height = Vector3.zero;
            
            switch (_index)
            {
                case 1:
                    _height = new Vector3(0, 36, 0);
                    break;
                case 2:
                    _height = new Vector3(0, 36, 0);
                    break;
                case 3:
                    _height = new Vector3(0, 34.8f, 0);
                    break;
                case 4:
                    _height = new Vector3(0, 33.1f, 0);
                    break;
                case 5:
                    _height = new Vector3(3, 36, 0);
                    break;
                case 6:    
                    _height = new Vector3(3, 36, 0);
                    break;
            }

            return _height;
        }
        /// <summary>
        /// Label offset for list positions 1 to 6; any other position gets zero.
        /// </summary>
        private Vector3 GetTextHeight(int _index)
        {
            Vector3 _height = Vector3.zero;
            
            switch (_index)
            {
                case 1:
                    _height = new Vector3(0, 3.8f, 0);
                    break;
                case 2:
                    _height = new Vector3(0, 8.1f, 0);
                    break;
                case 3:
                    _height = new Vector3(0, 8f, 0);
                    break;
                case 4:
                    _height = new Vector3(0, 8f, 0);
                    break;
                case 5:
                    _height = new Vector3(0, 9.5f, 0);
                    break;
                case 6:    
                    _height = new Vector3(0, 3.8f, 0);
                    break;
            }

            return _height;
        }

        /// <summary>
        /// 获取子按钮
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Transform GetChild(int index)
        {
            if (mItemList == null)
            {
                return null;
            }

            if (index >= ChildCount)
            {
                return null;
            }

            return mItemList[index];
        }

        /// <summary>
        /// 按钮在父节点索引
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetChildIndex(int index)
        {
            // A missing list or an out-of-range index yields 0, the same value returned for a
            // button in the first slot.
            if (mItemList == null)
            {
                return 0;
            }

            if (index >= ChildCount)
            {
                return 0;
            }
            Transform _child = mItemList[index];
            // The index is that of the slot parent, since buttons are reparented into slots.
            return _child.parent.GetSiblingIndex();
        }
        
        /// <summary>
        /// 更新按钮层级
        /// </summary>
        private void UpdateBtnOrder()
        {
            // Uses the order for the total number of registered buttons, so every button is moved
            // again whenever one is added through AddChildAutoUpdate.
            List<int> _iconOrder = GetIconOrderByCount(ChildCount);
            for (int i = 0; i < mItemList.Count; i++)
            {
                SetItemChild(i, _iconOrder[i]);
            }
        }

        /// <summary>
        /// 添加子对象，并刷新按钮孩子节点
        /// </summary>
        /// <param name="tran"></param>
        /// <returns></returns>
        public bool AddChildAutoUpdate(Transform tran)
        {
            if (mItemList == null)
            {
                mItemList = new List<Transform>();
            }

            if (mItemList.Count == transform.childCount)
            {
                return false;
            }

            mItemList.Add(tran);

            UpdateBtnOrder();

            return true;
        }

        /// <summary>
        /// 设置按钮数量
        /// </summary>
        /// <param name="_count"></param>
        public void SetShowNum(int _count)
        {
            // Buttons from position _count onward are deactivated; the first _count are not
            // activated here, which is left to ShowBtnCircle.
            _showBtnNum = _count;
            for (int i = _showBtnNum; i < ChildCount; i++)
            {
                Transform img = GetChild(i);
                img.gameObject.SetActive(false);
            }

            List<int> _iconOrder = GetIconOrderByCount(_showBtnNum);
            for (int i = 0; i < _showBtnNum; i++)
            {
                // Counts outside 1 to 6 map to an empty order, so no button is reparented.
                if (i >= _iconOrder.Count)
                {
                    break;
                }
                SetItemChild(i, _iconOrder[i]);
            }
        }

        //显示顺序
        private List<int> GetIconOrderByCount(int _count)
        {
            List<int> _iconOrderList = new List<int>();
            // Slot indexes for a given number of buttons: 1 button uses slot 2, 3 buttons use
            // slots 1 to 3, and 6 use slots 0 to 5.
            switch (_count)
            {
                case 1:
                {
                    _iconOrderList = new List<int>() {2};
                    break;
                }
                case 2:
                {
                    _iconOrderList = new List<int>() {2, 3};
                    break;
                }
                case 3:
                {
                    _iconOrderList = new List<int>() {1, 2, 3};
                    break;
                }
                case 4:
                {
                    _iconOrderList = new List<int>() {1, 2, 3, 4};
                    break;
                }
                case 5:
                {
                    _iconOrderList = new List<int>() {0, 1, 2, 3, 4};
                    break;
                }
                case 6:
                {
                    _iconOrderList = new List<int>() {0, 1, 2, 3, 4, 5};
                    break;
                }
                default:
                    break;
            }

            return _iconOrderList;
        }

        #region 显示和隐藏按钮

        public bool IsActive
        {
            get { return _isActive; }
        }

        private bool _isActive = false;

        private Sequence mySequence;

        /// <summary>
        /// 显示按钮组时，动画效果展示
        /// </summary>
        /// <param name="_StartValue">开始时缩放比例</param>
        /// <param name="_EndValue">结束时缩放比例</param>
        /// <param name="_Duration">时间</param>
        /// <param name="_OnCompelete">动画结束时回调</param>
        public void ShowBtnCircle(float _StartValue, float _EndValue, float _Duration, bool _IsActive,
            HonorCore.Misc.CallBack _OnCompelete = null, HonorCore.Misc.CallBack _OnStart = null)
        {
            _isActive = _IsActive;
            float _delay = 0f;
            // Stops any running show or hide before a new sequence is built.
            mySequence.Kill();
            mySequence = DOTween.Sequence();

            for (int i = 0; i < _showBtnNum; i++)
            {
                Transform _tran = GetChild(i);
                _tran.localScale = Vector3.one * _StartValue;
                // Showing starts with the buttons hidden, and each is activated when its own tween
                // starts; hiding starts with them visible, and each is deactivated when its tween
                // completes.
                _tran.gameObject.SetActive(!_IsActive);
            }

            mySequence.OnStart(delegate()
            {
                if (_OnStart != null)
                {
                    _OnStart();
                }
            });

            // With no buttons shown, the method returns before the completion callback is
            // registered, so _OnCompelete is not invoked.
            if (_showBtnNum == 0)
            {
                return;
            }

            if (_IsActive)
            {
                int step = 0;
                for (int j = 0; j < _showBtnNum; j++)
                {
                    Transform _tran = GetChild(j);
                    // Staggered start: with 3 buttons the tweens begin at 0, 0.15 and 0.30
                    // seconds, so the whole show lasts 0.30 + _Duration.
                    _delay = delay * step;
                    mySequence.Insert(_delay, _tran.DOScale(_EndValue, _Duration).OnStart(delegate()
                    {
                        _tran.gameObject.SetActive(true);
                    }));
                    step++;
                }
            }
            else
            {
                int step = 0;
                // Hiding runs in reverse list order, so the last button shown is the first to
                // shrink.
                for (int j = _showBtnNum - 1; j >= 0; j--)
                {
                    Transform _tran = GetChild(j);
                    _delay = delay * step;
                    mySequence.Insert(_delay, _tran.DOScale(_EndValue, _Duration).OnComplete(delegate()
                    {
                        _tran.gameObject.SetActive(false);
                    }));
                    step++;
                }
            }

            mySequence.OnComplete(delegate()
            {
                if (_OnCompelete != null)
                {
                    _OnCompelete();
                }
            });
        }

        #endregion
    }
}
