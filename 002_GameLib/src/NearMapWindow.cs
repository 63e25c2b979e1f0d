/*
 * Runs the nearby-map window. Three tabs (monster, resource and player city) each list nearby
 * tiles through NearMapItem rows. The monster and resource tabs also show a search panel where a
 * search type and a level can be picked to jump to the nearest match. OnStart groups the search
 * configs by tile type, reads the open arguments and binds the controls. Tab changes resize the
 * list, rebuild the search type list and refresh tiles from NearMapInfoModel. The chosen tab index
 * lives in that model, so it carries over between openings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.Events;
using HonorCore.Config;

namespace GameLib
{
    public class NearMapWindow : AorWindowBase
    {
        AorButton m_close;
        PageTagManager tagManager;
        MyScrollList scrollList;

        Transform searchPart;
        AorButton addLvButton;
        AorButton reduceLvButton;
        AorButton searchButton;
        UnityEngine.UI.Slider infoLvSlider;
        AorText text_Lv;
        MyScrollList allSearchTypeScrollList;

        /// <summary>
        /// Reads the config list for the current tab at the current detail index, so both must be
        /// valid before any search control is used.
        /// </summary>
        MapInfoSearchConfig curSelectedSearchConfig
        {
            get
            {
                return allSearchConfig[curSeletedType][curDetailTypeIndex];
            }
        }
        /// <summary>
        /// Stored in NearMapInfoModel rather than in the window, so a reopened window starts on the
        /// last tab picked.
        /// </summary>
        int curTypeIndex
        {
            get
            {
                return NearMapInfoModel.Inst.LastSelectTagIndex;
            }
            set
            {
                NearMapInfoModel.Inst.LastSelectTagIndex = value;
            }
        }
        /// <summary>
        /// Maps the tab index through showTagType, filled in OnStart as monster, resource and
        /// player, which matches the tab icon order.
        /// </summary>
        MapInfoType curSeletedType
        {
            get { return showTagType[curTypeIndex] ; }
        }
        int curDetailTypeIndex;
        int curSearchLv = 1;
        Dictionary<MapInfoType, List<MapInfoSearchConfig>> allSearchConfig = new Dictionary<MapInfoType, List<MapInfoSearchConfig>>();

        List<MapInfoType> showTagType = new List<MapInfoType>();
        List<MapTileData> nowInfoList;

        MapTileView mapView;
        /// <summary>
        /// A level passed in by a task on open. It is used for the first search selection only and
        /// then reset to 0.
        /// </summary>
        int m_TaskGotoSearchLv;

        public override void OnAwake()
        {
            base.OnAwake();
            Transform mTran = transform;
            m_close = mTran.Find("closeBtn/close").GetComponent<AorButton>();
          
            m_close.onClick.AddListener(Close);

            //页面标签
            tagManager = mTran.Find("PageTagPref").GetComponent<PageTagManager>();

            scrollList = mTran.Find("SrollLsit").GetComponent<MyScrollList>();

            searchPart = mTran.Find("SearchPart");
            addLvButton = searchPart.Find("lvSelectContainer/add").GetComponent<AorButton>();
            reduceLvButton = searchPart.Find("lvSelectContainer/reduce").GetComponent<AorButton>();
            searchButton = searchPart.Find("button_search").GetComponent<AorButton>();
            // Hidden until the search type list finishes building in OnTagTypeChange.
            searchButton.gameObject.SetActive(false);
            infoLvSlider = searchPart.Find("lvSelectContainer/slider_selectLv").GetComponent<UnityEngine.UI.Slider>();
            text_Lv = searchPart.Find("lvSelectContainer/text_Lv").GetComponent<AorText>();
            allSearchTypeScrollList = searchPart.Find("SrollLsit").GetComponent<MyScrollList>();

            // The number is passed as given to the guide check event.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TriggerGuideCheckExcute,5600L);
        }
        bool isMoveUI;
        protected override void OnStart()
        {
            //数据初始化
            base.OnStart();
            showTagType.Add(MapInfoType.monster);
            showTagType.Add(MapInfoType.resource);
            showTagType.Add(MapInfoType.role_show);

            // Groups every search config under its grouped tile type, so monster variants, for
            // example, share one list.
            var _allInfoSearchConfigList = ConfigManager.Instance.GetConfigDictionary<MapInfoSearchConfig>();
            foreach (var item in _allInfoSearchConfigList)
            {
                MapInfoType _groupType = MapModel.Instance.GetSameMapInfoType(item.Value.MapInfoType);
                if (allSearchConfig.ContainsKey(_groupType))
                {
                    allSearchConfig[_groupType].Add(item.Value);
                }
                else
                {
                    allSearchConfig.Add(_groupType, new List<MapInfoSearchConfig>() { item.Value });
                }
            }
            //声明打开界面参数
            var _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.NearMapWindow);
            // Argument 0 is the map view. When more are given, 1 is the tab index, 2 the detail
            // index and 3 the task search level, all read as ints.
            mapView = _args[0] as MapTileView;
            if (_args.Length > 1)
            {
                curTypeIndex = (int)_args[1];
                curDetailTypeIndex = (int)_args[2];
                m_TaskGotoSearchLv = (int)_args[3];
            }

           

            //页面标签
            tagManager.needInitCallBack = true;
            // Tab labels are empty, since each tab is shown only by its unselected and selected
            // icon, in the same monster, resource and player order as showTagType.
            tagManager.InitData(new List<string>() { "", "", "" }
                               , new List<string>() { GameUtils.GetTagIconName(NewTagIconType.Monster, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.Resource, TagState.UnSelect), GameUtils.GetTagIconName(NewTagIconType.PlayerCity, TagState.UnSelect) }
                               , new List<string>() { GameUtils.GetTagIconName(NewTagIconType.Monster, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.Resource, TagState.Select), GameUtils.GetTagIconName(NewTagIconType.PlayerCity, TagState.Select) }
                               , new Action<int, GameObject, GameObject>(this.OnTagTypeChange), null, new Vector2(3, -107), curTypeIndex, false, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");



            addLvButton.onClick.AddListener(() => {
                UpdateReadySearchLv(curSearchLv + 1);
            });
            reduceLvButton.onClick.AddListener(() =>
            {
                UpdateReadySearchLv(curSearchLv - 1);
            });
            infoLvSlider.onValueChanged.AddListener(OnLvSliderValueChanged);
            searchButton.onClick.AddListener(SearchBtnOnClick);

            // The player tab has no search configs, so the search panel is filled only for the
            // other tabs.
            if (curSeletedType != MapModel.Instance.GetSameMapInfoType(MapInfoType.role_show))
            {
                SearchItemOnClick();
                allSearchTypeScrollList.StartUpdataDragInfo(allSearchConfig[curSeletedType].Count, RefreshSearchTypeItem);
            }
             
        }

        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);
        }

        /// <summary>
        /// Called when a tab is picked. It resets the detail index if the tab changed, then adds or
        /// removes the search panel's height from the list. isMoveUI makes sure each resize runs
        /// once per switch between the player tab and the others.
        /// </summary>
        void OnTagTypeChange(int index, GameObject nobj, GameObject oldobj)
        {
            if (curTypeIndex != index)
                curDetailTypeIndex = 0;
            curTypeIndex = index;
            if (curSeletedType != MapModel.Instance.GetSameMapInfoType(MapInfoType.role_show))
            {
               searchPart.gameObject.SetActive(true);
                if (isMoveUI)
                {
                    scrollList.transform.GetComponent<RectTransform>().sizeDelta -= new Vector2(0, searchPart.transform.GetComponent<RectTransform>().sizeDelta.y);
                    isMoveUI = false;
                }
            }
            else
            {
                if (!isMoveUI)
                {
                    scrollList.transform.GetComponent<RectTransform>().sizeDelta += new Vector2(0, searchPart.transform.GetComponent<RectTransform>().sizeDelta.y);
                    isMoveUI = true;
                    searchPart.gameObject.SetActive(false);
                }
            }
            // Refreshes the tile list from the top for the new tab.
            RefreshView(true);
            if (curSeletedType != MapModel.Instance.GetSameMapInfoType(MapInfoType.role_show))
            {
                SearchItemOnClick();
                allSearchTypeScrollList.StartUpdataDragInfo(allSearchConfig[curSeletedType].Count, RefreshSearchTypeItem);

                // The level controls and search button appear only once the search type rows
                // exist.
                allSearchTypeScrollList.InitItemFinish = () =>
                {
                    searchPart.Find("lvSelectContainer").gameObject.SetActive(true);
                    searchButton.gameObject.SetActive(true);
                };
            }
            
        }

        /// <summary>
        /// Fills one search type row with its config's name and icon and highlights the row whose
        /// index is the current detail index. Its click sets the detail index and reapplies the
        /// selection through SearchItemOnClick.
        /// </summary>
        void RefreshSearchTypeItem(Transform _trans, int _index)
        {
            var _curConfigs = allSearchConfig[curSeletedType];
            var _config = allSearchConfig[curSeletedType][Mathf.Clamp(_index, 0, _curConfigs.Count)];

            var _name = _trans.Find("text_name").GetComponent<AorText>();
            var searchBtn = _trans.GetComponent<AorButton>();
            _name.text = _config.Name;

            _trans.Find("select").gameObject.SetActive(_index == curDetailTypeIndex);

            _trans.Find("icon").GetComponent<AorRawImage>().LoadImage(_config.Icon);

            UIUtils.JustAddOneButtonEvent(searchBtn, () => {
                curDetailTypeIndex = _index;
                SearchItemOnClick(_trans);
            });
        }

        /// <summary>
        /// Applies the current search config. It picks a default level from the model per tile
        /// type, gives the task level priority, refreshes the level text and then updates row
        /// highlights. With no transform passed, every built row's highlight is turned off.
        /// Otherwise only the passed row is lit.
        /// </summary>
        void SearchItemOnClick(Transform trans = null)
        {
            if (allSearchConfig.Count == 0 || allSearchConfig[curSeletedType].Count == 0 || curSelectedSearchConfig == null)
            {
                return;
            }
            int defaultLv = 1;
            switch (curSeletedType)
            {
                case MapInfoType.monster:
                case MapInfoType.monsterBoss:
                case MapInfoType.TeamBoss:
                    defaultLv = NearMapInfoModel.Inst.FilterDefaultSearchLv_Monster((MapMonsterType)curSelectedSearchConfig.DetailType);
                    break;
                case MapInfoType.resource:
                    defaultLv = NearMapInfoModel.Inst.FilterDefaultSearchLv_Resource(curSelectedSearchConfig);
                    break;
            }
            // A task level of 5 is used once. Later selections fall back to the model's default
            // for the type, and other types start at 1.
            UpdateReadySearchLv(m_TaskGotoSearchLv != 0 ? m_TaskGotoSearchLv : defaultLv);
            m_TaskGotoSearchLv = 0;

            text_Lv.text = curSearchLv + "/" + ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, curSelectedSearchConfig.UnlockSearchMaxLv.ToString());
            if (allSearchTypeScrollList.Items == null)
            {
                return;
            }
            for (int i = 0; i < allSearchTypeScrollList.Items.Count; i++)
            {
                // The list builds its pool a row a frame: a slot not built yet is null.
                if (allSearchTypeScrollList.Items[i] == null) continue;
                var selectBtn = allSearchTypeScrollList.Items[i].transform.Find("select");
                selectBtn.gameObject.SetActive(allSearchTypeScrollList.Items[i].transform.Equals(trans));
            }
        }

        /// <summary>
        /// Clamps to 1 through the config's unlock maximum and grays the plus button at the top and
        /// the minus button at 1. With a maximum of 10 and level 3, the slider is set to 0.3. The
        /// slider handler passes false so it does not write back into itself.
        /// </summary>
        void UpdateReadySearchLv(int lv, bool isUpdateSliderValue = true)
        {
            curSearchLv = Mathf.Clamp(lv, 1, curSelectedSearchConfig.UnlockSearchMaxLv);
            addLvButton.SetGrayWithInteractable(curSearchLv >= curSelectedSearchConfig.UnlockSearchMaxLv);
            reduceLvButton.SetGrayWithInteractable(curSearchLv <= 1);

            if (isUpdateSliderValue)
            {
                infoLvSlider.value = (float)curSearchLv / curSelectedSearchConfig.UnlockSearchMaxLv;
            }
            text_Lv.text = curSearchLv + "/" + ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, curSelectedSearchConfig.UnlockSearchMaxLv.ToString());
        }

        void OnLvSliderValueChanged(float ratio)
        {
            // Values below one step are snapped up to one step, so the slider never rests below
            // level 1. The 0.001 tolerance keeps the exact one-step value from snapping.
            if (ratio < 1.0f / curSelectedSearchConfig.UnlockSearchMaxLv - 0.001f)
            {
                infoLvSlider.value = 1.0f / curSelectedSearchConfig.UnlockSearchMaxLv;
            }

            // Floors the ratio to a level. With a maximum of 10, 0.37 gives 3 and 0.05 gives 0,
            // which UpdateReadySearchLv raises to 1.
            int _searchLv = Mathf.FloorToInt(ratio * curSelectedSearchConfig.UnlockSearchMaxLv);
            UpdateReadySearchLv(_searchLv, false);
        }

        void SearchBtnOnClick()
        {

            // Asks the model for the nearest tile matching the tab type, detail type, level and
            // quantity. A null result shows a not-found tip naming the search. A hit closes this
            // window and guides the map to that tile with its menu open.
            NearMapInfoModel.Inst.FindNearestTypeTileData(mapView, curSeletedType, curSelectedSearchConfig.DetailType, curSearchLv, curSelectedSearchConfig.Quanity, delegate (MapTileData tileData) {
                if (tileData == null)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MapSearchTips", curSelectedSearchConfig.Name), 0.5f, 0f, false);
                }
                else
                {
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.NearMapWindow);

                    FunctionGuide.Instance.GuideMapView_Pos(tileData.u, tileData.v, null, MapJumpType.OpenMenu);
                }
            });
        }

        /// <summary>
        /// Event handler form of RefreshView that keeps the list's current scroll position.
        /// </summary>
        void UpdataNearInfo(params object[] args)
        {
            RefreshView(false);
        }

        /// <summary>
        /// Requests the current tab's tiles from the model and restarts the list with one
        /// NearMapItem row per tile, scrolled to the top when isInit is true and kept at NowIndex
        /// otherwise.
        /// </summary>
        void RefreshView(bool isInit)
        {
            NearMapInfoModel.Inst.GetNowTypeInfoList(mapView, curSeletedType, (List<MapTileData> _nowInfoList) =>
            {
                nowInfoList = _nowInfoList;
                scrollList.StartUpdataDragInfo(nowInfoList.Count, RefreshItem, "TSUprefabs/NearMapWindow/NearMapItem", isInit ? 0 : scrollList.NowIndex);

            }, 1);//默认玩家自己，可以指定需要从哪个玩家为中心筛选
        }

        void RefreshItem(Transform t, int index)
        {
            // Rows are bound by index into the most recent list delivered to RefreshView.
            t.GetComponent<NearMapItem>().SetData(nowInfoList[index]);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the UpdataNearInfo handler from the global map-info update event.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnMapInfoUpdate, UpdataNearInfo);
        }
    }
}
