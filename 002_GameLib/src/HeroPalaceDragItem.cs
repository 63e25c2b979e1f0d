/*
 * Lets a hero card be dragged out of a scrolling list while the list keeps scrolling, and draws
 * the card with its formation slot and score rank. DragItem passes every begin, drag and end event
 * on to the ScrollRect given through SetScrollRect, so that must be set before any drag. For each
 * pointer it also keeps a floating copy on the UI canvas that follows the pointer, and it
 * announces drag start and end on the global event bus. HeroPalaceDragItem is filled by InitData,
 * which stores the role and group and calls RefreshItem to find the role in the group's palaces
 * and pick a score icon. It also plays a drop effect when the global drop-down event names its
 * role.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using HonorCore.Misc;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorCore;
using HonorFore.Asset;
using System.Collections.Generic;
using System.Linq;

namespace GameLib
{
    internal class DragItem : MonoSwitch, IBeginDragHandler, IDragHandler, IEndDragHandler
    {

        public bool dragOnSurfaces = true;
        /// <summary>
        /// Keyed by pointerId so each touch has its own copy; OnEndDrag destroys the copy and
        /// stores null but leaves the key in place.
        /// </summary>
        private Dictionary<int, GameObject> m_DraggingIcons = new Dictionary<int, GameObject>();
        /// <summary>
        /// Plane the copy is projected onto: with dragOnSurfaces it follows whatever rect the
        /// pointer is over, otherwise it stays the canvas.
        /// </summary>
        private Dictionary<int, RectTransform> m_DraggingPlanes = new Dictionary<int, RectTransform>();

        ScrollRect mScrollRect;
        public void SetScrollRect(ScrollRect rect)
        {
            mScrollRect = rect;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDragStart);
            // Passed on before the canvas lookup, so the list still scrolls with the same gesture
            // even when no copy is made.
            mScrollRect.OnBeginDrag(eventData);
            var canvas = AppMain.Instance.GetManager<AorUIManager>().transform.Find("AorUICanvas#").GetComponent<Canvas>();
            if (canvas == null)
            {
                return;
            }
            // The copy is reparented to the canvas root and moved last among its siblings so it
            // draws above the list.
            var copy = UIUtils.AddChild(gameObject, null);
            m_DraggingIcons[eventData.pointerId] = copy;
            m_DraggingIcons[eventData.pointerId].transform.SetParent(canvas.transform, false);
            m_DraggingIcons[eventData.pointerId].transform.SetAsLastSibling();
            UIUtils.SetCanvasRaycastParentGroups(copy.transform, false);
            // Only a starting plane; with dragOnSurfaces, SetDraggedPosition replaces it on every
            // call with the rect under the pointer.
            if (dragOnSurfaces)
                m_DraggingPlanes[eventData.pointerId] = transform as RectTransform;
            else
                m_DraggingPlanes[eventData.pointerId] = canvas.transform as RectTransform;

            // Places the copy at the pointer at once instead of waiting for the first OnDrag.
            SetDraggedPosition(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            mScrollRect.OnDrag(eventData);
            SetDraggedPosition(eventData);
        }

        /// <summary>
        /// Projects the screen point onto the current plane's rect using the press camera; when the
        /// projection fails, the copy keeps its last position and rotation. It reads the copy from
        /// m_DraggingIcons, so OnBeginDrag must already have run for this pointer.
        /// </summary>
        private void SetDraggedPosition(PointerEventData eventData)
        {
            if (dragOnSurfaces && eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
                m_DraggingPlanes[eventData.pointerId] = eventData.pointerEnter.transform as RectTransform;

            var rt = m_DraggingIcons[eventData.pointerId].GetComponent<RectTransform>();
            Vector3 globalMousePos;
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlanes[eventData.pointerId], eventData.position, eventData.pressEventCamera, out globalMousePos))
            {
                rt.position = globalMousePos;
                // Takes the plane's rotation so the copy lies flat on a tilted surface.
                rt.rotation = m_DraggingPlanes[eventData.pointerId].rotation;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            mScrollRect.OnEndDrag(eventData);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDragEnd);
            if (m_DraggingIcons[eventData.pointerId] != null)
                GameObject.Destroy(m_DraggingIcons[eventData.pointerId]);

            // The entry is set to null rather than removed, so a later drag with the same pointer
            // id overwrites it.
            m_DraggingIcons[eventData.pointerId] = null;
        }
    }

    internal class HeroPalaceDragItem : MonoSwitch
    {
        Transform mTran;
        HeroPalaceData mPalaceData;
        RoleData mRoleData;
        public RoleData m_roleData
        {
            get { return mRoleData; }
            set { mRoleData = value; }
        }
        RoleItem m_ItemPref;
        CallBack m_callBack;
        Transform mEffect;
        GameObject mEffectObj;
        AorImage m_CurrentFormationText;
        Transform m_CurrentFormationTran;
        bool m_Draging;
        RectTransform m_Rect;
        ScrollRect m_DragScroll;
        bool initModelLock;
        long modelSid;
        AorImage mSorceIcon;
        AorText mSorce;
        /// <summary>
        /// Ranks from lowest to highest, indexed in step with the rows of the level's score table
        /// in RefreshItem.
        /// </summary>
        string[] sorceRank = new string[] { "c", "b", "a", "s" };
        Transform tempParent;
        /// <summary>
        /// Set by RefreshItem to the palace holding this role and the role's 1-based slot there;
        /// both become 0 when the group has palaces but none of them lists the role.
        /// </summary>
        public long mCurPalaceID;
        public int mCurPosIndex;
        public long mCurGroupID;

        void Awake()
        {
            mTran = transform;
            mEffect = mTran.GetChild("effect");
            m_ItemPref = mTran.GetChild<RoleItem>("Role/RoleItemBase");
            m_CurrentFormationTran = mTran.Find("formation");
            m_CurrentFormationText = m_CurrentFormationTran.GetChild<AorImage>("Image/Icon");
            mSorceIcon = transform.GetChild<AorImage>("sorce/Image");
            mSorce = transform.GetChild<AorText>("sorce/sorce");
            m_Rect = transform.GetComponent<RectTransform>();

            // Dispatched before this item subscribes, so this item's own handler does not run for
            // this call.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropDownEffect);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceItemDropDownEffect, DropDownItemEffect);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes so the global bus no longer calls into the destroyed item.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceItemDropDownEffect, DropDownItemEffect);
        }

        /// <summary>
        /// Reacts only in the item whose role uid matches the model's current drop-down uid. The
        /// first time, it loads the effect prefab asynchronously and parents it under the effect
        /// node; later calls switch the effect off and on to restart it. The model's uid is
        /// overwritten once the item has handled it.
        /// </summary>
        void DropDownItemEffect(params object[] arg)
        {
            if (mRoleData != null && HeroPalaceModel.Instance.mCurDropDownHeroUID == mRoleData.uid)
            {
                if (mEffectObj == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_buzhen/UI_buzhen_tubiao01", (GameObject obj) =>
                    {
                        mEffectObj = obj;
                        obj.transform.SetParent(mEffect, false);
                    });
                }
                else
                {
                    mEffectObj.SetActive(false);
                    mEffectObj.SetActive(true);
                }
                HeroPalaceModel.Instance.mCurDropDownHeroUID = "";
            }
        }

        /// <summary>
        /// Stores the data and redraws at once; the group id decides which palaces RefreshItem
        /// searches.
        /// </summary>
        public void InitData(RoleData _roleData, CallBack _callBack, HeroPalaceData data, long curGroupID)
        {
            mPalaceData = data;
            m_roleData = _roleData;
            m_callBack = _callBack;
            mCurGroupID = curGroupID;
            RefreshItem();
        }

        void RefreshItem(bool showFormation = true)
        {
            m_ItemPref.SetData(m_roleData);
            var userConfig = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv);
            var sorce = userConfig.sorce;
            var heroPalaceDatas = HeroPalaceModel.Instance.FindGroupDataByID(mCurGroupID).mHeroPalaceDatas;
            // The first palace listing the role wins and the loop stops; each non-matching palace
            // passed before it clears the slot fields and hides the formation marker.
            for (int i = 0; i < heroPalaceDatas.Count; i++)
            {
                if (heroPalaceDatas[i].mRoleArr.Contains(m_roleData.uid.ToLong()))
                {
                    m_CurrentFormationTran.gameObject.SetActive(true);
                    mCurPalaceID = heroPalaceDatas[i].mBaseConfig.id;
                    // Contains has already proved the id is there, so FindIndex gives 0 or more
                    // and the slot is 1-based: for mRoleArr [7, 0, 42] and id 42 the index is 2
                    // and mCurPosIndex is 3.
                    mCurPosIndex = heroPalaceDatas[i].mRoleArr.ToList().FindIndex(p => p.Equals(m_roleData.uid.ToLong())) + 1;
                    m_CurrentFormationText.LoadImage("Atlas/HeroPalaceAtlas/RGBA/HeroPalaceAtlas_RGBA", heroPalaceDatas[i].mBaseConfig.palaceIconName, img => img.SetNativeSize());
                    break;
                }
                else
                {
                    mCurPalaceID = 0;
                    mCurPosIndex = 0;
                    m_CurrentFormationTran.gameObject.SetActive(false);
                }
            }
            var num = m_roleData.Sorce;
            mSorce.text = num.ToString();
            // Takes the rank of the first table row whose second value is above the score: with
            // row values 100, 200, 300, 400, a score of 250 stops at i = 2 and gives "a". A score
            // at or above every row keeps the default first rank.
            var key = sorceRank[0];
            for (int i = 0; i < sorce.Length; i++)
            {
                var item = sorce[i];
                if (num < item[1])
                {
                    key = sorceRank[i];
                    break;
                }
            }
            mSorceIcon.LoadImage("Atlas/HeroPalaceAtlas/RGBA/HeroPalaceAtlas_RGBA", "icon_" + key, img => img.SetNativeSize());
        }
    }
}
