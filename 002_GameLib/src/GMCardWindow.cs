/*
 * Drives two Unity windows: a hero equipment window with a replace tab and a strengthen tab over
 * four equipment slots, and a confirmation window that lists the cost of activating a stage cell.
 * The equipment window builds one EquipDataItem per slot and fills the slots from the role held by
 * HeroEquipModel. Slot clicks come back through EquipDataClick, which stores the selection in the
 * model and redraws whichever tab panel is active. Both tab panels are prefabs loaded
 * asynchronously on first use and reused afterwards. The activation window reads role, config and
 * callback from ActiveStageCellModel on start, redraws its cost grid when material or money events
 * arrive, and unsubscribes from those events when destroyed.
 */
using Game;
using HonorCore.Config;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;
using Object = UnityEngine.Object;

namespace GameLib
{
    /// <summary>
    /// Shows the hero's four equipment slots and switches between a replace panel and a strengthen
    /// panel; the selected slot and equipment are stored in HeroEquipModel.Inst rather than here.
    /// </summary>
    public class HeroEquipWindow : AorWindowBase
    {
        private AorButton m_btnClose;
        private Transform m_EquipListRoot;

        private AorButton mTabReplace;
        private AorButton mTabStrength;
        private Transform Panel;

        private Transform mStrengthRoot;
        private Transform mEquipRoot;

        /// <summary>
        /// Null until the replace panel prefab finishes loading in TabReplaceClick; Close checks
        /// for null before reading it.
        /// </summary>
        private HeroEquipInfoWidgets mEquipInfoWidgets;
        /// <summary>
        /// Null until the strengthen panel prefab finishes loading in TabStrengthClick.
        /// </summary>
        private EquipmentStrengthWindow mStrengthWindow;

        private RedPointPref mEquipRed;
        private RedPointPref mEquipStrengthRed;

        private AorText mTittle; // 标题

        /// <summary>
        /// One entry per slot, built in OnStart; index i holds equipment part i + 1, so
        /// InitRoleEquip can address slots by position.
        /// </summary>
        List<EquipDataItem> m_kEquipList = new List<EquipDataItem>();

        /// <summary>
        /// 0 while the replace tab is shown and 1 while the strengthen tab is shown; EquipDataClick
        /// reads it to choose which panel to redraw.
        /// </summary>
        private int type;
        /// <summary>
        /// Stays null until the first tab is chosen, which is why the first selection plays no
        /// switch sound.
        /// </summary>
        private AorButton mTempBtn; // 当前选择标签按钮

        protected override void OnStart()
        {
            base.OnStart();
            m_EquipListRoot = UIUtils.GetChild(transform, "root/EquipList");
            mStrengthRoot = UIUtils.GetChild(transform, "root/StrengthRoot");
            mEquipRoot = UIUtils.GetChild(transform, "root/EquipRoot");
            mTittle = UIUtils.GetChild<AorText>(gameObject, "root/Background/Top/Txt_Title");

            m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "root/Background/closeBtn/close");
            m_btnClose.onClick.AddListener(Close);

            mTabReplace = UIUtils.GetChild<AorButton>(gameObject, "root/Background/Tabs/BtnReplace");
            mTabStrength = UIUtils.GetChild<AorButton>(gameObject, "root/Background/Tabs/BtnStrength");

            mEquipStrengthRed = UIUtils.GetChild<RedPointPref>(gameObject, "root/Background/Tabs/BtnStrength/RedPointPref");
            mEquipRed = UIUtils.GetChild<RedPointPref>(gameObject, "root/Background/Tabs/BtnReplace/RedPointPref");

            UIUtils.GetChild<AorRawImage>(gameObject, "root/Background").LoadImage("Texture/Common/bg_common_01");
            UIUtils.GetChild<AorRawImage>(gameObject, "root/Background/BG").LoadImage("Texture/Common/bg_common_01");

            mTabReplace.onClick.AddListener(TabReplaceClick);
            mTabStrength.onClick.AddListener(TabStrengthClick);

