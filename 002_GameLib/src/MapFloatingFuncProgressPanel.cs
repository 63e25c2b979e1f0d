/*
 * Shows a floating progress bar over a selected map tile: a flourish count against its maximum for
 * a player city, or current HP against max HP for a building tile. SetPanel is the entry point; it
 * cancels any pending building refresh, stores the tile and picks a branch by the tile's runtime
 * type. For the local player's city the values come from local resource counts, while another
 * player's city is asked from the server. Building tiles refresh themselves once a second through
 * TimerManager until SetPanel runs again. RefreshPanel is the shared last step for every branch.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorCore.Time;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    //建筑命令界面
    public class MapFloatingFuncProgressPanel : MonoSwitch
    {
        private Slider slider;
        private Text sliderText;
        private Slider RepairSlider;
        private Transform mIconTran;
        private MapTileData data;
        public Vector3 mDefaultPos;
        
        public override void OnAwake()
        {
            base.OnAwake();
            // Child lookups by name: if a child is missing, Find returns null and GetComponent
            // throws here, so the prefab has to keep these names.
            slider = transform.Find("TimeProgress").GetComponent<Slider>();
            sliderText = transform.Find("ProgressValue").GetComponent<Text>();

            mIconTran = transform.Find("icon");
       }


        void GetPlayerCityInfo(MapTileRoleData _data)
        {
            gameObject.SetActive(true);
            if (_data.OtherplayerInfo.IsMe)
            {
                RefreshPanel((int)PlayerModel.Inst.GetCoinCount(ResType.Res_Flourish),
                    (int)PlayerModel.Inst.GetCoinMaxCount(ResType.Res_Flourish),
                    mDefaultPos, "", MapBuildingState.Idle);
                
            }
            else
            {
                // The reply is read as an array whose first two entries are the count and the
                // maximum as strings; the panel is already active before the reply arrives.
                GameNetBase.getNet<MapNet>().GetCityFlourish(_data.OtherplayerInfo.uid, (object arr) =>
                {
                    ErlArray erlArray = arr as ErlArray;
                    int count = StringUtils.Str2Int(erlArray.Value[0].GetValueString());
                    int maxcount = StringUtils.Str2Int(erlArray.Value[1].GetValueString());

                    RefreshPanel(count, maxcount, mDefaultPos, "", MapBuildingState.Idle);
                });
            }
           
        }

        public void SetPanel(MapTileData _data)
        {
            // Removed first so that a refresh started for the previous building tile stops when
            // the panel switches tiles or is hidden.
            TimerManager.RemoveTimer(RefreshPanelForMapTileBuildingData);

            data = _data;
            mIconTran.gameObject.SetActive(true);
            
            if (_data == null)
            {
                gameObject.SetActive(false);
                return;
            }

            if (_data is MapTileRoleData)
            {
                GetPlayerCityInfo(_data as MapTileRoleData);
            }
            else if(_data is MapTileBuildingData)
            {
                gameObject.SetActive(true);
                mIconTran.gameObject.SetActive(false);
                RefreshPanelForMapTileBuildingData();
            }
            else
            {
                gameObject.SetActive(false);                
            }

        }

        public void RefreshPanelForMapTileBuildingData()
        {
            // Guards the timer callback, which can still run after SetPanel has stored a null or
            // non-building tile.
            if (this == null || data == null)
            {
                return;
            }

            if (!(data is MapTileBuildingData))
            {
                return;
            }
            MapTileBuildingData building = data as MapTileBuildingData;
            MapBuildingState curState = building.GetCurBuildingState();
                RefreshPanel(
                    building.GetCurrentHP(), 
                    building.GetCurMaxHP(), 
                    mDefaultPos, 
                    Lang.get("MapFloating_Info_3"));

                // Registers itself again after 1 second, which keeps the HP display current until
                // SetPanel removes it.
                TimerManager.AddTimer(1.0f, RefreshPanelForMapTileBuildingData, true);
        }

        public void RefreshPanel(int _value, int _maxvalue, Vector3 offect, string _sliderText = "",
            MapBuildingState state = MapBuildingState.Idle)
        {
            this.gameObject.SetActive(true);
            transform.localPosition = offect;

            // Max is set before value because a Unity Slider clamps value to its range: with an
            // old max of 100 and a new max of 200, setting a value of 150 first would store 100.
            slider.maxValue = _maxvalue;
            slider.value = _value;
            // The label is the optional prefix followed by the localized "Common_Num_1" pattern,
            // filled with the formatted value and maximum.
            sliderText.text = _sliderText + Lang.get("Common_Num_1", new string[] { GameUtils.NumToFormatString(_value), GameUtils.NumToFormatString(_maxvalue) });
        }

        /// <summary>
        /// 飘血量数据，不用
        /// </summary>
        void CheckRepairValue(MapTileBuildingData _data)
        {
            RefreshPanel(_data.GetCurrentHP(), _data.GetCurMaxHP(), mDefaultPos, Lang.get("MapFloating_Info_3"));
        }
    }
}
