/*
 * Shows a read-only panel for one town building on a map tile. The window manager opens it with
 * the building's data as the first start argument. OnStart reads that data and fills four text
 * lines and an icon, and the close button asks the manager to close this window type. OnAwake must
 * bind the widgets before OnStart writes to them.
 */
using HonorFore.GUI.AorUI.layout;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using HonorFore.App;
namespace GameLib
{
    public class CheckBuildingInfoWindow : AorWindowBase
    {
        private AorButton closeBtn;
        private AorRawImage buildingIcon;//建筑物图标
        private AorText nameText; //名字+级别
        private AorText hpText; //生命值
        private AorText atkText; //攻击值
        private AorText atkSpeedText; //攻击速度

        private int curBuildingIndex;//当前建筑物索引，从0开始
        private MapTileTownBuildingData curTileBuildingData;

        public override void OnAwake()
        {
            base.OnAwake();

            Transform rootTran = transform;
            // Child paths are fixed; if the prefab lacks one, Find returns null and the
            // GetComponent call on it throws here.
            closeBtn = rootTran.Find("root/btn_close").GetComponent<AorButton>();
            closeBtn.onClick.AddListener(Close);
            nameText = rootTran.Find("root/Info/infoTextContent/text1").GetComponent<AorText>();
            hpText = rootTran.Find("root/Info/infoTextContent/text2").GetComponent<AorText>();
            atkText = rootTran.Find("root/Info/infoTextContent/text3").GetComponent<AorText>();
            atkSpeedText = rootTran.Find("root/Info/infoTextContent/text4").GetComponent<AorText>();
            buildingIcon = rootTran.Find("root/Info/image_BuildingIcon").GetComponent<AorRawImage>();
        }

        private void Close()
        {
            // Closing is routed through the manager by window type, the same key used to fetch
            // this window's start arguments.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CheckBuildingInfoWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The as cast yields null when the first argument is missing or of another type; the
            // window then stays open with the prefab's default texts.
            curTileBuildingData = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CheckBuildingInfoWindow)[0] as MapTileTownBuildingData;

            if (null == curTileBuildingData)
            {
                return;
            }

            ShowBuidlingInfoText(curTileBuildingData);
        }

        /// <summary>
        /// 建筑物信息-4段text赋值
        /// </summary>
        /// <param name="curBuildingData"></param>
        private void ShowBuidlingInfoText(MapTileTownBuildingData curBuildingData)
        {
            StringBuilder sb = new StringBuilder();

            // The displayed number is one-based: BuildingIndex 0 shows as the name followed by 1,
            // a space and the localized level string.
            nameText.text = ColorTools.HandlerTextAddColor(ColorTools.Color_White, sb.Append(curBuildingData.Name).Append(curBuildingData.BuildingIndex + 1).Append(" ").
                Append(Lang.get("Common_Level_4", curBuildingData.Lv)).ToString()
                );

            // The template gets two purple values, current HP and the HP attribute at the current
            // level, and the whole line is wrapped in white.
            hpText.text = ColorTools.HandlerTextAddColor(ColorTools.Color_White, Lang.get("MapBuilding_InfoPanel_Tip88", ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, curBuildingData.GetCurrentHP().ToString()),
                ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, curBuildingData.GetAttrValue(curBuildingData.Lv, MapBuildingAttributeType.HP).ToString())));



            atkText.text = ColorTools.HandlerTextAddColor(ColorTools.Color_White, Lang.get("MapBuilding_InfoPanel_Tip99", ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, curBuildingData.GetAttrValue(curBuildingData.Lv,MapBuildingAttributeType.Atk).ToString())));

            // Attack speed takes level and tile type from the curTileBuildingData field, which
            // OnStart set to the same object it passed in. The invariant culture keeps the decimal
            // separator independent of the device locale.
            atkSpeedText.text = ColorTools.HandlerTextAddColor(ColorTools.Color_White, Lang.get("MapBuilding_InfoPanel_Tip100", ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, curBuildingData.Config.GetBowTowerAttackSpeed(curTileBuildingData.Lv, curTileBuildingData.TownTileDataType).ToString(CultureInfo.InvariantCulture))));

            //更换图标
            buildingIcon.LoadImage(curBuildingData.UIIconPath);
        }
    }
}