            // Slots are looked up by the child names "0" to "3" under root/EquipList and given
            // parts 1 to 4.
            for (int i = 0; i < 4; i++)
            {

                GameObject item = UIUtils.GetChild(m_EquipListRoot, i.ToString()).gameObject;
                EquipDataItem equipItem = new EquipDataItem(item, i + 1);
                RedPointPref cRedPoint = UIUtils.GetChild<RedPointPref>(m_EquipListRoot, i + "/RedPointPref");
                item.transform.localScale = Vector3.one;
                m_kEquipList.Add(equipItem);
            }

            // Must run after the loop, because it indexes m_kEquipList[0] to m_kEquipList[3].
            InitRoleEquip();

            // 点击装备图标直接打开强化界面
            if (StartArgs.Length != 0)
            {
                // A first start argument of 2 opens the strengthen tab; any other value, or no
                // arguments, opens the replace tab. TabStrengthClick can still return early with a
                // tip when the model has no current equipment.
                var tabIndex = (int)StartArgs[0];

                if (tabIndex == 2)
                {
                    TabStrengthClick();
                }
                else
                {
                    TabReplaceClick();
                }

            }
            else
            {
                TabReplaceClick();
            }
        }

        /// <summary>
        /// Reports to the model's CloseCallback before closing: the replace panel's current item is
        /// passed only when that panel exists and its m_bChangeEquip flag is set, otherwise null is
        /// passed.
        /// </summary>
        void Close()
        {
            if (HeroEquipModel.Inst.CloseCallback != null)
            {
                if (mEquipInfoWidgets != null)
                {
                    if (mEquipInfoWidgets.m_bChangeEquip)
                    {
                        HeroEquipModel.Inst.CloseCallback(mEquipInfoWidgets.CurrentItem as EquipData);
                    }
                    else
                    {
                        HeroEquipModel.Inst.CloseCallback(null);
                    }
                }
                else
                {
                    HeroEquipModel.Inst.CloseCallback(null);
                }
            }

            // After the window is closed, new-item marks on the equipment bag and any standalone
            // float text are cleared.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroEquipWindow);
            BagManager.Inst.GetBag(ItemBagType.equipment).ClearAllItemNewTag();
            PopViewManager.Instance.ClearAloneShowFloatText();
        }

        /// <summary>
        /// 装备图标点击回调
        /// </summary>
        /// <param name="_data"> 对应的装备数据 </param>
        /// <param name="mEquipPart">对应的装备类型</param>
        public void EquipDataClick(EquipData _data, EquipPart mEquipPart)
        {
            // 当没有可替换装备 也没有装备在身上的时候 则不清除选择数据
            List<ItemData> mAllEquipData = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList.FindAll(equ =>
            {
                // The cast assumes every item in the equipment bag is an EquipData; matching is
                // done on the config's equipPart against the clicked slot's part.
                return ((EquipData) equ).GetBaseData<EquipConfig>().equipPart == (int) mEquipPart;
            });
            if (mAllEquipData.Count <= 0 && _data == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotAvailabeEquip"));
                return;
            }

            // 强化界面下 未装备时显示提示信息
            if (type == 1 && _data == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotEquipTips"));
                return;
            }

            // The selection is stored in the model first so the panels redrawn below read the new
            // part and data; every slot then rechecks its highlight against the clicked part.
            HeroEquipModel.Inst.ChangeSelectEquipData(_data, mEquipPart);
            for (int i = 0; i < m_kEquipList.Count; i++)
            {
                m_kEquipList[i].SetSelect(mEquipPart);
            }
            if (type == 0)
            {
                // The replace panel's index is reset to 0 before it is redrawn for the new
                // selection.
                mEquipInfoWidgets.m_currentIndex = 0;
                mEquipInfoWidgets.RefreshView(this);
            }
            else
            {
                mStrengthWindow.InitView();
            }
        }

