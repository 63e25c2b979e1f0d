/*
 * Draws a team's target card: icon, name, level, map position and a power or type line. Setting
 * Data redraws the card. RefreshUI picks one layout based on whether the team's Target is monster
 * map data, town map data, or, with no such target, whether the team is a dragon hole team. The
 * position button jumps the map to the target's tile coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using Object = UnityEngine.Object;
using GameLib;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using HonorFore.Utils;
using HonorFore.GUI;
using HonorCore;
using HonorCore.Config;
using DG.Tweening;
using BattleSystem;


namespace GameLib
{
    public class TeamTargetItem : MonoSwitch
    {
        AorRawImage m_Icon;
        AorText m_TargetName;
        AorText m_TargetLv;
        AorText m_TargetPosition;
        AorText m_TargetPower;
        AorButton m_PositionBtn;
        AorText m_DragonHoleFloor;
        Transform m_PositionTran;
        Transform m_DragonHoleInfo;
        Transform mTran;

        TeamInfo m_Data;

        public TeamInfo Data
        {
            get { return m_Data; }
            // Assigning Data redraws the card right away.
            set 
            {
                m_Data = value;
                RefreshUI();
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            mTran = transform;
            m_Icon = mTran.Find("IconPoint/icon").GetComponent<AorRawImage>();
            m_TargetName = mTran.Find("nameAndLv/name").GetComponent<AorText>();
            m_TargetLv = mTran.Find("nameAndLv/lv").GetComponent<AorText>();
            m_TargetPosition = mTran.Find("position/value").GetComponent<AorText>();
            m_TargetPower = mTran.Find("power/value").GetComponent<AorText>();
            m_PositionBtn = mTran.Find("position").GetComponent<AorButton>();
            m_DragonHoleFloor = UIUtils.GetChild<AorText>(mTran, "DragonHoleInfo/Floor");
            m_DragonHoleInfo = mTran.Find("DragonHoleInfo");
            m_PositionTran = mTran.Find("position");

            m_PositionBtn.onClick.AddListener(OnClickLocateBtn);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();     
        }

        void RefreshUI()
        {
            // The checks run in order: monster target, town target, then dragon hole team. A team
            // matching none of them leaves the card unchanged.
            if (Data.Target != null && Data.Target is MapTileMonsterData)
            {
                RefreshUIByMapTileMonsterData(Data.Target as MapTileMonsterData);   
            }
            else if (Data.Target != null && Data.Target is MapTileTownData)
            {
                RefreshUIByMapTileTownData(Data.Target as MapTileTownData);
            }else if(Data is DragonHoleTeamInfo)
            {
                RefreshUIByMapTileDragonHole((DragonHoleTeamInfo)Data);
            }

           
        }

        /// <summary>
        /// The dragon hole layout hides the level, name and position parts and shows the floor
        /// panel. The other layouts only set text and do not change which parts are visible.
        /// </summary>
        void RefreshUIByMapTileDragonHole(DragonHoleTeamInfo _data)
        {
            m_Icon.LoadImage(_data.baseConfig.TeamIconPath);
            m_TargetLv.gameObject.SetActive( false);
            m_TargetName.gameObject.SetActive(false);
            m_PositionTran.gameObject.SetActive(false);
            m_DragonHoleInfo.gameObject.SetActive(true);
            m_DragonHoleFloor.text = Lang.get("MagicDragonHole_Floor", _data.floor);
        }

        void RefreshUIByMapTileMonsterData(MapTileMonsterData data)
        {
            m_Icon.LoadImage(data.UIIconPath);
            m_TargetName.text = data.Name;
            m_TargetLv.text = Lang.get("MagicDragon_Tab_10", data.Lv);
            m_TargetPosition.text = Lang.get("Team_06", data.u, data.v);
            // For monsters, the power slot shows the config's RecommendSoliderNum rather than a
            // computed power.
            m_TargetPower.text = data.Config.RecommendSoliderNum.ToString();
        }

        void RefreshUIByMapTileTownData(MapTileTownData data)
        {
            // The town layout expects the team to be a SiegeTeamInfo, because IsWaiCheng is read
            // from that cast to choose between Team_45 and Team_46.
            SiegeTeamInfo info = m_Data as SiegeTeamInfo;
            m_Icon.LoadImage(data.UIIconPath);
            m_TargetName.text = data.Name;
            m_TargetLv.text = Lang.get("MagicDragon_Tab_10", data.Lv);
            m_TargetPosition.text = Lang.get("Team_06", data.u, data.v);
            m_TargetPower.text = info.IsWaiCheng ? Lang.get("Team_45") : Lang.get("Team_46");
        }
        
        void OnClickLocateBtn()
        {
            // The map jumps to the target's u and v tile coordinates. This needs a non-null
            // Target, so it works for monster and town targets.
            MapViewController.JumpMapPoint(Data.Target.u, Data.Target.v, MapJumpType.JustShowSelect);
        }
    }
}
