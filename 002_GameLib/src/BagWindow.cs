/*
 * Shows the player's bag as a Unity window. A left tab bar picks the bag type, a right scroll grid
 * shows that bag's items, and a lazily loaded info panel shows the selected item with action
 * buttons. Tab and selection state live in BagViewModel.Inst and are shared with the code that
 * opens the window. OnStart builds the tabs; a tab change calls RefreshListPanel, which sorts,
 * pads and starts the scroll list, and the list calls RefreshItem for each slot. Use, sell,
 * resolve and synthesis actions update BagManager after the server replies, then rebuild the list,
 * selection, info panel and red points. Global bag add/remove events refresh the grid between
 * OnStart and OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Enent;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Config;
using DG.Tweening;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.Components;
using HonorFore.Asset;
using HonorFore.App;


namespace GameLib
{
    public class BagWindow : AorWindowBase
    {
        //关闭按钮
        private AorButton m_close;
        private Transform RightPageTagPos;

        //格子背景图(左右)
        private AorRawImage mBack, mRightBack;

        private Transform leftPanel;

        private Transform rightPanel;

        /// <summary>
        /// A pooled grid: Items can hold null entries, so every loop over it skips nulls.
        /// </summary>
        private MyScrollList scrollList;

        private UnityEngine.UI.GridLayoutGroup mRightScrollGrid;

        private RectTransform mRightScrollGridRect;

        private PageTagManager tPageTag;

        /// <summary>
        /// The current bag list after sorting and padding to 250. RefreshItem and NowListSelectItem
        /// index into it, so it must be rebuilt whenever the bag changes.
        /// </summary>
        private List<ItemData> nowDataList;

        /// <summary>
        /// The item the info panel shows and the target of every button action. It is stored even
        /// while the panel prefab is still loading, so the load callback shows the latest item.
        /// </summary>
        private ItemData nowShowInfoData;

        /// <summary>
        /// Tab index i shows bag type nowShowTypeList[i]; names, red points and OnLeftTagChang all
        /// rely on this index mapping.
        /// </summary>
        List<ItemBagType> nowShowTypeList;

        /// <summary>
        /// Set here and not cleared anywhere in this class, so every RefreshListPanel call blocks
        /// dragging until the scroll list reports InitItemFinish.
        /// </summary>
        private bool isInitShow;

        private Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            isInitShow = true;
            rightPanel = mTran.Find("ListPanel");
            scrollList = rightPanel.Find("ScrollList").GetComponent<MyScrollList>();
            mRightScrollGrid = scrollList.transform.Find("Panel").GetComponent<UnityEngine.UI.GridLayoutGroup>();
            mRightScrollGridRect = mRightScrollGrid.GetComponent<RectTransform>();
            m_close = mTran.Find("BackGroud/closeBtn/close").GetComponent<AorButton>();
            mBack = UIUtils.GetChild<AorRawImage>(mTran, "BackGroud/diban");
            mRightBack = UIUtils.GetChild<AorRawImage>(mTran, "BackGroud/Right/diban");
            m_close.onClick.AddListener(delegate { Close(); });
            nowShowTypeList = new List<ItemBagType>();
            // Tabs follow enum declaration order, leaving out card and end.
            Array arr = Enum.GetValues(typeof(ItemBagType));
            for (int i = 0; i < arr.Length; i++)
            {
                var type = (ItemBagType)arr.GetValue(i);
                if (type != ItemBagType.card && type != ItemBagType.end)
                {
                    nowShowTypeList.Add(type);
                }
            }
            RightPageTagPos = mTran.Find("RightPageTagPref");
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The tag names list is built in nowShowTypeList order, and the icon frames are paired
            // with tabs by that same index.
            PageTagManager tagManager = RightPageTagPos.GetComponent<PageTagManager>();
            List<string> names = new List<string>();
            for (int i = 0; i < nowShowTypeList.Count; i++)
            {
                names.Add(BagViewModel.Inst.GetBagNameByType(nowShowTypeList[i]));
            }
            // Columns are the grid width divided by the cell width, truncated. For example, a
            // 700-wide grid with 130-wide cells gives 5.38, so 5 columns.
            mRightScrollGrid.constraintCount = (int)(mRightScrollGridRect.rect.width / mRightScrollGrid.cellSize.x);
            List<string> frames = new List<string>() {
                GameUtils.GetTagIconName(TagIconType.Item, TagState.UnSelect),
                GameUtils.GetTagIconName(TagIconType.Debris, TagState.UnSelect),
                GameUtils.GetTagIconName(TagIconType.Material, TagState.UnSelect),
                GameUtils.GetTagIconName(TagIconType.Equip, TagState.UnSelect),
            };
            List<string> selectframes = new List<string>() {
                GameUtils.GetTagIconName(TagIconType.Item, TagState.Select),
                GameUtils.GetTagIconName(TagIconType.Debris, TagState.Select),
                GameUtils.GetTagIconName(TagIconType.Material, TagState.Select),
                GameUtils.GetTagIconName(TagIconType.Equip, TagState.Select),
            };


            tagManager.needInitCallBack = true;
            // The initial tab is the model's current bag type; IndexOf returns -1 when that type
            // is not among the shown tabs, such as card.
            tagManager.InitData(names, frames, selectframes, OnLeftTagChang, null, new Vector2(0, -77), nowShowTypeList.IndexOf(BagViewModel.Inst.NowShowBagType));
            // One red point per tab is appended in tab order, so m_kRedPointList[i] belongs to
            // nowShowTypeList[i]. Only the part and goods tabs get a red point type here.
            List<GameObject> objList = tagManager.GetTagObjects();
            for (int i = 0; i < objList.Count; ++i)
            {
                RedPointPref kRedPoint = UIUtils.GetChild<RedPointPref>(objList[i], "RedPointPref");
                m_kRedPointList.Add(kRedPoint);

                if (ItemBagType.part == nowShowTypeList[i])
                {
                    m_kRedPointList[i].Init(RedPointType.Item_Part_All);
                }
                else if (ItemBagType.goods == nowShowTypeList[i])
                {
                    m_kRedPointList[i].Init(RedPointType.good_Part_All);
                }
            }

            // Both the add and delete events go to RefreshPanelInfo2. OnDestroy removes them so a
            // destroyed window stops receiving them.
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemAddOutBagList, RefreshPanelInfo2);
            Main.Inst.GlobalEvent.AddEvent(eName.OnBagItemDelOutBagList, RefreshPanelInfo2);
        }

        private GameObject bnt2Effect;

        private void Close()
        {
            if (bnt2Effect != null)
            { 
                bnt2Effect.SetActive(false);
            }
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.BagWindow);
        }
 

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemAddOutBagList, RefreshPanelInfo2);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnBagItemDelOutBagList, RefreshPanelInfo2);
        }

        #region 左侧标签按钮处理
        private void OnLeftTagChang(int index, GameObject newobj, GameObject oldobj)
        {//标签分页变动
            // The bag type is set first because NowScreenType stores the tab index under the
            // current bag type.
            BagViewModel.Inst.NowShowBagType = nowShowTypeList[index];
            BagViewModel.Inst.NowScreenType = index;
            // The first tab change after OpenViewInChild keeps the preset selection and clears the
            // flag. Every later tab change starts at slot 0.
            if (BagViewModel.Inst.IsInitOpen == false)
            {
                BagViewModel.Inst.SelectIndex = 0;
            }
            else
            {
                BagViewModel.Inst.IsInitOpen = false;
            }
            RefreshListPanel();
        }
        #endregion

        #region 右侧显示列表界面数据
        //右侧格子点击
        private void OnItemClick(GameObject o)
        {
            //刷新右侧格子状态
            for (int i = 0; i < scrollList.Items.Count; i++)
            {
                if (scrollList.Items[i] == null) continue;
                // Marks only the clicked slot as selected and clears the rest.
                scrollList.Items[i].GetComponent<ItemPref>().SetSelect(scrollList.Items[i] == o);
            }
            GameAudioManager.Inst.PlayAudioByID(113);
            // Depends on each slot object being named with its index. int.Parse throws if the name
            // is not a number.
            BagViewModel.Inst.SelectIndex = int.Parse(o.name);
            RefreshLeftPanel(NowListSelectItem);
        }
        #endregion
        private void RefreshPanelInfo2(object[] args)
        {
            // args[0] lists the bag types that changed. Nothing is refreshed unless the shown bag
            // is among them.
            List<ItemBagType> list_change_type = args[0] as List<ItemBagType>;
            bool is_find = false;
            for (int i = 0; i < list_change_type.Count; ++i)
            {
                ItemBagType bag_type = list_change_type[i];
                if (bag_type == BagViewModel.Inst.NowShowBagType)
                {
                    is_find = true;
                    break;
                }
            }

            if (is_find == false)
            {
                return;
            }


            // Only pads and redraws here; unlike RefreshListPanel, the list is not re-sorted, so
            // new items keep the position BagManager gives them.
            nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList, 250);
            //刷新展示列表
            scrollList.RefreshAllShowItem(nowDataList.Count);
            RefreshLeftPanel(NowListSelectItem);
        }
        private bool inLoad=false;
        #region 左侧内容面板
        /// <summary>
        /// The first call loads the info panel prefab asynchronously and sets inLoad. Calls made
        /// during the load only update nowShowInfoData, and the load callback then shows whichever
        /// item was set last.
        /// </summary>
        public void RefreshLeftPanel(ItemData _data)
        {
            nowShowInfoData = _data;

            if (inLoad) return;

            if (leftPanel == null)
            {
                inLoad = true;
                ResourceTool.CreatObj("TSUprefabs/BagView/BagItemInfoPanel", delegate(GameObject _panel)
                {
                    // If the window was destroyed before the load finished, Unity's overloaded ==
                    // reports it as null, and the new panel is destroyed instead of attached.
                    if (this == null || gameObject == null)
                    {
                        UnityEngine.Object.Destroy(_panel);
                        return;
                    }
                    leftPanel = _panel.transform;
                    leftPanel.SetParent(mTran.transform, false);
                    leftPanel.GetComponent<ItemInfoPanel>().RefreshPanel(nowShowInfoData);
                    RefreshLeftPanelBtn(nowShowInfoData);
                    inLoad = false;
                });
            }
            else
            {
                leftPanel.GetComponent<ItemInfoPanel>().RefreshPanel(nowShowInfoData);
                RefreshLeftPanelBtn(nowShowInfoData);
            }
        }
        private Transform btn; private Transform btn1, btn2;
        /// <summary>
        /// Replacing onClick with a new event drops listeners wired for the previous item, so one
        /// click never runs several actions. Each button also starts ungreyed here.
        /// </summary>
        public void SetBtn(Transform tran, string btnName, UnityAction call)
        {
            AorButton btn = tran.GetComponent<AorButton>();
            btn.transform.Find("Text").GetComponent<Text>().text = btnName;
            btn.SetGrayWithInteractable(false);
            btn.onClick = new Button.ButtonClickedEvent();
            btn.onClick.AddListener(call);
        }

        private RedPointPref m_kRedPoint_Btn;
        private RedPointPref m_kRedPoint_Btn1;
        private RedPointPref m_kRedPoint_Btn2;
        /// <summary>
        /// Looks up the three buttons and their red points, hides them all and clears the red
        /// points, then shows only those that fit the item. A null item leaves every button hidden.
        /// Needs leftPanel, so it is called only once the panel exists.
        /// </summary>
        public void RefreshLeftPanelBtn(ItemData _data)
        {
            btn = leftPanel.Find("BtnGrid/Btn");
            m_kRedPoint_Btn = UIUtils.GetChild<RedPointPref>(btn.gameObject, "RedPointPref");
            btn1 = leftPanel.Find("BtnGrid/Btn1");
            m_kRedPoint_Btn1 = UIUtils.GetChild<RedPointPref>(btn1.gameObject, "RedPointPref");
            btn2 = leftPanel.Find("BtnGrid/Btn2");
            m_kRedPoint_Btn2 = UIUtils.GetChild<RedPointPref>(btn2.gameObject, "RedPointPref");
            btn.gameObject.SetActive(false);
            btn1.gameObject.SetActive(false);
            btn2.gameObject.SetActive(false);
            m_kRedPoint_Btn.Init(RedPointType.None);
            m_kRedPoint_Btn1.Init(RedPointType.None);
            m_kRedPoint_Btn2.Init(RedPointType.None);
            if (_data == null) return;

            if (bnt2Effect != null)
            {
                bnt2Effect.SetActive(false);
            }

            // Goods choose by child type. Equipment and card items get Get and Resolve, parts get
            // Get and sometimes Synthesis, and materials get Get and Sell.
            switch (_data.GetBagType)
            {
                case ItemBagType.goods:
                    switch ((ItemChildType)_data.baseData.childType)
                    {
                        case ItemChildType.recovery_goods://资源类型道具
                        case ItemChildType.box_goods://宝箱道具（使用获得道具）
                        case ItemChildType.level_box_goods://选取道具
                        case ItemChildType.barracks_goods://军营可用道具
                        case ItemChildType.buff_goods://增益道具
                        case ItemChildType.protect_goods://免战
                        case ItemChildType.city_move://迁城可用道具
                        case ItemChildType.box_Res://宝箱资源道具（使用获得资源）
                        case ItemChildType.temp_queue_goods://临时队列道具
                        case ItemChildType.lock_Box://锁定宝箱道具
                        case ItemChildType.trumpet://喇叭使用道具
                        case ItemChildType.activity_box://活动箱子类（使用获得资源）
                        case ItemChildType.skin_goods://皮肤道具
                        case ItemChildType.buff_goods_res://消耗物品buffer
                            btn.gameObject.SetActive(true);
                            SetBtn(btn, Lang.get("Common_Use"), () => UsePropClick());
                            break;
                        // Same Use button as above, plus an item red point, and the button is
                        // greyed when CanUse(false) is false.
                        case ItemChildType.lv_Lock_Box:
                            btn.gameObject.SetActive(true);
                            SetBtn(btn, Lang.get("Common_Use"), () => UsePropClick());
                            m_kRedPoint_Btn.InitItemTip(_data);
                            AorButton _btn_ = btn.GetComponent<AorButton>();
                            _btn_.SetGrayWithInteractable(!_data.CanUse(false));
                            break;
                        // These child types show no button at all.
                        case ItemChildType.equipment_part:
                        case ItemChildType.card_part:
                        case ItemChildType.market_refresh:
                        case ItemChildType.adv_city_move:
                        case ItemChildType.army_speedup:
                        case ItemChildType.army_callback:
                        case ItemChildType.Lottery_Goods:
                        case ItemChildType.lock_Box_Key://锁定宝箱钥匙道具：用啥也不显示
                        case ItemChildType.plunderShield:
                        case ItemChildType.plunderReduce:

                            break;
                        case ItemChildType.activity_prop:
                            // When the item cannot be sold, the button stays hidden.
                            if (_data.CanSell)//活动道具可出售则设置出售按钮
                            {
                                btn.gameObject.SetActive(true);
                                SetBtn(btn, Lang.get("Common_Sell"), () => SellPropClick());
                            }
                            break;
                    }
                    break;
                case ItemBagType.equipment:
                case ItemBagType.card:
                    btn1.gameObject.SetActive(true);
                    SetBtn(btn1, Lang.get("Common_Get"), () => GetWayClick());
                    // Resolve appears only below orange quality. The button is still wired when
                    // hidden, so showing it later needs no rewiring.
                    btn2.gameObject.SetActive(_data.baseData.quality < (int)ItemQuality.orange);
                    SetBtn(btn2, Lang.get("Common_Resolve2"), () => ResolveClick());
                    break;
                case ItemBagType.part:
                    switch ((ItemChildType)_data.baseData.childType)
                    {
                        case ItemChildType.equipment_part:
                            btn1.gameObject.SetActive(true);
                            SetBtn(btn1, Lang.get("Common_Get"), () => GetWayClick());
                            btn2.gameObject.SetActive(true);
                            SetBtn(btn2, Lang.get("Common_Synthesis"), () => SynthesisClick());
                            // The synthesis button gets an item red point and is greyed unless
                            // BagManager.CanCompound allows it.
                            SetCompoundBtnShowAndRedPoint(_data);
                            break;
                        case ItemChildType.card_part:
                        case ItemChildType.magicDragon_part:
                            btn1.gameObject.SetActive(true);
                            SetBtn(btn1, Lang.get("Common_Get"), () => GetWayClick());
                            break;
                        // Any other part child type also shows only the Get button.
                        default:
                            btn1.gameObject.SetActive(true);
                            SetBtn(btn1, Lang.get("Common_Get"), () => GetWayClick());
                            break;
                    }
                    break;
                case ItemBagType.material:
                    btn1.gameObject.SetActive(true);
                    SetBtn(btn1, Lang.get("Common_Get"), () => GetWayClick());
                    btn2.gameObject.SetActive(true);
                    SetBtn(btn2, Lang.get("Common_Sell"), () => SellPropClick());
                    break;
            }
        }

        void SetCompoundBtnShowAndRedPoint(ItemData _data)
        {
            m_kRedPoint_Btn2.InitItemTip(_data);

            AorButton _btn_ = btn2.GetComponent<AorButton>();
            bool _bCanUse = BagManager.Inst.CanCompound(_data);
            _btn_.SetGrayWithInteractable(!_bCanUse);
        }

        private void UsePropClick()
        {
            // GetHashCode on an int-backed enum returns its numeric value, so this compares the
            // child type with city_move. Relocation items start a city move on the map instead of
            // a normal use.
            if (nowShowInfoData.baseData.childType == ItemChildType.city_move.GetHashCode())
            {
                MapViewController.MoveCity();
            }
            else
            {
                PropUseManager.Inst.UseProp(nowShowInfoData, delegate
                {
                    // Runs after a successful use: the list is re-sorted and re-padded. If the
                    // slot at SelectIndex no longer holds an item, the selection steps back one.
                    // For example, with 5 items, index 4 selected and the last one used up, 4
                    // items remain, slot 4 is empty and SelectIndex becomes 3.
                    SortBagItemList(BagViewModel.Inst.NowShowBagType, BagViewModel.Inst.NowBagScreenList);
                    nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList, 250);
                    if (NowListSelectItem == null && BagViewModel.Inst.SelectIndex > 0)
                    {
                        BagViewModel.Inst.SelectIndex--;
                    }
                    scrollList.RefreshAllShowItem();
                    RefreshLeftPanel(NowListSelectItem);

                    for (int i = 0; i < m_kRedPointList.Count; ++i)
                    {
                        RedPointPref kRedPoint = m_kRedPointList[i];
                        kRedPoint.ForceUpdateData();
                    }

                    // Tab red points are recounted first, then the global bag red point event lets
                    // other views update.
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Main_Bag_All);
                });
            }
        }

        private void SellPropClick()
        {
            if (nowShowInfoData.CanSell == false)
            {
                // Unsellable items only get a short float message that starts with the item name.
                PopViewManager.Instance.ShowFloatView(nowShowInfoData.name + Lang.get("BagViewController_1"), 0.5f);
            }
            else
            {
                // The item is captured now so the server reply acts on it even if the selection
                // changes while the popup is open.
                ItemData sellData = nowShowInfoData;
                PopViewManager.Instance.ShowUsePopView(nowShowInfoData, nowShowInfoData.count, 1, Lang.get("Common_CanUseNum", nowShowInfoData.count),true, Lang.get("Common_Sell"), delegate(int count, object[] args)
                {
                    GameNetBase.getNet<BagNet>().SellBagPropInfo(sellData.sid, count, delegate(object obj)
                    {
                        List<AwardData> awardList = obj as List<AwardData>;
                        if (awardList != null && awardList.Count > 0)
                        {
                            GetAwardManager.Instance.ShowGetAwardWindow(awardList, AwardCloseType.AutoClose);
                        }
                        // The same count chosen in the popup is removed locally after the server
                        // confirms; awards are shown only when the reply holds a non-empty list.
                        BagManager.Inst.RemoveItemData(sellData, count);
                        nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList, 250);
                        if (NowListSelectItem == null && BagViewModel.Inst.SelectIndex > 0)
                        {
                            BagViewModel.Inst.SelectIndex--;
                        }
                        scrollList.RefreshAllShowItem();
                        RefreshLeftPanel(NowListSelectItem);
                    });
                });
            }
        }
        private void GetWayClick()
        {
            DropSourceModel.Instance.ShowDropSourceInfo(nowShowInfoData);
        }
        private void ResolveClick()
        {
            // Resolving needs two confirmations: the first always, and a second one when
            // enhancement (intersify) is above 10. On success it plays a sound, shows the parsed
            // awards, removes one item and rebuilds the list with a full re-sort. Failure shows a
            // float message.
            ItemData resolveData = nowShowInfoData;
            CallBack _sendResolve = delegate
            {
                GameNetBase.getNet<EquipmentNet>().ResolveEquip(resolveData.uid+"", delegate(ErlArray erlArray)
                {
                    GameAudioManager.Inst.PlayAudioByID(10009);
                    List<AwardData> list_item = PlayerModel.Inst.ParseAward(erlArray, 2);
                    BagManager.Inst.RemoveItemData(resolveData, 1);
                    GetAwardManager.Instance.ShowGetAwardWindow(list_item, AwardCloseType.AutoClose);
                    RefreshListPanel();
                    for (int i = 0; i < m_kRedPointList.Count; ++i)
                    {
                        RedPointPref kRedPoint = m_kRedPointList[i];
                        kRedPoint.ForceUpdateData();
                    }

                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Main_Bag_All);
                }, delegate
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BagViewController_3"), 0.5f);
                });
            };

            CallBack _confirmResolve = delegate
            {
                if ((nowShowInfoData as EquipData).intersify > 10)
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("BagViewController_3"), Lang.get("Common_Title"), "", delegate(object[] args)
                    {
                        _sendResolve();
                    });
                }
                else
                {
                    _sendResolve();
                }
            };

            PopViewManager.Instance.ShowConfirmView(Lang.get("BagViewController_2"), Lang.get("Common_Title"), "", delegate(object[] args)
            {
                _confirmResolve();
            });
        }
        private void SynthesisClick()
        {
            // The compound config is looked up by the item's roleId. Synthesis stops silently if
            // CanCompound (with its second argument true) refuses or the config's isShow is 0.
            CompoundConfig _CompoundConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(nowShowInfoData.baseData.roleId);

            if (BagManager.Inst.CanCompound(nowShowInfoData, true) == false
                || _CompoundConfig.isShow == 0)
            {
                return;
            }

            EquipmentNet _EquipmentNet = GameNetBase.getNet<EquipmentNet>();
            _EquipmentNet.CompoundEquipment(_CompoundConfig.id.ToString(), delegate(object erlArray)
            {
                List<AwardData> list_item = PlayerModel.Inst.ParseAward(erlArray as ErlArray, 2);
                if(list_item!=null && list_item.Count>0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(list_item, AwardCloseType.AutoClose);
                }
                // The config's cost items are removed locally only after the server reply, then
                // the list, selection and red points are refreshed as after a use.
                BagManager.Inst.RemoveItemDataForConfig(_CompoundConfig.CostPropArray, 1);
                nowDataList = BagViewModel.Inst.SetListSize(BagViewModel.Inst.NowBagScreenList, 250);
                if (NowListSelectItem == null && BagViewModel.Inst.SelectIndex > 0)
                {
                    BagViewModel.Inst.SelectIndex--;
                }
                scrollList.RefreshAllShowItem();
                RefreshLeftPanel(NowListSelectItem);

                //红点
                for (int i = 0; i < m_kRedPointList.Count; ++i)
                {
                    RedPointPref kRedPoint = m_kRedPointList[i];
                    kRedPoint.ForceUpdateData();
                }

                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Main_Bag_All);
            });
        }
        #endregion


        //刷新右侧面板 并回收相关物体资源
        public void RefreshListPanel()
        {
            // Order matters: old slot data is cleared, the list is sorted, and the info panel
            // shows the selection before padding. A SelectIndex past the real items therefore
            // gives a null selection. After that the list is padded and the scroll list starts at
            // SelectIndex.
            ItemBagType type = BagViewModel.Inst.NowShowBagType;
            nowDataList = BagViewModel.Inst.NowBagScreenList;
            //初始界面时 不允许拖动
            if (isInitShow)
            {
                // Dragging stays off until the scroll list finishes building its first items.
                scrollList.IsInitNotDrag = true;
                scrollList.InitItemFinish = () => { scrollList.IsInitNotDrag = false; };
            }
            RefreshAllItemNull();

            SortBagItemList(type, nowDataList);

            RefreshLeftPanel(NowListSelectItem);

            nowDataList = BagViewModel.Inst.SetListSize(nowDataList, 250);
            scrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/BagView/OnlyBagItem", BagViewModel.Inst.SelectIndex);
        }

        /// <summary>
        /// Sorts in place. Bag types other than goods, equipment and part are left in their current
        /// order.
        /// </summary>
        private void SortBagItemList(ItemBagType type, List<ItemData> list)
        {
            switch (type)
            {
                case ItemBagType.goods:
                    SortUtils.QuickSort(list, (left, right) =>
                    {
                        var itemA = left;
                        var itemB = right;
                        if (itemA.baseData.childType != itemB.baseData.childType)
                        {
                            // In goods, only Lottery_Goods that CanUse(false) move to the front,
                            // ordered by id among themselves. Every other pair compares equal.
                            if (itemA.baseData.childType == (int)ItemChildType.Lottery_Goods && itemA.CanUse(false)) return -1;
                            if (itemB.baseData.childType == (int)ItemChildType.Lottery_Goods && itemB.CanUse(false)) return 1;
                        }
                        else
                        {
                            if (itemA.baseData.childType == (int)ItemChildType.Lottery_Goods && itemA.CanUse(false)
                                && itemB.baseData.childType == (int)ItemChildType.Lottery_Goods && itemB.CanUse(false))
                            {
                                return (int)(itemA.baseData.id - itemB.baseData.id);
                            }
                        }
                        return 0;
                    });
                    break;
                case ItemBagType.equipment:
                    SortUtils.QuickSort(list, (left, right) =>
                    {

                        var itemA = left as EquipData;
                        var itemB = right as EquipData;
                        if (itemA.quality != itemB.quality)
                        {
                            // Equipment is ordered by higher quality first, then ascending
                            // equipPart, then ascending config id. For example, qualities 5 and 3
                            // give 3 - 5 = -2, so the quality-5 item sorts first.
                            return itemB.quality - itemA.quality;
                        }
                        if (itemA.baseConfig.equipPart != itemB.baseConfig.equipPart)
                        {
                            return itemA.baseConfig.equipPart - itemB.baseConfig.equipPart;
                        }
                        if (itemA.baseConfig.id != itemB.baseConfig.id)
                        {
                            return (int)(itemA.baseConfig.id - itemB.baseConfig.id);
                        }
                        return 0;
                    });
                    break;
                case ItemBagType.part:
                    SortUtils.QuickSort(list, (left, right) =>
                    {
                        // Parts without a CompoundConfig go last. Among parts with one, those
                        // whose GetPartCount(sid) does not exceed their count come before those
                        // where it does. When both are in that first group, the larger count sorts
                        // first; for example, counts 8 and 3 give 3 - 8 = -5, so the 8 comes
                        // first.
                        return left.CompoundConfig != null ? right.CompoundConfig != null ? (left.CompoundConfig.GetPartCount(left.sid) > left.count
                                || right.CompoundConfig.GetPartCount(right.sid) > right.count) ? (left.CompoundConfig.GetPartCount(left.sid) > left.count ? right.CompoundConfig.GetPartCount(right.sid) > right.count ? 0 : 1 : -1) : right.count - left.count : -1 : 1;
                    });
                    break;
            }
        }

        //刷新展示格子图片信息
        private void RefreshItem(Transform t, int index)
        {
            // Called by the scroll list for each slot. An index past the data or a null entry
            // gives an empty slot with clicking disabled.
            ItemPref itemPref = t.GetComponent<ItemPref>();
            ItemData _data = index < nowDataList.Count ? nowDataList[index] : null;
            itemPref.SetData(_data);
            itemPref.ShowNewTag((_data != null && _data.IsNew));
            // The new tag is shown once and then cleared, so the next redraw of this slot drops
            // it.
            if (_data != null && _data.IsNew == true)
            {
                _data.IsNew = false;
            }
            itemPref.ShowCount((_data != null));
            itemPref.SetSelect((index == BagViewModel.Inst.SelectIndex && NowListSelectItem != null));

            // Caches the ListItem of the slot that shows the current selection.
            if (index == BagViewModel.Inst.SelectIndex && NowListSelectItem != null)
            {
                _SelectedItemCache = t.GetComponent<ListItem>();
            }

            bool findItem = index < nowDataList.Count && nowDataList[index] != null;

            itemPref.SetClick(OnItemClick, findItem);
            RedPointPref kRedPoint = t.Find("RedPointPref").GetComponent<RedPointPref>();
            // Only Lottery_Goods slots show their own red point; all other slots hide it.
            if (_data != null && _data.baseData.childType == (int)ItemChildType.Lottery_Goods)
            {
                kRedPoint.Init(RedPointType.good_Part, _data);
                kRedPoint.gameObject.SetActive(true);
            }
            else
            {
                kRedPoint.gameObject.SetActive(false);
            }
        }

        //清空格子状态
        private void RefreshAllItemNull()
        {
            // Clears the data on every pooled slot before a re-sort, so slots do not keep showing
            // items from before the change.
            if (scrollList.Items == null) return;
            for (int i = 0; i < scrollList.Items.Count; i++)
            {
                if (scrollList.Items[i] == null) continue;
                ItemPref itemPref = scrollList.Items[i].GetComponent<ItemPref>();
                itemPref.SetData(null);
            }
        }

        private ListItem _SelectedItemCache = null;
        public ItemData NowListSelectItem
        {
            get
            {
                // Returns null when SelectIndex is past the end of the list; padded entries can
                // also be null.
                if(BagViewModel.Inst.SelectIndex >= nowDataList.Count)
                {
                    return null;
                }
                return nowDataList[BagViewModel.Inst.SelectIndex];
            }
        }

        /// <summary>
        /// Kept in tab order. Forced to recount after every use, resolve or synthesis.
        /// </summary>
        private List<RedPointPref> m_kRedPointList = new List<RedPointPref>();
    }
}