        /// <summary>
        /// 装备按钮点击
        /// </summary>
        private void TabReplaceClick()
        {
            // 播放切换音效
            if (mTempBtn != null)
            {
                // Unhighlights the previous tab by swapping its Select and UnSelect children and
                // plays the switch sound.
                mTempBtn.transform.Find("Select").gameObject.SetActive(false);
                mTempBtn.transform.Find("UnSelect").gameObject.SetActive(true);
                GameAudioManager.Inst.PlayAudioByID(103);
            }

            mTempBtn = mTabReplace;
            mTempBtn.transform.Find("Select").gameObject.SetActive(true);
            mTempBtn.transform.Find("UnSelect").gameObject.SetActive(false);
            // Tab state, visible root and title are switched before the panel is created or
            // redrawn, so the panel appears under an already active root.
            type = 0;
            mEquipRoot.gameObject.SetActive(true);
            mStrengthRoot.gameObject.SetActive(false);
            mTittle.text = Lang.get("EquipSelect_Title_1");

            // 替换装备界面
            if (mEquipInfoWidgets == null)
            {
                // The load is asynchronous; with Unity's overloaded equality this == null is true
                // once the window is destroyed, and in that case the loaded panel is destroyed
                // instead of attached.
                ResourceTool.CreatObj("TSUprefabs/HeroEquipView/HeroEquipInfoWidgets", _panel =>
                {
                    if (this == null || gameObject == null)
                    {
                        Destroy(_panel);
                        return;
                    }

                    _panel.transform.SetParent(mEquipRoot, false);
                    mEquipInfoWidgets = _panel.GetComponent<HeroEquipInfoWidgets>();
                    mEquipInfoWidgets.InitHeroEquipWindow(this);
                });

            }
            else
            {
                // On later visits the existing panel is only redrawn.
                mEquipInfoWidgets.RefreshView(this);
            }
        }

        // 点击强化界面
        void TabStrengthClick()
        {
            // The strengthen tab opens only when the model already has current equipment data;
            // otherwise a tip is shown and the highlighted tab and visible root stay unchanged.
            if (HeroEquipModel.Inst.NowEquipData == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotEquipTips"));
                return;
            }

            // 播放切换音效
            if (mTempBtn != null)
            {
                mTempBtn.transform.Find("Select").gameObject.SetActive(false);
                mTempBtn.transform.Find("UnSelect").gameObject.SetActive(true);
                GameAudioManager.Inst.PlayAudioByID(103);
            }

            mTempBtn = mTabStrength;
            mTempBtn.transform.Find("Select").gameObject.SetActive(true);
            mTempBtn.transform.Find("UnSelect").gameObject.SetActive(false);
            type = 1;
            mTittle.text = Lang.get("EquipSelect_Title_2");
            mEquipRoot.gameObject.SetActive(false);
            mStrengthRoot.gameObject.SetActive(true);

            // 强化界面
            if (mStrengthWindow == null)
            {
                // Same lazy load and destroyed-window check as the replace panel, parented under
                // mStrengthRoot.
                ResourceTool.CreatObj("TSUprefabs/Equipment/EquipmentStrengthWindow", _panel =>
                {
                    if (this == null || gameObject == null)
                    {
                        Destroy(_panel);
                        return;
                    }

                    _panel.transform.SetParent(mStrengthRoot, false);
                    mStrengthWindow = _panel.GetComponent<EquipmentStrengthWindow>();
                    mStrengthWindow.InitHeroEquipWindow(this);
                });

            }
            else
            {
                mStrengthWindow.InitView();
            }
        }

