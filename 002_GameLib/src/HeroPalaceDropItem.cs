/*
 * Drives one UI slot of a hero palace, showing whether its position is locked, unlockable or open
 * and which role stands in it. InitData is the central refresh: it reads the slot's entry in
 * mData.mRoleArr and the per-index rules in mData.mBaseConfig, then sets visibility, unlock text
 * and cost, the role's 3D render view and its score rank. Dropping a HeroPalaceDragItem sends
 * SetHeroPos; its callback reruns InitData and broadcasts HeroPalaceItemDropUp. A filled slot can
 * itself be dragged: OnBeginDrag lifts it onto the UI stage, OnDrag follows the pointer, and
 * OnEndDrag puts it back under mRoot.
 */
using HonorFore.GUI.AorUI.Components;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameLib {
    class HeroPalaceDropItem : MonoSwitch, IDropHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
		AorButton mClick;
        Transform mBG;
        Transform mCanAdd;
        Transform mOpenLockRoot;
        AorRawImage mOpenLockBG;
        AorText mOpenLockText;
        Transform mCostRoot;
        AorText mOpenLockCostText;
        Transform mRoleInfo;
        AorRawImage mIcon;
        RenderTXView mRenderTxView;
        AorText mName;
        AorText mSorce;
        AorImage mSorceIcon;
        /// <summary>
        /// True when the slot's mRoleArr entry is zero or more; InitData treats a negative entry as
        /// a locked position.
        /// </summary>
        bool mIsOpen;
        public RoleData mRoleData;
        public int mIndex; //当前项索引
        HeroPalaceData mData;
        DropHeroPalace mDropHeroPalace; //拖拽区域
        CanvasGroup mCanvasGroup;
        AorButton mOpenLock;
        bool isCanOpen; //开启条件判断
        Transform mEffect;
        GameObject mEffectObj;
        /// <summary>
        /// Indexed by the first score threshold row that the role's score falls below, so the rows
        /// of the config's sorce table decide which ranks can be shown.
        /// </summary>
        private string[] sorceRank = new string[] { "c", "b", "a", "s" };
        /// <summary>
        /// Parent captured by InitData; OnEndDrag returns the slot here after it was lifted onto
        /// the stage.
        /// </summary>
        Transform mRoot;
        GameObject mSorceObj;
        Canvas mCanvas;
        GameObject mOpenLockEffect;
        RoleModelRenderView mRenderView;
        /// <summary>
        /// Set when a role model starts loading and cleared by the render view's callback; OnDrop
        /// ignores drops while it is set.
        /// </summary>
        bool isLoadRoleIng;
        public override void OnAwake()
        {
            // Every child path below must exist in the slot's hierarchy. mIcon and mRenderTxView
            // are two components on the same "RoleInfo/Icon" node.
            base.OnAwake();
			mClick = transform.GetComponent<AorButton>();
			mClick.onClick.AddListener(Click);
			mBG = UIUtils.GetChild(transform, "bg");
			mCanAdd = UIUtils.GetChild(transform, "canAdd");
			mOpenLockRoot = UIUtils.GetChild(transform, "OpenLockCondition");
			mOpenLockBG = UIUtils.GetChild<AorRawImage>(transform, "OpenLockCondition");
			mOpenLockText = UIUtils.GetChild<AorText>(transform, "OpenLockCondition/Text");
			mCostRoot = UIUtils.GetChild(transform, "OpenLockCondition/cost");
			mOpenLockCostText = UIUtils.GetChild<AorText>(transform, "OpenLockCondition/cost/text");
			mRoleInfo = UIUtils.GetChild(transform, "RoleInfo");
			mIcon = UIUtils.GetChild<AorRawImage>(transform, "RoleInfo/Icon");
			mRenderTxView = UIUtils.GetChild<RenderTXView>(transform, "RoleInfo/Icon");
			mName = UIUtils.GetChild<AorText>(transform, "RoleInfo/Name");
			mSorce = UIUtils.GetChild<AorText>(transform, "RoleInfo/sorce/sorce");
			mSorceIcon = UIUtils.GetChild<AorImage>(transform, "RoleInfo/sorce/Image");
			mOpenLock = UIUtils.GetChild<AorButton>(transform, "OpenLockCondition/OpenBtn");
            mSorceObj = UIUtils.GetChild(transform, "RoleInfo/sorce").gameObject;
            mEffect = UIUtils.GetChild(transform, "Effect");
        }

        void Click()
        {
            
        }

        protected override void OnStart()
        {
            base.OnStart();
            // OnDestroy removes the global listener added here, so the two must stay paired.
            mOpenLock.onClick.AddListener(OpenLockPosition);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.HeroPalaceItemDropDown, HeroPalaceItemDropDown);
        }

        /// <summary>
        /// 激活位置处理
        /// </summary>
        void OpenLockPosition()
        {
            if (!isCanOpen)
            {
                return;
            }
            // Element 1 is the diamond price. For example, if this slot's entry is {x, 50}, the
            // dialog shows 50.
            int[] openDiamondCondition = mData.mBaseConfig.openDiamondCondition[mIndex];
            PopViewManager.Instance.ShowConfirmView(Lang.get("HeroPalaceTips19", openDiamondCondition[1]),Lang.get("Common_Title"), "", (object[] arg) =>
            {
                // The balance is checked inside the confirm callback, so it is the balance at the
                // moment the player confirms that counts.
                if (PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb) >= openDiamondCondition[1])
                {
                    // The server takes a 1-based position (mIndex + 1), while the local model and
                    // mRoleArr use the 0-based mIndex.
                    GameNetBase.getNet<HeroPalaceNet>().HeroPalaceUnlock((int)mData.mBaseConfig.id, mIndex + 1, () =>
                    {
                        HeroPalaceModel.Instance.OpenPalaceDataPos((int)mData.mBaseConfig.id, mIndex);
                        // Writing 0 makes InitData see the slot as open (entry >= 0), so the lock
                        // widgets hide and the slot shows as empty or filled by mRoleData.
                        mData.mRoleArr[mIndex] = 0;
                        InitData(mIndex, mData, mRoleData);
                    });
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip5"), 0.5f, 0f);
                }
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The render view is created by ResourceTool and is never parented under this slot
            // here, so it has to be destroyed explicitly.
            if (mRenderView != null)
            {
                UnityEngine.Object.Destroy(mRenderView.gameObject);
            }
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.HeroPalaceItemDropDown, HeroPalaceItemDropDown);
        }

        void HeroPalaceItemDropEffect()
        {
            // The first call loads the effect asynchronously and parents it under mEffect. Later
            // calls switch the existing object off and on to replay it.
            if (mEffectObj == null)
            {
                ResourceTool.CreatObj("Effect/uiEffect/UI_yingxiongdiantang_effect/ui_yingxiongshangzhen_effect", (obj) =>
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
        }

        //处理其他地方重复拖拽角色 
        void HeroPalaceItemDropDown(params object[] args)
        {
            // args[0] is the role uid, compared as a string. Only the reference is cleared; the
            // slot's widgets are left as they are.
            string uid = args[0].ToString();
            if (mRoleData != null && uid == mRoleData.uid)
            {
                mRoleData = null;
            }
        }

        public void SetDropHeroPalace(DropHeroPalace drop)
        {
            mDropHeroPalace = drop;
            // OnBeginDrag and OnEndDrag toggle blocksRaycasts on this CanvasGroup, so this must be
            // called before any drag.
            mCanvasGroup = drop.gameObject.GetComponent<CanvasGroup>();
        }

        public void InitData(int index, HeroPalaceData data, RoleData roleData)
        {
            mRoot = transform.parent;
            mIndex = index;
            mData = data;
            // The open state comes only from mRoleArr; the level and VIP checks below decide only
            // whether a locked slot may be unlocked.
            mIsOpen = data.mRoleArr[index] >= 0;
            if (roleData != null)
            {
                // The role is looked up again by sid, so the slot holds the bag's own RoleData
                // instance.
                mRoleData = BagManager.Inst.GetRoleBySID(roleData.sid);
            }
            // The "can add" marker follows the roleData argument, not mRoleData.
            mCanAdd.gameObject.SetActive(mIsOpen && roleData == null);
            mBG.gameObject.SetActive(mIsOpen);
            int[] cardLvCondition = mData.mBaseConfig.openlevelCondition[mIndex];
            int[] openDiamondCondition = mData.mBaseConfig.openDiamondCondition[mIndex];
            int vipCondition = mData.mBaseConfig.VIPOpenCondition[mIndex];
            string title = "";
            // Example: with condition {1, 30}, player level 25 and a VIP condition of 3 at VIP 1,
            // the title becomes the Tips2 text for 30 plus "," and then the Tips4 text for 3. It
            // stays locked and gets the bg_pillar_03 background. Type 2 always adds its text, so
            // only the VIP check can allow unlocking.
            switch (cardLvCondition[0])
            {
                case 1: //主角等级达到
                    if (PlayerModel.Inst.Lv >= cardLvCondition[1])
                    {
                        isCanOpen = true;
                    }
                    else
                    {
                        title = Lang.get("HeroPalaceTips2", cardLvCondition[1]) + ",";
                    }
                    break;
                case 2: //卡牌等级达到
                    title = Lang.get("HeroPalaceTips3", cardLvCondition[1]) + ",";
                    break;
            }
            // Meeting the VIP requirement alone is enough, and any text built above is then
            // dropped.
            if (PlayerModel.Inst.VipLv >= vipCondition || isCanOpen)
            {
                isCanOpen = true;
                title = "";
            }
            else
            {
                title += Lang.get("HeroPalaceTips4", vipCondition);
            }

            if (isCanOpen)
            {
                title = "";
                mCostRoot.gameObject.SetActive(true);
                if (mOpenLockEffect == null)
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_yingxiongdiantang_effect/ui_kejiesuo_effect", (obj) =>
                    {
                        mOpenLockEffect = obj;
                        obj.transform.SetParent(mOpenLockRoot, false);
                    });
                }
                long diamond =  PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb);
                // The price is shown white when the diamond balance covers it, otherwise red.
                mOpenLockCostText.text = ColorTools.HandlerTextAddColor(diamond >= openDiamondCondition[1] ? Color.white : ColorTools.red, openDiamondCondition[1].ToString());
            }
            mOpenLockBG.LoadImage("Texture/HeroPalace/" + (isCanOpen ? "bg_pillar_02" : "bg_pillar_03"));
            mOpenLockText.text = title;
            // The condition text and the lock panel show only on locked slots.
            mOpenLockText.gameObject.SetActive(!mIsOpen);
            mOpenLockRoot.gameObject.SetActive(!mIsOpen);
            mRoleInfo.gameObject.SetActive(roleData != null);
            if (roleData != null)
            {
                InitRoleModelPrefab(index);
                UserConfig baseConfig = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv);
                int[][] sorceArr = baseConfig.sorce;
                int sorce = roleData.Sorce;
                mSorce.text = sorce.ToString();
                string curRank = sorceRank[0];
                // Example: with threshold rows whose element 1 is 100, 200 and 300, a score of 150
                // fails 150 < 100 and passes 150 < 200, so i = 1 and the rank is "b". A score not
                // below any threshold keeps the initial "c".
                for (int i = 0; i < sorceArr.Length; i++)
                {
                    int[] threshold = sorceArr[i];
                    if (sorce < threshold[1])
                    {
                        curRank = sorceRank[i];
                        break;
                    }
                }

                mSorceIcon.LoadImage("Atlas/HeroPalaceAtlas/RGBA/HeroPalaceAtlas_RGBA", "icon_" + curRank, (img) =>
                {
                    img.SetNativeSize();
                });
                mName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality2(roleData.Stage), roleData.name);
                
            }
            else
            {
                // Clearing the render view stops an emptied slot from still showing the previous
                // model.
                if (mRenderView != null)
                {
                    mRenderView.Clear();
                }
            }
        }

        void InitRoleModelPrefab(int index)
        {
            // Element 0 of size_x_y_z is a uniform scale, and elements 1 to 3 are the model's
            // position.
            isLoadRoleIng = true;
            RoleConfig config = mRoleData.baseConfig;
            Vector3 modelPose = new Vector3(config.size_x_y_z[1], config.size_x_y_z[2], config.size_x_y_z[3]);
            Vector3 scale = Vector3.one * config.size_x_y_z[0];
            if (mRenderView == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (obj) =>
                {
                    // The load completes asynchronously. Unity's overloaded null check catches a
                    // slot destroyed meanwhile, and the orphaned prefab is then destroyed.
                    if (obj == null) return;
                    if (this == null || this.gameObject == null)
                    {
                        UnityEngine.Object.Destroy(obj);
                        return;
                    }
                    obj.name = index.ToString();
                    // Each slot's prefab sits at y = 1000 × index, for example y 2000 for index 2,
                    // so different slots' models stay apart in world space.
                    obj.transform.position = new Vector3(0, (1000 * index), 0);
                    obj.transform.localScale = Vector3.one;
                    mRenderView = obj.GetComponent<RoleModelRenderView>();
                    mRenderView.InitRoleRenderView(config, mRenderTxView, modelPose, scale, (o) =>
                    {
                        isLoadRoleIng = false;
                    });
                });
            }
            else
            {
                mRenderView.InitRoleRenderView(config, mRenderTxView, modelPose, scale, (o) =>
                {
                    isLoadRoleIng = false;
                });
            }
           
        }

        public void OnDrop(PointerEventData data)
        {
            // Drops are refused while a model is still loading or while the slot is locked.
            if (isLoadRoleIng)
                return;
            if (!mIsOpen) return;
            HeroPalaceDragItem mDragItem =data.pointerDrag.GetComponent<HeroPalaceDragItem>();
            if (mDragItem == null) return;
            // A role already placed somewhere in this palace, matched by its uid parsed to long,
            // cannot be dropped again.
            if (mData.mRoleArr.Contains(StringUtils.ToLong(mDragItem.m_roleData.uid)))
            {
                return;
            }
            RoleData tempRoleData = null;
            if (mDragItem.m_roleData != null)
            {
                if (mRoleData != null)
                {
                    // The displaced role's uid is broadcast so that whichever slot holds that
                    // RoleData drops its reference.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropDown, mRoleData.uid);
                }
                tempRoleData = BagManager.Inst.GetRoleDataByUid(mDragItem.m_roleData.uid);
                // The server gets the 1-based slot and the drag item's group id. Local state
                // changes only in the success callback.
                GameNetBase.getNet<HeroPalaceNet>().SetHeroPos((int)mData.mBaseConfig.id, tempRoleData.uid, mIndex + 1,
                    (int)mDragItem.mCurGroupID, () =>
                    {
                        // A role that came from another, nonzero palace is announced with that
                        // palace id so its old position can be released.
                        if (mDragItem.mCurPalaceID != 0 && mDragItem.mCurPalaceID != mData.mBaseConfig.id)
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropDown, mDragItem.m_roleData.uid, mDragItem.mCurPalaceID);
                        }
                        InitData(mIndex, mData, tempRoleData);
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceItemDropUp, mDragItem.m_roleData.uid, mIndex);
                        HeroPalaceItemDropEffect();
                    });
            }
        }

        public void OnPointerEnter(PointerEventData data)
        {

        }

        public void OnPointerExit(PointerEventData data)
        {
            
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Only a slot that holds a role can be dragged. The same guard is in OnBeginDrag and
            // OnDrag.
            if (mRoleData == null) return;
            var draggedImage = m_DraggingIcons[eventData.pointerId].GetComponent<CanvasGroup>();
            // Raycasts on the dragged object were turned off in OnBeginDrag so the drop target
            // under the pointer could be hit; they are restored here, and the drop area stops
            // catching raycasts again.
            draggedImage.blocksRaycasts = true;
            mCanvasGroup.blocksRaycasts = false;
            if (m_DraggingIcons.Count > 0)
            {
                // The temporary sorting Canvas is destroyed two frames later rather than at once.
                GameUtils.DelayFrameExcute(2, () =>
                {
                    GameObject.Destroy(mTempCanvas);
                });
                
                mSorceObj.SetActive(true);
                mName.gameObject.SetActive(true);
                // The slot goes back under the parent recorded by InitData, at local zero, with
                // its name and score shown again.
                transform.SetParent(mRoot, false);
                transform.localPosition = Vector3.zero;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (mRoleData == null) return;
            SetDraggedPosition(eventData);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (mRoleData == null) return;
            // The root canvas is looked up by the object name "AorUICanvas#". Without it the drag
            // does not start.
            var rootCanvas = AppMain.Instance.GetManager<AorUIManager>().transform.Find("AorUICanvas#").GetComponent<Canvas>();
            if (rootCanvas == null) return;
            mCanvasGroup.blocksRaycasts = true;
            m_DraggingIcons[eventData.pointerId] = gameObject;
            // The slot itself is moved onto the UI stage as the last sibling, so it draws above
            // the other slots while it follows the pointer.
            m_DraggingIcons[eventData.pointerId].transform.SetParent(AppMain.Instance.GetManager<AorUIManager>().Stage, false);
            m_DraggingIcons[eventData.pointerId].transform.SetAsLastSibling();
            var group = m_DraggingIcons[eventData.pointerId].GetComponent<CanvasGroup>();
            if (group == null) group = m_DraggingIcons[eventData.pointerId].AddComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            if (dragOnSurfaces)
                m_DraggingPlanes[eventData.pointerId] = transform as RectTransform;
            else
                m_DraggingPlanes[eventData.pointerId] = rootCanvas.transform as RectTransform;
            // An overriding Canvas with sorting order 1 keeps the dragged slot above its
            // surroundings. OnEndDrag destroys it, and Unity's null check makes the next drag add
            // a new one.
            if (mTempCanvas == null)
            {
                mTempCanvas = gameObject.AddComponent<Canvas>();
            }
            mTempCanvas.overrideSorting = true;
            mTempCanvas.sortingOrder = 1;
            SetDraggedPosition(eventData);
            mSorceObj.SetActive(false);
            mName.gameObject.SetActive(false);
        }

        Canvas mTempCanvas;
        public bool dragOnSurfaces = true;
        /// <summary>
        /// Both maps are keyed by pointer id, and OnEndDrag reads its pointer's entry without
        /// removing it.
        /// </summary>
        private Dictionary<int, GameObject> m_DraggingIcons = new Dictionary<int, GameObject>();
        private Dictionary<int, RectTransform> m_DraggingPlanes = new Dictionary<int, RectTransform>();
        private void SetDraggedPosition(PointerEventData eventData)
        {
            if (m_DraggingIcons[eventData.pointerId] == null)
                return;

            // When dragOnSurfaces is set, the projection plane switches to whatever RectTransform
            // the pointer is over.
            if (dragOnSurfaces && eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform != null)
                m_DraggingPlanes[eventData.pointerId] = eventData.pointerEnter.transform as RectTransform;

            var rt = m_DraggingIcons[eventData.pointerId].GetComponent<RectTransform>();
            Vector3 globalMousePos;
            // The screen point is projected onto the plane with the press camera. If the
            // projection fails, the slot keeps its last position.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(m_DraggingPlanes[eventData.pointerId], eventData.position, eventData.pressEventCamera, out globalMousePos))
            {
                rt.position = globalMousePos;
                // Copying the plane's rotation keeps the dragged slot aligned with the surface
                // under the pointer.
                rt.rotation = m_DraggingPlanes[eventData.pointerId].rotation;
            }
        }
    }
}
