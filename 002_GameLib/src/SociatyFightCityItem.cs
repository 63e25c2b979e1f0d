/*
 * Fills one row of a city list from a SociatyCityData: fight-side icon, city icon and name, the
 * cityer value, level, power and coordinates. It also wires a button that closes SociatySystemView
 * and moves the map to the city. InitData stores the data that the button's handler reads when
 * clicked.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    class SociatyFightCityItem: MonoSwitch
    {
        AorImage mAttackIcon;
        AorImage mCityIcon;
        AorText m_Cityname;
        AorText m_name;
        AorText m_level;
        AorText m_power;
        AorTextIncSprites m_location;
        AorButton m_btnLocalization;
        Transform m_Transform;

        /// <summary>
        /// Set by InitData; the location button's handler reads it at click time.
        /// </summary>
        public SociatyCityData CurrentData;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            mAttackIcon = m_Transform.Find("attack").GetComponent<AorImage>();
            mCityIcon = m_Transform.Find("cityIcon").GetComponent<AorImage>();
            m_Cityname = m_Transform.Find("cityIcon/name").GetComponent<AorText>();
            m_name = m_Transform.Find("cityer").GetComponent<AorText>();
            m_level = m_Transform.Find("level").GetComponent<AorText>();
            m_power = m_Transform.Find("power").GetComponent<AorText>();
            m_location = m_Transform.Find("location").GetComponent<AorTextIncSprites>();
            m_btnLocalization = m_Transform.Find("LocationBG/Btn_Localization").GetComponent<AorButton>();
        }

        public void InitData(SociatyCityData data) 
        {
            CurrentData = data;
            var iconName = "";
            // FightType 0 shows icon_defence and 1 shows icon_attack; any other value leaves
            // iconName as initialised.
            if (data.FightType == 0)
            {
                iconName = "icon_defence";
            }
            else if (data.FightType == 1)
            {
                iconName = "icon_attack";
            }
            mAttackIcon.LoadImage(atlas, iconName, img => {
                img.SetNativeSize();
            });
            // The city icon name is built from mapShowType, so mapShowType 2 gives icon_city_2.
            // Both images are set to their native size once loaded.
            iconName = "icon_city_"+data.config.mapShowType;
            mCityIcon.LoadImage(atlas, iconName, img => {
                img.SetNativeSize();
            });
            m_Cityname.text = data.config.name;
            m_name.text = data.GetMiniData().cityer;
            m_level.text = Lang.get("Common_Level_4", CurrentData.GetMiniData().Lv);
            m_power.text = data.config.Power.ToString();
            // UVCoord[0] and UVCoord[1] are joined with a comma before ToCoordText formats them;
            // for example 120 and 45 give "120,45".
            m_location.text = GameUtils.ToCoordText(CurrentData.config.UVCoord[0] + "," + CurrentData.config.UVCoord[1]);

            // SociatySystemView is closed first, then the map moves to the same coordinates shown
            // in the location text.
            UIUtils.JustAddOneButtonEvent(m_btnLocalization, () => {
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
                FunctionGuide.Instance.GuideMapView_Pos(CurrentData.config.UVCoord[0], CurrentData.config.UVCoord[1], null, MapJumpType.JustShowSelect);
            });
        }

        /// <summary>
        /// A field initialiser runs at construction, so the atlas path is set before InitData uses
        /// it even though it is declared last.
        /// </summary>
        string atlas = "Atlas/Common/RGB/Common_RGB";
    }
}
