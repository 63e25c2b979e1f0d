/*
 * Shows a town's buildings on a map tile in a tabbed window with four tabs: town upgrade, city
 * defence, bow tower and storage. OnAwake caches the child widgets and builds a panel list whose
 * slots are addressed by casting the selected tag type to an index. OnStart reads the window's
 * start arguments, loads the resource-cost item prefab asynchronously, and only then builds the
 * tabs through RefreshPanel. A tab change shows the matching panel and calls RefreshInfoPanel,
 * which fills the shared preview area and the tab's own panel. Global events for panel refresh,
 * town level-up and queue timer completion all end in a refresh, and OnDestroy removes them again.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ConditionState = GameLib.MapBuildingModel.ConditionState;

namespace GameLib
{
    /// <summary>
    /// Each refresh reads CurSelectTagType and CurTileTownData, so both must be set before any tab
    /// callback or global event reaches the window.
    /// </summary>
    public class MapTownBuildingInfoWindow : AorWindowBase
    {
        private AorButton closeBtn;

        private TileMapData45R dataTile;

        /// <summary>
        /// Taken from the first start argument in OnStart.
        /// </summary>
        private MapTileView mapview;

        public TownBuildingTagType CurSelectTagType;
        /// <summary>
        /// Town data for the tile, taken from the second start argument; its InfoSid is used to
        /// reload from the server and to filter level-up events.
        /// </summary>
        public MapTileTownData CurTileTownData;

        // 所有大建筑的配置
        private List<MapBuildingConfig> configList = new List<MapBuildingConfig>();
        /// <summary>
        /// Building data for the selected tab. Storage always reads slot 0, while city defence and
        /// bow tower read the slot chosen inside their page panel. The town upgrade tab returns
        /// null, so callers only read this on the other tabs.
        /// </summary>
        public MapTileTownBuildingData curTileBuildingData
        {
            get
            {
                switch (CurSelectTagType)
                {
                    case TownBuildingTagType.Storage:
                        return CurTileTownData.GetTileBuildingDataByIndex(GetTownBuildingType(CurSelectTagType), 0);
                    case TownBuildingTagType.CityDefence:
                    case TownBuildingTagType.BowTower:
                        return CurTileTownData.GetTileBuildingDataByIndex(GetTownBuildingType(CurSelectTagType), curInfoPagePanel.CurSelectTagIndex);
                }
                return null;
            }
        }
        /// <summary>
        /// Is non-null only when the selected building's data is city defence data.
        /// </summary>
        public TileTownBuilding_CityDefenceData cityDefence { get { return curTileBuildingData as TileTownBuilding_CityDefenceData; } }
        Transform townBuildingPreviewPanel;
        PageTagManager buildingPageTagManager;
        AorText nameText;
        AorRawImage icon;
        AorText desc1;
        AorButton helpInfoBtn;//帮助按钮
        /// <summary>
        /// Has four slots, in the order upgrade, city defence, bow tower, then a null slot for
        /// storage, which has no page panel.
        /// </summary>
        List<TownInfoPagePanel> allInfoPagePanels;

        public override void OnAwake()
        {
            base.OnAwake();
            Transform transform = base.transform;
            closeBtn = transform.Find("closeBtn/close").GetComponent<AorButton>();
            closeBtn.onClick.AddListener(Close);
            helpInfoBtn = transform.Find("helpInfoBtn").GetComponent<AorButton>();
            buildingPageTagManager = transform.Find("AllBuildingsTag").GetComponent<PageTagManager>();
            townBuildingPreviewPanel = transform.Find("TownBuildingPreviewPanel");
            // The preview panel is forced active, because every tab writes its name, icon and
            // description.
            townBuildingPreviewPanel.gameObject.SetActive(true);
            nameText = townBuildingPreviewPanel.Find("text_title").GetComponent<AorText>();
            icon = townBuildingPreviewPanel.Find("IconBG/Icon").GetComponent<AorRawImage>();
            desc1 = townBuildingPreviewPanel.Find("ScrollNode/text_desc").GetComponent<AorText>();
            titleText = transform.Find("Title/Text").GetComponent<AorText>();

            TownStoragePanel.Parent = transform.Find("TownStoragePanel_parent");    // 储藏所面板
            TownInfoPagePanel upgradePanel = base.transform.Find("TownUpgradeDetailPanel").GetComponent<TownInfoPagePanel>();
            upgradePanel.TagType = TownBuildingTagType.TownUpgrade;
            TownInfoPagePanel cityDefencePanel = base.transform.Find("CityDefenceDetailPanel").GetComponent<TownInfoPagePanel>();
            cityDefencePanel.TagType = TownBuildingTagType.CityDefence;                 // 城防面板
            TownInfoPagePanel bowTowerPanel = base.transform.Find("BowTowerDetailPanel").GetComponent<TownInfoPagePanel>();
            bowTowerPanel.TagType = TownBuildingTagType.BowTower;                           // 箭塔面板
            // The trailing null keeps the list length at four, so indexing by the storage tag
            // stays in range and yields null instead of throwing.
            allInfoPagePanels = new List<TownInfoPagePanel>() { upgradePanel, cityDefencePanel, bowTowerPanel, null };
        }
        protected override void OnStart()
        {
            base.OnStart();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MapTownBuildingInfoWindow);
            mapview = args[0] as MapTileView;
            CurTileTownData = args[1] as MapTileTownData;
            // Arguments three and four are optional; with only two, the window opens on the town
            // upgrade tab at building slot 0.
            var buildingType = args.Length > 2 ? GetTownTagType((Def.TownBuildingType)args[2]) : TownBuildingTagType.TownUpgrade;
            var buildingIndex = args.Length > 3 ? (int)args[3] : 0;

            // 加载建筑升级时消耗的物品，加载成功后在打开建筑信息面板 
            foreach (var config in CurTileTownData.GetMiniMapData().UnlockBuildingConfigDic)
            {
                // Only the keys of the unlock configuration dictionary are kept.
                configList.Add(config.Key);
            }

            // Building the tabs waits for the cost item prefab to load, so panels that refresh can
            // rely on mResCostItemFab being set.
            InitLoadCostItemPath(buildingType, buildingIndex);

            // Other code raises this event with no argument or true to reload the town's buildings
            // from the server before redrawing, or with false to redraw from the data already
            // held.
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eNameUI.RefreshTownBuildingPanel, (eventArgs) =>
            {
                if (eventArgs.Length == 0 || (bool)eventArgs[0])
                    MapBuildingModel.Instance.GetTownBuildingDataFromServce((int)CurTileTownData.InfoSid, RefreshInfoPanel);
                else
                    RefreshInfoPanel();
            });
            // Level-up events can be for any town; OnTownLvUp filters them to this one.
            Main.Inst.GlobalEvent.AddEvent(eName.OnCityLvUp, OnTownLvUp);
        }



        private void InitLoadCostItemPath(TownBuildingTagType buildingType, int buildingIndex)
        {
            AorLoadObj("CommRes/Common/Items/ResCostItem", (resCostItemFab) =>
            {
                // Unity's overloaded equality is true for a destroyed object, so a load that
                // finishes after the window closed is ignored.
                if (this == null) return;
                mResCostItemFab = resCostItemFab as GameObject;
                mResCostItemFab.SetActive(false);
                // The tab and index captured from OnStart are passed through the load callback.
                RefreshPanel(buildingType, buildingIndex);
            });
        }

        /// <summary>
        /// Maps a building type to its tab; any type other than city defence, bow tower or storage
        /// falls back to the town upgrade tab.
        /// </summary>
        public TownBuildingTagType GetTownTagType(Def.TownBuildingType townBuildingType)
        {
            TownBuildingTagType pageTagType = TownBuildingTagType.TownUpgrade;
            switch (townBuildingType)
            {
                case Def.TownBuildingType.CityDefence:
                    pageTagType = TownBuildingTagType.CityDefence;
                    break;
                case Def.TownBuildingType.BowTower:
                    pageTagType = TownBuildingTagType.BowTower;
                    break;
                case Def.TownBuildingType.Storage:
                    pageTagType = TownBuildingTagType.Storage;
                    break;
            }
            return pageTagType;
        }

        /// <summary>
        /// Inverse of GetTownTagType, except that the town upgrade tab maps to None, which has no
        /// building slot.
        /// </summary>
        public Def.TownBuildingType GetTownBuildingType(TownBuildingTagType townBuildingType)
        {
            Def.TownBuildingType pageTagType = Def.TownBuildingType.None;
            switch (townBuildingType)
            {
                case TownBuildingTagType.CityDefence:
                    pageTagType = Def.TownBuildingType.CityDefence;
                    break;
                case TownBuildingTagType.BowTower:
                    pageTagType = Def.TownBuildingType.BowTower;
                    break;
                case TownBuildingTagType.Storage:
                    pageTagType = Def.TownBuildingType.Storage;
                    break;
            }
            return pageTagType;
        }

        /// <summary>
        /// Building slot requested on opening; RefreshInfoPanel uses it once and then resets it to
        /// 0.
        /// </summary>
        int _targetIndex;

        /// <summary> 刷新建筑页面 </summary>
        public void RefreshPanel(TownBuildingTagType tagType, int buildingIndex = 0)
        {
            // Both icon lists follow the tab order of allInfoPagePanels, so tag index i gets the
            // unselected and selected icons of the same building.
            List<string> totalTagImages = new List<string>() { GameUtils.GetTagIconName(NewTagIconType.City, TagState.UnSelect),
            GameUtils.GetTagIconName(NewTagIconType.TownCityDefence, TagState.UnSelect),GameUtils.GetTagIconName(NewTagIconType.BowTower, TagState.UnSelect),
            GameUtils.GetTagIconName(NewTagIconType.Storage, TagState.UnSelect) };
            List<string> pressedImages = new List<string>() { GameUtils.GetTagIconName(NewTagIconType.City, TagState.Select),
            GameUtils.GetTagIconName(NewTagIconType.TownCityDefence, TagState.Select),GameUtils.GetTagIconName(NewTagIconType.BowTower, TagState.Select),
            GameUtils.GetTagIconName(NewTagIconType.Storage, TagState.Select)};
            // If tagType casts to no index from 0 to 3, CurSelectTagType keeps its previous value.
            for (int i = 0; i < allInfoPagePanels.Count; i++)
            {
                // Panels sit at the list index equal to their TownBuildingTagType value, so the
                // index is cast straight to the tag type. Storage has no panel (its slot is null),
                // so the slot index is compared rather than the panel's tag type.
                if ((TownBuildingTagType)i == tagType)
                    CurSelectTagType = (TownBuildingTagType)i;
            }
            // For example, opening on the bow tower at slot 2 stores 2 here, and the first
            // RefreshInfoPanel afterwards shows slot 2 instead of the panel's own selection.
            _targetIndex = buildingIndex;

            // Asks the tag manager to call OnInitBuildingTag for each tag, which sets up red
            // points and the queue timer handler.
            buildingPageTagManager.needInitCallBack = true;
            buildingPageTagManager.OnInitTagCallback = OnInitBuildingTag;
            // The four labels are empty because the tabs are drawn only by their icons; the
            // selected index comes from CurSelectTagType.
            buildingPageTagManager.InitData(new List<string> { "", "", "", "" }, totalTagImages, pressedImages,
                OnBuildingTagChange, null, new Vector2(3, -112), (int)CurSelectTagType, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
            // Registered here, after the tabs exist, so a failed condition can redraw or close
            // this window.
            AddConditionNoMeetCallback();
            helpInfoBtn.onClick.AddListener(HelpBtnOnClick);
        }
        /// <summary>
        /// Tells the building model what to do when a condition fails: most conditions raise the
        /// refresh event with no argument, which reloads from the server. The town-is-peace and
        /// is-our-sociaty-town conditions close the window instead.
        /// </summary>
        private void AddConditionNoMeetCallback()
        {
            // Clearing first replaces any callbacks left by an earlier registration with this
            // window's own.
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Clear();
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.ResourceEnough, () =>
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.BuildingLvRelativeTownLv, () =>
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.QueueSpaceEnough, () =>
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.TownIsPeace, () =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownBuildingInfoWindow);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.IsCityOwnerOrSocialOwner, () =>
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.IsNeedRepair, () =>
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.IsNeedRebuild, () =>
            {
                HonorFore.App.AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            });
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Add(ConditionState.IsOurSociatyTown, () =>
            {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownBuildingInfoWindow);
            });
        }
        /// <summary>
        /// Tag 0 is the town upgrade and the storage slot has no panel, so neither gets a red point
        /// or a timer handler.
        /// </summary>
        private void OnInitBuildingTag(int _index, GameObject obj)
        {
            var infoPagePanel = allInfoPagePanels[_index];
            if (_index == 0 || infoPagePanel == null) return;
            // Red points for building state are set up only when the player owns the city.
            if (CurTileTownData.IsCityOwner())
            {
                RedPointPref redPointPref = UIUtils.GetChild<RedPointPref>(obj, "RedPointPref");
                redPointPref?.Init(RedPointType.TownTypeBuildingState, CurTileTownData, GetTownBuildingType(infoPagePanel.TagType));
            }
            // This runs once for each tag that gets initialised: the handler is registered once
            // (unique), so a timer's end is handled once; OnDestroy removes it.
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnBuildingStateOver, false, true);
        }
        /// <summary>
        /// Expects the town data as the third argument; shorter argument lists are ignored.
        /// </summary>
        private void OnTownLvUp(params object[] args)
        {
            if (args.Length < 3)
                return;
            var sid = (args[2] as MiniMapTownData).SID;
            if (sid == CurTileTownData.InfoSid)
            {
                // Raised with no argument, so the refresh reloads from the server.
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
            }
        }
        /// <summary>
        /// The first argument is the queue type and the second the building id; Convert.ToInt32
        /// accepts any boxed numeric type.
        /// </summary>
        private void OnBuildingStateOver(params object[] args)
        {
            MSGQueueType type = (MSGQueueType)args[0];
            int id = Convert.ToInt32(args[1]);
            switch (type)
            {
                case MSGQueueType.TownCityDefence:
                    // City defence completion raises the refresh event, which reloads from the
                    // server; bow tower completion redraws directly once the model has handled it.
                    // Other queue types are ignored.
                    MapBuildingModel.Instance.BuildingQueueOnComplete(id, Def.TownBuildingType.CityDefence, () =>
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownBuildingPanel);
                    });
                    break;
                case MSGQueueType.TownBowTower:
                    MapBuildingModel.Instance.BuildingQueueOnComplete(id, Def.TownBuildingType.BowTower, RefreshInfoPanel);
                    break;
            }
        }
        /// <summary>
        /// Sets the tab first, so curInfoPagePanel and cityDefence below refer to the newly chosen
        /// tab.
        /// </summary>
        private void OnBuildingTagChange(int _index, GameObject nObj, GameObject oObj)
        {
            CurSelectTagType = (TownBuildingTagType)_index;
            // Every tab switch starts the new panel at its first building.
            if (curInfoPagePanel != null)
                curInfoPagePanel.CurSelectTagIndex = 0;
            // Resets the pending production count, so a value picked on another tab does not carry
            // over.
            if (cityDefence != null)
                cityDefence.ReadyProductNum = -1;
            // The help button is shown only on the tabs for which HelpBtnOnClick has text: city
            // defence and storage.
            switch (CurSelectTagType)
            {
                case TownBuildingTagType.TownUpgrade:
                    helpInfoBtn.gameObject.SetActive(false);
                    break;
                case TownBuildingTagType.CityDefence:
                    helpInfoBtn.gameObject.SetActive(true);
                    break;
                case TownBuildingTagType.BowTower:
                    helpInfoBtn.gameObject.SetActive(false);
                    break;
                case TownBuildingTagType.Storage:
                    helpInfoBtn.gameObject.SetActive(true);
                    break;
            }
            // Only the panel at the clicked index stays active; the null storage slot is skipped.
            for (int i = 0; i < allInfoPagePanels.Count; i++)
                allInfoPagePanels[i]?.gameObject.SetActive(_index == i);
            RefreshInfoPanel();
        }

        /// <summary>
        /// Is null on the storage tab because of the list's empty fourth slot.
        /// </summary>
        TownInfoPagePanel curInfoPagePanel { get { return allInfoPagePanels[(int)CurSelectTagType]; } }
        AorText titleText;

        /// <summary>
        /// Redraws the preview, then the selected tab's own panel, then asks red points of building
        /// state to update.
        /// </summary>
        private void RefreshInfoPanel()
        {
            titleText.text = Lang.get(CurSelectTagType.ToString());
            RefreshPreviewInfoPanel();
            switch (CurSelectTagType)
            {
                case TownBuildingTagType.Storage:
                    // Storage has no page panel, so the storage panel instance gets the building
                    // name, town level and storage data.
                    TownStoragePanel.Instance.RefreshPanel(curTileBuildingData.Name, CurTileTownData.GetMiniMapData().Lv, CurTileTownData.CurBuildingStorageData);
                    break;
                default:
                    if (curInfoPagePanel != null)
                    {
                        // A stored index of 0 means no slot was requested, so the panel keeps its
                        // current selection.
                        if (_targetIndex == 0)
                            _targetIndex = curInfoPagePanel.CurSelectTagIndex;
                        curInfoPagePanel.RefreshPanel(_targetIndex);
                    }
                    break;
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.TownTypeBuildingState);
            // Reset after use, so later refreshes follow the player's own selection inside the
            // panel.
            _targetIndex = 0;
        }

        /// <summary> 目标建筑信息 </summary>
        public void RefreshPreviewInfoPanel()
        {
            // Stays empty for an imperial capital, because that case sets no path.
            string iconPath = "";
            switch (CurSelectTagType)
            {
                case TownBuildingTagType.TownUpgrade:
                    {
                        nameText.text = CurTileTownData.Name;
                        desc1.text = Lang.get("TownBuildingTownDesc");
                        titleText.text = Lang.getLang("citybuilding_TownUpgrade_name");
                        // The icon for the town upgrade tab depends on the town's scope.
                        switch (CurTileTownData.GetMiniMapData().TownScopeType)
                        {
                            case TownScopeType.SmallTown:
                                iconPath = "Texture/BuildingIcons/Town";
                                break;
                            case TownScopeType.MediumTown:
                                iconPath = "Texture/BuildingIcons/City";
                                break;
                            case TownScopeType.BigCity:
                                iconPath = "Texture/BuildingIcons/King_City";
                                break;
                            case TownScopeType.ImperialCapital:
                                break;
                        }
                        // Town icons use a fixed scale and position instead of per-building
                        // settings.
                        icon.transform.localScale = Vector3.one * 0.8f;
                        icon.transform.localPosition = new Vector3(-16, 63);
                    }
                    break;
                default:
                    {
                        // Other tabs take the name, description, title and icon from the selected
                        // building and its config.
                        nameText.text = curTileBuildingData.Name;
                        MapModel.Instance.SetMapDataUIIcon(curTileBuildingData, icon);
                        string description = curTileBuildingData.Config.desc;
                        desc1.text = description;
                        titleText.text = curTileBuildingData.BuildingName;
                        iconPath = curTileBuildingData.Config.UIIconName;
                        icon.transform.localScale = Vector3.one;
                        // The config position is applied only when it has at least two values;
                        // otherwise the icon keeps whatever position it had before.
                        if (curTileBuildingData.Config.UIIconPos.Length > 1)
                        {
                            icon.transform.localPosition = new Vector3(curTileBuildingData.Config.UIIconPos[0], curTileBuildingData.Config.UIIconPos[1]);
                        }
                    }
                    break;
            }
            // Native size is applied only after the image finishes loading.
            icon.LoadImage(iconPath, image => image.SetNativeSize());
        }

        /// <summary>
        /// 点击帮助按钮
        /// </summary>
        private void HelpBtnOnClick()
        {
            // Plays a fixed sound before the help text is built.
            GameAudioManager.Inst.PlayAudioByID(113);
            string tittle = "";
            string content = "";
            // Only city defence and storage have help text; the button is hidden on the other
            // tabs.
            switch (CurSelectTagType)
            {
                case TownBuildingTagType.CityDefence:
                    tittle = Lang.get("TownBuildingCityDefenceHelp_title");
                    content = Lang.get("TownBuildingCityDefenceHelp_describe");
                    break;
                case TownBuildingTagType.Storage:
                    tittle = Lang.get("TownBuildingStorage_tittle");
                    content = Lang.get("TownBuildingStorage_describe");
                    break;
            }
            // The help view is created once and cached in info; later clicks reactivate it and
            // update its text.
            if (info == null)
            {
                // Creation is asynchronous, so the title and content captured here are applied
                // when the object arrives.
                ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyAllyHelpInfo", (GameObject obj) =>
                {
                    // Passing false keeps the prefab's local layout under the window.
                    obj.transform.SetParent(transform, false);
                    info = obj.GetComponent<SociatyAllyHelpInfo>();
                    info.InitData(tittle, content, helpInfoBtn.transform);
                });
            }
            else
            {
                // The cached view may have been hidden, so it is reactivated before refilling.
                info.gameObject.SetActive(true);
                info.InitData(tittle, content, helpInfoBtn.transform);
            }
        }

        /// <summary>
        /// Closing goes through the window manager instead of destroying the object directly.
        /// </summary>
        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapTownBuildingInfoWindow);
        }

        /// <summary>
        /// Undoes the registrations made in OnStart and OnInitBuildingTag, so events that arrive
        /// later do not reach a destroyed window.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The refresh handler was an anonymous lambda, so only the event name is passed.
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.RefreshTownBuildingPanel);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnCityLvUp, OnTownLvUp);
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnBuildingStateOver);
            // Removes the callbacks set by AddConditionNoMeetCallback, since they close or redraw
            // this window.
            MapBuildingModel.Instance.ConditionNoMeetCallBacks.Clear();
        }
        /// <summary>
        /// Cost item prefab loaded in InitLoadCostItemPath and stored inactive.
        /// </summary>
        public GameObject mResCostItemFab;

        /// <summary>
        /// Help view created on the first help click and reused after that.
        /// </summary>
        SociatyAllyHelpInfo info;
    }
}
