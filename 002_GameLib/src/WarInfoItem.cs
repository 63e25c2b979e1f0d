/*
 * Fills one row of the war info window for a formation: team number, state tag, target name and
 * position, countdown, and the collect, patrol and union panels. Setting Data runs RefreshUI,
 * which resets every panel, looks up the formation's message queue entry, starts a per-tick
 * OnTimer, then switches on the formation state to fill the panels that state needs. States whose
 * queue or team data cannot be found fall back to the idle tip. Selection is shared across all
 * rows through the static ChooseId and m_ChooseItem, which a click updates and the static
 * OnDestory clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using DragonHoleTeamInfo = GameLib.DragonHoleTeamInfo;
using TeamMangement = GameLib.TeamMangement;
using HonorFore.App;
using HonorCore.Time;
using HonorCore.Config;
using HonorFore.Asset;

namespace GameLib
{
    public class WarInfoItem : MonoSwitch
    {
        private AorRawImage m_Bg;
        private GameObject m_Tag;
        private AorImage m_TagIcon;
        private AorText m_TeamNum;
        private AorText m_IdelTips;

        private GameObject m_InfoPanel;
        //目的地
        private GameObject m_TargetPanel;
        private AorText m_TargetInfo;
        private AorText m_TargetLv;
        private AorText m_TargetPos;
        private AorButton m_TargetPosBtn;
        private AorButton m_DragonTargetBtn;
        private AorText m_DragonTargetText;
        //采集
        private GameObject m_CaijiPanel;
        //巡逻
        private GameObject m_PatrolPanel;
        private AorText m_CaiJiTitle;
        private AorRawImage m_ItemIcon;
        private AorText m_ItemNum;
        private AorText m_PatrolNum;
        //倒计时
        private GameObject m_TimePanel;
        private Slider m_TimeSlider;
        private AorText m_TimeLabel;
        //国籍
        private GameObject m_GuoJiPanel;
        private AorText m_Guoji;
        //军团
        private GameObject m_JunTuanPanel;
        private AorText m_JunTuanName;

        private FormationData m_Data;
        /// <summary>
        /// Formation id of the selected row, shared by every row; -1 means nothing is selected.
        /// </summary>
        private static long m_ChooseId = -1;
        /// <summary>
        /// Row currently drawn as selected, so a click elsewhere can repaint it as unselected.
        /// </summary>
        private static WarInfoItem m_ChooseItem = null;
        /// <summary>
        /// Queue entry found for this formation on the last refresh; null means no countdown and
        /// the idle fallback in most states.
        /// </summary>
        private MSGQueueItemData m_MSGQueueItemData = null;
        /// <summary>
        /// Army data taken from the queue entry's Arg when it is a MapArmyData. It supplies end
        /// position, end-position info and collect counts.
        /// </summary>
        private MapArmyData m_MapArmyData = null;
        /// <summary>
        /// Row position passed to WarInfoWindow.View.SetChoose on click.
        /// </summary>
        private int m_Index;
        public int Index
        {
            set
            {
                this.m_Index = value;
            }
            get
            {
                return this.m_Index;
            }
        }
        public static long ChooseId
        {
            set
            {
                WarInfoItem.m_ChooseId = value;
            }
            get
            {
                return WarInfoItem.m_ChooseId;
            }
        }
        public FormationData Data
        {
            set
            {
                this.m_Data = value;
                // A null value is stored without a redraw, so the row keeps its old content.
                if (this.m_Data == null)
                {
                    return;
                }
                this.RefreshUI();
            }
            get
            {
                return this.m_Data;
            }
        }
        public override void OnAwake()
        {
            base.OnAwake();
            this.m_Bg = base.transform.Find("bg").GetComponent<AorRawImage>();
            this.m_Tag = base.transform.Find("content/tag").gameObject;
            this.m_TagIcon = base.transform.Find("content/tag/icon").GetComponent<AorImage>();
            this.m_TeamNum = base.transform.Find("content/teams/value").GetComponent<AorText>();
            this.m_IdelTips = base.transform.Find("content/idelTips").GetComponent<AorText>();
            this.m_InfoPanel = base.transform.Find("content/infoPanel").gameObject;
            //目的地
            this.m_TargetPanel = base.transform.Find("content/infoPanel/targetpanel").gameObject;
            this.m_TargetInfo = base.transform.Find("content/infoPanel/targetpanel/nameLv/targetName").GetComponent<AorText>();
            this.m_TargetLv = base.transform.Find("content/infoPanel/targetpanel/nameLv/lv").GetComponent<AorText>();
            this.m_TargetPos = base.transform.Find("content/infoPanel/targetpanel/position/value").GetComponent<AorText>();
            this.m_TargetPosBtn = base.transform.Find("content/infoPanel/targetpanel/position").GetComponent<AorButton>();
            this.m_DragonTargetText = base.transform.Find("content/infoPanel/targetpanel/dragonHole/value").GetComponent<AorText>();
            this.m_DragonTargetBtn = base.transform.Find("content/infoPanel/targetpanel/dragonHole").GetComponent<AorButton>();
            //采集
            this.m_CaijiPanel = base.transform.Find("content/infoPanel/caijipanel").gameObject;
            this.m_CaiJiTitle = base.transform.Find("content/infoPanel/caijipanel/Collected").GetComponent<AorText>();
            this.m_ItemIcon = base.transform.Find("content/infoPanel/caijipanel/icon").GetComponent<AorRawImage>();
            this.m_ItemNum = base.transform.Find("content/infoPanel/caijipanel/icon/value").GetComponent<AorText>();
            //巡逻
            this.m_PatrolPanel = base.transform.Find("content/infoPanel/patrolpanel").gameObject;
            this.m_PatrolNum = base.transform.Find("content/infoPanel/patrolpanel/icon/value").GetComponent<AorText>();
            //倒计时
            this.m_TimePanel = base.transform.Find("content/infoPanel/timePanel").gameObject;
            this.m_TimeSlider = base.transform.Find("content/infoPanel/timePanel/Slider").GetComponent<Slider>();
            this.m_TimeLabel = base.transform.Find("content/infoPanel/timePanel/Slider/TimeValue").GetComponent<AorText>();
            //国籍
            this.m_GuoJiPanel = base.transform.Find("content/infoPanel/guojiPanel").gameObject;
            this.m_Guoji = base.transform.Find("content/infoPanel/guojiPanel/value").GetComponent<AorText>();
            //军团
            this.m_JunTuanPanel = base.transform.Find("content/infoPanel/junTuanPanel").gameObject;
            this.m_JunTuanName = base.transform.Find("content/infoPanel/junTuanPanel/value").GetComponent<AorText>();

            AorButton btn = base.GetComponent<AorButton>();
            btn.onClick.AddListener(new UnityEngine.Events.UnityAction(this.BtnClickEvent));
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unregisters the tick so a destroyed row no longer receives OnTimer calls.
            TimerManager.RemoveTimer(this.OnTimer);
        }
        void RefreshUI()
        {
            // Reset runs first so panels, texts and button listeners from the previous state do
            // not leak into the new one.
            this.Reset();
            this.m_Bg.LoadImage("Texture/MilitaryQuickQueue/" + ((WarInfoItem.m_ChooseId == this.m_Data.id) ? "btn_page_city_02" : "btn_page_city_01"), null);
            // A redraw of the selected id also makes this row the remembered selected item.
            if (WarInfoItem.m_ChooseId == this.m_Data.id)
            {
                WarInfoItem.m_ChooseItem = this;
            }
            this.m_TeamNum.text = this.m_Data.id.ToString();
            m_MSGQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(m_Data.id, MSGQueueType.Formation);
            if (m_MSGQueueItemData != null)
            {
                // Only a MapArmyData argument is kept; any other argument type leaves
                // m_MapArmyData as it was.
                if (m_MSGQueueItemData.Arg is MapArmyData)
                {
                    m_MapArmyData = m_MSGQueueItemData.Arg as MapArmyData;
                }
            }
            //时间
            TimerManager.RemoveTimer(this.OnTimer);
            TimerManager.AddTimer(1, OnTimer);
            // Runs immediately so the countdown shows without waiting for the first tick. It runs
            // before the state switch, so the per-state code below can overwrite what it wrote,
            // such as the patrol number.
            OnTimer();
            // States not handled below show only the background, team number and whatever OnTimer
            // filled.
            switch (this.m_Data.CurrentState)
            {
                case FormationState.Idle:
                    this.SetIdle();
                    break;
                case FormationState.March:
                case FormationState.March_GoBack:
                case FormationState.JiJieXingJunZhong:
                case FormationState.TransPort:
                    // A moving formation with no queue entry is shown as idle and the rest of the
                    // refresh is skipped.
                    if (m_MSGQueueItemData == null)
                    {
                        this.SetIdle();
                        return;
                    }
                    this.SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    this.m_TargetInfo.text = Lang.get("MSGQueue_Destination");
                    this.SetPosition(m_MapArmyData.endPos);
                    break;
                // Garrison needs no queue entry; its target is the player's own city position.
                case FormationState.Garrison:
                    this.SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    this.m_TargetInfo.text = Lang.get("MSGQueue_SelfCity");
                    this.SetPosition(MapModel.Instance.myCityMapPos);
                    this.SetUnion();
                    break;
                case FormationState.HelpDefense:
                    if (m_MSGQueueItemData == null)
                    {
                        this.SetIdle();
                        return;
                    }
                    this.SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    SociatyMemberData helpDefenseData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(m_MapArmyData.endPosInfo.ToString());
                    // If the uid is not a member of the player's sociaty, the target name stays
                    // empty from Reset.
                    if (helpDefenseData != null)
                    {
                        m_TargetInfo.text = helpDefenseData.name;
                    }
                    this.SetPosition(m_MapArmyData.endPos);
                    this.SetUnion();
                    break;
                case FormationState.Mapcity_Defense:
                    if (m_MSGQueueItemData == null)
                    {
                        this.SetIdle();
                        return;
                    }
                    this.SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    MapAreaTownConfig townConfig = MapModel.Instance.GetMapAreaTownForUV((int)this.m_MapArmyData.endPos.x, (int)this.m_MapArmyData.endPos.y, true);
                    // Defaults to the specialTypeName_3 label for any town type other than the
                    // three checked below. The target reads as the type label, a dash, then the
                    // town name.
                    string bigName = Lang.get("specialTypeName_3");
                    if (townConfig.CityType == TownScopeType.SmallTown)
                    {
                        bigName = Lang.get("specialTypeName_0");
                    }
                    else if (townConfig.CityType == TownScopeType.MediumTown)
                    {
                        bigName = Lang.get("specialTypeName_1");
                    }
                    else if (townConfig.CityType == TownScopeType.BigCity)
                    {
                        bigName = Lang.get("specialTypeName_2");
                    }
                    this.m_TargetInfo.text = bigName + "-" + townConfig.name;
                    SociatyMemberData data = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(m_MapArmyData.endPosInfo.ToString());
                    this.SetUnion();
                    this.SetPosition(m_MapArmyData.endPos);
                    break;
                case FormationState.Collect:
                    if (m_MSGQueueItemData == null)
                    {
                        this.SetIdle();
                        return;
                    }
                    this.SetTagIcon();
                    MapResourseConfig mapResourseConfig = TileMapData.GetResConfig((int)m_MapArmyData.endPosInfo);
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    this.m_TargetInfo.text = mapResourseConfig.name;
                    m_TargetLv.text = Lang.get("MagicDragon_Tab_10", mapResourseConfig.Lv);
                    this.SetPosition(this.m_MapArmyData.endPos);
                    this.m_CaijiPanel.SetActive(true);
                    // The icon and collected count use the resource's first output item only.
                    ItemConfig output = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(mapResourseConfig.output[0]);
                    this.m_ItemIcon.LoadImage(output.alphaIcon);
                    this.m_CaiJiTitle.text = Lang.get("MSGQueue_HasCollect");
                    // The count arrives through a callback that writes the formatted number into
                    // the item label.
                    this.m_MapArmyData.CalcNowCollectCount(m_MSGQueueItemData.SpendTime, (int num) =>
                    {
                        this.m_ItemNum.text = GameUtils.NumToFormatString((long)num);
                    });
                    break;
                case FormationState.Patrol:
                    if (m_MSGQueueItemData == null)
                    {
                        SetIdle();
                        return;
                    }
                    SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    this.m_TargetInfo.text = Lang.get("MSGQueue_Destination");
                    this.SetPosition(m_MapArmyData.endPos);
                    this.m_PatrolPanel.SetActive(true);
                    //计算获得的经验
                    MapTileTownData tileTownData = MapTownModel.Instance.GeTileTownData((int)m_MapArmyData.endPosInfo);
                    if (tileTownData != null)
                    {
                        // Patrol experience is the town's hourly value scaled by seconds spent.
                        // For example, 600 per hour after 1800 seconds gives 600 * 1800 / 3600 =
                        // 300, rounded to the nearest whole number. If the town data is missing,
                        // the number is left unchanged.
                        long patrolExp = (long)Mathf.RoundToInt(tileTownData.LvConfig.GetTownLvAttrValue(tileTownData.GetMiniMapData().TownType, TownLvAttrType.PatrolExpPerHour) * this.m_MSGQueueItemData.SpendTime / 3600f);
                        this.m_PatrolNum.text = GameUtils.NumToFormatString(patrolExp);
                    }
                    break;
                case FormationState.MapBuidingDefense:
                    if (m_MSGQueueItemData == null)
                    {
                        SetIdle();
                        return;
                    }
                    SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    MapBuildingConfig bc = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(m_MapArmyData.endPosInfo);
                    this.m_TargetInfo.text = bc.name;
                    this.SetUnion();
                    this.SetPosition(m_MapArmyData.endPos);
                    break;
                // Rally waiting states read the team by formation id instead of the queue entry. A
                // missing team shows the idle tip.
                case FormationState.JiJieDengDai:
                    TeamInfo waitTeamInfo = TeamMangement.Instance.GetTeamByGID(m_Data.id.ToString());
                    if (waitTeamInfo == null)
                    {
                        this.SetIdle();
                        return;
                    }
                    this.SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    this.m_TargetInfo.text = Lang.get("MSGQueue_DengDai");
                    // Dragon hole teams show a floor button in place of map coordinates.
                    if (waitTeamInfo is DragonHoleTeamInfo)
                    {
                        this.SetDragonHolePosition((waitTeamInfo as DragonHoleTeamInfo).floor);
                    }
                    else
                    {
                        this.SetPosition(waitTeamInfo.GetCaptainUV);
                    }
                    break;
                case FormationState.JiJieDaGuai:
                    TeamInfo quickJionTTeamInfo = TeamMangement.Instance.GetTeamByGID(m_Data.id.ToString());
                    if (quickJionTTeamInfo == null)
                    {
                        this.SetIdle();
                        return;
                    }
                    this.SetTagIcon();
                    this.m_InfoPanel.SetActive(true);
                    this.m_TargetPanel.SetActive(true);
                    this.m_TargetInfo.text = Lang.get("MSGQueue_JiJieXingJun");
                    // The rally target's u and v become the shown position.
                    SetPosition(new Vector2(quickJionTTeamInfo.Target.u, quickJionTTeamInfo.Target.v));
                    break;
            }
        }
        /**倒计时刷新*/
        void OnTimer()
        {
            if (m_MSGQueueItemData != null)
            {
                m_TimePanel.SetActive(true);
                // NeedTime of -1 marks an entry without a countdown, so the time panel is hidden.
                if (m_MSGQueueItemData.NeedTime != -1)
                {
                    int currentTime = m_MSGQueueItemData.LeftTime;
                    // LeftTime is clamped to the range 0 to NeedTime, and the shown value is one
                    // second less. For example, with NeedTime 61 and LeftTime 31 the label shows
                    // 30 seconds and the slider is 1 - 30/60 = 0.5.
                    currentTime = Mathf.Clamp(currentTime, 0, m_MSGQueueItemData.NeedTime);
                    m_TimeLabel.text = TimeUtils.ConvertSecondSTo_h_m_s(Mathf.Max(currentTime - 1, 0));
                    m_TimeSlider.value = 1 - ((float)(currentTime - 1)) / ((float)(m_MSGQueueItemData.NeedTime - 1));
                }
                else
                {
                    m_TimePanel.SetActive(false);
                }
                //采集刷新
                if (m_MapArmyData != null)
                {
                    switch (m_Data.CurrentState)
                    {
                        case FormationState.Collect:
                            MapResourseConfig collectCfg = TileMapData.GetResConfig((int)m_MapArmyData.endPosInfo);
                            ItemConfig output = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(collectCfg.output[0]);
                            m_CaijiPanel.SetActive(true);
                            m_ItemIcon.LoadImage(output.alphaIcon);
                            m_CaiJiTitle.text = Lang.get("MSGQueue_HasCollect");
                            m_MapArmyData.CalcNowCollectCount(m_MSGQueueItemData.SpendTime, (int num) =>
                            {
                                this.m_ItemNum.text = GameUtils.NumToFormatString((long)num);
                            });
                            break;
                        case FormationState.Patrol:
                            m_PatrolPanel.SetActive(true);
                            // During the tick, patrol experience comes from the player's
                            // sociaty-occupied city whose SID matches the town config. Without a
                            // sociaty or a match, the number is blanked.
                            if (SociatySystemModel.Inst.HasSociaty())
                            {
                                MapAreaTownConfig townConfig = ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_MapArmyData.endPosInfo);
                                int cindex = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.FindIndex(p => p.SID == townConfig.id);
                                if (cindex != -1)
                                {
                                    SociatyCityData sociatyCityData = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList[cindex];
                                    long patrolExp = (long)Mathf.RoundToInt(sociatyCityData.LvConfig.GetTownLvAttrValue(sociatyCityData.GetMiniData().TownType, TownLvAttrType.PatrolExpPerHour) * this.m_MSGQueueItemData.SpendTime / 3600f);
                                    this.m_PatrolNum.text = GameUtils.NumToFormatString(patrolExp);
                                }
                                else
                                {
                                    m_PatrolNum.text = "";
                                }
                            }
                            else
                            {
                                m_PatrolNum.text = "";
                            }
                            break;
                    }
                }
            }
            else
            {
                // No queue entry means no countdown for this row.
                m_TimePanel.SetActive(false);
            }
        }
        void SetPosition(Vector2 pos)
        {
            m_TargetPosBtn.gameObject.SetActive(true);
            m_DragonTargetBtn.gameObject.SetActive(false);
            // The shown text is the x and y joined by a comma; Vector2(120, 45) gives "120,45".
            this.m_TargetPos.text = this.GetXYShowString(pos);
            // The click passes the shown coordinate text on to OnJumpClick. Reset clears listeners
            // on each refresh, so only the latest one stays attached.
            m_TargetPosBtn.onClick.AddListener(() =>
            {
                this.OnJumpClick(this.m_TargetPos.text);
            });
        }
        void SetDragonHolePosition(int _floor)
        {
            this.m_TargetPosBtn.gameObject.SetActive(false);
            this.m_DragonTargetBtn.gameObject.SetActive(true);
            this.m_DragonTargetText.text = Lang.get("MagicDragonHole_Formation_Desc", _floor);
            // The click requests every dragon hole team from TeamNet, converts the reply into a
            // list and hands it to the guide for the magic dragon nest building.
            m_DragonTargetBtn.onClick.AddListener(() =>
            {
                GameNetBase.getNet<TeamNet>().GetMagicDragonHoleAllTeamInfo(erlarr =>
                  {
                      List<DragonHoleTeamInfo> teamList = DragonHoleTeamInfo.GetTeamInfoListByErlArray(erlarr,TeamTypeEnum.dragonHole);
                      FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.MagicDragonNest, ELoadType.Default, teamList);
                  });
            });
        }
        void SetUnion()
        {
            m_JunTuanPanel.SetActive(true);
            string name = SociatySystemModel.Inst.MySociatyData.NameSX;
            // A null or empty short name shows the not-in-sociaty text instead.
            m_JunTuanName.text = string.IsNullOrEmpty(name) ? Lang.get("MSGQueue_NotInSociaty") : name;
        }
        void SetTagIcon()
        {
            this.m_Tag.SetActive(true);
            // The tag icon depends on both the formation state and its army data.
            m_TagIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(m_Data.CurrentState, GameUtils.GetArmyData(m_Data)));
        }
        void SetIdle()
        {
            this.m_IdelTips.gameObject.SetActive(true);
        }
        void OnJumpClick(string link)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
        }
        private string GetXYShowString(Vector2 _ShowVector2)
        {
            return _ShowVector2.x.ToString() + "," + _ShowVector2.y.ToString();
        }
        void Reset()
        {
            this.m_Tag.SetActive(false);
            this.m_IdelTips.gameObject.SetActive(false);
            this.m_InfoPanel.SetActive(false);
            this.m_TargetPanel.SetActive(false);
            this.m_CaijiPanel.SetActive(false);
            this.m_PatrolPanel.SetActive(false);
            this.m_TimePanel.SetActive(false);
            this.m_GuoJiPanel.SetActive(false);
            this.m_JunTuanPanel.SetActive(false);
            this.m_TargetPosBtn.onClick.RemoveAllListeners();
            this.m_DragonTargetBtn.onClick.RemoveAllListeners();
            this.m_TargetInfo.text = "";
            this.m_TargetLv.text = "";
            this.m_TargetPos.text = "";
        }
        void SetBg()
        {
            // Same image choice as in RefreshUI; called on click for both the new and the previous
            // selected row.
            this.m_Bg.LoadImage("Texture/MilitaryQuickQueue/" + ((WarInfoItem.m_ChooseId == this.m_Data.id) ? "btn_page_city_02" : "btn_page_city_01"), null);
        }
        void BtnClickEvent()
        {
            GameAudioManager.Inst.PlayAudioByID(103);
            // Clicking the row that is already selected only plays the sound.
            if (WarInfoItem.ChooseId != this.m_Data.id)
            {
                // ChooseId changes before the two SetBg calls, so this row draws as selected and
                // the previous row draws as unselected.
                WarInfoItem.ChooseId = this.m_Data.id;
                this.SetBg();
                if (WarInfoItem.m_ChooseItem != null)
                {
                    WarInfoItem.m_ChooseItem.SetBg();
                }
                WarInfoItem.m_ChooseItem = this;
                WarInfoWindow.View.SetChoose(this.m_Index);
            }
        }
        /// <summary>
        /// Resets the shared selection so no row is chosen and no reference to an old row is kept.
        /// </summary>
        public static void OnDestory()
        {
            WarInfoItem.m_ChooseId = -1;
            WarInfoItem.m_ChooseItem = null;
        }

    }
}
