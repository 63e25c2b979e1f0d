/*
 * Shows one page of a town info window, either the town upgrade page or a building page. The
 * upgrade page has an experience bar, the upgrade cost and five town attributes with current and
 * next-level values. A building page covers city defence or bow towers, with a tag selector, the
 * building state and countdown, the operation cost, attribute rows and, for city defence, a
 * production-count slider. All data is read through the MapTownBuildingInfoWindow on the parent
 * transform, which supplies the selected town, building and city-defence data. OnAwake caches
 * child references and OnStart wires the buttons; RefreshPanel then runs InitDetailInfoPanel
 * followed by RefreshDetailInfoPanel, which fans out to the state, product, cost and attribute
 * parts. A successful building operation reloads the town's building data before the message queue
 * and the panel are updated, and the state countdown timer is removed again in OnDestroy.
 */
using System;
using System.Collections.Generic;
using HonorCore.Time;
using UnityEngine;
using UnityEngine.UI;
using ConditionState = GameLib.MapBuildingModel.ConditionState;

using HonorFore.App;
using HonorFore.GUI.AorUI.Components;

namespace GameLib
{
    /// <summary>
    /// 城市信息面板
    /// </summary>
    public class TownInfoPagePanel : MonoSwitch
    {
        /// <summary>
        /// Pool of attribute rows. Rows are created on demand and afterwards only hidden or shown,
        /// never destroyed, so a row's index stays stable across refreshes and tag switches.
        /// </summary>
        private readonly List<AttributeShowItem> attributeShowItems = new List<AttributeShowItem>();
        
        /// <summary>
        /// Pairs each attribute type with the pooled row that displays it on a building page.
        /// AddAttributeShowType rebuilds it and RefreshAttributePanel walks it; because it is a
        /// list of pairs, rows are visited in the order the types were passed in.
        /// </summary>
        private readonly List<KeyValuePair<MapBuildingAttributeType, AttributeShowItem>> attributeShowItemDic =
            new List<KeyValuePair<MapBuildingAttributeType, AttributeShowItem>>();

        /// <summary>
        /// Pool of resource cost rows reused by RefreshCostGrid. Extra rows are deactivated rather
        /// than removed, so the pool only ever grows.
        /// </summary>
        private readonly List<ResCostItem> ResCostItemList = new List<ResCostItem>();

        /// <summary>
        /// Reward items to show once a cancel request succeeds. OnCancleBtnClick fills it inside
        /// the confirm callback. OperateBuildingOnSucceedCallback shows it and clears it for
        /// CancleRebuild and CancleProduct, so each list is shown at most once.
        /// </summary>
        private List<ItemData> pendingCancelAwards;
            
        /// <summary>
        /// Finds children by fixed path names. Lookups without ?. throw if the child is missing,
        /// which makes those parts required. Lookups with ?. leave the field null when the prefab
        /// lacks that part, so later code must only touch such fields on page types that have them.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            partBuildingOperation = transform.Find("Part_BuildingOperation").gameObject;
            stateTipsText = transform.Find("StateTips").GetComponent<AorText>();

            // The state part is optional. Without it, stateText, cancleButton, the time bar and
            // productingNumText all stay null, yet ShowBuildingState uses them for every building
            // page.
            partBuildingState = transform.Find("Part_BuildingState")?.gameObject;
            if (partBuildingState != null)
            {
                stateText = partBuildingState.transform.Find("StateDescText").GetComponent<AorText>();
                cancleButton = partBuildingState.transform.Find("CancleBtn").GetComponent<AorButton>();
                
                stateLeftTimeBar = partBuildingState.transform.Find("stateLeftTimeBar").GetComponent<ProgressBarHandler>();
                stateLeftTimeText = stateLeftTimeBar.transform.Find("text_leftTime").GetComponent<AorText>();

                productingNumText = partBuildingState.transform.Find("text_curProductNum").GetComponent<AorText>();
            }

            // Null when there is no PageTag child. Only building pages (CityDefence and BowTower)
            // dereference it, in InitDetailInfoPanel, RefreshPanel and ShowNoIdleBuilding.
            pageTagManager = transform.Find("PageTag")?.GetComponent<PageTagManager>();

            // These operation-part lookups assume Part_BuildingOperation exists; its absence
            // already fails at the first Find above.
            resCostGrid = partBuildingOperation.transform.Find("resCostGrid");
            text_freeQueue = partBuildingOperation.transform.Find("text_FreeQueue")?.GetComponent<AorText>();

            attributeGrid = transform.Find("Part_AttributeChange/showAttributeGrid").GetComponent<GridLayoutGroup>();
            attributeItem = attributeGrid.transform.Find("showAttributeItem").gameObject;
            attributeItem.gameObject.SetActive(false);

            operateButton = partBuildingOperation.transform.Find("UpgradeBtn").GetComponent<AorButton>();
            operateBtnText = operateButton.transform.Find("Desc")?.GetComponent<AorText>();
            nexOperationCostTimeText = partBuildingOperation.transform.Find("text_costTime")?.GetComponent<AorText>();
            
            productSliderContainer = partBuildingOperation.transform.Find("productSliderContainer")?.gameObject;
            // When the slider container is missing, the slider, both buttons and the count text
            // become null through the ?. chain. OnStart only wires them for CityDefence pages, and
            // RefreshProductPart only runs when cityDefence data exists.
            productSlider = productSliderContainer?.transform.Find("productSlider").GetComponent<Slider>();
            addProductNumBtn = productSliderContainer?.transform.Find("add").GetComponent<AorButton>();
            reduceProductNumBtn = productSliderContainer?.transform.Find("reduce").GetComponent<AorButton>();
            productNumText = productSlider?.transform.Find("count").GetComponent<AorText>();

            // The experience part is read only by RefreshCityInfo on the town upgrade page.
            // mEffectRoot is the parent for the upgrade effect and is null when the slider is
            // absent.
            expSlider = transform.Find("Part_Exp/Slider")?.GetComponent<Slider>();
            mEffectRoot = expSlider?.transform.Find("effect");
            expSliderText = transform.Find("Part_Exp/Slider/Text")?.GetComponent<AorText>();
            cityNameText = transform.Find("Part_Exp/textCityLv")?.GetComponent<AorText>();
            lvText = transform.Find("Part_Exp/textCityLv/Text")?.GetComponent<AorText>();