        /// <summary>
        /// 初始化装备显示
        /// </summary>
        /// <param name="type"> 当传入选择类型时 默认选择相应的装备栏位 </param>
        public void InitRoleEquip(EquipPart type = EquipPart.None)
        {
            // Without role data the slots keep their previous contents and the red points are not
            // bound.
            if (HeroEquipModel.Inst.roleData == null) { return; }

            // 初始化装备栏
            List<long[]> mEquipList = HeroEquipModel.Inst.roleData.EquipList;
            // Each slot is first reset to empty, then filled from the first EquipList entry whose
            // config part equals the slot's part (i + 1); for example an entry whose config has
            // equipPart 3 fills m_kEquipList[2].
            for (int i = 0; i < 4; i++)
            {
                EquipDataItem mCell = m_kEquipList[i];
                EquipData _d = null;
                mCell.InitData(_d, HeroEquipModel.Inst.NowEquipPart,
                    EquipDataClick, false);

                for (int j = 0; j < mEquipList.Count; j++)
                {
                    EquipConfig mConfig =
                        ConfigManager.Instance.GetConfigFromDic<EquipConfig>(mEquipList[j][0]);

                    if (mConfig.equipPart.Equals(i + 1))
                    {
                        // Entry layout as used here: element 0 is the config id, element 1 is
                        // passed on as a string and element 2 is cast to int. The effect flag is
                        // true only for the slot whose config part equals the requested type.
                        _d = new EquipData(mEquipList[j][0], mEquipList[j][1].ToString(), (int)mEquipList[j][2]);
                        mCell.InitData(_d, HeroEquipModel.Inst.NowEquipPart,
                            EquipDataClick, (int)type == _d.baseConfig.equipPart);
                        break;
                    }
                }
            }

            // 装备强化红点检测
            mEquipStrengthRed.Init(RedPointType.Hero_Equip_Strenge, HeroEquipModel.Inst.roleData);
            mEquipRed.Init(RedPointType.Hero_Equip_Change, HeroEquipModel.Inst.roleData);
        }
    }

    /// <summary>
    /// Wraps one equipment slot's UI: the item view, the empty-slot part icon, the add, replace and
    /// strengthen markers, and a holder for a lazily loaded effect.
    /// </summary>
    class EquipDataItem
    {
        ItemPref mItemPref;
        EquipPart mEquipPart;
        EquipData mData;
        /// <summary>
        /// 可装备
        /// </summary>
        Image canAdd;
        Transform canReplace;
        Transform canStrength;
        Transform mEffect;
        GameObject mEffectObj;
        /// <summary>
        /// 部位Icon
        /// </summary>
        AorRawImage mIcon1;

        /// <summary>
        /// index is the slot's part number, 1 to 4 when built by HeroEquipWindow, and is cast
        /// directly to EquipPart.
        /// </summary>
        public EquipDataItem(GameObject item, int index)
        {

            mItemPref = item.GetComponent<ItemPref>();
            canAdd = item.transform.Find("canAdd").GetComponent<Image>();
            mIcon1 = item.transform.Find("icon1").GetComponent<AorRawImage>();
            canReplace = item.transform.Find("canReplace");
            canStrength = item.transform.Find("canStrength");
            mEquipPart = (EquipPart)index;
            mEffect = item.transform.Find("Effect");
            canAdd.gameObject.SetActive(true);
        }

        public void InitData(EquipData data, EquipPart mSelectEquipPart, CallBack<EquipData, EquipPart> call,
            bool isShowEffect = false)
        {
            mData = data;
            bool bShow = false;
            // Reads the whole equipment bag on every call; the loop below casts each item to
            // EquipData.
            List<ItemData> mAllEquipData = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;

            if (data != null)
            {
                // 可替换装备显示
                for (int i = 0; i < mAllEquipData.Count; i++)
                {
                    // The replace marker is set when any bag item of this part beats the equipped
                    // one. Example: equipped quality 3 with intersify 5; a bag item of quality 4
                    // qualifies, one of quality 3 and intersify 6 qualifies, one of quality 3 and
                    // intersify 5 does not.
                    EquipData equip = mAllEquipData[i] as EquipData;
                    if (equip.baseConfig.equipPart == (int)mEquipPart)
                    {
                        // 背包中同类型品阶装备不为空且 品质较高，或者同品质但强化更高
                        if (equip.quality > data.quality)
                        {
                            bShow = true;
                        }
                        else if (equip.quality == data.quality && equip.intersify > data.intersify)
                        {
                            bShow = true;
                        }
                    }
                }

                // 可强化

                canReplace.gameObject.SetActive(bShow);
                // The strengthen marker is suppressed whenever the replace marker shows, so at
                // most one of the two is visible.
                canStrength.gameObject.SetActive(data.CanStrength() && !bShow);
                canAdd.gameObject.SetActive(false);

                if (isShowEffect)
                {
                    // The effect is loaded once per slot and reused; on later calls toggling it
                    // off and on restarts it. mEffectObj stays null until the load completes.
                    if (mEffectObj == null)
                    {
                        ResourceTool.CreatObj("Effect/uiEffect/UI_yingxiong_effect/UI_yingxiong_peidai_effect", obj =>
                        {
                            obj.transform.SetParent(mEffect, false);
                            mEffectObj = obj;
                        });
                    }
                    else
                    {
                        mEffectObj.gameObject.SetActive(false);
                        mEffectObj.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                // 为空 
                List<ItemData> mAllEquipPartData = mAllEquipData.FindAll(equ =>
                {
                    return ((EquipData) equ).GetBaseData<EquipConfig>().equipPart == (int) mEquipPart;
                });
                // For an empty slot the add marker shows only when the bag holds equipment of this
                // part, and the placeholder path is built from the part number, e.g. part 2 gives
                // Texture/Hero/EquipIcon_2.
                canAdd.gameObject.SetActive(mAllEquipPartData.Count > 0);
                canReplace.gameObject.SetActive(false);
                canStrength.gameObject.SetActive(false);
                mIcon1.LoadImage("Texture/Hero/EquipIcon_" + (int)mEquipPart, img => { img.SetNativeSize(); });
            }
            // The part icon is visible only while the slot is empty.
            mIcon1.gameObject.SetActive(data == null);
            mItemPref.SetData(data);
            // The handler reads mData at click time rather than the argument passed here, so a
            // later InitData changes what is reported to the callback.
            mItemPref.SetClick(go =>
            {
                if (call != null)
                    call(mData, mEquipPart);
                GameAudioManager.Inst.PlayAudioByID(103);
            }, true);
            // The highlight follows the selected part passed in by the caller.
            SetSelect(mSelectEquipPart);
        }

        public void SetSelect(EquipPart selectEquipPart)
        {
            mItemPref.SetSelect(selectEquipPart == mEquipPart);
        }
    }

    /// <summary>
    /// Confirmation window for activating one stage cell of a role: lists the item and money costs
    /// from a RiseStageCellConfig and runs the model's close callback when activation is allowed.
    /// </summary>
    class ActiveStageCellWindowController : AorWindowBase
    {
        private AorButton m_btnClose;
        private AorWindowBase m_kAorWindow;

        private GridLayoutGroup _grid;
        private Text _money;
        private GameObject _prefab;
        private AorButton _btn;
        private Text _btnText;

        private Transform _TitleInfo;
        private Text _name;
        private Text _desc;

        /// <summary>
        /// Taken from ActiveStageCellModel on start; run by the confirm button only when activation
        /// is allowed.
        /// </summary>
        CallBack m_CallBack;
        private RoleData m_nRoleData;
        private bool m_canActiveStarCell;
        private bool m_IsStarCellActived;
        private RiseStageCellConfig m_nConfig;
        private ItemPrefBase mPrefBase;

        /// <summary>
        /// Set by UpdateItem and UpdateMoney and read only inside the confirm button handler.
        /// </summary>
        int tipsType = 0; // 1道具不足，2金币不足

        protected override void OnStart()
        {
            base.OnStart();
            WidgetInit();
            m_kAorWindow = GetComponent<AorWindowBase>();
            // Role, config and callback are taken from ActiveStageCellModel before InitView, which
            // depends on them.
            m_nRoleData = ActiveStageCellModel.Instance.CurRole;
            m_nConfig = ActiveStageCellModel.Instance.Config;
            m_CallBack = ActiveStageCellModel.Instance.CloseCallBack;
            InitView(m_nConfig);
            // Both subscriptions are paired with RemoveEvent calls in OnDestroy.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, OnReceiveItemUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnReceiveResUpdate);
        }

        void WidgetInit()
        {
            m_btnClose = UIUtils.GetChild<AorButton>(transform, "Window#/closeBtn");
            m_btnClose.onClick.AddListener(CloseView);
            _grid = transform.Find("Window#/Confirm/Grid").GetComponent<GridLayoutGroup>();
            _money = transform.Find("Window#/Confirm/money/Text").GetComponent<Text>();
            _prefab = transform.Find("Window#/Confirm/Item").gameObject;
            _btn = transform.Find("Window#/Confirm/Op/Btn_Sure").GetComponent<AorButton>();
            _btnText = _btn.transform.Find("Text").GetComponent<Text>();

            _TitleInfo = transform.Find("Window#/Confirm/TitleInfo");
            _name = _TitleInfo.Find("nameBg/name").GetComponent<Text>();
            _desc = _TitleInfo.Find("desc").GetComponent<Text>();

            transform.Find("Window#/Confirm/Background").GetComponent<AorRawImage>()
                       .LoadImage("Texture/Common/bg_common_04");
            mPrefBase = _TitleInfo.Find("PropItemBase").GetComponent<ItemPrefBase>();
        }

        protected override void OnDestroy()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, OnReceiveItemUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnReceiveResUpdate);
            // Besides unsubscribing, tells the model the panel is closed before the base teardown
            // runs.
            ActiveStageCellModel.Instance.ClosePanel();
            base.OnDestroy();
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActiveStageCellWindow);
        }

        //物品改变刷新
        private void OnReceiveItemUpdate(params object[] args)
        {
            if (args != null && args.Length > 0)
            {
                // args[0] is cast to the list of changed bag types; only a change to the material
                // bag triggers a redraw.
                List<ItemBagType> changeMaterial = args[0] as List<ItemBagType>;
                if (changeMaterial.Contains(ItemBagType.material))
                {
                    UpdateItem();
                    UpdateMoney();
                    UpdateBtnState();
                }
            }
        }

        private void OnReceiveResUpdate(params object[] args)
        {
            if (args != null && args.Length > 0)
            {
                // args[0] is cast to ResType; only a money change triggers a redraw.
                var type = (ResType)args[0];
                if (type == ResType.Res_Money)
                {
                    UpdateItem();
                    UpdateMoney();
                    UpdateBtnState();
                }
            }
        }

        /// <summary>
        /// 初始化激活信息
        /// </summary>
        /// <param name="config"></param>
        void InitView(RiseStageCellConfig config)
        {
            _name.text = config.name;
            _desc.text = config.desc;
            // Passes the stage one above the role's current Stage together with the config icon.
            mPrefBase.SetData(m_nRoleData.Stage + 1, config.icon);
            // Order matters: UpdateItem clears the grid and adds item cells, UpdateMoney appends
            // the money cell after them, and UpdateBtnState relies on the tipsType left by both.
            UpdateItem();
            UpdateMoney();
            UpdateBtnState();
        }

        private void UpdateItem()
        {
            // Clearing first keeps the grid from accumulating duplicate cells on each refresh.
            UIUtils.ClearChildren(_grid.transform);
            // Each CostPropArray row is read as item id at index 0 and required count at index 1.
            for (int i = 0; i < m_nConfig.CostPropArray.Length; i++)
            {
                GameObject costCell = UIUtils.AddChild(_prefab, _grid.transform);
                ItemData costItem =
                    BagManager.Inst.GetItemDataBySid(m_nConfig.CostPropArray[i][0]);

                ItemPref costItemPref = costCell.transform.Find("ItemPref").GetComponent<ItemPref>();
                Text itemName = costCell.transform.Find("name").GetComponent<Text>();
                int itemHaveCount = 0;
                int needCount = (int)m_nConfig.CostPropArray[i][1];
                // An owned item is shown from its bag entry and gets a drop-source click only when
                // short; an unowned item falls back to its ItemConfig and always gets the
                // drop-source click.
                if (costItem != null)
                {
                    itemName.text = costItem.name;
                    costItemPref.SetData(costItem.baseData);
                    itemHaveCount = costItem.count;

                    if (itemHaveCount < m_nConfig.CostPropArray[i][1])
                    {
                        costItemPref.SetClick(_ClickObject =>
                        {

                            DropSourceModel.Instance.NeedCount = needCount;
                            DropSourceModel.Instance.ShowItemID = costItem.baseData.id;
                            DropSourceModel.Instance.ShowDropSourceInfo(costItem);
                        }, true);
                    }
                }
                else
                {
                    ItemConfig _ItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_nConfig.CostPropArray[i][0]);
                    costItemPref.SetData(_ItemConfig);
                    costItemPref.SetClick(_ClickObject =>
                    {

                        DropSourceModel.Instance.NeedCount = needCount;
                        DropSourceModel.Instance.ShowItemID = _ItemConfig.id;
                        DropSourceModel.Instance.ShowDropSourceInfo(_ItemConfig);
                    }, true);
                    itemName.text = _ItemConfig.name;
                }

                /// 判断道具拥有数量  
                string _ItemNum = string.Empty;
                // Example: owning 3 of a required 5 gives a red "3" followed by "/5" and sets
                // tipsType to 1; owning 7 shows plain "7/5".
                if (itemHaveCount < m_nConfig.CostPropArray[i][1])
                {
                    tipsType = 1;
                    _ItemNum = ColorTools.HandlerTextAddColor(Color.red, itemHaveCount.ToString()) + "/" +
                               m_nConfig.CostPropArray[i][1];
                }
                else
                {
                    _ItemNum = itemHaveCount + "/" + m_nConfig.CostPropArray[i][1];
                }

                costCell.transform.Find("num").GetComponent<Text>().text = _ItemNum;
            }
        }

        /// <summary>
        /// 更新激活按钮状态。
        /// </summary>
        private void UpdateBtnState()
        {
            // Both flags are recomputed from the role on each refresh; the handler below reads
            // these fields when pressed, not when registered.
            m_canActiveStarCell = m_nRoleData.CanActiveStageCell(m_nConfig.id);
            m_IsStarCellActived = m_nRoleData.IsStageCellActived(m_nConfig.id);
            // 已激活时修改按钮文字。
            if (m_IsStarCellActived)
            {
                _btnText.text = Lang.get("ActiveStageCellWindowController_1");
            }

            // When pressed: an already active cell shows a tip; an allowed activation runs
            // m_CallBack and then closes; otherwise the tip depends on tipsType, and with tipsType
            // 0 nothing is shown.
            UIUtils.JustAddOneButtonEvent(_btn, () =>
            {
                if (m_IsStarCellActived)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("ActiveStageCellWindowController_2"));
                    return;
                }

                if (m_canActiveStarCell)
                {
                    if (m_CallBack != null)
                        m_CallBack();
                    CloseView();
                }
                else
                {
                    if (tipsType == 1)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_exchange_db_exchange_prop"));
                    }
                    else if (tipsType == 2)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_shop_db_checks_money"));
                    }

                }
            });
        }

        private void UpdateMoney()
        {
            // When the config costs no money, no money cell is added and _money is left unchanged.
            if (m_nConfig.Money > 0)
            {
                GameObject tempMoney = UIUtils.AddChild(_prefab, _grid.transform);
                // Builds a display ItemData for the currency with the configured amount, used for
                // the cell's name, icon and drop-source click.
                ItemData costMoney = ItemData.GetNewItemData(90005, null, m_nConfig.Money);

                ItemPref tempItemPref = tempMoney.transform.Find("ItemPref").GetComponent<ItemPref>();
                Text itemName = tempMoney.transform.Find("name").GetComponent<Text>();
                itemName.text = costMoney.name;
                tempItemPref.SetData(costMoney.baseData);

                if (PlayerModel.Inst.GetCoinCount(ResType.Res_Money) < m_nConfig.Money)
                {
                    tempItemPref.SetClick(_ClickObject =>
                    {

                        DropSourceModel.Instance.ShowDropSourceInfo(costMoney);
                    }, true);
                }

                string itenNum = "";
                // Runs after UpdateItem, so a money shortfall overwrites tipsType with 2 even when
                // items are also short; short on both leaves 2 and the button shows the money tip.
                if (PlayerModel.Inst.GetCoinCount(ResType.Res_Money) < m_nConfig.Money)
                {
                    tipsType = 2;
                    itenNum = ColorTools.HandlerTextAddColor(Color.red, m_nConfig.Money.ToString());
                }
                else
                {
                    itenNum = m_nConfig.Money.ToString();
                }

                tempMoney.transform.Find("num").GetComponent<Text>().text = itenNum;

                // _money shows the configured cost, not the player's balance.
                _money.text = m_nConfig.Money.ToString();
            }
        }
    }

}
