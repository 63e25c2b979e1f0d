/*
 * Drives one hero or magic-dragon card in a scrollable formation list: it shows the card's icon,
 * level, soldier type and formation badge, and turns a pointer gesture into either list scrolling
 * or dragging the unit into the 3D scene. InitData or InitMagicData binds the data, wires the
 * pointer listener and the global events, and then calls RefreshItem. RefreshItem also sets
 * inFormation, which the drag handlers read to decide whether the card may be lifted. During a
 * gesture, pointer down, drag and up pass through OnItemDragStart, OnItemDragging and
 * OnItemDrapEnd, which share the flags m_Draging, isDraged, isAbleDrag and isModel. They report
 * progress only through Main.Inst.GlobalEvent dispatches, and they borrow the global
 * AorUIEventConfig.PosThreshold for the length of the press.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using HonorFore.GUI.AorUI.events;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// Each instance shows either a RoleData or a MagicDragonData, never both: every binding method
    /// sets one and nulls the other, and m_SelectType decides which one RefreshItem and the drag
    /// handlers read.
    /// </summary>
    class FormationHeroItem : MonoSwitch
    {
        /// <summary>
        /// Listener found on the "Btn" child; it receives the down, drag, up and click callbacks
        /// wired in InitEvent.
        /// </summary>
        AorUIEventListener m_Listener;
        Transform mTran;

        RoleData m_roleData;
        MagicDragonData m_DragonData;

        ItemPref m_ItemPref;

        CallBack m_callBack;

        Transform m_InfoTran;

        Text m_LevelText;
        Text m_CurrentFormationText;

        Transform m_CurrentFormationTran;
        AorImage m_CurrentFormationBack;

        int dataLv;
        /// <summary>
        /// Set on pointer down and cleared on pointer up and in InitBtnState; when it is false,
        /// drag movement goes only to the ScrollRect and pointer up sends no drag-end events.
        /// </summary>
        bool m_Draging = false;                                                      //是否在拖动

        /// <summary>
        /// Reference rectangle used to convert the pointer's screen position into local coordinates
        /// when measuring how far the pointer has moved upward.
        /// </summary>
        RectTransform m_Rect;                                                        //拖动操作区域

        /// <summary>
        /// The parent list's ScrollRect; begin, drag and end calls are forwarded to it by hand so
        /// the list still scrolls while the card has not been lifted.
        /// </summary>
        ScrollRect m_DragScroll;
        ShowFormationType m_Type;                                                    //界面类型

        GameObject m_SelectBG;

        /// <summary>
        /// Defaults to Hero; it selects which data field RefreshItem, the drag handlers and
        /// GetModelPos use.
        /// </summary>
        FormationSelectType m_SelectType = FormationSelectType.Hero;
        /// <summary>
        /// The hero's sid or the dragon's mSid, sent with FormationHeroListCreateModel when the
        /// card is lifted.
        /// </summary>
        long mShowModelId;
        /// <summary>
        /// Scene camera used to cast rays from screen positions onto the floor colliders and to
        /// project hit points back to the screen.
        /// </summary>
        Camera m_SceneCamera;

        RoleItem m_roleItemPref;

        AorImage m_roleSoldierIcon;

        /// <summary>
        /// Exposes the listener's GameObject so other code can reach the card's input target.
        /// </summary>
        public GameObject m_LisenerObj { get { return m_Listener.gameObject; } }

        Transform mEffectRoot;
        /// <summary>
        /// Caches child components by hierarchy path. m_InfoTran and m_CurrentFormationTran are
        /// looked up before their children are searched relative to them, and this must run before
        /// any Init or SetIconItem call, since those use the cached fields.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            mTran = transform;

            m_Listener = mTran.GetChild<AorUIEventListener>("Btn", true);
            m_InfoTran = mTran.Find("info");

            m_roleItemPref = m_InfoTran.GetChild<RoleItem>("RoleItemNew/RoleItemBase", true);
            m_ItemPref = mTran.GetChild<ItemPref>("info/RoleItemNew", true);
            m_LevelText = mTran.GetChild<Text>("info/lv", true);

            m_roleSoldierIcon = mTran.GetChild<AorImage>("info/soldierType", true);

            m_CurrentFormationTran = mTran.Find("info/RoleItemNew/formation");
            m_CurrentFormationText = m_CurrentFormationTran.GetChild<Text>("Text", true);
            m_CurrentFormationBack = m_CurrentFormationTran.GetChild<AorImage>("icon", true);

            m_SelectBG = mTran.Find("info/SelectBG").gameObject;
            mEffectRoot = mTran.Find("info/effect");

            m_Rect = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Holds the global PosThreshold read at pointer down, so OnItemDrapEnd can write it back.
        /// </summary>
        int savedPosThreshold;
        /// <summary>
        /// Guards the global event subscriptions so that repeated InitData or InitMagicData calls
        /// on a reused card register each handler only once; RemoveEvent clears it.
        /// </summary>
        bool isInitEvent;
        /// <summary>
        /// Listener callbacks are removed and re-added on every call, so a recycled card keeps
        /// exactly one handler for each pointer event; the global subscriptions below the guard are
        /// added only on the first call.
        /// </summary>
        void InitEvent()
        {
            InitBtnState();
            m_Listener.onEventDown.RemoveAllListeners();
            m_Listener.onEventDown.AddListener(OnItemDragStart);

            m_Listener.onEventDrag.RemoveAllListeners();
            m_Listener.onEventDrag.AddListener(OnItemDragging);

            m_Listener.onEventUp.RemoveAllListeners();
            m_Listener.onEventUp.AddListener(OnItemDrapEnd);

            m_Listener.onEventClick.RemoveAllListeners();
            m_Listener.onEventClick.AddListener(OnClickHandler);

            if (isInitEvent) return;
            isInitEvent = true;
            AppMain.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, RoleLvUpRefreshItem);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStage, RoleRiseUpRefreshItem);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStar, RoleRiseUpRefreshItem);
            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.FormationViewOutEffect, ShowOutEffect);
            // The swap event is registered on Main.Inst.GlobalEvent rather than AppMain.Instance,
            // so RemoveEvent has to remove it from that same bus.
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemSwap, ItemSwap);
        }

        private void OnDestroy()
        {
            // Unsubscribes from the global buses so they stop calling into a destroyed card.
            RemoveEvent();
        }

        private void RemoveEvent()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, RoleLvUpRefreshItem);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStage, RoleRiseUpRefreshItem);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, RoleRiseUpRefreshItem);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemSwap, ItemSwap);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.FormationViewOutEffect, ShowOutEffect);
            // Resetting the flag lets a later InitEvent subscribe again.
            isInitEvent = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Drops any playing effect, so a card that is disabled and later re-enabled does not
            // show a leftover effect.
            UIUtils.ClearChildren(mEffectRoot);
        }

        /// <summary>
        /// args[0] is either a RoleData, matched by sid against the shown hero, or a long, matched
        /// against the shown dragon's mSid. For example, a long 7 sent while the card shows a hero
        /// finds m_DragonData null, falls to the last else and returns, so only the matching card
        /// plays the effect.
        /// </summary>
        void ShowOutEffect(params object[] args)
        {
            if (args[0] is RoleData && m_roleData != null)
            {
                RoleData roleData = args[0] as RoleData;
                if (m_roleData.sid != roleData.sid)
                    return;
            }
            else if (args[0] is long && m_DragonData != null)
            {
                if (m_DragonData.mSid != (long)args[0])
                    return;
            }
            else
                return;

            // Existing effect children are cleared first so repeated events do not stack effects;
            // 5f is passed to ShowEffect along with the effect's parent.
            UIUtils.ClearChildren(mEffectRoot);
            GameUtils.ShowEffect("Effect/uiEffect/UI_buzhen/UI_buzhen_tubiao01", 5f, mEffectRoot);
        }

        /// <summary>
        /// 按钮状态初始化
        /// </summary>
        void InitBtnState()
        {
            // Turns all four listener callbacks back on and clears the drag flag, so a recycled
            // card never starts in the middle of a drag.
            m_Listener.Click = true;
            m_Listener.Down = true;
            m_Listener.Up = true;
            m_Listener.Drag = true;
            m_Draging = false;
        }

        /// <summary>
        /// Binds a hero and nulls the dragon. The caller's _formationType picks the RefreshItem
        /// branch, and the Dragon branch reads m_DragonData, which is null after this call, so hero
        /// cards need Hero here.
        /// </summary>
        public void InitData(RoleData _roleData, CallBack _callBack, ScrollRect _scrollRect, ShowFormationType _type, FormationSelectType _formationType, Camera _screenCamera)
        {
            UIUtils.ClearChildren(mEffectRoot);
            m_roleData = _roleData;
            m_DragonData = null;
            dataLv = m_roleData.Lv;
            m_callBack = _callBack;
            m_DragScroll = _scrollRect;
            m_Type = _type;
            m_SelectType = _formationType;
            m_SceneCamera = _screenCamera;

            // Events are wired before RefreshItem, which also computes inFormation for the drag
            // handlers.
            InitEvent();
            mShowModelId = m_roleData.sid;
            RefreshItem();
        }

        /// <summary>
        /// Dragon counterpart of InitData: it nulls m_roleData and takes the level and model id
        /// from the dragon's lv and mSid.
        /// </summary>
        public void InitMagicData(MagicDragonData dragonData, CallBack _callBack, ScrollRect _scrollRect, ShowFormationType _type, FormationSelectType _formationType, Camera _screenCamera)
        {
            UIUtils.ClearChildren(mEffectRoot);
            m_DragonData = dragonData;
            m_roleData = null;
            dataLv = m_DragonData.lv;
            m_callBack = _callBack;
            m_DragScroll = _scrollRect;
            m_Type = _type;
            m_SelectType = _formationType;
            m_SceneCamera = _screenCamera;

            InitEvent();
            mShowModelId = dragonData.mSid;
            RefreshItem();
        }

        void OnClickHandler(GameObject obj, PointerEventData pointerEventData)
        {
            // Click runs only if the press never lifted the card (isDraged false), so releasing a
            // lifted card does not also fire the selection callback.
            if (m_callBack != null && !isDraged)
            {
                m_Draging = false;
                // Runs the pointer-up cleanup first: with m_Draging forced to false it sends no
                // drag-end events, but it still ends the scroll drag, restores PosThreshold and
                // hides the selection background.
                OnItemDrapEnd(obj, pointerEventData);

                m_callBack();
            }
        }

        /// <summary>
        /// 英雄升级刷新
        /// </summary>
        void RoleLvUpRefreshItem(params object[] args)
        {
            // args[1] carries the levelled-up role's uid; args[0] is not read here. Dragon cards
            // ignore the event because m_roleData is null.
            string roleUid = (string)args[1];
            if (m_roleData != null && roleUid == m_roleData.uid)
            {
                RefreshItem();
            }
        }

        /// <summary>
        /// Display-only rebinding: it returns early when the same instance is already shown, leaves
        /// events and callbacks untouched, and passes false so the formation badge stays hidden.
        /// </summary>
        public void SetIconItem(RoleData roleData, Camera _sceneCamera)
        {
            if (m_roleData == roleData) return;
            m_DragonData = null;
            m_roleData = roleData;
            m_SelectType = FormationSelectType.Hero;
            m_SceneCamera = _sceneCamera;
            RefreshItem(false);
        }

        public void SetIconItem(MagicDragonData magicData, Camera _sceneCamera)
        {
            if (m_DragonData == magicData) return;
            m_roleData = null;
            m_DragonData = magicData;
            m_SelectType = FormationSelectType.Dragon;
            m_SceneCamera = _sceneCamera;
            RefreshItem(false);
        }

        /// <summary>
        /// Fills the card from the bound data and recomputes inFormation. showFormation only
        /// controls the badge; inFormation is set regardless of it.
        /// </summary>
        void RefreshItem(bool showFormation = true)
        {
            switch (m_SelectType)
            {
                case FormationSelectType.Hero:
                    {
                        m_ItemPref.SetData(m_roleData, false, false);

                        // SetNativeSize runs in the load callback, so the icon takes the loaded
                        // sprite's own size.
                        m_roleSoldierIcon.LoadImage("Atlas/FormationView/RGBA/FormationAtlas_RGBA", GameUtils.GetSoldierSpriteNameByType(m_roleData.baseConfig.commanderType), image =>
                        {
                            image.SetNativeSize();
                        });
                        m_roleSoldierIcon.gameObject.SetActive(true);

                        m_roleItemPref.SetData(m_roleData.Stage, m_roleData.baseConfig.IconBig);
                        m_LevelText.text = Lang.get("Common_Lv", m_roleData.Lv);
                        switch (m_Type)
                        {
                            case ShowFormationType.SlgFormation:
                                {
                                    // CurrentFormationIndex 0 means the hero is in no formation.
                                    // For example, index 3 gives inFormation true, badge text "3"
                                    // and, because 3 is odd, the blue bar; index 2 gives the green
                                    // bar.
                                    inFormation = !(m_roleData.CurrentFormationIndex.Equals(0));
                                    if (m_roleData.CurrentFormationIndex.Equals(0) || !showFormation)
                                    {
                                        m_CurrentFormationTran.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        m_CurrentFormationTran.gameObject.SetActive(true);
                                        m_CurrentFormationText.text = m_roleData.CurrentFormationIndex.ToString();
                                        m_CurrentFormationBack.LoadImage("Atlas/FormationView/RGB/FormationAtlas_RGB", m_roleData.CurrentFormationIndex % 2 == 0 ? "bg_bar_green" : "bg_bar_blue");
                                    }
                                    break;
                                }
                            // In level formations a card never counts as in formation, so the drag
                            // handlers always allow lifting it.
                            case ShowFormationType.LevelFormation:
                                inFormation = false;
                                m_CurrentFormationTran.gameObject.SetActive(false);
                                break;
                        }
                        break;
                    }
                case FormationSelectType.Dragon:
                    {
                        m_ItemPref.SetData(m_DragonData, false, false);
                        m_roleItemPref.SetData(m_DragonData);
                        m_LevelText.text = Lang.get("Common_Lv", m_DragonData.lv);

                        m_roleSoldierIcon.gameObject.SetActive(false);

                        switch (m_Type)
                        {
                            case ShowFormationType.SlgFormation:
                                {
                                    // A return of -1 means the dragon is not in a PVP formation;
                                    // any other value is shown as the badge text, while the bar
                                    // colour comes from the parity of the dragon's state field.
                                    inFormation = !(FormationManager.Instance.GetMagicDragonInFormationInPvp(m_DragonData.mSid) == -1);
                                    if (FormationManager.Instance.GetMagicDragonInFormationInPvp(m_DragonData.mSid) == -1 || !showFormation)
                                    {
                                        m_CurrentFormationTran.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        m_CurrentFormationTran.gameObject.SetActive(true);
                                        m_CurrentFormationText.text = FormationManager.Instance.GetMagicDragonInFormationInPvp(m_DragonData.mSid).ToString();
                                        m_CurrentFormationBack.LoadImage("Atlas/FormationView/RGB/FormationAtlas_RGB", m_DragonData.state % 2 == 0 ? "bg_bar_green" : "bg_bar_blue");
                                    }
                                    break;
                                }
                            case ShowFormationType.LevelFormation:
                                inFormation = false;
                                m_CurrentFormationTran.gameObject.SetActive(false);
                                break;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Shared by RiseStage and RiseStar; it compares object references rather than uids, so
        /// only the exact RoleData instance held by this card triggers a refresh.
        /// </summary>
        void RoleRiseUpRefreshItem(params object[] args)
        {
            RoleData _roleData = args[0] as RoleData;
            if (_roleData == m_roleData)
            {
                RefreshItem();
            }
        }

        /// <summary>
        /// args holds two uids. If this card shows either one, it swaps to the other hero's data
        /// fetched from BagManager. RefreshItem runs even when neither uid matches, and dragon
        /// cards return at once.
        /// </summary>
        private void ItemSwap(params object[] args)
        {
            if (m_roleData == null) return;
            string uidOne = (string)args[0];
            string uidtwo = (string)args[1];
            if (m_roleData.uid == uidOne)
            {
                m_roleData = BagManager.Inst.GetRoleDataByUid(uidtwo);
            }
            else if (m_roleData.uid == uidtwo)
            {
                m_roleData = BagManager.Inst.GetRoleDataByUid(uidOne);
            }

            RefreshItem();
        }

        //当事件的拖动刚刚被触发时由系统调用
        void OnItemDragStart(GameObject obj, PointerEventData pointerEventData)
        {
            if (!m_Draging)
                m_Draging = true;

            // Resets the per-gesture flags: the card is not lifted yet, and movement belongs to
            // the ScrollRect until the upward threshold is crossed.
            isDraged = false;
            isAbleDrag = true;
            savedPosThreshold = AorUIEventConfig.PosThreshold;

            // PosThreshold is a shared static; the previous value is saved into savedPosThreshold just above
            // and restored on pointer up. If a second down arrives before the up, savedPosThreshold is
            // overwritten with 10 and the original threshold is lost.
            AorUIEventConfig.PosThreshold = 10;
            // The ScrollRect gets its begin-drag here, so it can follow the pointer if the gesture
            // stays a scroll.
            m_DragScroll.OnBeginDrag(pointerEventData);
            // Baseline for the upward-offset test. It is the listener's local position, compared
            // against the pointer converted into m_Rect's local space.
            mDragStartPos = m_Listener.transform.localPosition;
            // The selection background stays visible for the whole press and is hidden in
            // OnItemDrapEnd.
            m_SelectBG.SetActive(true);
        }

        Vector3 mDragStartPos;
        /// <summary>
        /// True while drag movement is forwarded to the ScrollRect; set to false only when the
        /// upward threshold is crossed.
        /// </summary>
        bool isAbleDrag = true;

        Vector3 mOnDragPos;
        /// <summary>
        /// True once the card has been lifted out of the list. It blocks the click callback and can
        /// be set from outside through IsDraged.
        /// </summary>
        bool isDraged;
        /// <summary>
        /// Whether the latest drag position hit a usable floor spot; it is sent with the drag-end
        /// event.
        /// </summary>
        bool isModel;
        /// <summary>
        /// Called on every drag update of a hero card that may be dragged; the dragon branch does
        /// not call it.
        /// </summary>
        public CallBack OnItemDraggingCall;
        /// <summary>
        /// Works in two phases. Before lifting, it measures how far the pointer has moved up from
        /// the start position: with a start y of 0, a pointer local y of 60 exceeds 50 and lifts
        /// the card, while 30 keeps scrolling. After lifting, it raycasts into the scene each
        /// update and dispatches either floor-position events or card-follow events.
        /// </summary>
        void OnItemDragging(GameObject obj, PointerEventData pointerEvenetData)
        {
            switch (m_SelectType)
            {
                case FormationSelectType.Hero:
                    {
                        // In SLG formations a hero already in a formation cannot be lifted, so its
                        // whole gesture only scrolls the list.
                        if (m_Draging && (m_Type != ShowFormationType.SlgFormation || !inFormation))
                        {
                            if (OnItemDraggingCall != null)
                            {
                                OnItemDraggingCall();
                            }
                            if (isDraged)
                            {
                                Vector3 model_pos = GetModelPos(pointerEvenetData.position);
                                isModel = model_pos != Vector3.zero;
                                if (isModel)
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardOnDrag, model_pos);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, true);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, model_pos, m_roleData.baseConfig.commanderType);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart);
                                }
                                else if (isAbleDrag == false)
                                {
                                    isModel = false;
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, false);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart, pointerEvenetData, m_roleData);
                                }
                                // Moves the card to the end of its parent's children so it draws
                                // above its siblings while dragged.
                                mTran.SetAsLastSibling();
                            }
                            else
                            {
                                Vector2 can_drag_pos = Vector2.zero;

                                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Rect, pointerEvenetData.position, Main.Inst.GetManager<AorUIManager>().UICamera, out can_drag_pos);

                                float interval_y = can_drag_pos.y - mDragStartPos.y;

                                // The 50 is in m_Rect's local units, and only upward movement
                                // counts; moving down or sideways keeps scrolling.
                                if (interval_y > 50)
                                {
                                    isAbleDrag = false;
                                    isDraged = true;

                                    if (!inFormation)
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListCreateModel, mShowModelId, m_SelectType);
                                }

                                if (isAbleDrag)
                                    m_DragScroll.OnDrag(pointerEvenetData);
                                else
                                {
                                    // Because isDraged becomes true in the same step, later
                                    // updates take the lifted branch, so this fires only on the
                                    // update where the threshold is crossed.
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragStart, m_roleData.baseConfig.commanderType, m_roleData.sid, true);
                                }
                            }
                        }
                        else
                        {
                            m_DragScroll.OnDrag(pointerEvenetData);
                        }
                        break;
                    }
                case FormationSelectType.Dragon:
                    {
                        if (m_Draging && (m_Type != ShowFormationType.SlgFormation || !inFormation))
                        {
                            if (isDraged)
                            {
                                Vector3 model_pos = GetModelPos(pointerEvenetData.position);
                                isModel = model_pos != Vector3.zero;
                                if (isModel)
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardOnDrag, model_pos);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, true);
                                    // Dragons have no commander type, so SoldierType.None is sent
                                    // in its place.
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, model_pos, SoldierType.None);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart);
                                }
                                else if (isAbleDrag == false)
                                {
                                    isModel = false;
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, false);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart, pointerEvenetData, m_DragonData);
                                }
                                mTran.SetAsLastSibling();
                            }
                            else
                            {
                                Vector2 can_drag_pos = Vector2.zero;

                                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Rect, pointerEvenetData.position, Main.Inst.GetManager<AorUIManager>().UICamera, out can_drag_pos);

                                float interval_y = can_drag_pos.y - mDragStartPos.y;

                                if (interval_y > 50)
                                {
                                    isAbleDrag = false;
                                    isDraged = true;

                                    if (!inFormation)
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListCreateModel, mShowModelId, m_SelectType);
                                }

                                if (isAbleDrag)
                                    m_DragScroll.OnDrag(pointerEvenetData);
                                else
                                {
                                    // The dragon version sends placeholder zeros and false where
                                    // the hero version sends soldier type, sid and true.
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragStart, 0, 0L, false);
                                }
                            }
                        }
                        else
                        {
                            m_DragScroll.OnDrag(pointerEvenetData);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Entry point for driving the drag from outside the card's own listener. It forces
        /// m_Draging on, skips the inFormation and view-type checks, never forwards to the
        /// ScrollRect, and reads m_roleData in both phases, so it serves hero cards.
        /// </summary>
        public void OnItemDragging(PointerEventData pointerEvenetData)
        {
            m_Draging = true;
            if (isDraged)
            {
                Vector3 model_pos = GetModelPos(pointerEvenetData.position);
                isModel = model_pos != Vector3.zero;
                if (isModel)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardOnDrag, model_pos);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, true);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, model_pos, m_roleData.baseConfig.commanderType);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart);
                }
                else if (isAbleDrag == false)
                {
                    isModel = false;
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, false);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart, pointerEvenetData, m_roleData);
                }
                mTran.SetAsLastSibling();
            }
            else
            {
                Vector2 can_drag_pos = Vector2.zero;

                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Rect, pointerEvenetData.position, Main.Inst.GetManager<AorUIManager>().UICamera, out can_drag_pos);

                float interval_y = can_drag_pos.y - mDragStartPos.y;

                if (interval_y > 50)
                {
                    isAbleDrag = false;
                    isDraged = true;

                    if (!inFormation)
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListCreateModel, mShowModelId, m_SelectType);
                }

                if (!isAbleDrag)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragStart, m_roleData.baseConfig.commanderType, m_roleData.sid, true);
                }
            }
        }

        /// <summary>
        /// Returns Vector3.zero for "no valid spot", and callers treat zero as a miss. A spot is
        /// valid only when the ray hits the floor collider matching the card type and the hit
        /// projects above ShowFormationPanelView.m_HeroRectScreenPos on screen.
        /// </summary>
        Vector3 GetModelPos(Vector2 _screenPos)
        {
            //通过屏幕拖拽位置获取射线
            Ray ray = m_SceneCamera.ScreenPointToRay(_screenPos);

            RaycastHit hitInfo = new RaycastHit();

            //碰撞层检测
            LayerMask layerMask = 1 << LayerMask.NameToLayer("floor");

            //射线检测
            if (!Physics.Raycast(ray, out hitInfo, 10000, layerMask))
                return Vector3.zero;

            switch (m_SelectType)
            {
                case FormationSelectType.Hero:
                    if (hitInfo.collider.name.Equals("RoleFloor"))
                    {
                        bool isHeroRect = false;

                        // For example, a hit projecting to screen y 120 with the rect's y at 200
                        // is rejected, because it lies at or below that screen line.
                        isHeroRect = m_SceneCamera.WorldToScreenPoint(hitInfo.point).y <= ShowFormationPanelView.m_HeroRectScreenPos.y;

                        if (isHeroRect)
                            return Vector3.zero;
                        return hitInfo.point;
                    }
                    break;
                case FormationSelectType.Dragon:
                    if (hitInfo.collider.name.Equals("DragonFloor"))
                    {
                        bool isHeroRect = false;

                        isHeroRect = m_SceneCamera.WorldToScreenPoint(hitInfo.point).y <= ShowFormationPanelView.m_HeroRectScreenPos.y;

                        if (isHeroRect)
                            return Vector3.zero;
                        return hitInfo.point;
                    }
                    break;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// One-shot hook: invoked on the next pointer up or click, then cleared.
        /// </summary>
        public CallBack OnItemDrapEndCall;
        /// <summary>
        /// Handles pointer up, and is also called from the click handler. The drag-end and reset
        /// events go out only when a drag was in progress and the unit is not already in a
        /// formation; the scroll end, the threshold restore and the background hiding always run.
        /// </summary>
        void OnItemDrapEnd(GameObject obj, PointerEventData pointerEvenetData)
        {
            if (OnItemDrapEndCall != null)
            {
                OnItemDrapEndCall();
                OnItemDrapEndCall = null;
            }
            if (m_Draging)
            {
                if (!inFormation)
                {
                    Vector3 model_pos = GetModelPos(pointerEvenetData.position);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroListModelSetState, false);
                    switch (m_SelectType)
                    {
                        case FormationSelectType.Hero:
                            // isModel comes from the last drag update, not from the model_pos just
                            // computed, so the receiver gets the final position together with the
                            // earlier validity flag.
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemDragEnd, model_pos, m_roleData.uid, isModel);
                            break;
                        case FormationSelectType.Dragon:
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationDragonItemDragEnd, model_pos, m_DragonData.mSid, isModel);
                            break;
                    }
                    // Sent with no arguments after the drop to reset listeners of the selection
                    // event.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroCardDragStart);
                }
            }

            m_Draging = false;
            // Always ends the scroll drag, matching the OnBeginDrag sent at pointer down.
            m_DragScroll.OnEndDrag(pointerEvenetData);

            // Puts back the global threshold saved at pointer down.
            AorUIEventConfig.PosThreshold = savedPosThreshold;

            m_SelectBG.SetActive(false);

        }

        /// <summary>
        /// The hero's sid, or 0 when the card shows a dragon or nothing.
        /// </summary>
        public long RoleSid
        {
            get
            {
                if (m_roleData != null)
                {
                    return m_roleData.sid;
                }
                return 0;
            }
        }

        /// <summary>
        /// Computed in RefreshItem for SLG views and always false for level views; it blocks
        /// lifting a card and suppresses model creation and drag-end events.
        /// </summary>
        bool inFormation = false;
        /// <summary>
        /// Lets other code read or reset the lifted state; setting it to true makes the next drag
        /// update skip the threshold test and go straight to raycasting.
        /// </summary>
        public bool IsDraged
        {
            get
            {
                return isDraged;
            }
            set
            {
                isDraged = value;
            }
        }
    }
}