            // Every data property below reads through this reference, so the panel must sit
            // directly under the window object that carries MapTownBuildingInfoWindow.
            parentInfoWindow = transform.parent.GetComponent<MapTownBuildingInfoWindow>();
        }


        /// <summary>
        /// 当前选中的TagIndex
        /// </summary>
        public int CurSelectTagIndex = 0;

        /// <summary>
        /// 建筑类型
        /// </summary>
        public TownBuildingTagType TagType;


        /// <summary>
        /// 当前城镇地块上该建筑的等级数据
        /// </summary>
        TileTownBuilding_StorageData curTownStorageData { get { return CurTileTownData.CurBuildingStorageData; } }

        /// <summary>
        /// 当前城镇地块上该建筑的tile数据
        /// </summary>
        MapTileTownBuildingData curTileBuildingData { get { return parentInfoWindow.curTileBuildingData; } }

        /// <summary>
        /// 当前选中的建筑物标签类型
        /// </summary>
        public TownBuildingTagType CurSelectTagType { get { return parentInfoWindow.CurSelectTagType; } }

        /// <summary>
        /// 当前选中的城镇的地块数据
        /// </summary>
        public MapTileTownData CurTileTownData { get { return parentInfoWindow.CurTileTownData; } }

        /// <summary>
        /// Listeners are added once here. Production controls are wired only for CityDefence pages,
        /// which are the only pages whose slider and buttons are used.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            if (TagType != TownBuildingTagType.TownUpgrade)
            {
                if (TagType == TownBuildingTagType.CityDefence)
                {
                    addProductNumBtn.onClick.AddListener(AddProductNum);
                    reduceProductNumBtn.onClick.AddListener(ReduceProductNum);
                    productSlider.onValueChanged.AddListener(ProductSliderOnValueChanged);
                }
            }

