/*
 * Drives the formation screen's side panel, which lists either the player's heroes or their magic
 * dragons for placement and switches between the two lists with a pair of buttons. InitRoleData
 * must run first: it stores the formation index, the formation type and the owning
 * ShowFormationPanelView, builds the exclusion order and fills the scroll list through
 * RefreshRoleData, whose per-index callbacks bind each FormationHeroItem. After that the panel
 * reacts to the global events registered in InitEvent. These cover refreshes, drag start and end
 * (a floating icon and two cross-fading tip labels), and the creation, movement and visibility of
 * a single preview model under the view's cache transform. In guide mode a hero taken from
 * GlobalConfig 139 is moved to the front of the list, and its item is kept for GetHeroItem.
 */
namespace GameLib
{
    #region
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using System.Collections.Generic;
    #endregion

    #region
    using HonorFore.Asset;
    using HonorFore.App;
    using HonorFore.GUI.AorUI;
    using HonorCore;
    using System;
    using System.Linq;
    using HonorCore.Enent;
    using HonorCore.Config;
    using HonorCore.Misc;
    #endregion


    internal class FormationSelectHero : MonoSwitch
    {
        /// <summary>
        /// 上阵选择面板
        /// </summary>
        private FormationScrollList m_HeroScrollList;
        private List<MagicDragonData> m_DragonList;
        private List<RoleData> m_RoleList = new List<RoleData>();
        private List<RoleExcludeOrder> m_SortOrder;
        private ScrollRect m_scrollRect;
        //英雄
        private AorButton mSwitchHeroBtn;
        private AorButton mSwitchDragonBtn;
        private Transform m_Content;
        private ShowFormationType mType;
        private GameObject tipLabelObj;
        private Text tipLabelText;
        private CanvasGroup mTipLabelCanvas;
        private GameObject tipLabelObj2;
        private Text tipLabelText2;
        private CanvasGroup mTipLabelCanvas2;

        /// <summary>
        /// Key into FormationManager.Instance.FormationDic, set by InitRoleData. mData looks it up
        /// again on every access, so it always reflects the formation currently shown.
        /// </summary>
        private int m_currentFormationIndex;
        private FormationData mData
        {
            get
            {
                return FormationManager.Instance.FormationDic[m_currentFormationIndex];
            }
        }
        //缓存了当前用来显示的图标。
        private FormationHeroItem mShowIcon;
        //显示的选项
        private FormationSelectType mSelectType;
        //英雄模型正在显示的SID;
        private long modelSid;
        /// <summary>
        /// Parent for the loaded preview model, read from mShowFormationView, so it is only usable
        /// after InitRoleData has stored the view.
        /// </summary>
        private Transform m_ModelRoot
        {
            get
            {
                return mShowFormationView.FormationSelectHeroCache;
            }
        }
        /// <summary>
        /// Holds at most one preview model. InitModel destroys the previous one before loading the
        /// next, and the drag and visibility handlers act on whatever is stored here.
        /// </summary>
        private GameObject model;
        private ShowFormationPanelView mShowFormationView;

        /// <summary>
        /// Drives the tip cross-fade in ShowInFormationTip and is added to this GameObject in
        /// OnAwake.
        /// </summary>
        private ChangeNum mChangeCompoent;
        //是否是从新手引导界面打开的阵型。
        private bool m_IsGuide;
        /// <summary>
        /// Hero sid parsed from GlobalConfig entry 139, read in RefreshRoleData in guide mode and
        /// again in GetHeroItem.
        /// </summary>
        private long m_GuideHeroId;
        private FormationHeroItem m_GuideHeroItem;
        public bool IsGuide
        {
            get
            {
                return m_IsGuide;
            }
            set
            {
                m_IsGuide = value;
            }
        }
        //是否从左边进入
        private bool isLeft = true;
        /// <summary>
        /// Chooses which side's model path InitModel requests for heroes (0 when left, 1
        /// otherwise). The model's rotation uses the view's own IsLeft instead.
        /// </summary>
        public bool IsLeft
        {
            get
            {
                return isLeft;
            }
            set
            {
                isLeft = value;
            }
        }
        private RectTransform m_Transform;

