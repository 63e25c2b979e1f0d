/*
 * Shows the towns of one map area together with its lord. Init reads the area config by id and
 * collects each contained town from MapTownModel.TownDataS. It sorts them by config type and then
 * by level, both in descending order. It sets the lord label from the capital town's sociaty,
 * binds the rows to the scroll list, and moves the panel to the given local position. The hide
 * button only deactivates the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.App;
using UnityEngine.UI;
using HonorCore.Config;

namespace GameLib
{
    class TownTechPanel : MonoSwitch
    {
        AorButton mHideBtn;
        Text mAreaLordName;
        MyScrollList mScrollRect;
        GameObject mScrollItem;

        Dictionary<long, MiniMapTownData> mTownDataS;
        Transform mTran;

        void Awake()
        {
            mTran = this.transform;
            mHideBtn = UIUtils.GetChild<AorButton>(mTran, "HideBtn");
            mAreaLordName = UIUtils.GetChild<Text>(mTran, "info/desc");
            mScrollItem = mTran.Find("ItemPref").gameObject;
            mScrollRect = UIUtils.GetChild<MyScrollList>(mTran, "ScrollRect");
            // The scroll list clones this template for its rows, so it must be set before
            // StartUpdataDragInfo runs.
            mScrollRect.itemPref = mScrollItem;
            InitBtn();
        }

        void InitBtn()
        {
            UIUtils.JustAddOneButtonEvent(mHideBtn, HideBtnOnClick);
        }

        void HideBtnOnClick()
        {
            mTran.gameObject.SetActive(false);
        }


        /// <summary>
        /// 初始化界面
        /// </summary>
        public void Init(int _id, Vector3 _pos)
        {
            MapAreaConfig _dataConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaConfig>(_id);
            mTownDataS = MapTownModel.Instance.TownDataS;
            List<MiniMapTownData> allCityDatas = new List<MiniMapTownData>();
            for (int i = 0; i < _dataConfig.ContainTown.Length; i++)
            {
                // The dictionary indexer throws KeyNotFoundException if the area lists a town id
                // that TownDataS lacks.
                allCityDatas.Add(mTownDataS[_dataConfig.ContainTown[i]]);
            }
            allCityDatas.Sort((MiniMapTownData a, MiniMapTownData b) =>
            {
                int _value = 0;
                if(a.config.type != b.config.type)
                {
                    // Returning b minus a sorts in descending order; for example, a.type 3 and
                    // b.type 1 give -2, so a comes first, and ties fall back to level in the same
                    // way.
                    _value = b.config.type - a.config.type;
                }
                else
                {
                    _value = b.Lv - a.Lv;
                }
                return _value;
            });

            for (int i = 0; i < allCityDatas.Count; i++)
            {
                MiniMapTownData _item = allCityDatas[i];
                // Only the capital sets the lord label; if the capital is not among the towns, the
                // label keeps whatever text it had before.
                bool isBigCity = (_item.SID == _dataConfig.CapitalID);
                if(isBigCity)
                {
                    if(string.IsNullOrEmpty(_item.SociatyUid))
                    {
                        // The localized placeholder text is shown when the capital has no
                        // occupying sociaty.
                        mAreaLordName.text = Lang.get("MapMiniWindow_Belong_Desc_4");
                    }
                    else
                    {
                        mAreaLordName.text = _item.SociatyName;
                    } 
                }
            }

            mScrollRect.StartUpdataDragInfo(allCityDatas.Count, (Transform _Transform, int _Index) =>
            {
                // The row callback captures the local sorted list, so each index maps to the same
                // order used above.
                MiniMapTownData _itemData = allCityDatas[_Index];
                MapAreaTownConfig _config = _itemData.config;
                AorImage _icon = _Transform.Find("icon").GetComponent<AorImage>();
                Text _title = UIUtils.GetChild<AorText>(_Transform, "TownInfo");
                Text _guildName = UIUtils.GetChild<AorText>(_Transform, "TownControl/Name");
                // The sprite name is the string form of the town's mapShowType, loaded from the
                // mini-map icon atlas with its material.
                _icon.LoadImage("Atlas/MiniMapIcon/RGBA/MiniMapIconPng_RGBA", _config.mapShowType.ToString(),
                    null, "Atlas/MiniMapIcon/RGBA/MiniMapIconMat");

                _title.text = Lang.get("MapMiniWindow_16", _itemData.config.name, _itemData.Lv);
                //所属 （占领方或者叛军）
                if (!string.IsNullOrEmpty(_itemData.SociatyUid))
                {
                    _guildName.text = _itemData.SociatyName;
                }
                else
                {
                    // A town with no sociaty uid shows the localized no-occupant text instead of a
                    // guild name.
                    _guildName.text = Lang.get("Map_Info_on_occupant");
                }
            });

            mTran.transform.localPosition = _pos;
        }
    }
}
