/*
 * A row in a team battle mail report that shows the left (attacker or rally) side against the
 * right (defender) side for one battle round, with a panel below it that expands to list hero
 * cards for each side. OnAwake binds every widget by its path in the hierarchy. Init then stores
 * the mail and group data and calls RefreshUI, which fills both header panels, blanks the ballista
 * and archer counters and calls SetHeroInfo. Setting Round re-runs the whole refresh, while
 * setting IsExtend only runs SetHeroInfo. Because both read m_MailData and m_Info, Init must come
 * before either setter is used.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorCore;
using BattleSystem;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class TeamReportItem : HonorFore.App.MonoSwitch
    {
        GameObject m_UpContent;
        GameObject m_DwonContent;

        /// <summary>
        /// 左边信息
        /// </summary>
        AorText m_LeftName;
        /// <summary>
        /// Cross-faded through Alpha together with m_LLoseBg: bg1 is fully visible when Info.IsWin,
        /// and its parent bg is fully visible otherwise.
        /// </summary>
        AorRawImage m_LWinBg;
        AorRawImage m_LLoseBg;
        /// <summary>
        /// Shown when Info.IsWin; the right side's tag uses the negation, so IsWin is read from the
        /// left side's point of view.
        /// </summary>
        GameObject m_LWinTag;//胜负
        AorText m_LeftPower;
        Slider m_LeftSlider;
        AorText m_LeftNum;
        AorRawImage m_LeftDragonIcon;
        AorText m_LeftTitle;

        /// <summary>
        /// 右边信息
        /// </summary>
        AorText m_RightName;
        AorRawImage m_RWinBg;
        AorRawImage m_RLoseBg;
        GameObject m_RWinTag;
        AorText m_RightPower;
        Slider m_RightSlider;
        AorText m_RightNum;
        AorRawImage m_RightDragonIcon;

        /// <summary>
        /// Flipped vertically through its Y scale to show whether the row is expanded.
        /// </summary>
        Transform m_Arrow;
        Transform m_DwonLeftContent;
        Transform m_DwonRightContent;

        AorButton m_Btn;

        AorText m_LeftInjuredNum;//左边轻伤
        AorText m_LeftDeathNum;//左边死亡
        AorText m_LeftJumaNum;//左边弩车
        AorText m_LeftSheshouNum;//左边射手
        AorText m_RightInjuredNum;//右边轻伤
        AorText m_RightDeathNum;//右边死亡
        AorText m_RightJumaNum;//右边弩车
        AorText m_RightSheshouNum;//右边射手
        AorText m_RightTitle;//右边标题
        GameObject m_CountPanel;//伤亡人数收集

        AorButton m_PlayerBackBtn;//玩家回放

        GameObject m_SwitchLine;//切换线
        GameObject m_SwitchTagPanel;//切换
        AorButton m_OneBtn;
        GameObject m_OneSelect;
        GameObject m_OneUnSelect;
        AorButton m_TwoBtn;
        GameObject m_TwoSelect;
        GameObject m_TwoUnSelect;

        MailData m_MailData;
        TeamGroupInfo m_Info;
        /// <summary>
        /// True while the hero panel is expanded; changed only through the IsExtend setter.
        /// </summary>
        bool m_IsExtend;
        /// <summary>
        /// Set to true inside the prefab callback once hero cards have been built, so that
        /// collapsing and re-expanding the same round does not rebuild them.
        /// </summary>
        bool m_IsInitExtend;
        /// <summary>
        /// Index of the round being shown; the switch tabs only produce 0 or 1, and it defaults to
        /// 0 before any tab is clicked.
        /// </summary>
        int m_Round;

        /// <summary>
        /// Has no equality check, so every assignment repaints both panels; the tab handlers check
        /// for a change first.
        /// </summary>
        public int Round
        {
            set
            {
                m_Round = value;
                RefreshUI();
            }
        }

        /// <summary>
        /// Only the hero section, arrow, count panel and tabs depend on this flag, so the header
        /// panels are not repainted.
        /// </summary>
        public bool IsExtend
        {
            set
            {
                m_IsExtend = value;

                SetHeroInfo();
            }
        }

        public TeamGroupInfo Info
        {
            get { return m_Info; }
        }

        /// <summary>
        /// Every lookup depends on the exact prefab hierarchy. Transform.Find returns null for a
        /// path that does not exist, so renaming a node makes the GetComponent or gameObject access
        /// that follows throw.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            m_UpContent = transform.Find("Panel/upcontent").gameObject;
            m_DwonContent = transform.Find("Panel/dwonContent").gameObject;

            m_LWinBg = transform.Find("Panel/upcontent/leftpanel/bg/bg1").GetComponent<AorRawImage>();
            m_LLoseBg = transform.Find("Panel/upcontent/leftpanel/bg").GetComponent<AorRawImage>();
            m_LeftName = transform.Find("Panel/upcontent/leftpanel/namePanel/name").GetComponent<AorText>();
            m_LWinTag = transform.Find("Panel/upcontent/leftpanel/winTag").gameObject;
            m_LeftPower = transform.Find("Panel/upcontent/leftpanel/power").GetComponent<AorText>();
            m_LeftSlider = transform.Find("Panel/upcontent/leftpanel/bingli/Bar/slider").GetComponent<Slider>();
            m_LeftNum = transform.Find("Panel/upcontent/leftpanel/bingli/Bar/num").GetComponent<AorText>();
            m_LeftDragonIcon = transform.Find("Panel/upcontent/leftpanel/dragonIcon").GetComponent<AorRawImage>();

            m_RWinBg = transform.Find("Panel/upcontent/rightpanel/bg/bg1").GetComponent<AorRawImage>();
            m_RLoseBg = transform.Find("Panel/upcontent/rightpanel/bg").GetComponent<AorRawImage>();
            m_RightName = transform.Find("Panel/upcontent/rightpanel/namePanel/name").GetComponent<AorText>();
            m_RWinTag = transform.Find("Panel/upcontent/rightpanel/winTag").gameObject;
            m_RightPower = transform.Find("Panel/upcontent/rightpanel/power").GetComponent<AorText>();
            m_RightSlider = transform.Find("Panel/upcontent/rightpanel/bingli/Bar/slider").GetComponent<Slider>();
            m_RightNum = transform.Find("Panel/upcontent/rightpanel/bingli/Bar/num").GetComponent<AorText>();
            m_RightDragonIcon = transform.Find("Panel/upcontent/rightpanel/dragonIcon").GetComponent<AorRawImage>();
            
            m_PlayerBackBtn = transform.Find("Panel/upcontent/PlayerbackBtn").GetComponent<AorButton>();
            m_PlayerBackBtn.onClick.AddListener(PlayerbackEvent);

            m_LeftInjuredNum = transform.Find("Panel/CountPanel/leftPanel/SoldierPanel/injuredNum").GetComponent<AorText>();
            m_LeftDeathNum = transform.Find("Panel/CountPanel/leftPanel/SoldierPanel/deathNum").GetComponent<AorText>();
            m_LeftJumaNum = transform.Find("Panel/CountPanel/leftPanel/cityPanel/JumaNum").GetComponent<AorText>();
            m_LeftSheshouNum = transform.Find("Panel/CountPanel/leftPanel/cityPanel/SheshouNum").GetComponent<AorText>();

            m_LeftTitle = transform.Find("Panel/upcontent/leftpanel/bingli/title").GetComponent<AorText>();
            m_RightTitle = transform.Find("Panel/upcontent/rightpanel/bingli/title").GetComponent<AorText>();

            m_RightInjuredNum = transform.Find("Panel/CountPanel/RightPanel/SoldierPanel/injuredNum").GetComponent<AorText>();
            m_RightDeathNum = transform.Find("Panel/CountPanel/RightPanel/SoldierPanel/deathNum").GetComponent<AorText>();
            m_RightJumaNum = transform.Find("Panel/CountPanel/RightPanel/cityPanel/JumaNum").GetComponent<AorText>();
            m_RightSheshouNum = transform.Find("Panel/CountPanel/RightPanel/cityPanel/SheshouNum").GetComponent<AorText>();

            m_CountPanel = transform.Find("Panel/CountPanel").gameObject;

            m_DwonLeftContent = transform.Find("Panel/dwonContent/leftContent");
            m_DwonRightContent = transform.Find("Panel/dwonContent/rightContent");

            m_Btn = transform.Find("Panel/bg/btn").GetComponent<AorButton>();
            m_Arrow = transform.Find("Panel/bg/btn/icon");
            m_Btn.onClick.AddListener(BtnClickEvent);

            // This node sits directly under the root, not under Panel like the other widgets.
            m_SwitchLine = transform.Find("switchline").gameObject;
            m_SwitchTagPanel = transform.Find("Panel/switchTag").gameObject;
            m_OneBtn = transform.Find("Panel/switchTag/oneButton/Panel").GetComponent<AorButton>();
            m_OneBtn.onClick.AddListener(OneBtnEvent);
            m_OneSelect = transform.Find("Panel/switchTag/oneButton/Panel/Select").gameObject;
            m_OneUnSelect = transform.Find("Panel/switchTag/oneButton/Panel/UnSelect").gameObject;
            m_TwoBtn = transform.Find("Panel/switchTag/TwoButton/Panel").GetComponent<AorButton>();
            m_TwoBtn.onClick.AddListener(TwoBtnEvent);
            m_TwoSelect = transform.Find("Panel/switchTag/TwoButton/Panel/Select").gameObject;
            m_TwoUnSelect = transform.Find("Panel/switchTag/TwoButton/Panel/UnSelect").gameObject;
        }


        /// <summary>
        /// The first paint uses whatever m_Round already holds, which is 0 on a fresh item.
        /// </summary>
        public void Init(MailData data,TeamGroupInfo info)
        {
            m_MailData = data;
            m_Info = info;

            RefreshUI();
        }

        void RefreshUI()
        {
            SetLeftInfoPanel();
            SetRightInfoPanel();
            SetJumaSheShouNum();
            SetHeroInfo();

            SetSwitchBtn();
        }

        /// <summary>
        /// True for three battle types only.
        /// </summary>
        public bool IsJiJie 
        {
            get {
                return m_MailData.m_BattleReportData.BattleType == GameBattleType.AttackDarkSoulArmy
                    || m_MailData.m_BattleReportData.BattleType == GameBattleType.TeamCrystalReport
                    || m_MailData.m_BattleReportData.BattleType == GameBattleType.MagicDragonHoleArmy
                    ;
            }
        }

        /// <summary>
        /// The name has three sources. In a rally report it comes from the group's right info,
        /// falling back to the monster name when that name is empty. In a wall battle it is the
        /// defender's name, with a suffix for non-player defenders. Otherwise it is the garrison's
        /// name. The guild name follows in brackets.
        /// </summary>
        void SetRightInfoPanel()
        {
            var trInfo = Info.RightInfo.GetRoundInfoByRound(m_Round);
            var cityWar = trInfo.IsWallBattle;
            if (m_MailData.m_BattleReportData.IsJiJie)
            {
                string name = string.IsNullOrEmpty(Info.RightInfo.Name) ? m_MailData.m_BattleReportData.GetMonsterName() : Info.RightInfo.Name;
                string uname = Info.RightInfo.GuildName;
                // An empty guild name is passed as it is, so no empty brackets appear; the right
                // side puts the name first, and the left side puts the guild first.
                m_RightName.text = Lang.get("Common_Two", name,
                    string.IsNullOrEmpty(uname) ? uname : Lang.get("Common_Bracket", uname));
            }
            else {
                var sNpc = "";
                if (!m_MailData.m_BattleReportData.DefenserInfo.IsPlayer)
                {
                    // This suffix is added only for non-player defenders, and WallType 1 selects a
                    // different text key from all other values.
                    sNpc = Lang.get(m_MailData.m_BattleReportData.WallType == 1 ? "Team_47" : "Team_48");
                }
                string name = cityWar ? m_MailData.m_BattleReportData.DefenserInfo.GetName + sNpc : m_MailData.m_BattleReportData.GarrisonInfo.GetName;
                string uname = cityWar ? m_MailData.m_BattleReportData.DefenserInfo.UnionName : m_MailData.m_BattleReportData.GarrisonInfo.UnionName;
                m_RightName.text = Lang.get("Common_Two", name,
                    string.IsNullOrEmpty(uname) ? uname : Lang.get("Common_Bracket", uname));
            }

            // Power is blank and hidden in wall battles, where the bar shows the city instead.
            m_RightPower.text = cityWar ? "" : trInfo.Power.ToString();
            m_RightPower.gameObject.SetActive(!cityWar);
            // The default title is used for troop battles. Wall battles pick one of two other
            // keys, depending on whether the report carries city HP.
            var title = "BuildingUpgradeBar_DrillGround";
            if (cityWar && m_MailData.m_BattleReportData.CityHp != null)
            {
                title = "Team_75";
            }
            else if (cityWar)
            {
                title = "MapBuilding_InfoPanel_Tip14";
            }
            m_RightTitle.text = Lang.get(title);

            // A wall battle with CityHp reads element 0 as the maximum and element 1 as the
            // current value, so that array needs at least two entries. Otherwise troops are
            // counted: TotalNum 1000, DeadNum 150 and InjuredNum 250 give now 600, a bar at 600 of
            // 1000, and both numbers passed through NumToFormatString.
            var total = cityWar && m_MailData.m_BattleReportData.CityHp != null ? m_MailData.m_BattleReportData.CityHp[0] : trInfo.TotalNum;
            var now = cityWar && m_MailData.m_BattleReportData.CityHp != null ? m_MailData.m_BattleReportData.CityHp[1] : trInfo.TotalNum - trInfo.DeadNum - trInfo.InjuredNum;
            m_RightSlider.minValue = 0;
            m_RightSlider.maxValue = total;
            m_RightSlider.value = now;
            m_RightNum.text = Lang.get("Common_Num_1", GameUtils.NumToFormatString(now), GameUtils.NumToFormatString(total));
            m_RightDragonIcon.gameObject.SetActive(true);
            // A DragonSid of 0 means no dragon: wall battles show the city-fight icon in its
            // place, and other battles hide the icon. The icon is re-activated first, so a hide
            // from an earlier round does not stick.
            if (trInfo.DragonSid == 0) 
            {
                if (trInfo.IsWallBattle)
                {
                    m_RightDragonIcon.LoadImage("Texture/Mail/icon_fight city");
                }
                else
                {
                    m_RightDragonIcon.gameObject.SetActive(false);
                }
            }
            else {
                m_RightDragonIcon.LoadImage(MagicDragonModel.Instance.GetDragonConfigBySid(trInfo.DragonSid).icon);
            }
            // The alphas are the inverse of the left side's, so exactly one side shows the winning
            // background.
            m_RWinBg.Alpha = Info.IsWin ? 0 : 1;
            m_RLoseBg.Alpha = Info.IsWin ? 1 : 0;
            m_RWinTag.SetActive(!Info.IsWin);

            // Casualty counts are blanked in wall battles rather than hidden.
            m_RightDeathNum.text = trInfo.IsWallBattle ? "" : Lang.get("team_mail_03", trInfo.DeadNum);
            m_RightInjuredNum.text = trInfo.IsWallBattle ? "" : Lang.get("team_mail_02", trInfo.InjuredNum);

        }

        /// <summary>
        /// Unlike the right side, this side always shows troop counts and never city HP, and its
        /// title is fixed.
        /// </summary>
        void SetLeftInfoPanel()
        {
            var trInfo = Info.LeftInfo.GetRoundInfoByRound(m_Round);
            string name = m_MailData.m_BattleReportData.IsJiJie ? Info.LeftInfo.Name : m_MailData.m_BattleReportData.AttackerInfo.GetName;
            string uname = m_MailData.m_BattleReportData.IsJiJie ? Info.LeftInfo.GuildName : m_MailData.m_BattleReportData.AttackerInfo.UnionName;
            m_LeftName.text = Lang.get("Common_Two", string.IsNullOrEmpty(uname) ? uname : Lang.get("Common_Bracket", uname), name);
            m_LeftTitle.text = Lang.get("BuildingUpgradeBar_DrillGround");
            m_LeftPower.text = trInfo.IsWallBattle ? "" : trInfo.Power.ToString();
            m_LeftPower.gameObject.SetActive(!trInfo.IsWallBattle);
            m_LeftSlider.minValue = 0;
            m_LeftSlider.maxValue = trInfo.TotalNum;
            var now = trInfo.TotalNum - trInfo.DeadNum - trInfo.InjuredNum;
            m_LeftSlider.value = now;
            m_LeftNum.text = Lang.get("Common_Num_1", GameUtils.NumToFormatString(now), GameUtils.NumToFormatString(trInfo.TotalNum));
            m_LeftDragonIcon.gameObject.SetActive(true);
            if (trInfo.DragonSid == 0)
            {
                if (trInfo.IsWallBattle)
                {
                    m_LeftDragonIcon.LoadImage("Texture/Mail/icon_fight city");
                }
                else
                {
                    m_LeftDragonIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                m_LeftDragonIcon.LoadImage(MagicDragonModel.Instance.GetDragonConfigBySid(trInfo.DragonSid).icon);
            }
            m_LWinBg.Alpha = Info.IsWin ? 1 : 0;
            m_LLoseBg.Alpha = Info.IsWin ? 0 : 1;
            m_LWinTag.SetActive(Info.IsWin);

            m_LeftDeathNum.text = trInfo.IsWallBattle ? "" : Lang.get("team_mail_03", trInfo.DeadNum);
            m_LeftInjuredNum.text = trInfo.IsWallBattle ? "" : Lang.get("team_mail_02", trInfo.InjuredNum);

        }


        /// <summary>
        /// Tabs appear only while expanded and only when both sides report two rounds; the Select
        /// and UnSelect pair of each tab is toggled so that exactly one state shows for rounds 0
        /// and 1.
        /// </summary>
        void SetSwitchBtn()
        {
            if (m_IsExtend && m_Info.LeftInfo.IsTwoRound && m_Info.RightInfo.IsTwoRound)
            {
                m_SwitchLine.SetActive(true);
                m_SwitchTagPanel.SetActive(true);
                m_OneSelect.SetActive(m_Round == 0);
                m_OneUnSelect.SetActive(m_Round != 0);
                m_TwoSelect.SetActive(m_Round == 1);
                m_TwoUnSelect.SetActive(m_Round != 1);
            }
            else
            {
                m_SwitchLine.SetActive(false);
                m_SwitchTagPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Clears all four ballista and archer labels, so those counters always appear empty.
        /// </summary>
        void SetJumaSheShouNum()//暂时屏蔽
        {
            m_LeftJumaNum.text = "";
            m_LeftSheshouNum.text = "";
            m_RightJumaNum.text = "";
            m_RightSheshouNum.text = "";
        }

        /// <summary>
        /// Round that the hero section last handled. It starts at 0 to match the initial m_Round,
        /// so a collapsed first paint does not rebuild anything.
        /// </summary>
        int m_ExtendRound;

        void SetHeroInfo()
        {
            // Rebuilds on the first expansion, or whenever the round differs from the last one
            // handled. Trace: Init at round 0, collapsed, skips. Expanding builds. Collapsing and
            // expanding again skips because m_IsInitExtend is true. Choosing round 1 rebuilds
            // because 0 differs from 1.
            if ((m_IsExtend && !m_IsInitExtend) || m_ExtendRound != m_Round)
            {
                UIUtils.ClearChildren(m_DwonLeftContent);
                UIUtils.ClearChildren(m_DwonRightContent);

                // The prefab arrives through a callback. Unity's overloaded equality makes this ==
                // null true once the component is destroyed, and in that case the received object
                // is destroyed instead of being used.
                TeamReportWinOrFailContent.View.GetHeroItemPrefabe((obj) =>
                {
                    if (this == null || obj == null)
                    {
                        if( obj != null)
                        {
                            GameObject.Destroy(obj);
                        }
                       
                        return;
                    }
                    // m_Round is read when the callback runs, not when the prefab was requested.
                    var temp = Info.LeftInfo.GetRoundInfoByRound(m_Round);
                    for (var i = 0; i < temp.HeroList.Count; ++i)
                    {
                        // Heroes whose first Forces entry is 0 get no card, and each hero needs a
                        // non-empty Forces list.
                        if (temp.HeroList[i].Forces[0] != 0)
                        {
                            // Each card is a copy of the received object, re-parented with
                            // worldPositionStays false so that it keeps its local layout inside
                            // the content node.
                            var itemObj = UIUtils.AddChild(obj, null, true);
                            itemObj.SetActive(true);
                            itemObj.transform.SetParent(m_DwonLeftContent, false);
                            itemObj.GetComponent<TeamReportHeroItem>().Info = temp.HeroList[i];
                        }
                    }
                    temp = Info.RightInfo.GetRoundInfoByRound(m_Round);
                    for (var i = 0; i < temp.HeroList.Count; ++i)
                    {
                        if (temp.HeroList[i].Forces[0] != 0)
                        {
                            var itemObj = UIUtils.AddChild(obj, null, true);
                            itemObj.SetActive(true);
                            itemObj.transform.SetParent(m_DwonRightContent, false);
                            itemObj.GetComponent<TeamReportHeroItem>().Info = temp.HeroList[i];
                        }
                    }

                    m_IsInitExtend = true;
                });
            }

            // Expanding or collapsing changes whether the tabs may show, so they are re-evaluated
            // here too.
            SetSwitchBtn();

            m_DwonContent.SetActive(m_IsExtend);
            // A Y scale of 1 shows the arrow upright when expanded, and -1 mirrors it when
            // collapsed.
            m_Arrow.localScale = new Vector3(1, m_IsExtend ? 1 : -1, 1);

            m_CountPanel.SetActive(m_IsExtend);
            // Layout is forced to update first, so that the report window scrolls to this item's
            // position after the size change and not before it.
            if (m_IsExtend || m_ExtendRound != m_Round)
            {
                if(ReadMailForTeamReportWindow.View != null)
                {
                    Canvas.ForceUpdateCanvases();
                    ReadMailForTeamReportWindow.View.ContentJump(transform.position);
                }
            }
            // Recorded after the checks above, so that the next call compares against the round
            // just shown.
            m_ExtendRound = m_Round;
        }

        /// <summary>
        /// Skips the refresh when round 0 is already showing.
        /// </summary>
        private void OneBtnEvent()
        {
            if (m_Round != 0)
            {
                Round = 0;
            }
        }

        /// <summary>
        /// Skips the refresh when round 1 is already showing.
        /// </summary>
        private void TwoBtnEvent()
        {
            if (m_Round != 1)
            {
                Round = 1;
            }
        }

        /// <summary>
        /// Plays sound ID 103, then flips the expanded state through the setter, so that
        /// SetHeroInfo runs.
        /// </summary>
        private void BtnClickEvent()
        {
            GameAudioManager.Inst.PlayAudioByID(103);
            IsExtend = !m_IsExtend;
        }

        /// <summary>
        /// Passes null to Playback on the group info.
        /// </summary>
        private void PlayerbackEvent()
        {
            m_Info.Playback(null);
        }
    }
}