        Transform mMoveNode;

        /// <summary>
        /// Guards the global event registrations so that calling InitEvent from both OnAwake and
        /// OnEnable adds each handler once. RemoveEvent clears it so the next InitEvent registers
        /// again.
        /// </summary>
        private bool initEvent;

        public Transform MoveNode
        {
            get { return mMoveNode; }
        }

        /// <summary>
        /// All child nodes are found by path, so renaming anything under MoveNode, Tip or Tip2
        /// breaks setup.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform.GetComponent<RectTransform>();
            mMoveNode = m_Transform.Find("MoveNode");
            m_HeroScrollList = mMoveNode.Find("ScrollList").GetComponent<FormationScrollList>();
            // When the scroll list finishes building its items, other listeners are told to create
            // the role model.
            m_HeroScrollList.InitItemFinish = () =>
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CreateFormationRoleModel);
            };

            m_scrollRect = mMoveNode.Find("ScrollList").GetComponent<ScrollRect>();
            m_Content = mMoveNode.Find("iconRoot/Content").GetComponent<Transform>();
            mSwitchDragonBtn = UIUtils.GetChild<AorButton>(mMoveNode, "btn/SelectDragon", true);
            mSwitchHeroBtn = UIUtils.GetChild<AorButton>(mMoveNode, "btn/SelectHero", true);
            tipLabelObj = UIUtils.GetChild(gameObject, "Tip", true);
            tipLabelText = UIUtils.GetChild<Text>(tipLabelObj.transform, "Text", true);
            mTipLabelCanvas = tipLabelObj.GetComponent<CanvasGroup>();
            tipLabelObj2 = UIUtils.GetChild(gameObject, "Tip2", true);
            tipLabelText2 = UIUtils.GetChild<Text>(tipLabelObj2.transform, "Back/Text", true);
            mTipLabelCanvas2 = tipLabelObj2.GetComponent<CanvasGroup>();
            mChangeCompoent = GameUtils.AddComponent<ChangeNum>(gameObject);

            // The drag icon loads asynchronously, so mShowIcon stays null until this callback
            // runs. The this == null check catches a panel Unity destroyed before loading
            // finished, and destroys the orphaned instance.
            ResourceTool.CreatObj("TSUprefabs/FormationView/FormationHeroItem", (GameObject go) =>
            {
                if (go == null) return;
                if (this == null)
                {
                    GameObject.Destroy(go); return;
                }
                mShowIcon = GameUtils.AddComponent<FormationHeroItem>(go);
                // This copy is used only as the floating drag icon: its m_LisenerObj is destroyed,
                // and it is parented to the panel root and hidden until a drag begins.
                GameObject.Destroy(mShowIcon.m_LisenerObj);
                mShowIcon.transform.SetParent(m_Transform, false);
                mShowIcon.transform.localScale = Vector3.one;
                mShowIcon.transform.localPosition = Vector3.zero;
                mShowIcon.gameObject.SetActive(false);
            }, default(ELoadType));
            // The panel starts on the hero list; SelectHeroBtnOnClick and
            // OnRefreshViewBySelectType change the mode later.
            mSelectType = FormationSelectType.Hero;
            InitEvent();
        }

        /// <summary>
        /// Cross-fades the two tip panels through mChangeCompoent: the callback gives source the
        /// reported value and dest its complement, so their alphas always sum to 1. With true, Tip
        /// is the source and Tip2 is deactivated; with false the roles swap and Tip2 is reactivated
        /// first.
        /// </summary>
        private void ShowInFormationTip(bool _state)
        {
            CanvasGroup source;
            CanvasGroup dest;
            if (_state)
            {
                source = mTipLabelCanvas;
                dest = mTipLabelCanvas2;
                mTipLabelCanvas2.gameObject.SetActive(false);
            }
            else
            {
                source = mTipLabelCanvas2;
                dest = mTipLabelCanvas;
                mTipLabelCanvas2.gameObject.SetActive(true);
            }
            mChangeCompoent.Init(0.0f, 0.0f, 1.0f, 20.0f, (float alpha) =>
            {
                source.alpha = alpha;
                dest.alpha = 1 - alpha;
            }, false);

        }
        protected override void OnStart()
        {
            base.OnStart();
            var uiManager = Main.Inst.GetManager<AorUIManager>();
            // Publishes the scroll list's screen position, raised by 65 screen pixels, through a
            // static field on ShowFormationPanelView for other code to read.
            ShowFormationPanelView.m_HeroRectScreenPos = uiManager.UICamera.WorldToScreenPoint(m_scrollRect.transform.position) + new Vector3(0, 65, 0);
        }
        private void OnDestroy()
        {
            RemoveEvent();
        }
        private void OnEnable()
        {
            InitEvent();
        }
        /// <summary>
        /// The two button listeners are added on every call; only the global event block below is
        /// guarded by initEvent.
        /// </summary>
        public void InitEvent()
        {
            UIUtils.JustAddOneButtonEvent(mSwitchHeroBtn, SelectHeroBtnOnClick);
            // Both buttons share one handler, because SetSelectState shows only one of them at a
            // time and each click only advances the mode.
            UIUtils.JustAddOneButtonEvent(mSwitchDragonBtn, SelectHeroBtnOnClick);
            if (initEvent) return;
            initEvent = true;
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, OnBagItemDelHandle);
            Main.Inst.GlobalEvent.AddEvent(eName.RoleFightingUpdate, OnRoleFightingUpdate);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroRefresh, RefreshView);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemDragStart, HeroItemStartDrag);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroCardDragStart, HeroCardItemStartDrag);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroItemDragEnd, HeroItemEndDrag);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroListModelSetState, SetHeroModelState);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroListCreateModel, CreateShowModel);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationHeroCardOnDrag, HeroCardOnDrag);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.FormationViewOutEffect, OnRefreshViewBySelectType);
        }

        private void RemoveEvent()
        {
            initEvent = false;
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, OnBagItemDelHandle);
            Main.Inst.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, OnRoleFightingUpdate);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroRefresh, RefreshView);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemDragStart, HeroItemStartDrag);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroItemDragEnd, HeroItemEndDrag);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroCardDragStart, HeroCardItemStartDrag);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroListModelSetState, SetHeroModelState);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroListCreateModel, CreateShowModel);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationHeroCardOnDrag, HeroCardOnDrag);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.FormationViewOutEffect, OnRefreshViewBySelectType);
        }

        /// <summary>
        /// Infers the mode from the payload's runtime type: a long means Dragon, anything else
        /// means Hero. The list is rebuilt only when the mode actually changes.
        /// </summary>
        private void OnRefreshViewBySelectType(params object[] args)
        {
            FormationSelectType _type = (args[0] is long) ? (FormationSelectType.Dragon) : (FormationSelectType.Hero);
            if (_type != mSelectType)
            {
                mSelectType = _type;
                RefreshRoleData();
            }
        }


        private void HeroCardOnDrag(params object[] args)
        {
            // this == null catches a Unity-destroyed panel that still receives the event.
            if (this == null || model == null) return;
            // args[0] must be a boxed Vector3 world position, which the model follows directly.
            Vector3 _pos = (Vector3)args[0];
            model.transform.position = _pos;
        }
        private void CreateShowModel(params object[] args)
        {
            // Expects a boxed long sid and a FormationSelectType. InitModel ignores a sid equal to
            // the current one.
            long _sid = (long)args[0];
            FormationSelectType _type = (FormationSelectType)args[1];
            InitModel(_sid, _type);
        }
        private void SetHeroModelState(params object[] args)
        {
            bool _state = (bool)args[0];
            if (model == null) return;
            model.gameObject.SetActive(_state);
        }
        private void HeroCardItemStartDrag(params object[] args)
        {
            // Moves the panel to the end of its siblings so the floating icon draws above them.
            m_Transform.SetAsLastSibling();

            // An empty argument list only hides the icon.
            if (args.Length == 0)
            {
                mShowIcon.gameObject.SetActive(false); return;
            }
            // args[0] is the pointer data and args[1] is a RoleData or a MagicDragonData.
            // mShowIcon must already have finished loading.
            PointerEventData _arg = args[0] as PointerEventData;
            if (args[1] is RoleData)
            {
                RoleData _roleData = args[1] as RoleData;
                mShowIcon.gameObject.SetActive(true);
                mShowIcon.SetIconItem(_roleData, mShowFormationView.SceneCamera);
                Vector2 result = Vector2.zero;
                // Converts the pointer's screen position into a point local to the panel through
                // the UI camera, so the icon sits under the pointer. The select event then carries
                // the icon's world position and the hero's commander type.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Transform, _arg.position, Main.Inst.GetManager<AorUIManager>().UICamera, out result);
                mShowIcon.transform.localPosition = result;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, mShowIcon.transform.position, _roleData.baseConfig.commanderType);
            }

            if (args[1] is MagicDragonData)
            {
                MagicDragonData _roleData = args[1] as MagicDragonData;
                mShowIcon.gameObject.SetActive(true);
                mShowIcon.SetIconItem(_roleData, mShowFormationView.SceneCamera);
                Vector2 result = Vector2.zero;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Transform, _arg.position, Main.Inst.GetManager<AorUIManager>().UICamera, out result);
                mShowIcon.transform.localPosition = result;
                // A dragon sends SoldierType.None where a hero sends its commander type.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSelect, mShowIcon.transform.position, SoldierType.None);
            }

        }
        private void HeroItemStartDrag(params object[] args)
        {
            // args[0] is the int _num, and a value of 0 does nothing. args[2] decides whether the
            // tip fades in.
            int _num = (int)args[0];
            bool _state = (bool)args[2];
            if (_num != 0)
            {
                if (_state) ShowInFormationTip(true);
                FormationData _data = FormationManager.Instance.FormationDic[m_currentFormationIndex];
                // While the formation has free positions, the tip shows that config's tipLabel
                // even when _state is false. Once it is full, the localized FormationSelectHero_1
                // text replaces it only when _state is true.
                bool _isFull = _data.FormationPosInFull();
                if (!_isFull)
                {
                    // The config lookup uses _num minus one, so _num 3 reads ArmPropertyConfig 2.
                    ArmPropertyConfig _config = ConfigManager.Instance.GetConfigFromDic<ArmPropertyConfig>((_num - 1));
                    tipLabelText.text = _config.tipLabel;
                }
                else
                {
                    if (_state) tipLabelText.text = Lang.@get("FormationSelectHero_1");
                }
            }
        }
        private void HeroItemEndDrag(params object[] args)
        {
            // Fades back only while Tip is at least partly visible, so an end event without a
            // visible tip does not swap the panels.
            if (mTipLabelCanvas.alpha != 0) ShowInFormationTip(false);
        }

        private void InitModel(long _modelSid, FormationSelectType _type)
        {
            // modelSid is set before the asynchronous load, so a repeated request for the same sid
            // returns at once even while the first load is still running.
            if (modelSid == _modelSid) return;
            modelSid = _modelSid;
            if (model != null) GameObject.Destroy(model);
            // A sid of 0 only removes the current model. A sid without a RoleViewConfig logs a
            // warning and leaves no model.
            if (modelSid == 0) return;
            if (!ConfigManager.Instance.IsExistConfigFromDic<RoleViewConfig>(modelSid))
            {
                Log.Warning(modelSid + "模型路劲未配置"); return;
            }
            RoleViewConfig _config = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(modelSid);
            string _modelPath = string.Empty;
            // Heroes pick a path by side (0 left, 1 right, with a fixed second argument of 1);
            // dragons use the dragon path with -1.
            switch (_type)
            {
                case FormationSelectType.Hero:
                    _modelPath = _config.GetUIShowModelPath((IsLeft == true) ? 0 : 1, 1);
                    break;
                case FormationSelectType.Dragon:
                    _modelPath = _config.GetDragonUIShowModelPath(-1);
                    break;
            }

            ResourceTool.CreatObj(_modelPath, (GameObject obj) =>
            {
                if (null == obj)
                {
                    return;
                }
                if (this == null)
                {
                    GameObject.Destroy(obj); return;
                }
                model = obj;
                obj.SetActive(true);
                // Dragons are scaled to 0.7 of their prefab size and heroes keep theirs. Every
                // model is centred under m_ModelRoot and turned -90 degrees about Y when the view
                // is on the left, 90 degrees otherwise.
                if (_type == FormationSelectType.Dragon)
                {
                    obj.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                }
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localEulerAngles = new Vector3(0, mShowFormationView.IsLeft ? -90 : 90, 0);
            }, ELoadType.Default, true, m_ModelRoot);
        }


        /// <summary>
        /// Sets the formation index, type and view that later refreshes and item callbacks read, so
        /// it must run before anything else uses the panel. InitRoleExcludeOrder runs before
        /// RefreshRoleData because the hero sort reads m_SortOrder.
        /// </summary>
        public void InitRoleData(ShowFormationType _type, int _index, ShowFormationPanelView _showFormationPanel, bool isSetPos = true)
        {
            m_currentFormationIndex = _index;
            tipLabelText2.text = mData.formationDataTip;
            tipLabelObj2.gameObject.SetActive(true);
            mType = _type;
            mShowFormationView = _showFormationPanel;
            InitRoleExcludeOrder();
            m_HeroScrollList.SetGrid(m_Content);
            if (m_RoleList == null) m_RoleList = new List<RoleData>();
            if (m_DragonList == null) m_DragonList = new List<MagicDragonData>();
            RefreshRoleData(isSetPos);
        }

        /// <summary>
        /// Both this and RefreshView pass false as _isSetPos, unlike the button, bag and mode
        /// refreshes, which use the default of true.
        /// </summary>
        public void OnFormationUpdate(params object[] args)
        {
            RefreshRoleData(false);
        }

        private void SelectHeroBtnOnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(100036);
            // Steps to the next FormationSelectType and wraps after the last one by counting enum
            // names. With two names, value 1 becomes (1+1)%2 = 0. This holds only while the enum
            // values run from 0 without gaps.
            int _type = ((int)mSelectType + 1) % Enum.GetNames(mSelectType.GetType()).Length;
            mSelectType = (FormationSelectType)_type;
            RefreshRoleData();
        }
        private void SetSelectState(FormationSelectType _type)
        {
            switch (_type)
            {
                case FormationSelectType.Hero:
                    mSwitchDragonBtn.gameObject.SetActive(false);
                    mSwitchHeroBtn.gameObject.SetActive(true);
                    break;
                case FormationSelectType.Dragon:
                    mSwitchDragonBtn.gameObject.SetActive(true);
                    mSwitchHeroBtn.gameObject.SetActive(false);
                    break;
            }
        }
        private void OnBagItemDelHandle(params object[] args)
        {
            // Rebuilds the list when the removed item types include ItemBagType.card.
            List<ItemBagType> _types = (args[0]) as List<ItemBagType>;
            ItemBagType _catHeroGodType = _types.Find(v => v == ItemBagType.card);
            if (_catHeroGodType == ItemBagType.card)
            {
                RefreshRoleData();
            }
        }
        private void RefreshView(params object[] args)
        {
            RefreshRoleData(false);
        }
        /// <summary>
        /// Updates button visibility, then rebuilds whichever list the current mode shows. It hands
        /// the list's count and per-index callback to the scroll list.
        /// </summary>
        private void RefreshRoleData(bool _isSetPos = true)
        {
            SetSelectState(mSelectType);
            switch (mSelectType)
            {
                case FormationSelectType.Hero:
                    // Hero order depends on the formation type, and m_SortOrder is passed in
                    // alongside it.
                    List<RoleData> _roleData = GameUtils.HeroSortOrder(BagManager.Inst.GetRoleData(),
                        ((mType == ShowFormationType.SlgFormation) ? RoleSortViewOrder.SlgFormationView : RoleSortViewOrder.LevelFormationView),
                        false,
                        false, m_SortOrder);
                    // In guide mode the configured hero is moved to the front. A hero at index 4
                    // becomes index 0 and the heroes at 0–3 shift to 1–4. If the hero is absent,
                    // the order stays as sorted.
                    if (m_IsGuide)
                    {
                        m_GuideHeroId = StringUtils.Str2Long(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(139).value);
                        int index = _roleData.FindIndex(p => p.sid == m_GuideHeroId);
                        if (index != -1)
                        {
                            RoleData _tmp = _roleData[index];
                            _roleData.RemoveAt(index);
                            _roleData.Insert(0, _tmp);
                        }
                    }
                    m_RoleList = _roleData;
                    m_HeroScrollList.StartUpdataDragInfo(m_RoleList.Count, RefreshFormationHeroItem, "TSUprefabs/FormationView/FormationHeroItem", 0, _isSetPos);
                    break;
                case FormationSelectType.Dragon:
                    // The keys are copied into an array first, so the loop indexes a fixed
                    // snapshot.
                    long[] _magicKeys = new long[MagicDragonModel.Instance.BaseDatas.Keys.Count];
                    MagicDragonModel.Instance.BaseDatas.Keys.CopyTo(_magicKeys, 0);
                    m_DragonList.Clear();
                    for (int i = 0; i < _magicKeys.Length; i++)
                    {
                        // SLG formations skip dragons already placed in a PVP formation unless
                        // IsShowHero is set. Level formations skip the dragon that is the current
                        // PVE dragon.
                        if (mType != ShowFormationType.SlgFormation || PlayerModel.Inst.IsShowHero || FormationManager.Instance.GetMagicDragonInFormationInPvp(MagicDragonModel.Instance.BaseDatas[_magicKeys[i]].mSid) == -1)
                        {
                            if (mType != ShowFormationType.LevelFormation || MagicDragonModel.Instance.BaseDatas[_magicKeys[i]].mSid != FormationManager.Instance.GetPveMagicDragonSid())
                            {
                                m_DragonList.Add(MagicDragonModel.Instance.BaseDatas[_magicKeys[i]]);
                            }
                        }
                    }
                    // Dragons with a FormationId other than -1 come first (false sorts before
                    // true), ordered by ascending FormationId and then by descending mSid. For
                    // example, (id -1, sid 5), (2, 3), (1, 7), (-1, 9) become (1, 7), (2, 3), (-1,
                    // 9), (-1, 5).
                    m_DragonList = m_DragonList.OrderBy(v => v.FormationId == -1)
                        .ThenBy(v => v.FormationId)
                        .ThenByDescending(v => v.mSid).ToList();
                    m_HeroScrollList.StartUpdataDragInfo(m_DragonList.Count, RefreshFormationDragonItem, "TSUprefabs/FormationView/FormationHeroItem", 0, _isSetPos);
                    break;
            }
        }


        private void OnRoleFightingUpdate(params object[] args)
        {
            // args[1] must be the role uid string; any other payload is ignored. Roles already in
            // a formation keep their place.
            if (!(args[1] is string))
            {
                return;
            }
            string _roleUid = (string)args[1];

            int index = m_RoleList.FindIndex(v => v.uid == _roleUid);
            if (index > m_RoleList.Count || index < 0) return;
            if (m_RoleList[index].IsInFormation)
            {
                return;
            }
            // Walks upward while the updated role's Fighting beats the role above it. It then
            // swaps the role with the last one it beat rather than shifting the rest. With
            // Fighting [100, 80, 60, 90] and index 3, until stops at 1, giving [100, 90, 60, 80];
            // items are then told to swap by uid.
            int until = index;
            while (until >= 1)
            {
                if (m_RoleList[index].Fighting > m_RoleList[until - 1].Fighting) until--; else break;
            }
            RoleData _tmp = m_RoleList[until];
            m_RoleList[until] = m_RoleList[index];
            m_RoleList[index] = _tmp;
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationHeroItemSwap, m_RoleList[index].uid, m_RoleList[until].uid);
        }

        #region 刷新英雄展示列表
        private void RefreshFormationHeroItem(Transform tran, int index)
        {
            // The click callback reads m_RoleList[index] when clicked, not when bound, so it
            // follows whatever list is current at that moment.
            FormationHeroItem _item = GameUtils.AddComponent<FormationHeroItem>(tran.gameObject);
            _item.gameObject.SetActive(true);
            _item.InitData(m_RoleList[index], () =>
            {
                RoleData _uid = m_RoleList[index];
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.CommonHeroPreView, ELoadType.Default, _uid);
            }, m_scrollRect, mType, mSelectType, mShowFormationView.SceneCamera);
            // Keeps the item that holds the guide hero so GetHeroItem can return it without
            // searching.
            if (m_IsGuide && m_RoleList[index].sid == m_GuideHeroId)
            {
                m_GuideHeroItem = _item;
            }
        }
        #endregion
        #region 刷新龙展示列表
        private void RefreshFormationDragonItem(Transform tran, int index)
        {
            FormationHeroItem _item = GameUtils.AddComponent<FormationHeroItem>(tran.gameObject);
            _item.gameObject.SetActive(true);
            // As with heroes, the click callback reads m_DragonList[index] only when clicked.
            _item.InitMagicData(m_DragonList[index], () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonInfoShowWindow, ELoadType.Default, m_DragonList[index]);
            }, m_scrollRect, mType, mSelectType, mShowFormationView.SceneCamera);
        }
        #endregion

        /// <summary>
        /// The exclusion list is created once per panel and kept afterwards. For SLG it starts with
        /// Residue, and InSlgFormation is removed and re-added so it appears once and last when
        /// IsShowHero, or is removed otherwise. For level formations only the first call adds
        /// NotInLevelFormation.
        /// </summary>
        private void InitRoleExcludeOrder()
        {
            switch (mType)
            {
                case ShowFormationType.SlgFormation:
                    if (m_SortOrder == null)
                    {
                        m_SortOrder = new List<RoleExcludeOrder>();
                        m_SortOrder.Add(RoleExcludeOrder.Residue);
                    }
                    if (PlayerModel.Inst.IsShowHero)
                    {
                        m_SortOrder.Remove(RoleExcludeOrder.InSlgFormation);
                        m_SortOrder.Add(RoleExcludeOrder.InSlgFormation);
                    }
                    else
                    {
                        m_SortOrder.Remove(RoleExcludeOrder.InSlgFormation);
                    }
                    break;
                case ShowFormationType.LevelFormation:
                    if (m_SortOrder == null)
                    {
                        m_SortOrder = new List<RoleExcludeOrder>();
                        m_SortOrder.Add(RoleExcludeOrder.NotInLevelFormation);
                    }
                    break;
            }
        }
        /// <summary>
        /// Returns the cached guide item, or searches every FormationHeroItem child for one whose
        /// RoleSid matches GlobalConfig 139 and caches it. It returns null when no child matches.
        /// </summary>
        public FormationHeroItem GetHeroItem()
        {
            if (m_GuideHeroItem == null)
            {
                m_GuideHeroId = StringUtils.Str2Long(ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(139).value);
                FormationHeroItem[] items = this.transform.GetComponentsInChildren<FormationHeroItem>();
                if (items != null && items.Length > 0)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        if (items[i].RoleSid == m_GuideHeroId)
                        {
                            m_GuideHeroItem = items[i];
                            break;
                        }
                    }
                }
            }
            return m_GuideHeroItem;
        }
        public void SetHeroItem(FormationHeroItem item)
        {
            // Fills the given item with the guide hero from the bag and no click action, using the
            // current type, mode and scene camera.
            item.InitData(BagManager.Inst.GetRoleBySID(m_GuideHeroId), null, m_scrollRect, mType, mSelectType, mShowFormationView.SceneCamera);
        }
    }
}
