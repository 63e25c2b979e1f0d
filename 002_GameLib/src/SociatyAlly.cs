/*
 * Runs the sociaty alliance window, which has three panels driven by a tab bar: panel 0 shows the
 * current ally, panel 1 lists incoming invitations, and panel 2 searches for sociaties. OnAwake
 * must run before OnStart because every later method reads the transforms and components it caches
 * by hierarchy path. OnStart wires the buttons, subscribes to the global invite, agree and relieve
 * events and to the reconnect event, then calls ShowPanel to build the tabs and open panel 0.
 * OpenPanel hides all three panels, shows the chosen one and fills it from
 * SociatyAllyModel.Instance. Network replies and broadcast events rebuild the lists and red
 * points, and OnDestroy removes the subscriptions and the countdown timer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using DG.Tweening;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 仙盟联盟
    /// </summary>
    public class SociatyAlly : AorWindowBase
    {
        /// <summary>
        /// Root objects of the three panels, indexed 0, 1 and 2 to match OpenPanel and the tab
        /// indices.
        /// </summary>
        private GameObject m_Panel0Obj;
        private GameObject m_Panel1Obj;
        private GameObject m_Panel2Obj;
        private GameObject m_InfoRootObj;
        private GameObject m_BtnRootObj;
        private GameObject m_AllyIconObj;
        private PageTagManager m_PageTag;
        /// <summary>
        /// InitRed adds one entry for every tab object each time it runs.
        /// </summary>
        private List<RedPointPref> m_RedPrefList = new List<RedPointPref>();
        /// <summary>
        /// Red points on panel 0's two shortcut buttons; InitRed binds them alongside the matching
        /// tab red points for tabs 1 and 2.
        /// </summary>
        private RedPointPref m_RedBtnRootSeedAlly;
        private RedPointPref m_RedBtnRootAgreeInvite;

        private AorButton m_CloseBtn;
        private AorButton m_BtnRootSeedAllyBtn;
        private AorButton m_BtnRootAgreeInviteBtn;
        private AorButton m_InfoRelieveBtn;
        private AorButton m_SearchBtn;
        private AorImage mStage;

        private AorText m_SociatyNameTxt;
        private AorText m_SociatyLevelTxt;
        private AorText m_SociatyRankTxt;
        private AorText m_PresidentNameTxt;
        private AorText m_SocaityCityCountTxt;
        private AorText m_SociatyMemberCountTxt;
        private AorText m_PowerValueTxt;
        private AorText m_AllyTimeTxt;
        private AorText m_AllyTipTxt;

        private InputField m_SearchInput;
        private MyScrollList m_InviteScrollList;
        private MyScrollList m_SearchScrollList;

        /// <summary>
        /// Prefab paths handed to each MyScrollList as the row template for the invite and search
        /// lists.
        /// </summary>
        private string InviteItemPath = "TSUprefabs/SociatySystemView/Item/SociatyAllyInviteItem";
        private string SearchItemPath = "TSUprefabs/SociatySystemView/Item/SociatyAllySearchItem";
        private List<string> PageStrlist = new List<string>()
        {
            Lang.get("SociatyAlly_Ally"),
            Lang.get("SociatyAlly_AgreeInvite"),
            Lang.get("SociatyAlly_SeedInvite")
        };
        /// <summary>
        /// Prefix that InitPanel0 and TimeCountDown put in front of the formatted remaining time.
        /// </summary>
        private string TimeTip = Lang.get("SociatyAlly_TimeCountDown");

        //管理、发送、接受
        private AorText mSociatyAlly_Administration;

        //info
        private AorButton mAllyinfoBtn;
        /// <summary>
        /// Help popup created on the first click of mAllyinfoBtn and reused afterwards; it stays
        /// null until that creation callback runs.
        /// </summary>
        private SociatyAllyHelpInfo info;

        public override void OnAwake()
        {
            base.OnAwake();
            // Transform.Find is case-sensitive, so "Panel2" must match the hierarchy exactly even
            // though the other two panels are lowercase.
            m_Panel0Obj = transform.Find("window/Panel/panel0").gameObject;
            m_Panel1Obj = transform.Find("window/Panel/panel1").gameObject;
            m_Panel2Obj = transform.Find("window/Panel/Panel2").gameObject;
            m_InfoRootObj = m_Panel0Obj.transform.Find("infoRoot").gameObject;
            m_BtnRootObj = m_Panel0Obj.transform.Find("BtnRoot").gameObject;
            m_AllyIconObj = m_InfoRootObj.transform.Find("Flagroot").gameObject;
            m_PageTag = transform.Find("window/TopPageTagPref").GetComponent<PageTagManager>();

            m_CloseBtn = transform.Find("window/closeBtn").GetComponent<AorButton>();
            mAllyinfoBtn = transform.Find("window/AllyinfoBtn").GetComponent<AorButton>();
            mSociatyAlly_Administration = transform.Find("window/SociatyAlly_Administration").GetComponent<AorText>();
            m_BtnRootSeedAllyBtn = m_Panel0Obj.transform.Find("BtnRoot/SeedAlly").GetComponent<AorButton>();
            m_BtnRootAgreeInviteBtn = m_Panel0Obj.transform.Find("BtnRoot/AgreeInvite").GetComponent<AorButton>();
            m_InfoRelieveBtn = m_Panel0Obj.transform.Find("infoRoot/RelieveAlly").GetComponent<AorButton>();
            m_SearchBtn = m_Panel2Obj.transform.Find("search/Btn").GetComponent<AorButton>();
            m_SearchInput = m_Panel2Obj.transform.Find("search/InputField").GetComponent<InputField>();

            m_SociatyNameTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyName").GetComponent<AorText>();
            mStage = m_Panel0Obj.transform.Find("infoRoot/SociatyLevel").GetComponent<AorImage>();
            m_SociatyLevelTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyLevel/Text").GetComponent<AorText>();
            m_SociatyRankTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyRank/Text").GetComponent<AorText>();
            m_PresidentNameTxt = m_Panel0Obj.transform.Find("infoRoot/PresidentName/Text").GetComponent<AorText>();
            m_SocaityCityCountTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyCityCount/Text").GetComponent<AorText>();
            m_SociatyMemberCountTxt = m_Panel0Obj.transform.Find("infoRoot/SociatyMemberCount/Text").GetComponent<AorText>();
            m_PowerValueTxt = m_Panel0Obj.transform.Find("infoRoot/PowerValue/Text").GetComponent<AorText>();
            m_AllyTimeTxt = m_Panel0Obj.transform.Find("allytime").GetComponent<AorText>();
            m_AllyTipTxt = m_Panel0Obj.transform.Find("BtnRoot/allytip").GetComponent<AorText>();

            // Both lists are filled through StartUpdataDragInfo, which receives an item count and
            // a per-row binding callback.
            m_InviteScrollList = m_Panel1Obj.transform.Find("panel/ScrollList").GetComponent<MyScrollList>();
            m_SearchScrollList = m_Panel2Obj.transform.Find("ScrollList").GetComponent<MyScrollList>();

            m_RedBtnRootSeedAlly = m_Panel0Obj.transform.Find("BtnRoot/SeedAlly/RedPointPref").GetComponent<RedPointPref>();
            m_RedBtnRootAgreeInvite = m_Panel0Obj.transform.Find("BtnRoot/AgreeInvite/RedPointPref").GetComponent<RedPointPref>();
        }


        protected override void OnStart()
        {
            base.OnStart();

            UIUtils.JustAddOneButtonEvent(m_CloseBtn, CloseView);
            UIUtils.JustAddOneButtonEvent(m_SearchBtn, SearchBtn);
            UIUtils.JustAddOneButtonEvent(m_InfoRelieveBtn, RelieveAllyBtn);
            UIUtils.JustAddOneButtonEvent(m_BtnRootSeedAllyBtn, OnSeedTag);
            UIUtils.JustAddOneButtonEvent(m_BtnRootAgreeInviteBtn, OnInviteTag);

            // These four subscriptions are paired with removals in OnDestroy; adding a handler
            // here without removing it there leaves a destroyed window subscribed.
            Main.Inst.GlobalEvent.AddEvent(eName.SociatyAllyInvite, BroadcastSociatyAllyInvite);
            Main.Inst.GlobalEvent.AddEvent(eName.SociatyAllyAgree, BroadcastSociatyAllyAgree);
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyAllyRelieve, RefreshPanel);
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.ReconnectedSucess, OnReconnect);

            UIUtils.JustAddOneButtonEvent(mAllyinfoBtn, SociatyAllyHelpInfo);

            // Runs last so that every handler is already attached when panel 0 is first filled.
            ShowPanel();
        }

        /// <summary>
        /// On the first click, instantiates the help prefab under this window, caches its component
        /// and calls InitData, which moves it beside the info button. Later clicks only reactivate
        /// the cached instance, which its own close handler hides again. Both paths play sound 113.
        /// </summary>
        private void SociatyAllyHelpInfo()
        {
            string tittle = Lang.get("SociatyAlly_HelpInfoTitle");
            string content = Lang.get("SociatyAlly_HelpInfo");
            if (info == null)
            {
                ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyAllyHelpInfo", (obj) =>
                {
                    obj.transform.SetParent(transform, false);
                    info = obj.GetComponent<SociatyAllyHelpInfo>();
                    info.InitData(tittle, content, mAllyinfoBtn.transform);
                    GameAudioManager.Inst.PlayAudioByID(113L);

                });
            }
            else
            {
                info.gameObject.SetActive(true);
                GameAudioManager.Inst.PlayAudioByID(113L);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(TimeCountDown);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.ReconnectedSucess, OnReconnect);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyAllyAgree, BroadcastSociatyAllyAgree);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SociatyAllyInvite, BroadcastSociatyAllyInvite);
            // This removes from HonorFore.App.AppMain.Instance.GlobalEvent, where the handler was
            // added in OnStart.
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyAllyRelieve, RefreshPanel);
        }

        #region 解除同盟
        /// <summary>
        /// Asks for confirmation, naming the current ally, then sends the relieve request using
        /// this player's own sociaty Uid. On success it dispatches SociatyAllyRelieve and refreshes
        /// panel 0.
        /// </summary>
        private void RelieveAllyBtn()
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyAlly_RelieveTip", SociatyAllyModel.Instance.AllyData.Name),
                              Lang.get("Common_Title"), "",
                              args =>
                              {
                                  GameNetBase.getNet<SociatySystemNet>().RelieveSociatyAlly(SociatySystemModel.Inst.MySociatyData.Uid,
                                     () =>
                                     {
                                         //返回主界面刷新面板
                                         Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyRelieve);
                                         RefreshPanel();
                                     });
                              });
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshPanel(params object[] agrs)
        {
            InitRed();
            m_RedBtnRootSeedAlly.InitSociatyAllySeed();
            OpenPanel(0);
        }
        #endregion

        #region 按钮
        //关闭界面
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyAlly, null);
        }

        //点击搜索按钮
        private void SearchBtn()
        {
            // Checks run in this order: spaces first (the text is replaced and the search aborted,
            // so the user must press again), then empty input, then length, and only then the
            // request.
            if (DenyWordModel.Instance.IsExistSpace(m_SearchInput.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f, 0);
                //显示替换掉非法字符后
                m_SearchInput.text = DenyWordModel.Instance.ReplaceSpace(m_SearchInput.text);
                return;
            }

            if (string.IsNullOrEmpty(m_SearchInput.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_12"), 0.5f, 0);
                return;
            }
            int strLength = GameUtils.GetStringInputLength(m_SearchInput.text);
            // The limit of 15 is measured by GameUtils.GetStringInputLength, not string.Length.
            if (strLength > 15)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_3"), 0.5f, 0);
                return;
            }
            // On success, panel 2 is rebuilt from SociatyAllyModel.Instance.SearchDataList.
            GameNetBase.getNet<SociatySystemNet>().AllySearchSociaty(m_SearchInput.text,
                () =>
                {
                    InitPanel2();
                });
        }

        private void OnInviteTag()
        {
            m_PageTag.TagClick(1);
        }

        private void OnSeedTag()
        {
            m_PageTag.TagClick(2);
        }
        #endregion

        #region 界面
        /// <summary>
        /// InitPage must run before OpenPanel(0) so that the tab objects exist when InitRed looks
        /// them up.
        /// </summary>
        public void ShowPanel()
        {
            InitPage();
            OpenPanel(0);
        }

        /// <summary>
        /// 开启分页
        /// </summary>
        /// <param name="num"></param>
        public void OpenPanel(int num)
        {
            m_Panel0Obj.SetActive(false);
            m_Panel1Obj.SetActive(false);
            m_Panel2Obj.SetActive(false);
            switch (num)
            {
                case 0:
                    mSociatyAlly_Administration.text = Lang.get("SociatyAlly_Ally");
                    m_Panel0Obj.SetActive(true);
                    InitPanel0();
                    break;
                case 1:
                    mSociatyAlly_Administration.text = Lang.get("SociatyAlly_AgreeInvite");
                    m_Panel1Obj.SetActive(true);
                    InitPanel1();
                    break;
                case 2:
                    mSociatyAlly_Administration.text = Lang.get("SociatyAlly_SeedInvite");
                    m_Panel2Obj.SetActive(true);
                    InitPanel2();
                    break;
            }
        }

        /// <summary>
        /// 初始化分页
        /// </summary>
        public void InitPage()
        {
            // Three tabs in the same order as the panel numbers; the two name lists are passed to
            // the tag manager as the unselected and selected entries for each tab.
            List<string> textList = new List<string>() { "", "", "" };
            List<string> unList = new List<string>() { "UnFriend", "UnAccept", "UnAlliance" };
            List<string> selectList = new List<string>() { "Friend", "Accept", "Alliance" };
            m_PageTag.needInitCallBack = true;
            m_PageTag.InitData(textList, unList, selectList, OnTagChang, null, new Vector2(3, -96));
            InitRed();
        }

        /// <summary>
        /// Maps a tab index straight to a panel. Tab 2 first clears the previous search results so
        /// the search panel opens empty, records once that the seed tab has been viewed, and
        /// re-runs InitRed so the seed red point reflects that before the panel opens.
        /// </summary>
        private void OnTagChang(int index, GameObject newobj, GameObject oldobj)
        {
            switch (index)
            {
                case 0:
                    OpenPanel(0);
                    break;
                case 1:
                    OpenPanel(1);
                    break;
                case 2:
                    SociatyAllyModel.Instance.SearchDataList.Clear();
                    if (!PlayerPrefsManager.Instance.GetSociatyAllySeedHasLooked())
                    {
                        PlayerPrefsManager.Instance.SetSociatyAllySeedHasLooked();
                    }
                    InitRed();
                    OpenPanel(2);
                    break;
            }
        }

        #region 面板0
        /// <summary>
        /// Branches on AllyState. Have shows the ally info and hides the buttons. None hides the
        /// info and shows the buttons with the no-ally tip. Time does the same with the time tip
        /// and also starts the countdown. None and Have also hide the countdown text. A state
        /// matching none of the three changes nothing.
        /// </summary>
        private void InitPanel0()
        {
            if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
            {
                InitInfoRoot(true);
                InitBtnRoot(SociatyAllyModel.Instance.AllyState);
                m_AllyTimeTxt.text = "";
                m_AllyTimeTxt.gameObject.SetActive(false);
                return;
            }

            if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.None)
            {
                InitInfoRoot(false);
                InitBtnRoot(SociatyAllyModel.Instance.AllyState);
                m_AllyTimeTxt.text = "";
                m_AllyTimeTxt.gameObject.SetActive(false);
                return;
            }

            if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Time)
            {
                InitInfoRoot(false);
                InitBtnRoot(SociatyAllyModel.Instance.AllyState);
                string time = TimeUtils.GetTimeChineseDescWithDay_2(SociatyAllyModel.Instance.AllyTimeCountDown);
                m_AllyTimeTxt.text = TimeTip + time;
                m_AllyTimeTxt.gameObject.SetActive(true);
                // Removing before adding keeps TimeCountDown registered once when panel 0 is
                // opened repeatedly while still in the Time state.
                TimerManager.RemoveTimer(TimeCountDown);
                TimerManager.AddTimer(1, TimeCountDown);
            }
        }
        #endregion

        #region 面板1
        /// <summary>
        /// Binds one row for each entry in AllyInviteList. The row callback reads entry num and
        /// fills the name, the stage icon, the level and the power.
        /// </summary>
        private void InitPanel1()
        {
            m_InviteScrollList.StartUpdataDragInfo(SociatyAllyModel.Instance.AllyInviteList.Count, (trs, num) =>
            {
                var _data = SociatyAllyModel.Instance.AllyInviteList[num];
                AorText name = trs.Find("name").GetComponent<AorText>();
                AorText level = trs.Find("level").GetComponent<AorText>();
                AorImage Stage = trs.Find("Stage").GetComponent<AorImage>();

                AorText Power = trs.Find("Power").GetComponent<AorText>();
                var BtnAgree = trs.Find("BtnAgree").GetComponent<AorButton>();
                var BtnIgnore = trs.Find("BtnIgnore").GetComponent<AorButton>();

                name.text = _data.SociatyName;
                // The sprite name comes from the advance level, for example SociatyAdvanceLv 3
                // gives "icon_Stage3".
                Stage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", $"icon_Stage{_data.SociatyAdvanceLv}");
                level.text = Lang.get("Common_Level_4", _data.SociatyLevel.ToString());
                Power.text = _data.SociatyPower.ToString();

                // Rows can be bound more than once, so the old listeners are cleared first; a row
                // then acts only on the invite it currently shows.
                BtnAgree.onClick.RemoveAllListeners();
                BtnAgree.onClick.AddListener(() =>
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyAlly_AgreeInviteTip", _data.SociatyName),
                                       Lang.get("Common_Title"), "",
                                       args =>
                                       {
                                           // The second argument is 1 from the agree button and 0
                                           // from the ignore button; the Uid is converted to a
                                           // string by concatenation.
                                           GameNetBase.getNet<SociatySystemNet>().AgreeSociatyAllyInvite(_data.Uid + "", 1,
                                              () =>
                                              {
                                                  // After a successful agree, all invites are dropped
                                                  // and the view switches to tab 0. The second
                                                  // callback instead removes only this invite and
                                                  // rebuilds the list.
                                                  SociatyAllyModel.Instance.AllyInviteList.Clear();
                                                  Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
                                                  m_PageTag.TagClick(0);
                                              }, () =>
                                              {
                                                  SociatyAllyModel.Instance.AllyInviteList.Remove(_data);
                                                  Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
                                                  InitPanel1();
                                              });
                                       });
                });

                BtnIgnore.onClick.RemoveAllListeners();
                BtnIgnore.onClick.AddListener(
                    () =>
                    {
                        GameNetBase.getNet<SociatySystemNet>().AgreeSociatyAllyInvite(_data.Uid + "", 0,
                           () =>
                           {
                               SociatyAllyModel.Instance.AllyInviteList.Remove(_data);
                               Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
                               InitPanel1();
                           });
                    });
            },
                InviteItemPath);
        }
        #endregion

        #region 面板2
        /// <summary>
        /// Rebuilds the search list from SearchDataList. The callback that re-runs this method is
        /// passed to every row so that a row can refresh the whole list.
        /// </summary>
        private void InitPanel2()
        {
            var call = new CallBack(() => { InitPanel2(); });
            m_SearchScrollList.StartUpdataDragInfo(SociatyAllyModel.Instance.SearchDataList.Count, (trs, num) =>
            {
                var _data = SociatyAllyModel.Instance.SearchDataList[num];
                var item = trs.GetComponent<SociatyAllySearchItem>();
                item.InitData(_data, call);
            },
                SearchItemPath);
        }
        #endregion

        /// <summary>
        /// 初始化信息
        /// </summary>
        /// <param name="state"></param>
        private void InitInfoRoot(bool state)
        {
            // With state true, fills every field from SociatyAllyModel.Instance.AllyData; with
            // state false, only hides the info root.
            if (state)
            {
                var _data = SociatyAllyModel.Instance.AllyData;
                m_InfoRootObj.SetActive(true);
                m_SociatyNameTxt.text = _data.Name;

                mStage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", $"icon_Stage{_data.advanceLv}");
                //等级
                m_SociatyLevelTxt.text = Lang.get($"SociatyStage{_data.advanceLv}") + $"Lv.{_data.level}";
                m_SociatyRankTxt.text = _data.Rank.ToString();
                m_PresidentNameTxt.text = _data.PresidentName;
                m_SocaityCityCountTxt.text = _data.CityNumber.ToString();
                // Shown as current over maximum, for example "30/50".
                m_SociatyMemberCountTxt.text = _data.memberCount + "/" + _data.memberMaxCount;
                m_PowerValueTxt.text = _data.PowerNum.ToString();
                SociatyData.LoadAndSetFlagWithImage(m_AllyIconObj.transform, _data.Icon);
                return;
            }
            m_InfoRootObj.SetActive(false);
        }

        /// <summary>
        /// 初始化按钮
        /// </summary>
        /// <param name="state"></param>
        private void InitBtnRoot(SociatyAllyModel.EAllyState state)
        {
            // The same Lang tip field serves two states. None passes false and Time passes true to
            // SetGrayWithInteractable on both shortcut buttons, and Have hides the whole button
            // root.
            if (state == SociatyAllyModel.EAllyState.None)
            {
                m_BtnRootObj.SetActive(true);
                m_AllyTipTxt.text = Lang.get("SociatyAlly_NoAllyTip");
                m_BtnRootSeedAllyBtn.SetGrayWithInteractable(false);
                m_BtnRootAgreeInviteBtn.SetGrayWithInteractable(false);
                return;
            }

            if (state == SociatyAllyModel.EAllyState.Have)
            {
                m_BtnRootObj.SetActive(false);
                return;
            }

            if (state == SociatyAllyModel.EAllyState.Time)
            {
                m_BtnRootObj.SetActive(true);
                m_AllyTipTxt.text = Lang.get("SociatyAlly_TimeTip");
                m_BtnRootSeedAllyBtn.SetGrayWithInteractable(true);
                m_BtnRootAgreeInviteBtn.SetGrayWithInteractable(true);
            }
        }

        /// <summary>
        /// Called by the timer. It only reads AllyTimeCountDown and never changes it. Once the
        /// value is at or below 0, it reopens panel 0 so the ally state is re-evaluated, and
        /// removes itself. The text is updated on every call, including the last.
        /// </summary>
        private void TimeCountDown()
        {
            if (SociatyAllyModel.Instance.AllyTimeCountDown <= 0)
            {
                OpenPanel(0);
                TimerManager.RemoveTimer(TimeCountDown);
            }
            string time = TimeUtils.GetTimeChineseDescWithDay_2(SociatyAllyModel.Instance.AllyTimeCountDown);
            m_AllyTimeTxt.text = TimeTip + time;
        }
        #endregion

        /// <summary>
        /// int.Parse requires each tab object's name to be an integer and throws a FormatException
        /// otherwise. Tab "1" binds the invite red points and tab "2" the seed red points, on both
        /// the tab and the matching panel 0 button. Each of those dispatches RedPoint_Update for
        /// SociatyAlly_Manage, and any other tab name is only added to the list.
        /// </summary>
        private void InitRed()
        {
            List<GameObject> tagObjects = m_PageTag.GetTagObjects();

            for (int i = 0; i < tagObjects.Count; i++)
            {
                var red = UIUtils.GetChild<RedPointPref>(tagObjects[i], "UnSelect/RedPointPref");
                m_RedPrefList.Add(red);

                switch (int.Parse(tagObjects[i].gameObject.name))
                {
                    case 1:
                        red.InitSociatyAllyInvite();
                        m_RedBtnRootAgreeInvite.InitSociatyAllyInvite();
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.SociatyAlly_Manage);
                        break;
                    case 2:
                        red.InitSociatyAllySeed();
                        m_RedBtnRootSeedAlly.InitSociatyAllySeed();
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.SociatyAlly_Manage);
                        break;
                    default:
                        break;
                }
            }
        }

        #region broadcast


        /// <summary>
        /// Rebuilds the invite list only while panel 1 is visible, but always refreshes the red
        /// points.
        /// </summary>
        private void BroadcastSociatyAllyInvite(params object[] args)
        {
            if (m_Panel1Obj.activeInHierarchy)
            {
                InitPanel1();
            }
            InitRed();
        }

        /// <summary>
        /// Unlike the invite broadcast, this handler leaves the red points alone.
        /// </summary>
        private void BroadcastSociatyAllyAgree(params object[] args)
        {
            if (m_Panel1Obj.activeInHierarchy)
            {
                InitPanel1();
            }
        }

        /// <summary>
        /// Fetches the ally data again after a reconnect and then shows panel 0 with whatever state
        /// the model now holds.
        /// </summary>
        private void OnReconnect(params object[] args)
        {
            GameNetBase.getNet<SociatySystemNet>().GetSociatyAllyData(() =>
            {
                OpenPanel(0);
            });
        }

        #endregion
    }
}
