/*
 * Lets the player save a map position as a favorite. OnStart reads the target's u and v
 * coordinates, its tile data and the map view from the window's start arguments, pre-fills the
 * name from GetTileDataName and selects the first of three category tabs. SureClick rejects a
 * position that is already saved and a name containing denied words. Otherwise it fills in level
 * and info according to the tile's sprite type and sends the entry through MapNet. The reply
 * callback adds the entry to FavoriteWindowModel's list and closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Config;
using HonorCore.Misc;
using UnityEngine.UI;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    public class CollectWindow : AorWindowBase
    {
        AorButton m_close;
        AorButton sureBtn;

        List<AorButton> btns;
        /// <summary>
        /// 选中标签
        /// </summary>
        int nowTagType;

        int posType;
        TileMapData45R info;
        MapTileView mapview;
        AorInputField nameF = null;

        int ucoord;
        int vcoord;
        protected override void OnStart()
        {
            base.OnStart();

            Transform confirmPanel = transform.Find("Confirm");
            m_close = confirmPanel.Find("btn_close").GetComponent<AorButton>();
            m_close.onClick.AddListener(Close);

            sureBtn= confirmPanel.Find("Btn_Sure").GetComponent<AorButton>();
            sureBtn.onClick.AddListener(SureClick);
            //tag页签more
            btns = new List<AorButton>();
            // Builds three category tabs, and tab number j maps to FavoriteType value j, so enum
            // values 1 to 3 must be the favorite categories.
            for (int i = 0; i < 3; i++)
            {
                // j is declared inside the loop, so each click lambda captures its own value of 1,
                // 2 or 3 rather than a shared counter.
                int j = i + 1;
                Transform tTrans = confirmPanel.Find("Panel/Btn" + j);
                AorButton btn = tTrans.GetComponent<AorButton>();
                btns.Add(btn);
                tTrans.Find("Select").gameObject.SetActive(false);
                tTrans.Find("Text").GetComponent<Text>().text = FavoriteWindow.GetTypeName((FavoriteType)j);
                btn.onClick.AddListener(() =>
                {
                    OnTypeClick(j);
                });
            }
            nameF = confirmPanel.Find("NameInput").GetComponent<AorInputField>();

            AorWindowBase window = GetComponent<AorWindowBase>();
            // Start arguments are read as an object[] holding u and v as boxed ints at 0 and 1,
            // the TileMapData45R at 2 and the MapTileView at 3.
            ucoord = (int)(window.StartArgs as object[])[0];
            vcoord = (int)(window.StartArgs as object[])[1];
            info = (window.StartArgs as object[])[2] as TileMapData45R;
            mapview = (window.StartArgs as object[])[3] as MapTileView;
            nameF.text = GetTileDataName(info);
            posType = info.spriteId;
            // nowTagType is still 0 here, so OnTypeClick deselects nothing and only highlights tab
            // 1.
            OnTypeClick(1);
        }


        void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CollectWindow);
        }

        void SureClick()
        {
            FavoriteMapPosData _data = new FavoriteMapPosData();
            _data.fType = (FavoriteType)nowTagType;
            _data.u = ucoord;
            _data.v = vcoord;
            _data.name = nameF.text;
            _data.posType = posType;
            //判断该坐标是否已经有收藏
            FavoriteType state = FavoriteWindowModel.Inst.PosInFavorite(_data.u, _data.v);
            // A position saved under any category counts as a duplicate; the message key appends
            // the enum name of the category that already holds it.
            if (state != FavoriteType.Null)
            {
                //已经收藏
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Favorites_Have_"+state), 0.5f, 0, false);
            }
            else
            {
                // On a denied word the field is replaced with the masked text and nothing is sent,
                // so the player has to confirm again.
                if(DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_data.name))
                {
                    var replaceData = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(nameF.text);
                    nameF.text = replaceData.Key;
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", replaceData.Value ));
                }
                else
                {
                    //获取收藏点信息
                    if (TileMapData.IsPlayerCity(_data.posType))
                    {
                        // Player cities and monsters take level and info id from the live tile
                        // data. The branches are tested in order, and a type that matches none
                        // leaves posLv and info at their defaults.
                        MapTileData tileData = _data.GetPosInfo;
                        _data.posLv = tileData.Lv;
                        _data.info = tileData.InfoSid;
                    }
                    else if (TileMapData.IsMonstor(_data.posType))
                    {
                        MapTileData tileData = _data.GetPosInfo;
                        _data.posLv = tileData.Lv;
                        _data.info = tileData.InfoSid;
                    }
                    else if (TileMapData.IsConfigResPoint(_data.posType))
                    {
                        // Resource points take their level from config keyed by the sprite id
                        // rather than from live tile data.
                        MapResourseConfig resConfig = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(_data.posType);
                        _data.posLv = resConfig.Lv;
                    }
                    else if (TileMapData.IsMapTown(_data.posType))
                    {
                        // Town level comes from the town model, found through the area town config
                        // that covers this u and v.
                        MapAreaTownConfig myTown = MapModel.Instance.GetMapAreaTownForUV(_data.u, _data.v);
                        _data.posLv = MapTownModel.Instance.TownDataS[myTown.id].Lv;
                    }
                    else if (TileMapData.IsMapBuilding(_data.posType))
                    {
                        MapTileData tileData = _data.GetPosInfo;
                        // Buildings store their building config id as info, and the cast expects
                        // the tile data to be a MapTileBuildingData.
                        _data.info = (tileData as MapTileBuildingData).Config.id;
                        _data.posLv = tileData.Lv;
                    }
                    // The position is sent as the string of its packed integer. The local list is
                    // updated and the window closed only inside the reply callback.
                    GameNetBase.getNet<MapNet>().SetFavoriteInfo(nowTagType, _data.name, _data.GetPosInt.ToString(), _data.posType, _data.posLv, _data.info,
                      (msg) =>
                      {
                          FavoriteWindowModel.Inst.FavoriteDataList.Add(_data);
                          Close();
                      });
                }
                
            }
        }


        void OnTypeClick(int index)
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            // Tabs are 1-based while btns is 0-based, and 0 means no tab is selected yet. Moving
            // from tab 2 to tab 3 hides Select on btns[1] and shows it on btns[2].
            if (nowTagType > 0)
            {
                btns[nowTagType - 1].transform.Find("Select").gameObject.SetActive(false);
            }
            nowTagType = index;
            btns[nowTagType - 1].transform.Find("Select").gameObject.SetActive(true);
        }


        /// <summary>
        /// 获得某格子名字
        /// </summary>
        /// <returns></returns>
        public string GetTileDataName(TileMapData45R _data)
        {
            string str = "";
            // Prefers the name of a live object on the tile, found by the packed u and v key;
            // otherwise the tile is named by its terrain type.
            MapTileData data = MapModel.Instance.GetMapTileData(MapUtils.UVToInt(_data.u, _data.v), true);
            if (data != null)
            {
                str = data.Name;
            }
            else
            {
                //地块
                TileMapData45R tData = MapModel.Instance.FindTileMapData(_data.u, _data.v);
                if (TileMapData.IsConfigResPoint(tData.spriteId))
                {
                    //资源点
                    MapResourseConfig resConfig = TileMapData.GetResConfig(tData.spriteId);
                    str = resConfig.name;
                }
                else if (TileMapData.IsWaterPoint(tData.spriteId))
                {
                    //水
                    str = Lang.get("Map_shui");
                }
                else if (TileMapData.IsMapTown(tData.spriteId))
                {
                    //城域
                    MapAreaTownConfig town = MapModel.Instance.GetMapAreaTownForUV(tData.u, tData.v);
                    // str is still empty here, so the result is the town name followed by the
                    // diamond position name for these coordinates.
                    str += town.name + MapUtils.GetTownDiamondPosName(town, _data.u, _data.v);
                }
                else
                {
                    //空地
                    str = Lang.get("Map_kongdi");
                }
            }
            return str;
        }
    }
}
