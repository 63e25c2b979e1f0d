/*
 * Fills a floating panel for a resource tile. SetPanel takes the tile data from MapModel or, when
 * the model has none and the sprite id is a configured resource point, builds it from the tile's
 * coordinates and sprite id. Any other tile deactivates the panel. It then shows the name, the
 * level, an icon chosen by output[0], the army collection bonus, and the base speed from
 * output[1].
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class MapResPointFloatingInfoPanel : MonoSwitch
    {
        AorText _resPointName;                            //资源点名
        AorText _resPointLevel;                           //地物等级
        AorImage _resTypeIcon;                             //资源类型图标
        AorText _resCollectRate;                          //采集效率

        AorText _baseSpeed;
        Transform mTran;


        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            _resPointName = mTran.Find("name").GetComponent<AorText>();
            _resPointLevel = mTran.Find("lv/Text").GetComponent<AorText>();
            _resTypeIcon = mTran.Find("collectRate/resTypeIcon").GetComponent<AorImage>();
            _resCollectRate = mTran.Find("collectRate/Txt_resCollectRate").GetComponent<AorText>();
            _baseSpeed = UIUtils.GetChild<AorText>(mTran, "baseSpeed/baseText");
        }

        public void SetPanel(TileMapData45R _dataTile)
        {
            // The "as" cast gives null when the stored tile data is not resource data, which sends
            // the code to the fallback below.
            MapTileResourceData data = MapModel.Instance.GetMapTileData(_dataTile.GetPosInt) as MapTileResourceData;
            if(data == null)
            {
                if(TileMapData.IsConfigResPoint(_dataTile.spriteId))
                {
                    data = MapTileData.CreateData(_dataTile.u, _dataTile.v, _dataTile.spriteId) as MapTileResourceData;
                }
            }
            // 非资源点，则不显示
            this.gameObject.SetActive(data != null &&data.Type == MapInfoType.resource);
            // The panel is first activated or hidden, and then the same test stops the method so
            // no field is filled for a non-resource tile.
            if (data == null || (data.Type != MapInfoType.resource)) { return; }

            _resPointName.text = data.Name;                           //资源点名
            _resPointLevel.text = Lang.get("Common_Level_4", data.Lv); //资源点等级
            // 显示资源图标
            _resTypeIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2((ResType)(int)data.Config.output[0]),
                (AorImage image) => { image.SetNativeSize(); });

            //部队行军到资源点后，加成的
            int _speedMore = data.GetLocalAmryCollectSpeedAdditionFortype(0);

            string _speedOutPut;
            // The bonus is shown in green only when it is greater than the base output; for
            // example, with a base of 100, a bonus of 120 is green and a bonus of 100 is plain.
            if (_speedMore > data.Config.output[1])
            {
                _speedOutPut = Lang.get("Common_AddNumRe", UIUtils.GetColorRichText(ColorTools.Color_NewGreen, _speedMore.ToString()));

            }
            else
            {
                _speedOutPut = Lang.get("Common_AddNumRe", _speedMore);
            }

            _resCollectRate.text = Lang.get("ResPointInfoPanel_CollectRate", _speedOutPut);//资源点采集效率

            //基础采集速度
           _baseSpeed.text= Lang.get("ResPointInfoPanel_CollectRate", data.Config.output[1]);
        }
    }
}