            // The cancel button exists only when the optional state part exists, hence the
            // null-conditional call.
            cancleButton?.onClick.AddListener(OnCancleBtnClick);
            operateButton.onClick.AddListener(AddOperateButtonClickListener);
        }


        /// <summary>
        /// 添加操作按钮响应
        /// </summary>
        private void AddOperateButtonClickListener()
        {
            // Town upgrade goes ahead only when the model reports the town can upgrade; otherwise
            // the click does nothing.
            if (TagType == TownBuildingTagType.TownUpgrade)
            {
                if (MapTownModel.Instance.TownIsCanUpgrade((int)CurTileTownData.InfoSid))
                {
                    {
                        // GetExpByLv(Lv) serves as the target experience, and the cost covers the
                        // gap. For example, a target of 1000 with a current Exp of 640 gives
                        // addExp 360, which is priced by GetUpgradeResCost_Storage for this town's
                        // tile type.
                        var nextExp = CurTileTownData.GetMiniMapData().GetExpByLv(CurTileTownData.Lv);
                        var addExp = nextExp - CurTileTownData.GetMiniMapData().Exp;
                        MapTownModel.Instance.MapTownUpgrade(
                            CurTileTownData.InfoSid,
                            CurTileTownData.LvConfig.GetUpgradeResCost_Storage((TileDataType)CurTileTownData.spriteId, addExp),
                            () =>
                            {
                                // On success the cached mini-map experience is set straight to the
                                // target, so the redraw below shows the new level progress without
                                // waiting for a reload.
                                CurTileTownData.GetMiniMapData().Exp = nextExp;
                                RefreshDetailInfoPanel();
                                PopViewManager.Instance.ShowFloatView(Lang.get("TownUpgradeSuccess"));

                                // The progress bar effect is attached under mEffectRoot, the
                                // effect child of the experience slider.
                                GameUtils.ShowEffectWithCaller(@"Effect/uiEffect/jindutiao_Effect/Jindutiao_Effect",2,
                                    mEffectRoot,this);
                            });
                        return;
                    }
                }
            }
            else
            {
                // For buildings, the action is whatever operation the building's state allows
                // next. SendBuildingOperateRequest ignores None, so a click with nothing to do
                // sends no request.
                var operateType = curTileBuildingData.GetNextMayOperateState();

                SendBuildingOperateRequest(operateType);
            }
        }

        /// <summary>
        /// 刷新当前信息面板
        /// </summary>
        public void RefreshPanel(int buildingIndex = 0)
        {
            // A nonzero index means the caller wants a specific tag. IsSkiped must be set before
            // InitDetailInfoPanel, because it suppresses the automatic jump to the first busy
            // building there.
            IsSkiped = buildingIndex != 0;

            InitDetailInfoPanel();
            if (TagType != TownBuildingTagType.TownUpgrade)
            {
                // With an explicit index, the panel hands the index to pageTagManager and returns.
                // This skips the timer removal and the detail refresh below.
                if (buildingIndex != 0)
                {
                    if (curTileBuildingData == null)
                        return;
                    
                    pageTagManager.TagClick(buildingIndex);
                    return;
                }
            }

            // Removing the countdown first stops a timer left over from a previously shown
            // building. ShowBuildingState adds it again when the current building is busy.
            TimerManager.RemoveTimer(StateLeftTimeTimer);
            RefreshDetailInfoPanel();
        }
        /// <summary>
        /// Remaining time of the current building state. ShowBuildingState loads it from the queue
        /// data's LeftTime, and each timer tick lowers it by one.
        /// </summary>
        private int curLeftTime = 0;

        /// <summary>
        /// 状态剩余时间倒计时计时器
        /// </summary>
        public void StateLeftTimeTimer()
        {
            if (curLeftTime <= 0 || CurSelectTagType == TownBuildingTagType.TownUpgrade || CurSelectTagType == TownBuildingTagType.Storage)
                return;

            float needTime = curTileBuildingData.GetStateCostTime(curTileBuildingData.GetCurBuildingState());

            // Progress is a percentage of elapsed time. With a total of 600 and 150 left, the bar
            // gets ((600 - 150) / 600) * 100 = 75.
            stateLeftTimeBar.LoadedBytes = ((needTime - curLeftTime) / needTime) * 100;
            stateLeftTimeText.text = TimeUtils.GetTimeChineseDescWithDay(curLeftTime);
            // The decrement comes after drawing, so the first call, made directly from
            // ShowBuildingState, shows the full remaining time.
            curLeftTime--;
        }

        /// <summary>
        /// 是否跳过了自动滑动调用（为了做新手引导仓库)
        /// </summary>
        bool IsSkiped = false;

        /// <summary>
        /// 初始化详细信息面板
        /// </summary>
        void InitDetailInfoPanel()
        {
            if (CurSelectTagType != TownBuildingTagType.Storage)
                TownStoragePanel.Instance.HidePanel();

            if (TagType == TownBuildingTagType.TownUpgrade)
                return;

            List<string> tagDescs = new List<string>();
            MapTileTownBuildingData findData = null;
            switch (TagType)
            {
                case TownBuildingTagType.CityDefence:
                    // Both city-defence tags show the same text: the level of the currently
                    // selected building.
                    for (int i = 0; i < 2; i++)
                    {
                        tagDescs.Add(Lang.get("Common_Level_4", curTileBuildingData.Lv));
                    }
                    List<string> iconNames = new List<string>();
                    iconNames.Add("knight");
                    iconNames.Add("archer");
                    // The init callback is set before InitData, so OnTagInit is already registered
                    // when the tags are built.
                    pageTagManager.needInitCallBack = true;
                    pageTagManager.OnInitTagCallback = OnTagInit;
                    pageTagManager.InitData(
                        tagDescs, iconNames,
                        iconNames,
                        OnTagChange,
                        null,
                         new Vector2(123, 0),
                         CurSelectTagIndex,
                         false,
                         "Atlas/Common/RGB/Common_RGB", "Atlas/Common/RGB/CommonRGBMat"
                         );
                    // Unless RefreshPanel was given an explicit tag, the first busy building, or
                    // one with a pending operation, is selected automatically.
                    if (!IsSkiped) {
                        ShowNoIdleBuilding(curTileBuildingData.TownBuildingType);
                    }
                    break;
                case TownBuildingTagType.BowTower:
                    // Tags are numbered 1 to 4 in their labels but read building indexes 0 to 3.
                    // For example, the third tag reads index 2 and is labelled with the building
                    // name followed by 3.
                    for (int i = 1; i <= 4; i++)
                    {
                        findData = CurTileTownData.GetTileBuildingDataByIndex(
                            Def.TownBuildingType.BowTower, i - 1);
                        tagDescs.Add(string.Format("{0}{1}", findData.BuildingName, i));
                    }

                    // Bow tower rows are set once here, with the next-level column visible.
                    // City-defence rows are instead chosen per tag in OnTagChange.
                    AddAttributeShowType(true, MapBuildingAttributeType.HP, MapBuildingAttributeType.Atk, MapBuildingAttributeType.AtkSpeed);
                    pageTagManager.needInitCallBack = true;
                    pageTagManager.OnInitTagCallback = OnTagInit;
                    pageTagManager.InitData(
                        tagDescs,
                        OnTagChange,
                        null, new Vector2(120, 0),
                        CurSelectTagIndex, true
                        , "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
                    if (!IsSkiped) {
                        ShowNoIdleBuilding(curTileBuildingData.TownBuildingType);
                    }
                    break;
                default:
                    break;
            }

            
        }



        /// <summary>
        /// 刷新详细信息
        /// </summary>
        void RefreshDetailInfoPanel()
        {
            // Building pages first ask for red point updates and redraw the state part.
            // ShowBuildingState may also call RefreshCostGrid for idle or destroyed buildings.
            if (TagType != TownBuildingTagType.TownUpgrade)
            {
                //刷新红点显示
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.TownBuildingState);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.TownTypeBuildingState);
                ShowBuildingState(curTileBuildingData.GetCurBuildingState());
            }


            // Only the upgrade page and CityDefence have extra parts here. BowTower cost drawing
            // happens through ShowBuildingState, and every page ends with the attribute rows.
            switch (TagType)
            {
                case TownBuildingTagType.TownUpgrade:
                    RefreshCityInfo();
                    RefreshCostGrid();
                    break;
                case TownBuildingTagType.CityDefence:
                    // Passing true also moves the slider to match the stored production count.
                    RefreshProductPart(true);
                    break;
            }

            RefreshAttributePanel();
        }

        /// <summary>
        /// 刷新城市信息
        /// </summary>
        void RefreshCityInfo()
        {
            var curLvExp =  CurTileTownData.GetMiniMapData().GetCurrentLVBeyond;
            var sumLvExp = CurTileTownData.GetMiniMapData().GetCurrentLVSegment;

            expSlider.value = (float) curLvExp / sumLvExp;
            expSliderText.text = Lang.get("Common_Num_1", curLvExp, sumLvExp);
            cityNameText.text = CurTileTownData.Name;
            // Nests two Common_Level_4 strings, for the current and maximum level, inside the
            // Common_Num_1 pattern.
            lvText.text = Lang.get("Common_Num_1", Lang.get("Common_Level_4", (CurTileTownData.Lv)),
                Lang.get("Common_Level_4", (CurTileTownData.MaxLv)));
        }

        /// <summary>
        /// 刷新资源信息
        /// </summary>
        void RefreshCostGrid()
        {
            var needResDics = new Dictionary<ResType, long>();
            switch (TagType)
            {
                // The upgrade cost uses the same experience gap as the upgrade click: the target
                // from GetExpByLv(Lv) minus the current Exp, priced by town type.
                case TownBuildingTagType.TownUpgrade:
                    var needExp = CurTileTownData.GetMiniMapData().GetExpByLv(CurTileTownData.Lv) -
                                  CurTileTownData.GetMiniMapData().Exp;

                    needResDics = CurTileTownData.LvConfig.GetUpgradeResCost(
                        parentInfoWindow.CurTileTownData.GetMiniMapData().TownType, needExp);
                    operateBtnText.text = Lang.get("Common_Upgrade");
                    break;
                default:
                    needResDics = curTileBuildingData.GetOperateCostResTypes(
                        curTileBuildingData.GetNextMayOperateState());
                    // The free queue line reads "0/1" in green when the queue space condition
                    // holds and "1/1" in white otherwise.
                    var meetFreeQueue = curTileBuildingData.IsMeetConditions(false, ConditionState.QueueSpaceEnough);
                    text_freeQueue.text = Lang.get("BuildingUpgrade_IdleBuildingQueue") +
                                          ColorTools.HandlerTextAddColor(
                                              meetFreeQueue ? ColorTools.Color_NewGreen : (Color32)Color.white,
                                              (meetFreeQueue ? 0 : 1) + "/1");
                    break;
            }

            int index = 0;
            foreach (var data in needResDics)
            {
                // The pool grows only when this map has more entries than rows already built.
                if (index >= ResCostItemList.Count)
                {
                    var newItem = UIUtils.AddChild(parentInfoWindow.mResCostItemFab, resCostGrid)
                        .GetComponent<ResCostItem>();
                    ResCostItemList.Add(newItem);
                }
                long needResNum = 0;
                switch (TagType)
                {
                    case TownBuildingTagType.CityDefence:
                        // Without city-defence data the method stops here, before any row is
                        // filled or any extra row is hidden.
                        if (cityDefence == null)
                            return;
                        // City-defence cost is the per-unit cost times the chosen count, and the
                        // unset marker -1 counts as zero. For example, a per-unit cost of 50 with
                        // ReadyProductNum 4 gives 200, and ReadyProductNum -1 gives 0.
                        needResNum = cityDefence.GetProductCostRes(cityDefence.Lv, data.Key) * 
                                     (cityDefence.ReadyProductNum == -1 ? 0 : cityDefence.ReadyProductNum);
                        break;
                    default:
                        needResNum = data.Value;
                        break;
                }
                var isMeditMoney =
                    curTownStorageData.CurStorageResNumDic[
                            MapBuildingModel.Instance.GetTownStorageGoodsType(data.Key)] >=
                    needResNum;

                //却换需要的资源和现在的资源
                ResCostItemList[index].gameObject.SetActive(true);
                // The resource type is cast to serve as the item id, and the amount is cast to int
                // for display.
                ResCostItemList[index].InitCostData(ItemData.GetNewItemData((long)data.Key, null,
                    (int)needResNum), isMeditMoney, false);
                index++;
            }

            // Rows left over from a longer earlier list are hidden, not removed.
            for (int i = index; i < ResCostItemList.Count; i++)
                ResCostItemList[i].gameObject.SetActive(false);
        }

        /// <summary>
        /// Decorates each tag object as it is built. Only the town owner gets a red point bound to
        /// the building at that tag's index. Bow tower tags also get that building's level text.
        /// </summary>
        void OnTagInit(int _index, GameObject obj)
        {
            if (CurTileTownData.IsCityOwner())
            {
                RedPointPref redPoint = UIUtils.GetChild<RedPointPref>(obj, "RedPointPref");
                redPoint?.Init(RedPointType.TownBuildingState,CurTileTownData.GetTileBuildingDataByIndex(curTileBuildingData.TownBuildingType, _index));
            }

            if (TagType == TownBuildingTagType.BowTower)
            {
                // The same level text is written to the first two children of the tag object.
                for (int i = 0; i < 2; i++)
                {
                    ((Text)obj.transform.GetChild(i).Find("Text_Lv").GetComponent<AorText>()).text = Lang.get(
                        "Common_Level_4", CurTileTownData.GetTileBuildingDataByIndex(
                            Def.TownBuildingType.BowTower, _index).Lv);
                }
            }
        }

        /// <summary>
        /// 发送建筑物操作请求
        /// </summary>
        /// <param name="operateType"></param>
        void SendBuildingOperateRequest(MapBuildingOperateType operateType)
        {
            if (operateType == MapBuildingOperateType.None)
                return;

            if (curTileBuildingData.IsMeetConditionOperateType(operateType, true, false))
            {
                // Type and index are copied before the asynchronous call. The success callback
                // then looks up the building that was operated on, even if the selection changes
                // in the meantime.
                var buildingType = curTileBuildingData.TownBuildingType;
                var buildingIndex = curTileBuildingData.BuildingIndex;

                if (buildingType == Def.TownBuildingType.CityDefence)
                {
                    MapBuildingModel.Instance.SendOperateCityDefenceRequest((int) CurTileTownData.InfoSid,
                        buildingType, buildingIndex, cityDefence.ReadyProductNum, operateType, () =>
                        {
                            OperateBuildingOnSucceedCallback(buildingType, buildingIndex, operateType);
                        });
                    return;
                }

                if (buildingType != Def.TownBuildingType.BowTower)
                    return;

                MapBuildingModel.Instance.SendBuildingOperateRequest((int) CurTileTownData.InfoSid,
                    curTileBuildingData.GetPosInt, operateType, () =>
                    {
                        OperateBuildingOnSucceedCallback(buildingType, buildingIndex, operateType);
                    });
            }
        }

        /// <summary>
        /// 操作建筑物数据成功回调
        /// </summary>
        /// <param name="buildingType"></param>
        /// <param name="buildingIndex"></param>
        /// <param name="operateType"></param>
        void OperateBuildingOnSucceedCallback(Def.TownBuildingType buildingType, int buildingIndex, MapBuildingOperateType operateType)
        {
            // The building's data is read after the server reload and then passed to the message
            // queue update. The reload replaces the cached data for the town.
            MapBuildingModel.Instance.GetTownBuildingDataFromServce((int) CurTileTownData.InfoSid, () =>
            {
                // The building is fetched again by type and index after the reload, not taken from
                // curTileBuildingData. Start operations then refresh its queue entry, while
                // cancels remove the entry and show any pending rewards.
                var buildingData =
                    CurTileTownData.GetTileBuildingDataByIndex(buildingType, buildingIndex);
                switch (operateType)
                {
                    case MapBuildingOperateType.Repair:
                    case MapBuildingOperateType.Rebuild:
                    case MapBuildingOperateType.Product:
                        MapBuildingModel.Instance.UpdateBuildingMsgQueue(buildingData);
                        break;
                    case MapBuildingOperateType.CancleRebuild:
                    case MapBuildingOperateType.CancleProduct:
                        MapBuildingModel.Instance.RemoveBuildingMsgQueue(buildingData);
                        if (pendingCancelAwards != null)
                        {
                            GetAwardManager.Instance.ShowGetAwardWindow(pendingCancelAwards, AwardCloseType.AutoClose, null);
                            pendingCancelAwards = null;
                        }
                        break;
                }
                // The panel is redrawn after every successful operation, including operation types
                // that change no queue entry.
                RefreshDetailInfoPanel();
            });
        }

        /// <summary>
        /// 根据属性类型数组添加属性显示
        /// </summary>
        /// <param name="attributeTypes"></param>
        void AddAttributeShowType(bool isOpenNextAttriShow, params MapBuildingAttributeType[] attributeTypes)
        {
            attributeShowItemDic.Clear();
            for (int i = 0; i < attributeTypes.Length; i++)
            {
                AttributeShowItem item;
                if (i < attributeShowItems.Count)
                {
                    item = attributeShowItems[i];
                }
                else
                {
                    item = new AttributeShowItem(UIUtils.AddChild(attributeItem, attributeGrid.transform));
                    attributeShowItems.Add(item);
                }

                item.ArrowImage.gameObject.SetActive(isOpenNextAttriShow);
                item.NextValueText.gameObject.SetActive(isOpenNextAttriShow);
                
                attributeShowItemDic.Add(new KeyValuePair<MapBuildingAttributeType, AttributeShowItem>(attributeTypes[i],item));
            }

            for (int i = 0; i < attributeShowItems.Count; i++)
            {
                attributeShowItems[i].ItemObject.SetActive(i < attributeTypes.Length);
            }
        }

        /// <summary>
        /// 刷新属性面板
        /// </summary>
        void RefreshAttributePanel()
        {
            if (TagType == TownBuildingTagType.TownUpgrade)
            {
                // At least five rows must exist because indexes 0 to 4 are written directly below.
                if (attributeShowItems.Count < 5)
                {
                    for (int i = attributeShowItems.Count; i < 5; i++)
                    {
                        AttributeShowItem item =
                            new AttributeShowItem(UIUtils.AddChild(attributeItem, attributeGrid.transform));
                        attributeShowItems.Add(item);
                    }
                }
                else
                {
                    // Rows beyond the fifth, left from building pages, are hidden.
                    for (int i = 5; i < attributeShowItems.Count; i++)
                    {
                        attributeShowItems[i].ItemObject.SetActive(false);
                    }
                }

                attributeShowItems[0].NameText.text = MapTownModel.Instance.GetTownAttrName(TownLvAttrType.InsideWallHp);
                attributeShowItems[1].NameText.text = MapTownModel.Instance.GetTownAttrName(TownLvAttrType.OutsideWallHp);
                attributeShowItems[2].NameText.text = MapTownModel.Instance.GetTownAttrName(TownLvAttrType.GuardSize);
                attributeShowItems[3].NameText.text =
                    MapTownModel.Instance.GetTownAttrName(TownLvAttrType.PatrolExpPerHour);
                attributeShowItems[4].NameText.text =
                    MapTownModel.Instance.GetTownAttrName(TownLvAttrType.BarracksCapacity);

                // Current values come from the town's current level config, and next values come
                // from GetLvConfigByLv(Lv + 1), both keyed by the town type.
                attributeShowItems[0].CurValueText.text = CurTileTownData.LvConfig.GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.InsideWallHp).ToString();
                attributeShowItems[1].CurValueText.text = CurTileTownData.LvConfig.GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.OutsideWallHp).ToString();
                attributeShowItems[2].CurValueText.text = CurTileTownData.LvConfig.GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.GuardSize).ToString();
                attributeShowItems[3].CurValueText.text = CurTileTownData.LvConfig.GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.PatrolExpPerHour).ToString();
                attributeShowItems[4].CurValueText.text = CurTileTownData.LvConfig.GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.BarracksCapacity).ToString();

                attributeShowItems[0].NextValueText.text = CurTileTownData.GetLvConfigByLv(CurTileTownData.Lv + 1).GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.InsideWallHp).ToString();
                attributeShowItems[1].NextValueText.text = CurTileTownData.GetLvConfigByLv(CurTileTownData.Lv + 1).GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.OutsideWallHp).ToString();
                attributeShowItems[2].NextValueText.text = CurTileTownData.GetLvConfigByLv(CurTileTownData.Lv + 1).GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.GuardSize).ToString();
                attributeShowItems[3].NextValueText.text = CurTileTownData.GetLvConfigByLv(CurTileTownData.Lv + 1).GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.PatrolExpPerHour).ToString();
                attributeShowItems[4].NextValueText.text = CurTileTownData.GetLvConfigByLv(CurTileTownData.Lv + 1).GetTownLvAttrValue(
                       CurTileTownData.GetMiniMapData().TownType, TownLvAttrType.BarracksCapacity).ToString();
                
                return;
            }

            // Declared outside the loop. Every non-AtkSpeed entry reloads both values via
            // GetAttrValue for Lv and Lv + 1, and the AtkSpeed case loads its own from the bow
            // tower config.
            var curAttributePrent = 0f;
            var nextAttributePrent = 0f;
            foreach (var kvPairValue in attributeShowItemDic)
            {
                if (kvPairValue.Key != MapBuildingAttributeType.AtkSpeed)
                {
                    curAttributePrent = curTileBuildingData.GetAttrValue(curTileBuildingData.Lv, kvPairValue.Key);
                    nextAttributePrent = curTileBuildingData.GetAttrValue(curTileBuildingData.Lv + 1, kvPairValue.Key);
                }
                switch (kvPairValue.Key)
                {
                    case MapBuildingAttributeType.Atk:
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip9");
                        kvPairValue.Value.CurValueText.text = curAttributePrent.ToString();
                        kvPairValue.Value.NextValueText.text = nextAttributePrent.ToString();
                        break;
                    case MapBuildingAttributeType.AtkSpeed:
                        curAttributePrent = curTileBuildingData.Config.GetBowTowerAttackSpeed(curTileBuildingData.Lv,
                            curTileBuildingData.TownTileDataType);
                        nextAttributePrent = curTileBuildingData.Config.GetBowTowerAttackSpeed(
                            curTileBuildingData.Lv + 1, curTileBuildingData.TownTileDataType);
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip10");
                        kvPairValue.Value.CurValueText.text =
                            Lang.get("MapBuilding_InfoPanel_Tip16", curAttributePrent);
                        kvPairValue.Value.NextValueText.text =
                            Lang.get("MapBuilding_InfoPanel_Tip16", nextAttributePrent);
                        break;
                    case MapBuildingAttributeType.Defence:
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip14");
                        kvPairValue.Value.CurValueText.text = curAttributePrent.ToString();
                        break;
                    case MapBuildingAttributeType.HP:
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip8");
                        // City defence shows only the HP value. Other buildings show current over
                        // maximum, such as "80/120", plus the next-level value.
                        if (curTileBuildingData.TownBuildingType == Def.TownBuildingType.CityDefence)
                            kvPairValue.Value.CurValueText.text = curAttributePrent.ToString();
                        else
                        {
                            kvPairValue.Value.CurValueText.text =
                                curTileBuildingData.GetCurrentHP() + "/" + curAttributePrent;
                            kvPairValue.Value.NextValueText.text = nextAttributePrent.ToString();
                        }
                        break;
                    case MapBuildingAttributeType.Area:
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip11");
                        kvPairValue.Value.CurValueText.text = curAttributePrent.ToString();
                        // Reads the same Lv + 1 value again directly rather than using
                        // nextAttributePrent.
                        kvPairValue.Value.NextValueText.text = curTileBuildingData
                            .GetAttrValue(curTileBuildingData.Lv + 1, MapBuildingAttributeType.Area).ToString();
                        break;
                    case MapBuildingAttributeType.CityDefenceNumLimit:
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip12");
                        // Owned count over limit, for example "3/10". When cityDefence is null,
                        // the ?. gives null and the text becomes "/10".
                        kvPairValue.Value.CurValueText.text = cityDefence?.TownOwnNum + "/" + curAttributePrent;
                        break;
                    case MapBuildingAttributeType.CanUsedNum:
                        kvPairValue.Value.NameText.text = Lang.get("MapBuilding_InfoPanel_Tip13");
                        kvPairValue.Value.CurValueText.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen,
                            curAttributePrent.ToString());
                        break;
                    // Times and CD have no display code, so their rows keep whatever text they
                    // held before.
                    case MapBuildingAttributeType.Times:
                        break;
                    case MapBuildingAttributeType.CD:
                        break;
                }
            }


        }


        /// <summary>
        /// Stores the tag index, then picks the city-defence attribute set for that tag. Tag 0
        /// shows Defence and tag 1 shows Atk; both also show HP, limit and usable count. The chosen
        /// count is reset to -1, so RefreshProductPart falls back to the maximum for the newly
        /// selected building.
        /// </summary>
        void OnTagChange(int _index, GameObject newObj, GameObject oldObj)
        {
            CurSelectTagIndex = _index;

            switch (curTileBuildingData.TownBuildingType)
            {
                case Def.TownBuildingType.CityDefence:
                    switch (CurSelectTagIndex)
                    {
                        case 0:
                            AddAttributeShowType(false, MapBuildingAttributeType.HP, MapBuildingAttributeType.Defence,
                                MapBuildingAttributeType.CityDefenceNumLimit,
                                MapBuildingAttributeType.CanUsedNum);
                            break;
                        case 1:
                            AddAttributeShowType(false, MapBuildingAttributeType.HP, MapBuildingAttributeType.Atk,
                                MapBuildingAttributeType.CityDefenceNumLimit,
                                MapBuildingAttributeType.CanUsedNum);
                            break;
                    }

                    if(cityDefence != null)
                        cityDefence.ReadyProductNum = -1;
                    RefreshDetailInfoPanel();
                    break;
                case Def.TownBuildingType.BowTower:
                    RefreshDetailInfoPanel();
                    break;
            }

            // On the CityDefence page the parent window's preview is refreshed to follow the new
            // tag.
            if (TagType == TownBuildingTagType.CityDefence)
                parentInfoWindow.RefreshPreviewInfoPanel();
        }

        /// <summary>
        /// 展示建筑物的状态
        /// </summary>
        /// <param name="buildingState"></param>
        void ShowBuildingState(MapBuildingState buildingState)
        {
            switch (buildingState)
            {
                case MapBuildingState.Idle:
                case MapBuildingState.Destroyed:
                    break;
                default:
                    var data = MapBuildingModel.Instance.GetTownBuildingQueueData((int)CurTileTownData.InfoSid, 
                        parentInfoWindow.GetTownBuildingType(TagType), curTileBuildingData.BuildingIndex);
                    if(data == null)
                        return;
                    curLeftTime = data.LeftTime;
                    // Removing before adding keeps a single registration. The direct call draws
                    // the time and bar at once instead of waiting for the first tick.
                    TimerManager.RemoveTimer(StateLeftTimeTimer);
                    StateLeftTimeTimer();
                    TimerManager.AddTimer(1, StateLeftTimeTimer);
                    break;
            }

            partBuildingOperation.SetActive(false);
            productingNumText.gameObject.SetActive(false);
            partBuildingState.SetActive(true);
            // The cancel button is shown by default and hidden again only for Repairing.
            cancleButton.gameObject.SetActive(true);
            
            switch (buildingState)
            {
                case MapBuildingState.Idle:
                case MapBuildingState.Destroyed:
                    // Idle and Destroyed buildings show the operation part and the next action's
                    // cost, then return before the state tip below.
                    partBuildingOperation.SetActive(true);
                    partBuildingState.SetActive(false);
                    stateTipsText.text = Lang.get("MapBuilding_InfoPanel_Tip7");
                    ShowNextOperateState(curTileBuildingData.GetNextMayOperateState());
                    RefreshCostGrid();
                    return;
                case MapBuildingState.Repairing:
                    cancleButton.gameObject.SetActive(false);
                    stateText.text = Lang.get("MapBuildingState1_3");
                    break;
                case MapBuildingState.Rebuilding:
                    stateText.text = Lang.get("MapBuildingState1_2");
                    break;
                case MapBuildingState.Building:
                    productingNumText.gameObject.SetActive(true);
                    stateText.text = Lang.get("MapBuildingState1_4");
                    // Without city-defence data the method returns before the production count and
                    // the state tip are written.
                    if(cityDefence == null)
                        return;
                    productingNumText.text = cityDefence.ProductedLeftNum + "/" + (cityDefence.ProductingSumNum);
                    break;
            }

            switch (buildingState)
            {
                case MapBuildingState.Idle:
                case MapBuildingState.Destroyed:
                    break;
                default:
                    // The tip key is built from the state's integer value, for example
                    // "MapBuildingState_3" for a state whose value is 3.
                    stateTipsText.text = Lang.get("MapBuildingState_" + (int)buildingState);
                    break;
            }
        }

        /// <summary>
        /// 展示建筑物的下一步操作指引
        /// </summary>
        /// <param name="nextBuildingState"></param>
        void ShowNextOperateState(MapBuildingOperateType nextBuildingState)
        {
            nexOperationCostTimeText.gameObject.SetActive(true);
            switch (nextBuildingState)
            {
                case MapBuildingOperateType.None:
                case MapBuildingOperateType.Repair:
                    if (!operateButton.gameObject.activeInHierarchy)
                        operateButton.gameObject.SetActive(true);
                    operateBtnText.text = Lang.get("Common_Repair");
                    // A building already at full HP for its level gets a greyed button and no
                    // repair time. Otherwise the repair duration is shown and the button is
                    // enabled.
                    if (curTileBuildingData.GetCurrentHP() == curTileBuildingData.GetDefaultHpByLv(curTileBuildingData.Lv))
                    {
                        if (!operateButton.IsGray)
                            UIUtils.SetButtonGray(operateButton, true);
                        nexOperationCostTimeText.gameObject.SetActive(false);
                    }
                    else
                    {
                        nexOperationCostTimeText.gameObject.SetActive(true);
                        nexOperationCostTimeText.text = TimeUtils.ConvertSecondSTo_h_m_s(curTileBuildingData.GetRepairCostTime());
                        if (operateButton.IsGray)
                            UIUtils.SetButtonGray(operateButton, false);
                    }
                    break;
                case MapBuildingOperateType.Rebuild:
                    operateButton.gameObject.SetActive(true);
                    if (operateButton.IsGray)
                        UIUtils.SetButtonGray(operateButton, false);
                    operateBtnText.text = Lang.get("Common_Rebuild");
                    nexOperationCostTimeText.text = TimeUtils.ConvertSecondSTo_h_m_s(curTileBuildingData.GetRebuildCostTime());
                    break;
                case MapBuildingOperateType.Product:
                    if(cityDefence == null)
                        return;
                    if (operateButton.IsGray)
                        UIUtils.SetButtonGray(operateButton, false);
                    operateButton.gameObject.SetActive(true);
                    operateBtnText.text = Lang.get("CityDefence_Btn_Upgrade_2");

                    // The time is the per-unit production time times the chosen count. For
                    // example, 30 per unit with a count of 5 gives 150, and a count of 0 hides the
                    // time text.
                    var needTime = curTileBuildingData.GetProductCostTime(curTileBuildingData.Lv) * cityDefence.ReadyProductNum;
                    if (needTime == 0)
                    {
                        nexOperationCostTimeText.gameObject.SetActive(false);
                        return;
                    }
                    nexOperationCostTimeText.text = TimeUtils.ConvertSecondSTo_h_m_s(needTime);
                    break;
                default:
                    operateButton.gameObject.SetActive(false);
                    if (operateButton.IsGray)
                        UIUtils.SetButtonGray(operateButton, false);
                    break;
            }
        }

        /// <summary>
        /// 取消按钮响应
        /// </summary>
        void OnCancleBtnClick()
        {
            var queueMgs = MapBuildingModel.Instance.GetTownBuildingQueueData((int) CurTileTownData.InfoSid, 
                curTileBuildingData.TownBuildingType,
                curTileBuildingData.BuildingIndex);
            long cancleTime = 0;
            if (queueMgs != null)
            {
                if (CurSelectTagType == TownBuildingTagType.CityDefence)
                {
                    var build = curTileBuildingData as TileTownBuilding_CityDefenceData;
                    // For example, StartTime 1000, NeedTime 60 and 3 units left give 1000 + 60 * 3
                    // = 1180.
                    cancleTime = queueMgs.StartTime + queueMgs.NeedTime * build.ProductedLeftNum;
                }
                else
                {
                    cancleTime = queueMgs.StartTime + queueMgs.NeedTime;
                }
            }
            MapBuildingOperateType operateType = MapBuildingOperateType.None;
            //处理取消的请求
            var curState = curTileBuildingData.GetCurBuildingState();
            switch (curState)
            {
                case MapBuildingState.Building:
                    operateType = MapBuildingOperateType.CancleProduct;
                    break;
                case MapBuildingState.Rebuilding:
                    operateType = MapBuildingOperateType.CancleRebuild;
                    break;
            }

            List<ItemData> itemDatas = new List<ItemData>();
            // The rewards listed in the dialog are the costs of the cancel operation type, and for
            // city defence each cost is multiplied by the units left.
            var needResDics = curTileBuildingData.GetOperateCostResTypes(operateType);
            foreach (var kv in needResDics)
            {
                itemDatas.Add(ItemData.GetNewItemData((int) kv.Key, null,  CurSelectTagType == TownBuildingTagType.CityDefence 
                    ? (int) kv.Value * cityDefence.ProductedLeftNum : (int)kv.Value));
            }
            // An empty reward list throws, so the dialog is never shown without rewards.
            if (itemDatas.Count == 0)
                throw new Exception("返回的资源数量为空!");

            // Only city defence and bow towers get a dialog. Confirming stores the rewards for the
            // success callback and then sends the cancel request.
            switch (curTileBuildingData.TownBuildingType)
            {
                case Def.TownBuildingType.CityDefence:
                    PopViewManager.Instance.ShowConfirmView(Lang.get("TownBuildingCancleProduct_Tip1", curTileBuildingData.Name),
                        "", "",
                        _data =>
                        {
                            // The award window opens when the server confirms the request.
                            pendingCancelAwards = itemDatas;
                            SendBuildingOperateRequest(operateType);
                        }, null, cancleTime);
                    break;
                case Def.TownBuildingType.BowTower:
                    PopViewManager.Instance.ShowConfirmView(
                        Lang.get("TownBuildingCancleUpgrade_Tip1"),
                        "", "",
                        _data =>
                        {
                            pendingCancelAwards = itemDatas;
                            SendBuildingOperateRequest(operateType);
                        }, null, cancleTime);
                    break;
            }

            
        }

        /// <summary>
        /// 当前打开的界面的城防所数据（如果为其他建筑则为null）
        /// </summary>
        public TileTownBuilding_CityDefenceData cityDefence => parentInfoWindow.cityDefence;

        /// <summary>
        /// 增加待制造单位产量
        /// </summary>
        private void AddProductNum()
        {
            if(cityDefence == null)
                return;
            UpdateReadyProductNum(cityDefence.ReadyProductNum + 1);
        }

        /// <summary>
        /// 减少待制造单位产量
        /// </summary>
        private void ReduceProductNum()
        {
            if(cityDefence == null)
                return;
            UpdateReadyProductNum(cityDefence.ReadyProductNum - 1);
        }

        /// <summary>
        /// 更新待制造数目
        /// </summary>
        /// <param name="productNum"></param>
        private void UpdateReadyProductNum(int productNum)
        {
            if(cityDefence == null)
                return;
            // Clamps to the range 0 to the producible maximum. For example, with a maximum of 8, a
            // request of 9 becomes 8, and -1 from the reduce button becomes 0.
            cityDefence.ReadyProductNum = Mathf.Clamp(productNum, 0, cityDefence.GetCanProductMaxNum());
            RefreshProductPart();
        }

        /// <summary>
        /// 生产单位数量进度滑块回调
        /// </summary>
        /// <param name="ratio"></param>
        private void ProductSliderOnValueChanged(float ratio)
        {
            if(cityDefence == null)
                return;
            var maxNum = cityDefence.GetCanProductMaxNum();
            var productNum = 0;
            if (ratio < 1f / maxNum - 0.0001f)
            {
                if (maxNum == 0)
                {
                    productNum = 0;
                    productSlider.value = 0;
                }
                else
                {
                    productNum = 1;
                    productSlider.value = 1f / maxNum;
                }
            }
            else
            {
                productNum = Mathf.FloorToInt(maxNum * ratio);
            }

            cityDefence.ReadyProductNum = Mathf.Clamp(productNum, 0, productNum);
            // Passing false leaves the slider where the user dragged it, without writing back a
            // rounded ratio.
            RefreshProductPart(false);
        }

        /// <summary>
        /// 恢复生产部分的刷新
        /// </summary>
        void RefreshProductPart(bool isUpdateSilder = true)
        {
            if(cityDefence == null)
                return;
            var maxNum = cityDefence.GetCanProductMaxNum();
            var productNum = cityDefence.ReadyProductNum == -1 ? maxNum : cityDefence.ReadyProductNum;
            if (maxNum == 0)
            {
                productNum = 0;
            }

            cityDefence.ReadyProductNum = cityDefence.GetCurBuildingState() == MapBuildingState.Building
                ? cityDefence.ProductingSumNum
                : productNum;

            productNumText.text = productNum + "/" + maxNum;
            // Add stays enabled below the maximum and reduce stays enabled above 1. For example,
            // with a maximum of 5 and a count of 5, add is grey and reduce is active.
            var addCanClick = maxNum > 0 && cityDefence.ReadyProductNum < maxNum;
            UIUtils.SetButtonGray(addProductNumBtn, !addCanClick, addCanClick);
            var reduceCanClick = maxNum > 0 && productNum > 1;
            UIUtils.SetButtonGray(reduceProductNumBtn, !reduceCanClick, reduceCanClick);
            productSlider.enabled = maxNum > 0;
            if (isUpdateSilder)
                if (maxNum != 0)
                    productSlider.value = (float) productNum / maxNum;
                else
                    productSlider.value = 0;

            // The time shown is the per-unit production time at the current level times the
            // displayed count.
            nexOperationCostTimeText.text =
                TimeUtils.ConvertSecondSTo_h_m_s(curTileBuildingData.GetProductCostTime(curTileBuildingData.Lv) * productNum);

            var curState = curTileBuildingData.GetCurBuildingState();
            // Costs are redrawn only when no batch is running, since a running batch keeps its own
            // queue.
            if (curState != MapBuildingState.Building)
                RefreshCostGrid();
        }

        /// <summary>
        /// 展示没有处于空闲状态的建筑物
        /// </summary>
        private void ShowNoIdleBuilding(Def.TownBuildingType buildingType)
        {
            if (!CurTileTownData.TileBuildingDataDic.ContainsKey(buildingType))
                return;
            foreach (var mapTileTownBuildingData in CurTileTownData.TileBuildingDataDic[buildingType])
            {
                if ((mapTileTownBuildingData.Value.GetCurBuildingState() != MapBuildingState.Idle &&
                     mapTileTownBuildingData.Value.GetCurBuildingState() != MapBuildingState.Destroyed)
                    || mapTileTownBuildingData.Value.GetNextMayOperateState() != MapBuildingOperateType.None)
                {
                    CurSelectTagIndex = mapTileTownBuildingData.Value.BuildingIndex;
                    pageTagManager.TagClick(CurSelectTagIndex);
                    break;
                }
            }

           
        }

        /// <summary>
        /// Removing the timer here stops the countdown from calling into this panel once it is
        /// destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(StateLeftTimeTimer);
        }
        
        #region 渲染对象索引

        /// <summary>
        /// Child references cached in OnAwake. The ones found with ?. stay null when the prefab
        /// lacks that part.
        /// </summary>
        PageTagManager pageTagManager;
        GameObject partBuildingOperation;
        
        GameObject partBuildingState;
        AorText stateText;
        AorText stateTipsText;
        AorButton cancleButton;

        private Transform resCostGrid;
        private ProgressBarHandler stateLeftTimeBar;
        private AorText stateLeftTimeText;
        
        GridLayoutGroup attributeGrid;
        Slider productSlider;
        GameObject productSliderContainer;
        AorButton addProductNumBtn;
        AorButton reduceProductNumBtn;
        AorText productNumText;
        AorText productingNumText;
        AorText text_freeQueue;

        Slider expSlider;
        AorText expSliderText;
        AorText cityNameText;
        AorText lvText;

        AorButton operateButton;
        AorText nexOperationCostTimeText;
        AorText operateBtnText;

        GameObject attributeItem;
        #endregion

        #region 杂项
        
        //组件
        private Transform mEffectRoot;
        /// <summary>
        /// Source of the selected town, building and city-defence data. It also provides the cost
        /// row prefab and the preview refresh.
        /// </summary>
        private MapTownBuildingInfoWindow parentInfoWindow;
        #endregion

        /// <summary>
        /// 属性显示条目
        /// </summary>
        private class AttributeShowItem
        {
            public GameObject ItemObject { get; }
            public AorText NameText { get; }
            public AorText CurValueText { get; }
            public AorText NextValueText { get; }
            public GameObject ArrowImage { get; }

            /// <summary>
            /// Resolves the row's four children by fixed names; a missing child makes construction
            /// throw.
            /// </summary>
            public AttributeShowItem(GameObject _gameObject)
            {
                ItemObject = _gameObject;
                NameText = ItemObject.transform.Find("text_name").GetComponent<AorText>();
                CurValueText = ItemObject.transform.Find("text_CurValue").GetComponent<AorText>();
                NextValueText = ItemObject.transform.Find("text_NextValue").GetComponent<AorText>();
                ArrowImage = ItemObject.transform.Find("image_arrow").gameObject;
            }
        }
    }
}
