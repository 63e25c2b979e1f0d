/*
 * Drives a tabbed window for the player's own sociaty. The right-side PageTagManager reports tab
 * changes to OnChangeTagIndex, which hides the loaded panels, loads the prefab Panel0 to Panel4 on
 * first use into m_panelDic, and calls the matching InitPanelN to fill it from
 * SociatySystemModel.Inst.MySociatyData. RefreshView re-runs the m_callBackDic entry for
 * m_currentIndex against m_currentPanel, and most global-event handlers registered in OnStart lead
 * into it or into one panel's init. Sub-panels for applications, invitations and attacked cities
 * are created on first click and reused after that. OnDestroy removes the event handlers, stops
 * the cooldown timer and broadcasts a state change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorCore.Config;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Enent;
using HonorFore.GUI.AorUI.Animtion;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using LoginEvent = GameLib.eName;


namespace GameLib
{
    /// <summary>
    /// m_currentIndex selects the tab, the slot in m_panelDic and the entry in m_callBackDic at
    /// once, so all three use the same keys 0 to 4. m_currentPanel is the loaded Transform for that
    /// index and is set in OnTagIndexPartFunction.
    /// </summary>
    public class SociatySystemView : AorWindowBase
    {
        /// <summary>
        /// The AorWindowBase component on this same object, fetched once in OnAwake.
        /// </summary>
        private AorWindowBase m_AorWindowBase;
        /// <summary>
        /// Child named Panel, found in OnAwake. The tab panels themselves are parented under mRoot,
        /// not under this transform.
        /// </summary>
        private Transform m_panel;
        //对应面板的字典
        private Dictionary<int, Transform> m_panelDic = new Dictionary<int, Transform>();
        //加载完成标记
        private bool m_loadfinish = true;
        //按钮对应回调
        public Dictionary<int, CallBack<Transform>> m_callBackDic = new Dictionary<int, CallBack<Transform>>();
        /// <summary>
        /// Tab labels passed to the tag manager. InitRight refills it with five empty strings, one
        /// entry per tab.
        /// </summary>
        private List<string> nameList = new List<string>();
        /// <summary>
        /// Collects the RedPointPref found on each tab object by RefreshRedPoint. OnStart clears it
        /// before the first fill, and later calls append to it.
        /// </summary>
        private List<RedPointPref> m_kRedPoint = new List<RedPointPref>();
        /// <summary>
        /// Gate for the tech list in InitPanel3. While true, the scroll list is rebuilt and the
        /// flag is cleared. RefreshView sets it back to true when it is called with
        /// positionChanged.
        /// </summary>
        private bool isInit = true;
        private Transform m_parent;
        /// <summary>
        /// Panel Transform of the active tab. RefreshView passes it to the current init callback,
        /// and OnBtnRecommanPlayerReplaceClick looks up its ScrollList.
        /// </summary>
        private Transform m_currentPanel;
        /// <summary>
        /// Chooses which notice SetNotice and SociatyNoticeUpdate work on: 0 is the private notice
        /// and 1 the public one.
        /// </summary>
        private int m_currentNoticeType;
        //当前的Panel
        private int m_currentIndex;
        //上首领页面
        private Transform m_panel6;
        //城池标签
        int m_TagCityIndex;
        /// <summary>
        /// Scroll list of the city tab, captured in InitPanel2 and reused by InitPanel2List each
        /// time the city sort changes.
        /// </summary>
        MyScrollList m_CityMyScrollList;


        /// <summary>
        /// Working copy of the occupied-city list. Every sort replaces it with a new list, and
        /// InitOccupyItem indexes into it, so the count given to the scroll list must come from
        /// this same list.
        /// </summary>
        List<SociatyCityData> m_SociatyCityDataList;
        /// <summary>
        /// Prefab path for tech rows, passed to the scroll list in InitPanel3.
        /// </summary>
        private string techItem = "TSUprefabs/SociatySystemView/SociatyTec/SociatyTecItem";
        /// <summary>
        /// Prefab path for team rows, passed to the scroll list in InitPanel4.
        /// </summary>
        private string teamItemPath = "TSUprefabs/SociatySystemView/Item/SociatyTeamItem";
        /// <summary>
        /// Team IDs in display order for the team tab. InitPanel4's callback rebuilds it, and
        /// SociatyTeamItemInit reads it by row index.
        /// </summary>
        private List<int> list = new List<int>();
        /// <summary>
        /// Tag strip on the right side. InitData builds its tag objects, and RefreshRedPoint later
        /// reads them back through GetTagObjects.
        /// </summary>
        private PageTagManager m_RightPageTagPref;
        /// <summary>
        /// Icon names for unselected tabs, by tab index. InitRight replaces this list.
        /// </summary>
        List<string> m_unselectedIconNameList;
        /// <summary>
        /// Icon names for selected tabs, in the same order as the unselected list.
        /// </summary>
        List<string> m_selectedIconNameList;
        private AorButton m_btnNoticeBasic;
        private RedPointPref m_kRedPoint_Normal;
        private RedPointPref m_kRedPoint_DefenceCity;
        private RedPointPref m_kRedPoint_AttackCity;
        private RedPointPref m_kRedPoint_MapBuilding;
        private List<string> _nameList;
        private PageTagManager m_CityLeftPageTagPref;
        private List<string> m_CityNameList;
        /// <summary>
        /// Experience bar of the info tab, reassigned on every InitPanel0.
        /// </summary>
        private Slider _Slider;
        /// <summary>
        /// Experience label of the info tab, reassigned together with _Slider.
        /// </summary>
        private Text _EXp;
        private Image mSortBackImg;
        private Image mSelectDropDownImg;
        private AorText mSelectNameTxt;
        private AorButton mSelectSortBtn;
        /// <summary>
        /// Window background. OnStart loads its texture.
        /// </summary>
        private AorRawImage mBG;
        private Transform mTop;
        private AorText mTittle;
        private AorButton mClose;
        /// <summary>
        /// Parent of every tab panel. OnChangeTagIndex attaches newly loaded panels here, and
        /// InitPanel0 passes it to the rank and log windows.
        /// </summary>
        private Transform mRoot;
        /// <summary>
        /// Cooldown row of the info tab. It stays null until InitPanel0 runs and _UpdateTimer
        /// toggles it.
        /// </summary>
        private Transform mCDRoot;
        /// <summary>
        /// Countdown text inside mCDRoot. _UpdateTimer checks it for null because the timer can
        /// fire before the info tab is built.
        /// </summary>
        private AorText mCDTime;
        /// <summary>
        /// Application-review sub-panel. It is created on the first click of the apply button and
        /// is then shown and hidden rather than rebuilt.
        /// </summary>
        private Transform mApply;
        /// <summary>
        /// Invitation sub-panel. It is created the same way as mApply and reused on later clicks.
        /// </summary>
        public Transform mInvitation;

        /// <summary>
        /// Caches children by fixed path under root. OnStart and InitPanel0 use mBG, mClose, mTop
        /// and mTittle without null checks, so these paths must exist in the prefab.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            m_AorWindowBase = transform.GetComponent<AorWindowBase>();
            mRoot = UIUtils.GetChild(transform, "root");
            mBG = UIUtils.GetChild<AorRawImage>(transform, "root/Background");
            mClose = UIUtils.GetChild<AorButton>(transform, "root/Background/closeBtn/close");
            mTop = UIUtils.GetChild(transform, "root/Background/Top");
            mTittle = UIUtils.GetChild<AorText>(transform, "root/Background/Top/Txt_Title");
            // Looked up with transform.Find, which returns null when no direct child has that
            // name.
            m_panel = transform.Find("Panel");
        }

        /// <summary>
        /// Setup order matters here: the tab strip is built before red points are read from its tag
        /// objects, event handlers are registered, and the optional open callback runs last.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            // The first start argument, when present, is a CallBack that runs once after setup is
            // complete (see below).
            if (this.StartArgs.Length != 0)
            {
                mOpenCall = (CallBack)this.StartArgs[0];
            }

            // The countdown timer is started only while the time since QuitTime is within
            // JoinCDTime. Example: QuitTime 1000, JoinCDTime 3600 and now 2000 give 1000 <= 3600,
            // so _UpdateTimer is registered and shows 2600 remaining.
            if (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime <= SociatySystemModel.Inst.MySociatyData.JoinCDTime)
            {
                TimerManager.AddTimer(1, _UpdateTimer, false,false);
            }

            // Loads the shared common background texture into the window background.
            mBG.LoadImage("Texture/Common/bg_common_01");
            transform.localScale = Vector3.one;


            _nameList = new List<string>(2){
                Lang.get("SociatyInfoWindow_1"),
            };


            // InitRight must run before InitData, because InitData receives nameList and the two
            // icon lists that InitRight fills. m_currentIndex is still 0 here, so InitData gets
            // tab 0 as the starting tab.
            m_RightPageTagPref = transform.Find("root/RightPageTagPref").GetComponent<PageTagManager>();
            InitRight();
            m_RightPageTagPref.needInitCallBack = true;
            m_RightPageTagPref.IconAtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
            m_RightPageTagPref.IconAtlasMatPath = "Atlas/NewTagIcon/NewTagIconMat";
            m_RightPageTagPref.InitData(nameList, m_unselectedIconNameList, m_selectedIconNameList, OnChangeTagIndex, null, new Vector2(1, -93), m_currentIndex,false);


            // RefreshRedPoint reads the tag objects that InitData just created, which is why it
            // comes after it.
            this.m_kRedPoint.Clear();
            this.RefreshRedPoint();

            // OnDestroy removes these handlers, so any handler added here needs a matching removal
            // there.
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyMemberUpdate, SociatyMemberUpdate);
            // A successful recharge reuses the member-update handler, which leads to a refresh of
            // the current tab.
            AppMain.Instance.GlobalEvent.AddEvent(LoginEvent.RechargeSucceed, SociatyMemberUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyInfoUpdate, SociatyInfoUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyStageChange, SociatyStageUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyDismiss, SociatyDismiss);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyApplyUpdate, SociatyApplyUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, SociatyContributionUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyAbandonCity, SociatyAbandonCity);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyMemberKickOut, SociatyMemberKickOut);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyGetContributeAward, SociatyGetContributeAward);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyNoticeUpdate, SociatyNoticeUpdate);
            // OnSociatyNameChange has two handlers: OnSocNameChange rewrites the own name on the
            // info tab, and OnSociatyNameChange (registered below) renames the ally when args[0]
            // is the ally's uid.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnSociatyNameChange, OnSocNameChange);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyAllyAgree, OnSociatyAllyAgree);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyAllyRelieve, OnSociatyAllyAgree);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnSociatyNameChange, OnSociatyNameChange);
            // Position changes and explicit requests both refresh the current tab without the
            // positionChanged flag.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnSociatyPositionChange, RefreshViewEvent);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RefreshSociatyCurPanel, RefreshViewEvent);


            // Power changes go through PowerChanegEvent, which refreshes with positionChanged set.
            AppMain.Instance.GlobalEvent.AddEvent(eName.SoicatyPowerChange, PowerChanegEvent);
            //消除barUI对边缘的影响
            var panelRect = transform as RectTransform;
            // With both offsets at zero, the rect coincides with its anchors.
            panelRect.offsetMin = Vector2.zero;
            panelRect.offsetMax = Vector2.zero;
            // The close button closes the window through ShowWindowManager.
            mClose.onClick.AddListener(CloseClick);

            // The open callback runs once and is then cleared, so it cannot run again.
            if (mOpenCall != null)
            {
                mOpenCall();
                mOpenCall = null;
            }

            // Announces that the window is open. OnDestroy sends the same event when the window
            // goes away.
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SociatySystemStateChange);
        }

        /// <summary>
        /// Passes true so that RefreshView resets isInit and re-initialises the tab red points as
        /// well as redrawing the tab.
        /// </summary>
        private void PowerChanegEvent(params object[] args)
        {
            RefreshView(true);
        }


        /// <summary>
        /// Callback taken from StartArgs in OnStart and cleared once it has run.
        /// </summary>
        CallBack mOpenCall;
        /// <summary>
        /// Timer tick that shows or hides the join-cooldown row of the info tab.
        /// </summary>
        private void _UpdateTimer()
        {

            // Remaining cooldown equals JoinCDTime minus the time since QuitTime. With JoinCDTime
            // 3600, QuitTime 1000 and now 4700 it is -100, so the else branch hides the row. With
            // now 2000 it is 2600, which is formatted for display.
            long timer = (long)(SociatySystemModel.Inst.MySociatyData.JoinCDTime - (TimeKit.GetNowUnixTime() - SociatySystemModel.Inst.MySociatyData.QuitTime));
            if (timer > 0)
            {
                // mCDTime is null until InitPanel0 has run, so a tick before then does nothing in
                // the positive branch.
                if (mCDTime != null)
                {
                    mCDRoot.gameObject.SetActive(true);
                    mCDTime.text = TimeUtils.GetTimeDesc(timer, 2);
                }
            }
            else
            {
                mCDRoot.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Closes this window by its window type through ShowWindowManager.
        /// </summary>
        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
        }

        /// <summary>
        /// OnResUpdate rebuilds the info tab only when it is the current tab, using the panel
        /// stored in slot 0.
        /// </summary>
        void SociatyContributionUpdate(params object[] _Args)
        {
            if (m_currentIndex.Equals(0))
            {
                InitPanel0(m_panelDic[0]);
            }
        }

        /// <summary>
        /// Any abandoned city redraws the current tab, whichever tab it is.
        /// </summary>
        void SociatyAbandonCity(params object[] args)
        {
            RefreshView();
        }

        /// <summary>
        /// After a member update the player may no longer have a sociaty. In that case the window
        /// closes through Quit and shows a float message. Otherwise a bool in args[0] is passed on
        /// as positionChanged.
        /// </summary>
        void SociatyMemberUpdate(params object[] args)
        {
            if (SociatySystemModel.Inst.HasSociaty())
            {
                if (args != null && args.Length > 0 && args[0] is bool)
                {
                    RefreshView((bool)args[0]);
                }
                else
                {
                    RefreshView();
                }

            }
            else
            {
                Quit();
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_3"), 0.5f, 0f);
            }
        }

        /// <summary>
        /// Info updates only redraw when the info tab (index 0) is current.
        /// </summary>
        void SociatyInfoUpdate(params object[] args)
        {
            if (m_currentIndex.Equals(0))
            {
                RefreshView();
            }
        }

        /// <summary>
        /// Stage changes only redraw when the city tab (index 2) is current.
        /// </summary>
        void SociatyStageUpdate(params object[] args)
        {
            if (m_currentIndex.Equals(2))
            {
                RefreshView();
            }
        }

        /// <summary>
        /// Dismissal closes the window through Quit, which also refreshes map floating info.
        /// </summary>
        void SociatyDismiss(params object[] args)
        {
            Quit();
        }

        /// <summary>
        /// Application updates only redraw when the member tab (index 1) is current.
        /// </summary>
        void SociatyApplyUpdate(params object[] args)
        {
            if (m_currentIndex.Equals(1))
            {
                RefreshView();
            }
        }

        /// <summary>
        /// Resets the tab state. Any loaded panel objects are destroyed at once, both dictionaries
        /// are cleared, and the five slots are reseeded. The panel Transforms are copied into an
        /// array first and destroyed from that copy, and the dictionary is cleared only afterwards.
        /// </summary>
        void InitRight()
        {
            int count = m_panelDic.Count;
            if (count > 0)
            {
                Transform[] keys = new Transform[count];
                m_panelDic.Values.CopyTo(keys, 0);
                for (int i = 0; i < count; i++)
                {
                    if (null != keys[i])
                    {
                        UnityEngine.Object.DestroyImmediate(keys[i].gameObject);
                    }
                }
            }

            m_panelDic.Clear();
            m_callBackDic.Clear();
            if (nameList != null)
            {
                nameList.Clear();
            }

            if (m_unselectedIconNameList != null)
            {
                m_unselectedIconNameList.Clear();
            }

            if (m_selectedIconNameList != null)
            {
                m_selectedIconNameList.Clear();
            }

            // Each slot starts as null. OnChangeTagIndex treats null as "not loaded yet" and loads
            // Panel0 to Panel4 by the slot index.
            for (int i = 0; i < 5; i++)
            {
                m_panelDic.Add(i, null);
                nameList.Add("");
            }

            // The callback keys must match the tab indices, because RefreshView calls
            // m_callBackDic[m_currentIndex] directly.
            m_callBackDic.Add(0, InitPanel0);
            m_callBackDic.Add(1, InitPanel1);
            m_callBackDic.Add(2, InitPanel2);
            m_callBackDic.Add(3, InitPanel3);
            m_callBackDic.Add(4, InitPanel4);
            // Entry i is the icon for tab i. Both lists are created new here, so the Clear calls
            // above only affect lists left by an earlier call.
            m_unselectedIconNameList = new List<string>(5) {
                "UnInformation",
                "UnMember",
                "UnCity",
                "UnApplyFor",
                "UnInvite",
            };
            m_selectedIconNameList = new List<string>(5) {
                "Information",
                "Member",
                "City",
                "ApplyFor",
                "Invite",
            };
        }

        /// <summary>
        /// Hooks a RedPointPref on each tab object to a red-point type: tab 0 to basic info, tab 1
        /// to untreated applications, tab 2 to the city tab. Later tabs have their component added
        /// to m_kRedPoint without an Init call.
        /// </summary>
        void RefreshRedPoint()
        {
            List<GameObject> items = m_RightPageTagPref.GetTagObjects();
            for (int i = 0; i < items.Count; i++)
            {
                RedPointPref nRedPoint = UIUtils.GetChild<RedPointPref>(items[i], "RedPointPref");
                if (i == 0)
                {
                    nRedPoint.Init(RedPointType.Union_Basic);

                }
                else if (i == 1)
                {
                    nRedPoint.Init(RedPointType.Union_UntreatedApply);
                }
                else if (i == 2)
                {
                    nRedPoint.Init(RedPointType.CityTabRed);
                }
                this.m_kRedPoint.Add(nRedPoint);
            }
        }

        /// <summary>
        /// Event adapter that discards the arguments and refreshes the current tab without the
        /// positionChanged flag.
        /// </summary>
        private void RefreshViewEvent(params object[] args)
        {
            RefreshView();
        }

        /// <summary>
        /// Does nothing when the player has no sociaty. Otherwise it re-runs the current tab's init
        /// callback on m_currentPanel. With positionChanged it first sets isInit, so InitPanel3
        /// rebuilds its tech list, and then re-initialises the tab red points.
        /// </summary>
        public void RefreshView(bool positionChanged = false)
        {


            if (SociatySystemModel.Inst.HasSociaty())
            {
                if (positionChanged)
                {
                    isInit = true;
                    m_callBackDic[m_currentIndex](m_currentPanel);
                    RefreshRedPoint();
                }
                else
                {

                    m_callBackDic[m_currentIndex](m_currentPanel);
                }
            }

        }

        //底部按钮初始化
        private void InitBtnRoot(Transform panel)
        {
            // Wires the shared buttons used by the info and member tabs. Each button lookup is
            // checked for absence, so a panel that lacks a given button just skips that part.
            if (null == panel)
            {
                return;
            }

            //写信
            AorButton btn_WriteMail = panel.Find("BtnRoot/BtnWriteMail")?.GetComponent<AorButton>();
            List<SociatyPermissionsType> list = new List<SociatyPermissionsType>();       
            if (btn_WriteMail != null)
            {
                // Write Mail is shown only when the player's position has the SendMail permission.
                // It opens the mail window with argument 1.
                if (SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SendMail))
                {                   
                    btn_WriteMail.gameObject.SetActive(true);                    
                    // Listeners are cleared before adding, so repeated panel inits keep one
                    // handler.
                    btn_WriteMail.onClick.RemoveAllListeners();
                    btn_WriteMail.onClick.AddListener(() =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.WriteMailWindow, ELoadType.Default, 1);
                    });

                }
                else
                {
                    btn_WriteMail.gameObject.SetActive(false);
                }
            }

            AorButton sociatyActivtyBtn = panel.Find("Btns/BtnSociatyActivity")?.GetComponent<AorButton>();
            if (sociatyActivtyBtn != null)
            {
               
                // Listeners are cleared before AddListener, so each rebuild of the panel
                // keeps a single open handler on this button.
                sociatyActivtyBtn.onClick.RemoveAllListeners();
                sociatyActivtyBtn.onClick.AddListener(() =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyActivityWindow,  ELoadType.Default);
                });

                // The activity button's red point is hooked to its own type whenever the button
                // exists.
                RedPointPref sociatyActivityRedPointPref =  sociatyActivtyBtn.transform.Find("RedPointPref").GetComponent<RedPointPref>();
                sociatyActivityRedPointPref.Init(RedPointType.SociatyActivity_SociatyWindow); 
            }


            //退出
            AorButton btn_Exit = panel.Find("BtnRoot/BtnExit")?.GetComponent<AorButton>();
            if (btn_Exit != null)
            {
                // The button label depends on who presses it. A President who is the only member
                // sees the dismiss label from the existing comment; anyone else sees the other
                // label.
                AorText text = btn_Exit.transform.Find("Text").GetComponent<AorText>();
                // Both conditions must hold for the dismiss label. A President with other members
                // still gets the standard label.
                if (SociatySystemModel.Inst.MySociatyData.MemberList.Count == 1 && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
                {
                    text.text = Lang.get("SociatyInfoWindow_24");//解散
                }
                else
                {
                    text.text = Lang.get("Panel1_5");
                }
                btn_Exit.onClick.RemoveAllListeners();
                btn_Exit.onClick.AddListener(() => {
                    // Any position value greater than President takes the plain confirm-and-quit
                    // path.
                    if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.President)
                    {
                        PopViewManager.Instance.ShowPopView(Lang.get("SociatyInfoWindow_4"), "", "", "", new CallBack<object[]>((object[] args) => {
                            // Only after the server confirms the quit is the local model updated
                            // with Quit(true) and the window closed.
                            GameNetBase.getNet<SociatySystemNet>().Quit(() => {
                                SociatySystemModel.Inst.MySociatyData.Quit(true);
                                Quit();
                            });

                        }));
                    }
                    else
                    {
                        // A President with other members cannot leave and only gets a float
                        // message. A President alone goes through the same confirmation and quit
                        // as other members.
                        if (SociatySystemModel.Inst.MySociatyData.MemberList.Count > 1)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_5"), 0.5f, 0f);
                        }
                        else
                        {
                            PopViewManager.Instance.ShowPopView(Lang.get("SociatyInfoWindow_4"), "", "", "", new CallBack<object[]>((object[] args) => {
                                GameNetBase.getNet<SociatySystemNet>().Quit(() => {
                                    SociatySystemModel.Inst.MySociatyData.Quit(true);
                                    Quit();
                                });

                            }));
                        }

                    }
                });
            }



            var _btnSociatySupportRoot = panel.Find("Btns/BtnSociatySupport");
            if (null != _btnSociatySupportRoot)
            {
                AorButton btn_SociatySupport = _btnSociatySupportRoot.GetComponent<AorButton>();
                // Registered through UIUtils.JustAddOneButtonEvent, like most buttons in this
                // class.
                UIUtils.JustAddOneButtonEvent(btn_SociatySupport, () =>
                {
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySupportWindow, ELoadType.Default);
                });
            }

            //贡献
            var _btnContributionRoot = panel.Find("Btns/BtnContribution");
            if (null != _btnContributionRoot)
            {
                AorButton btn_Contribution = _btnContributionRoot.GetComponent<AorButton>();
                UIUtils.JustAddOneButtonEvent(btn_Contribution, () =>
                {
                    // Personal donation counts are fetched first, and the contribute window opens
                    // in the callback with MySociatyData as its argument.
                    GameNetBase.getNet<SociatySystemNet>().GetSocDonatePersonalTimes(result => {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyContributeWindow, ELoadType.Default, SociatySystemModel.Inst.MySociatyData);
                    });

                });
            }

            //领取
            var _btnGetAwardRoot = panel.Find("Btns/BtnGetAward");
            if (null != _btnGetAwardRoot)
            {
                AorButton btn_GetAward = _btnGetAwardRoot.GetComponent<AorButton>();
                // When GetContributionLvAwardCount is 0 the award window can be opened. Any other
                // value grays the button with its icons and removes its click handlers.
                if (SociatySystemModel.Inst.MySociatyData.GetContributionLvAwardCount.Equals(0))
                {
                    UIUtils.JustAddOneButtonEvent(btn_GetAward, () =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyContributeAwardWindow, ELoadType.Default);
                    });
                }
                else
                {
                    UIUtils.SetButtonGrayWithAllIcon(btn_GetAward, true);
                    btn_GetAward.onClick.RemoveAllListeners();
                }
            }
        }

        /// <summary>
        /// Input filter for the notice field. It returns '\0', which InputField treats as "insert
        /// nothing", once the measured length of the text plus the new character would exceed 150.
        /// For example, a text measuring 150 rejects any character that would push it to 151 or
        /// more.
        /// </summary>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (GameUtils.GetStringInputLength(text + addedChar.ToString()) > 150) return '\0';
            return addedChar;
        }

        //基础信息
        private void InitPanel0(Transform panel)
        {
            // Fills the info tab from MySociatyData each time it is shown or refreshed. Every
            // lookup uses a fixed path inside the Panel0 prefab.
            mTop.gameObject.SetActive(true);
            mTittle.text = "";
            InitBtnRoot(panel);

            
            // The rank and log windows get mRoot as an open argument.
            Transform parent_panel = mRoot;

            //冷却时间
            mCDRoot = panel.Find("CD");
            // After this line both mCDRoot and mCDTime are set, so _UpdateTimer can show or hide
            // the countdown row.
            mCDTime = panel.Find("CD/Text/bg/cdTime").GetComponent<AorText>();
            //商店

            AorButton btnShop = panel.Find("Btns/BtnShop").GetComponent<AorButton>();
            // Shop, rank and log buttons each open their own window; rank and log also receive
            // parent_panel.
            UIUtils.JustAddOneButtonEvent(btnShop, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyShopWindow, ELoadType.Default);
            });



            //排行榜
            AorButton btnRank = panel.Find("Btns/BtnRank").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(btnRank, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyRankWindow, ELoadType.Default, parent_panel);
            });

            //日志
            AorButton btnLog = panel.Find("Btns/BtnLog").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(btnLog, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyLogWindow, ELoadType.Default, parent_panel);
            });

            //军团标识
            SociatyData.SetFlag(panel.Find("infoRoot/iconRoot"), SociatySystemModel.Inst.MySociatyData.IconInfoData, true, true);

            //国家
            AorImage sociatyCountry = panel.Find("infoRoot/SociatyNameBg/SociatyCountryImage").GetComponent<AorImage>();
            // The flag above and the country image are both drawn from MySociatyData.
            CountryModel.Inst.LoadCountry(sociatyCountry, SociatySystemModel.Inst.MySociatyData.Country);

            //SociatyName名称
            Text sociatyName = panel.Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>();
            // The display name is the short tag in brackets followed by the name, e.g. NameSX "AB"
            // and Name "Wolves" give "[AB]Wolves".
            sociatyName.text = "[" + SociatySystemModel.Inst.MySociatyData.NameSX + "]" + SociatySystemModel.Inst.MySociatyData.Name;

            //首领
            Text presidentName = panel.Find("infoRoot/PresidentName/Text").GetComponent<Text>();
            presidentName.text = SociatySystemModel.Inst.MySociatyData.masterName;
            //名次
            Text sociatyRank = panel.Find("infoRoot/SociatyRank/Text").GetComponent<Text>();
            int rankValue = SociatySystemModel.Inst.MySociatyData.Rank;
            // A rank of 0 is shown as localized text instead of the number.
            sociatyRank.text = rankValue == 0 ? Lang.get("SociatyInfoWindow_6") : rankValue.ToString();
            //城池
            Text sociatyCityCount = panel.Find("infoRoot/SociatyCityCount/Text").GetComponent<Text>();
            sociatyCityCount.text = SociatySystemModel.Inst.MySociatyData.cityCount.ToString();
            //军团人数
            Text sociatyMemberCount = panel.Find("infoRoot/SociatyMemberCount/Text").GetComponent<Text>();
            // Shown as current over maximum, e.g. memberCount 18 and MaxMemberCount 30 give
            // "18/30".
            sociatyMemberCount.text = SociatySystemModel.Inst.MySociatyData.memberCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxMemberCount;


            //军团级别
            Text sociatyLevel = panel.Find("infoRoot/SociatyLevel/Text").GetComponent<Text>();
            sociatyLevel.text = Lang.get("Common_Level_4", SociatySystemModel.Inst.MySociatyData.Level);
            AorImage sociatyStage = panel.Find("infoRoot/SociatyLevel/SociatyAdvanceImage").GetComponent<AorImage>();
            AorText sociatyStageName = panel.Find("infoRoot/SociatyLevel/SociatyAdvanceText").GetComponent<AorText>();
            // The stage label key and the stage icon name are both built from CurSociatyStage,
            // e.g. stage 3 gives "SociatyStage3" and "icon_Stage3".
            sociatyStageName.text = Lang.get("SociatyStage" + SociatySystemModel.Inst.MySociatyData.CurSociatyStage);
            sociatyStage.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_Stage" + SociatySystemModel.Inst.MySociatyData.CurSociatyStage, (AorImage img) =>
            {
                // The image is resized to its sprite's native size once loading finishes.
                img.SetNativeSize();
            });
            //注释按钮
            AorButton infoBtn = panel.Find("infoRoot/infoBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(infoBtn, () =>
            {
                // The help text is rebuilt on every click: one line per
                // SociatySystemInfoHelpConfig entry, in the order GetConfigDic returns them.
                List<SociatySystemInfoHelpConfig> sysHelpConfigList = new List<SociatySystemInfoHelpConfig>();
                ConfigManager.Instance.GetConfigDic<SociatySystemInfoHelpConfig>(sysHelpConfigList);
                List<string> list = new List<string>();
                for (int i = 0; i < sysHelpConfigList.Count; i++)
                {
                    list.Add(sysHelpConfigList[i].info);
                }
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyInfoHelpWindow, ELoadType.Default, list);
            });
            //编辑
            AorButton bn_Edit = panel.Find("infoRoot/Btn_Edit").GetComponent<AorButton>();
            // The edit button is shown only to a President. The edit window gets a callback that
            // refreshes the current tab when it calls back.
            bn_Edit.gameObject.SetActive(SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President);
            UIUtils.JustAddOneButtonEvent(bn_Edit, () =>
            {
                CallBack _CallBack = new CallBack(() =>
                {
                    RefreshView();
                });
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditWindow, ELoadType.Default, _CallBack);

            });

            _Slider = panel.Find("infoRoot/Sld_Exp").GetComponent<Slider>();
            _EXp = panel.Find("infoRoot/Sld_Exp/Exp").GetComponent<Text>();
            // At maximum level the label switches to localized text, while the slider below is
            // still set from the two experience values.
            if (SociatySystemModel.Inst.MySociatyData.IsMaxLevel)
            {
                _EXp.text = Lang.get("LevelDetailWindow_9");
            }
            else
            {
                _EXp.text = SociatySystemModel.Inst.MySociatyData.CurrentLvExp + "/" + SociatySystemModel.Inst.MySociatyData.NextExp;
            }

            // The slider fraction is current over next, as floats: 250 and 1000 give 0.25.
            _Slider.value = (float)SociatySystemModel.Inst.MySociatyData.CurrentLvExp / (float)SociatySystemModel.Inst.MySociatyData.NextExp;

            //公告
            InputField _InputField = panel.Find("InputBG/InputField").GetComponent<InputField>();
            Text _inputText = panel.Find("InputBG/InputField/Text").GetComponent<Text>();
            // The field first shows the decoded private notice. It is disabled until Write is
            // pressed and uses _OnValidateInput to cap typed length.
            _InputField.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice);
            _InputField.enabled = false;
            _InputField.onValidateInput = _OnValidateInput;


            AorButton _BtnWriteNotice = panel.Find("BtnWriteNotice").GetComponent<AorButton>();
            AorButton _BtnSendNotice = panel.Find("BtnSendNotice").GetComponent<AorButton>();

            // Write turns the field on, focuses it, and swaps the Write button for the Send
            // button.
            UIUtils.JustAddOneButtonEvent(_BtnWriteNotice, () =>
            {

                _InputField.enabled = true;
                _InputField.Select();

                _inputText.gameObject.SetActive(true);
                _BtnSendNotice.gameObject.SetActive(true);

                _BtnWriteNotice.gameObject.SetActive(false);
            });
            // Send is hidden and its listeners are cleared before the permission branch, so
            // repeated InitPanel0 calls leave at most one send handler.
            _BtnSendNotice.gameObject.SetActive(false);
            _BtnSendNotice.onClick.RemoveAllListeners();

            // Write is visible only when the position has the SociatyNotice permission.
            _BtnWriteNotice.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SociatyNotice));
            if (SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SociatyNotice))
            {
                // For permitted users the stored privateNotice replaces the decoded text shown
                // above.
                _InputField.text = SociatySystemModel.Inst.MySociatyData.privateNotice;
                _BtnSendNotice.onClick.AddListener(() =>
                {
                    // Send only acts while the field is enabled, i.e. after Write has been
                    // pressed.
                    if (_InputField.enabled)
                    {
                        int inputLenght = GameUtils.GetStringInputLength(_InputField.text);
                        // Over 150 the text is not sent. If the text contains denied words, the
                        // masked text from result.Key goes back into the field and result.Value
                        // goes into the popup.
                        if (inputLenght > 150)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"), 0.5f, 0f);
                        }
                        else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputField.text))
                        {
                            var result = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_InputField.text);
                            _InputField.text = result.Key;
                            PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", result.Value));                         
                        }
                        else
                        {
                            // The notice is sent with m_currentNoticeType. On success, 0 stores it
                            // as the private notice and 1 as the public one, redisplays it
                            // decoded, stamps both change and watch time with now, and returns the
                            // field to read-only.
                            GameNetBase.getNet<SociatySystemNet>().SetNotice(m_currentNoticeType, _InputField.text, () =>
                            {
                                if (m_currentNoticeType.Equals(0))
                                {
                                    SociatySystemModel.Inst.MySociatyData.privateNotice = _InputField.text;
                                    _InputField.text =  GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice);
                                    SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(TimeKit.GetNowUnixTime());
                                    SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
                                }
                                else if (m_currentNoticeType.Equals(1))
                                {
                                    SociatySystemModel.Inst.MySociatyData.publicNotice = _InputField.text;
                                    _InputField.text = GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.publicNotice);
                                    SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(TimeKit.GetNowUnixTime());
                                    SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Public(TimeKit.GetNowUnixTime());
                                }

                                _InputField.enabled = false;
                                _BtnSendNotice.gameObject.SetActive(false);
                                _BtnWriteNotice.gameObject.SetActive(true);
                                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_7"), 0.5f, 0f);
                            });
                        }
                    }
                });
            }
            else
            {
               
                // Without permission the field stays disabled and neither button is shown.
                _BtnWriteNotice.gameObject.SetActive(false);
                _InputField.enabled = false;
                _BtnSendNotice.gameObject.SetActive(false);
                _BtnWriteNotice.gameObject.SetActive(false);
            }

            //结盟军团
            InitSociatyAlly(panel);
        }

        /// <summary>
        /// Management button of the ally section. It is looked up again and re-wired on every
        /// InitSociatyAlly.
        /// </summary>
        AorButton m_ManageMentBtn;
        /// <summary>
        /// Red point on the management button. It is set only for a President and re-initialised
        /// when the button is pressed.
        /// </summary>
        RedPointPref m_kRedPoint_1;
        AorText m_AllySociatyNameTxt;
        GameObject m_AllyIconObj;
        GameObject m_lineObj;
        /// <summary>
        /// Draws the ally section of the info tab. With AllyState Have it shows the ally's flag and
        /// name; otherwise it shows the gray placeholder and an empty name. In both cases only a
        /// President sees the management button, whose red point is re-initialised here. Called
        /// from InitPanel0 and from ally and name-change events with m_panelDic[0].
        /// </summary>
        private void InitSociatyAlly(Transform panel)
        {
            m_AllyIconObj = panel.Find("AllyBg/back/iconRoot").gameObject;
            GameObject m_GrayObj = panel.Find("AllyBg/back/Gray").gameObject;
            m_AllySociatyNameTxt = panel.Find("AllySociatyName").GetComponent<AorText>();
            m_ManageMentBtn = panel.Find("BtnManagement").GetComponent<AorButton>();
            // Each build of the section rebinds the button to SociatyAllyManageMentBtn.
            UIUtils.JustAddOneButtonEvent(m_ManageMentBtn, SociatyAllyManageMentBtn);

            if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have)
            {
                m_AllyIconObj.SetActive(true);
                m_GrayObj.SetActive(false);

                SociatyData.SetFlag(m_AllyIconObj.transform, SociatyAllyModel.Instance.AllyData.Icon, true, true);
                m_AllySociatyNameTxt.text = SociatyAllyModel.Instance.AllyData.Name;
                if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
                {
                    m_ManageMentBtn.gameObject.SetActive(true);
                    m_kRedPoint_1 = UIUtils.GetChild<RedPointPref>(m_ManageMentBtn.gameObject, "RedPointPref");
                    m_kRedPoint_1.InitSociatyAllyManage();
                }
                else
                {
                    m_ManageMentBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                m_AllyIconObj.SetActive(false);
                m_GrayObj.SetActive(true);
                m_AllySociatyNameTxt.text = "";
                if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
                {
                    m_ManageMentBtn.gameObject.SetActive(true);
                    m_kRedPoint_1 = UIUtils.GetChild<RedPointPref>(m_ManageMentBtn.gameObject, "RedPointPref");
                    m_kRedPoint_1.InitSociatyAllyManage();
                }
                else
                {
                    m_ManageMentBtn.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Records the first visit in player prefs before re-initialising the red point, so the red
        /// point reflects the stored flag, and then opens the ally window.
        /// </summary>
        private void SociatyAllyManageMentBtn()
        {
            if (!PlayerPrefsManager.Instance.GetSociatyAllyHasLooked())
            {
                PlayerPrefsManager.Instance.SetSociatyAllyHasLooked();
            }

            if (m_kRedPoint_1 != null)
            {
                m_kRedPoint_1.InitSociatyAllyManage();
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyAlly, ELoadType.Default);
        }

        private void OnSocNameChange(params object[] args)
        {
            // Returns without touching anything until the info tab has been loaded into slot 0.
            if (m_panelDic == null || m_panelDic.Count == 0 || m_panelDic[0] == null) return;

            Text sociatyName = m_panelDic[0].Find("infoRoot/SociatyNameBg/SociatyName").GetComponent<Text>();
            sociatyName.text = "[" + SociatySystemModel.Inst.MySociatyData.NameSX + "]" + SociatySystemModel.Inst.MySociatyData.Name;
        }

        /// <summary>
        /// Agree and relieve events both redraw the ally section from SociatyAllyModel.
        /// </summary>
        private void OnSociatyAllyAgree(params object[] args)
        {
            InitSociatyAlly(m_panelDic[0]);
        }

        /// <summary>
        /// args[0] is the sociaty uid and args[1] its new name. The cached ally name is updated,
        /// and the section redrawn, only when that uid is the current ally.
        /// </summary>
        private void OnSociatyNameChange(params object[] args)
        {
            string allyUid = args[0] as string;
            string allyName = args[1] as string;
            if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have && SociatyAllyModel.Instance.AllyData.Uid == allyUid)
            {
                SociatyAllyModel.Instance.AllyData.Name = allyName;
                InitSociatyAlly(m_panelDic[0]);
            }
        }
        /// <summary>
        /// 0 sorts members ascending through SelectDownToUp, 1 descending through SelectUpToDown.
        /// </summary>
        int mCurSortType = 0;//0是down 1是up
        /// <summary>
        /// The direction is stored in the arrow root's name. A root named "0" flips to "1" and
        /// ascending; any other name flips to "0" and descending; isInit forces "1" and ascending.
        /// The grid is then cleared, MemberList is re-sorted in the model, and one item is rebuilt
        /// per member.
        /// </summary>
        private void Panel1Sort(Transform root, bool isInit = false)
        {
            if (isInit)
            {
                root.name = "1";//ImgDown
                root.Find("0").gameObject.SetActive(false);
                root.Find("1").gameObject.SetActive(true);
                this.mCurSortType = 0;
            }
            else
            {
                if (root.name == "0")
                {
                    root.name = "1";//ImgDown
                    root.Find("0").gameObject.SetActive(false);
                    root.Find("1").gameObject.SetActive(true);
                    this.mCurSortType = 0;
                }
                else
                {
                    root.name = "0";//ImgUp
                    root.Find("0").gameObject.SetActive(true);
                    root.Find("1").gameObject.SetActive(false);
                    this.mCurSortType = 1;
                }
            }

            // The grid is found through the instance name "Panel1(Clone)" under root, which is the
            // name Unity gives the instantiated member panel.
            GridLayoutGroup _GridLayoutGroup = this.transform.Find("root/Panel1(Clone)/ScrollList/Panel").GetComponent<GridLayoutGroup>();
            // Old rows are removed right away. New rows appear only after AorLoadObj delivers the
            // prefab.
            UIUtils.ClearChildren(_GridLayoutGroup.transform);
            if (mCurSortType == 0)
            {
                SelectDownToUp();

            }
            else
            {
                SelectUpToDown();
            }
            // The sort above replaced the model's MemberList with a new list, so this picks up the
            // sorted order. nowDataList is shared with the invitation list, and whichever
            // assignment came last decides what RefreshItem4 reads.
            nowDataList = SociatySystemModel.Inst.MySociatyData.MemberList;
            AorLoadObj("TSUprefabs/SociatySystemView/Item/SociatyMemberItem", (UnityEngine.Object sociatyMemberItemFab) =>
            {
                mSociatyMemberItemFab = sociatyMemberItemFab as GameObject;
                for (int i = 0; i < nowDataList.Count; i++)
                {
                    GameObject memberItem = UIUtils.AddChild(mSociatyMemberItemFab, _GridLayoutGroup.transform);
                    SociatyMemberItem script = memberItem.GetComponent<SociatyMemberItem>();

                    // If the prefab has no SociatyMemberItem, the component is added so InitView
                    // can still run.
                    if (!script)
                    {
                        script = memberItem.AddComponent<SociatyMemberItem>();
                    }

                    script.InitView(nowDataList[i], this, i, nowDataList);
                }
                // ModifyMemberItemPosition turns the grid off while placing rows by hand. It is
                // switched back on here afterwards.
                ModifyMemberItemPosition();
                _GridLayoutGroup.enabled = true;
            });
        }
        //军团成员
        private void InitPanel1(Transform panel)
        {
            // Builds the member tab. It hides the top bar, wires the sort headers, shows buttons
            // by permission, and finally sorts by position ascending and wires the shared buttons.
            mTop.gameObject.SetActive(false);
            AorButton infoBtn = panel.Find("root/infoBtn").GetComponent<AorButton>();
            AorButton position = panel.Find("root/position").GetComponent<AorButton>();
            AorButton contribution = panel.Find("root/contribution").GetComponent<AorButton>();
            AorButton lastLoginTime = panel.Find("root/lastLoginTime").GetComponent<AorButton>();
            AorButton level = panel.Find("root/level").GetComponent<AorButton>();
            AorButton applyBtn = panel.Find("BtnRoot/apply").GetComponent<AorButton>();
            AorButton inviteBtn = panel.Find("BtnRoot/invitation").GetComponent<AorButton>();
            AorButton recuritingSet = panel.Find("BtnRoot/RecruitingSet").GetComponent<AorButton>();
            // This local mRoot hides the field of the same name. The apply and invitation
            // sub-panels are parented to this panel's PanelRoot.
            Transform mRoot = panel.Find("PanelRoot");

            RedPointPref redPointPref = panel.Find("BtnRoot/apply/RedPointPref").GetComponent<RedPointPref>();
            // Without the ApplyJoin permission the red point is hooked at once. With it, the apply
            // list is fetched first and the red point is hooked in the callback.
            if (!SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.ApplyJoin))
            {
                redPointPref.Init(RedPointType.Union_UntreatedApply);
            }
            else
            {
                GameNetBase.getNet<SociatySystemNet>().GetApply(() => {
                    redPointPref.Init(RedPointType.Union_UntreatedApply);
                });
            }
            // The recruiting, invite and apply buttons are each visible only for positions holding
            // the matching permission.
            recuritingSet.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.Set_Recruiting));
            inviteBtn.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.InvitedJoin));
            applyBtn.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.ApplyJoin));
            //申请审批    ApplyJoin
            UIUtils.JustAddOneButtonEvent(applyBtn, () =>
            {
                // The sub-panel is created on first use. The overloaded Unity == reports a
                // destroyed window as null, and in that case the loaded object is destroyed
                // instead of attached.
                if (mApply == null)
                {
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyInfoPanel/apply", (GameObject go) =>
                    {
                        if (this == null)
                        {
                            GameObject.Destroy(go.gameObject);
                        }
                        if (this)
                        {
                            go.transform.SetParent(mRoot, false);

                            mApply = go.transform;
                            InitApplyPanel();
                        }
                    });
                }
                else
                {
                    mApply.gameObject.SetActive(true);
                    InitApplyPanel();
                }
            });
            // A sub-panel that already exists is re-initialised on every member-tab init, and
            // InitApplyPanel also fades it in.
            if (mApply != null)
            {
                InitApplyPanel();
            }
            //邀请
            UIUtils.JustAddOneButtonEvent(inviteBtn, () =>
            {
                if (mInvitation == null)
                {
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyInfoPanel/invitation", (GameObject go) =>
                    {
                        if (this == null)
                        {
                            GameObject.Destroy(go.gameObject);
                        }
                        if (this)
                        {
                            go.transform.SetParent(mRoot, false);

                            mInvitation = go.transform;
                            InitInvitationPanel();
                        }
                    });
                }
                else
                {
                    mInvitation.gameObject.SetActive(true);
                    InitInvitationPanel();
                }
            });


            //招募设置
            UIUtils.JustAddOneButtonEvent(recuritingSet, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyRecruitWindow, ELoadType.Default);
            });

            // Each header's arrow root is the first child of the header's inner node. Panel1Sort
            // toggles its "0" and "1" children.
            Transform rootPosition = position.transform.Find("position").GetChild(0);
            Transform rootcContribution = contribution.transform.Find("contribution").GetChild(0);
            Transform rootLastLoginTime = lastLoginTime.transform.Find("lastLoginTime").GetChild(0);
            Transform rootLevel = level.transform.Find("level").GetChild(0);

            // Each header shows only its own arrow and sets mSortEnum before calling Panel1Sort,
            // because SelectUpToDown and SelectDownToUp choose their key from mSortEnum.
            UnityAction action = () =>
            {

                mSortEnum = SortEnum.position;

                rootPosition.gameObject.SetActive(true);
                rootcContribution.gameObject.SetActive(false);
                rootLastLoginTime.gameObject.SetActive(false);
                rootLevel.gameObject.SetActive(false);
                Panel1Sort(rootPosition);
            };
            UIUtils.JustAddOneButtonEvent(position, action);

            UIUtils.JustAddOneButtonEvent(contribution, () =>
            {
                rootPosition.gameObject.SetActive(false);
                rootcContribution.gameObject.SetActive(true);
                rootLastLoginTime.gameObject.SetActive(false);
                rootLevel.gameObject.SetActive(false);
                mSortEnum = SortEnum.contribution;
                Panel1Sort(rootcContribution);
            });

            UIUtils.JustAddOneButtonEvent(lastLoginTime, () =>
            {
                rootPosition.gameObject.SetActive(false);
                rootcContribution.gameObject.SetActive(false);
                rootLastLoginTime.gameObject.SetActive(true);
                rootLevel.gameObject.SetActive(false);
                mSortEnum = SortEnum.lastLoginTime;
                Panel1Sort(rootLastLoginTime);
            });

            UIUtils.JustAddOneButtonEvent(level, () =>
            {

                rootPosition.gameObject.SetActive(false);
                rootcContribution.gameObject.SetActive(false);
                rootLastLoginTime.gameObject.SetActive(false);
                rootLevel.gameObject.SetActive(true);
                mSortEnum = SortEnum.level;
                Panel1Sort(rootLevel);
            });

            UIUtils.JustAddOneButtonEvent(infoBtn, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyEditorWindow, ELoadType.Default, 0);
            });

            // Each init of the tab starts from position order, ascending, with only the position
            // arrow visible.
            mSortEnum = SortEnum.position;

            rootPosition.gameObject.SetActive(true);
            rootcContribution.gameObject.SetActive(false);
            rootLastLoginTime.gameObject.SetActive(false);
            rootLevel.gameObject.SetActive(false);
            Panel1Sort(rootPosition, true);
            InitBtnRoot(panel);
        }
        /// <summary>
        /// Member sort keys chosen by the headers of the member tab.
        /// </summary>
        public enum SortEnum
        {
            position,
            level,
            contribution,
            lastLoginTime

        }

        /// <summary>
        /// Key used by SelectUpToDown and SelectDownToUp. Each header click sets it before sorting.
        /// </summary>
        SortEnum mSortEnum = SortEnum.position;
        /// <summary>
        /// Replaces the model's MemberList with a new list sorted descending on the mSortEnum key.
        /// A null list is left as it is. For lastLoginTime, online members come first and then
        /// later login times first.
        /// </summary>
        private void SelectUpToDown()
        {
            if (SociatySystemModel.Inst.MySociatyData.MemberList == null)
            {
                return;
            }
            switch (mSortEnum)
            {
                case SortEnum.position:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.Position).ToList();
                    break;

                case SortEnum.level:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.Level).ToList();
                    break;

                case SortEnum.lastLoginTime:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.onLine)
                            .ThenByDescending(v => v.LastLoginTime)
                            .ToList();
                    break;

                case SortEnum.contribution:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderByDescending(v => v.Contribution).ToList();
                    break;
            }
        }

        /// <summary>
        /// Ascending counterpart of SelectUpToDown. For lastLoginTime, members with onLine false
        /// come first, then earlier login times.
        /// </summary>
        private void SelectDownToUp()
        {
            if (SociatySystemModel.Inst.MySociatyData.MemberList == null)
            {
                return;
            }
            switch (mSortEnum)
            {
                case SortEnum.position:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Position).ToList();
                    break;

                case SortEnum.level:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Level).ToList();
                    break;

                case SortEnum.lastLoginTime:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.onLine)
                            .ThenBy(v => v.LastLoginTime)
                            .ToList();
                    break;

                case SortEnum.contribution:
                    SociatySystemModel.Inst.MySociatyData.MemberList =
                        SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Contribution).ToList();
                    break;
            }
        }


        /// <summary>
        /// Member row prefab, kept from the last AorLoadObj in Panel1Sort.
        /// </summary>
        private GameObject mSociatyMemberItemFab;
        /// <summary>
        /// Removes the row whose SociatyMemberItem data has the kicked uid, if the member panel is
        /// loaded, and then lays out the remaining rows again. Object.Destroy takes effect at the
        /// end of the frame, not immediately.
        /// </summary>
        private void SociatyMemberKickOut(params object[] args)
        {
            string uid = args[0] as string;
            Transform memberPanel = this.transform.Find("root/Panel1(Clone)");
            if (null == memberPanel)
            {
                return;
            }
            GridLayoutGroup _GridLayoutGroup = memberPanel.Find("ScrollList/Panel").GetComponent<GridLayoutGroup>();
            GameObject delitem = null;
            int count = _GridLayoutGroup.transform.childCount;
            for (int i = 0; i < count; i++)
            {
                Transform item = _GridLayoutGroup.transform.GetChild(i);
                var ret = item.GetComponent<SociatyMemberItem>().CurrentData.Uid;
                if (ret == uid)
                {
                    delitem = item.gameObject;
                    break;
                }
            }
            if (null != delitem)
            {

                UnityEngine.Object.Destroy(delitem);
            }
            ModifyMemberItemPosition();
        }

        private void SociatyGetContributeAward(params object[] args)
        {
            // Claiming a contribution award rebuilds the info tab's buttons, which grays the award
            // button when the count is non-zero, and re-hooks the tab red points.
            InitBtnRoot(m_panelDic[0]);
            RefreshRedPoint();
        }

        private void SociatyNoticeUpdate(params object[] args)
        {
            // Only the text component under the input field is updated, with the decoded private
            // or public notice chosen by m_currentNoticeType.
            if (m_panelDic != null && m_panelDic.Count > 0)
            {
                Transform panel = m_panelDic[0];
                if (null != panel)
                {
                    AorText _Text = panel.Find("InputBG/InputField/Text").GetComponent<AorText>();
                    _Text.text = (m_currentNoticeType == 0 ? GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.privateNotice) : GameUtils.DecodeLocationText(SociatySystemModel.Inst.MySociatyData.publicNotice));
                }
            }
        }
        //修改军团成员位置
        public void ModifyMemberItemPosition(bool isLast = false)
        {
            // Lays out member rows by hand in MemberList order. Row j is matched to its child by
            // Uid and placed at y = -cellY/2 - (cellY+spacingY)*j - title_height*k, where k counts
            // earlier members with ShowSetPositionRoot. Example: cellY 100, spacingY 10, member 1
            // flagged: rows at -50, -160 and -50-220-57 = -327, and the container height becomes
            // 3*110 + 57 = 387.
            GridLayoutGroup _GridLayoutGroup = transform.Find("root/Panel1(Clone)/ScrollList/Panel").GetComponent<GridLayoutGroup>();
            _GridLayoutGroup.enabled = false;
            var items = SociatySystemModel.Inst.MySociatyData.MemberList;
            int beforeCount = 0;
            float title_height = 57;
            // Start point is the center of the first cell: half the cell width across and half the
            // cell height down.
            Vector3 pos = new Vector3(_GridLayoutGroup.cellSize.x * 0.5f, -1 * _GridLayoutGroup.cellSize.y * 0.5f, 0f);
            for (int j = 0; j < items.Count; j++)
            {
                Transform child = null;
                {
                    int count = _GridLayoutGroup.transform.childCount;
                    for (int i = 0; i < count; i++)
                    {
                        Transform item = _GridLayoutGroup.transform.GetChild(i);
                        var ret = item.GetComponent<SociatyMemberItem>().CurrentData.Uid;
                        if (ret == items[j].Uid)
                        {
                            child = item;
                            break;
                        }
                    }
                }
                RectTransform itemRect = child as RectTransform;
                Vector3 temp = pos;
                // k (beforeCount) is increased only after row j is placed, so a flagged member
                // pushes down the rows after it, not itself.
                temp.y = pos.y - (_GridLayoutGroup.cellSize.y + _GridLayoutGroup.spacing.y) * j - beforeCount * title_height;
                itemRect.anchoredPosition3D = temp;
                if (items[j].ShowSetPositionRoot)
                {
                    beforeCount++;
                }
            }
            RectTransform all = _GridLayoutGroup.transform as RectTransform;
            var allSizeDelta = all.sizeDelta;
            allSizeDelta.y = items.Count * (_GridLayoutGroup.cellSize.y + _GridLayoutGroup.spacing.y) + beforeCount * title_height;
            all.sizeDelta = allSizeDelta;
            // With isLast and more than 4 members, the container is moved up by title_height.
            if (isLast && items.Count > 4)
            {
                Vector3 temp = all.anchoredPosition3D;
                temp.y += title_height;
                all.anchoredPosition3D = temp;
            }
        }

        //城池列表
        void SelectCityUpToDown(int type)
        {
            // Sorts the city list for the city tab by type code: 1 uses config.type ascending, 2
            // uses mini-data level descending, 3 uses config power descending. Any other code
            // leaves the list unchanged.
            if (m_SociatyCityDataList == null)
            {
                return;
            }
            switch (type)
            {
                case 1:
                    m_SociatyCityDataList =
                        m_SociatyCityDataList.OrderBy(v => v.config.type).ToList();
                    break;
                case 2:
                    m_SociatyCityDataList =
                        m_SociatyCityDataList.OrderByDescending(v => v.GetMiniData().Lv).ToList();
                    break;
                case 3:
                    m_SociatyCityDataList =
                        m_SociatyCityDataList.OrderByDescending(v => v.config.Power).ToList();
                    break;

            }
        }
        /// <summary>
        /// Counterpart of SelectCityUpToDown: 1 uses config.type descending, 2 level ascending, 3
        /// power ascending. Any other code leaves the list unchanged.
        /// </summary>
        void SelectCityDownToUp(int type)
        {
            if (m_SociatyCityDataList == null)
            {
                return;
            }
            switch (type)
            {
                case 1:
                    m_SociatyCityDataList =
                        m_SociatyCityDataList.OrderByDescending(v => v.config.type).ToList();
                    break;
                case 2:
                    m_SociatyCityDataList =
                        m_SociatyCityDataList.OrderBy(v => v.GetMiniData().Lv).ToList();
                    break;
                case 3:
                    m_SociatyCityDataList =
                        m_SociatyCityDataList.OrderBy(v => v.config.Power).ToList();
                    break;

            }
        }
        //城池列表基础信息
        private void InitPanel2(Transform panel)
        {
            // Builds the city tab: hooks red points, sets button visibility and handlers, prepares
            // a default city order, then sorts by city type and fills the scroll list.
            mTop.gameObject.SetActive(true);
            mTittle.text = Lang.get("Guild_name11");
            m_CityMyScrollList = panel.Find("ScrollList").GetComponent<MyScrollList>();
            AorText cityNumber = panel.Find("root/cityNumber").GetComponent<AorText>();
            AorButton city = panel.Find("root/city").GetComponent<AorButton>();
            AorButton level = panel.Find("root/level").GetComponent<AorButton>();
            AorButton power = panel.Find("root/power").GetComponent<AorButton>();
            AorButton infoBtn = panel.Find("root/infoBtn").GetComponent<AorButton>();
            AorButton btnFight = panel.Find("Btns/BtnFight").GetComponent<AorButton>();
            AorButton btnOuccpyCity = panel.Find("Btns/BtnOuccpyCity").GetComponent<AorButton>();
            RedPointPref btnOuccpyCityRedPointPref = panel.Find("Btns/BtnOuccpyCity/RedPointPref").GetComponent<RedPointPref>();
            btnOuccpyCityRedPointPref.Init(RedPointType.Union_OuccpyCity);
            AorButton btnStage = panel.Find("Btns/BtnStage").GetComponent<AorButton>();
            RedPointPref btnStageRedPointPref = panel.Find("Btns/BtnStage/RedPointPref").GetComponent<RedPointPref>();
            btnStageRedPointPref.Init(RedPointType.Union_UpStage);

            AorButton btnBuilding = panel.Find("Btns/BtnBuilding").GetComponent<AorButton>();
            // The building button is hidden here, although its handler is still wired further
            // down.
            btnBuilding.gameObject.SetActive(false);

            AorButton btnAward = panel.Find("Btns/BtnAward").GetComponent<AorButton>();
            // The award button appears only when the occupied-city list exists and is not empty.
            btnAward.gameObject.SetActive((SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList != null && SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Count > 0));
            // Listeners are cleared first, so each InitPanel2 call keeps a single award
            // handler.
            btnAward.onClick.RemoveAllListeners();
            btnAward.onClick.AddListener(SociatyAwardEvent);


            // A null model list becomes an empty list. SetStar runs on each city before the star
            // flag is read for ordering.
            m_SociatyCityDataList = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList ?? new List<SociatyCityData>();

            foreach (var item in m_SociatyCityDataList)
            {
                item.SetStar();
            }
            // Default order: starred cities first, then TownType, Lv and SID, each descending.
            // LINQ ordering is stable, so the later Panel2Sort keeps this order among cities with
            // equal sort keys.
            m_SociatyCityDataList = m_SociatyCityDataList.OrderByDescending(p => p.IsStar).ThenByDescending(p => p.TownType)
                .ThenByDescending(v => v.Lv)
                .ThenByDescending(p => p.SID)
                .ToList();

            // Shown as occupied city count over maximum, both from MySociatyData.
            cityNumber.text = Lang.get("Sociaty_City_Num", SociatySystemModel.Inst.MySociatyData.cityCount, SociatySystemModel.Inst.MySociatyData.MaxCityCount);//已圈地城池9/10

            // The send-fight button is visible only with the SociatyFight permission.
            btnFight.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SociatyFight));
            UnityAction _actionNew = ()=> {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatySendFight, ELoadType.Default);
            };
            UIUtils.JustAddOneButtonEvent(btnFight, _actionNew);
          
            UIUtils.JustAddOneButtonEvent(btnOuccpyCity, () =>
            {
                // The attack-city panel is created once under this tab's panel. Later clicks show
                // it again and rebuild its list through InitOuccpyCityPanel.
                if (null == OuccpyCityPanel)
                {                
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyInfoPanel/FightCityPanel", (GameObject go) =>
                    {
                        if (this == null)
                        {
                            GameObject.Destroy(go.gameObject);
                        }
                        if (this)
                        {
                            go.transform.SetParent(panel, false);

                            OuccpyCityPanel = go.transform;
                            ouccpyCityPanel_Anim = OuccpyCityPanel.Find("root").GetComponent<AorUIAnimator>();
                            InitOuccpyCityPanel(OuccpyCityPanel);
                        }
                    });
                }
                else
                {
                    OuccpyCityPanel.gameObject.SetActive(true);
                    InitOuccpyCityPanel(OuccpyCityPanel);
                }
            });

            //进阶
            UIUtils.JustAddOneButtonEvent(btnStage, () =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyUpStageWindow, ELoadType.Default);
            });
            //详细注释
            UIUtils.JustAddOneButtonEvent(infoBtn, () =>
            {
                // The city help window gets one localized tip and a fixed position.
                string resultStr = Lang.get("SociatyCityHelpTips");
                List<string> sociatyCityHelpTipsList = new List<string>();
                sociatyCityHelpTipsList.Add(resultStr);
                Vector3 pos = new Vector3(-23, 180, 0);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyInfoHelpWindow, ELoadType.Default, sociatyCityHelpTipsList, pos);
            });

            UIUtils.JustAddOneButtonEvent(btnBuilding, () =>
            {
                // The building info panel is created on first use under this tab's panel and shown
                // with null. Later clicks show the existing one.
                if (null == buildingInfoPanel)
                {
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyInfoPanel/buildingPanel", (GameObject go) =>
                   {
                       if (this == null)
                       {
                           GameObject.Destroy(go.gameObject);
                       }
                       if (this)
                       {
                           go.transform.SetParent(panel, false);
                           buildingInfoPanel = go.GetComponent<MapBuildingInfoPanel>();
                           buildingInfoPanel.ShowPanel(null);
                       }

                   }); 
                }
                else
                {
                    buildingInfoPanel.ShowPanel(null);
                }
            });

            //城池
            Transform root_city = city.transform.Find("root").GetChild(0);
            // Each city header's arrow root is the first child of its "root" node. Panel2Sort
            // toggles its "0" and "1" children.
            Transform root_level = level.transform.Find("root").GetChild(0);
            Transform root_power = power.transform.Find("root").GetChild(0);
            // Each header sets panel2SortIndex before Panel2Sort, because that index is the type
            // code passed to the city sort methods.
            UnityAction mActionSoicatyLevel = () =>
            {
                root_city.gameObject.SetActive(true);
                root_level.gameObject.SetActive(false);
                root_power.gameObject.SetActive(false);

                panel2SortIndex = 1;
                Panel2Sort(root_city);
            };
            UIUtils.JustAddOneButtonEvent(city, mActionSoicatyLevel);

            //级别
            UIUtils.JustAddOneButtonEvent(level, () =>
            {
                root_city.gameObject.SetActive(false);
                root_level.gameObject.SetActive(true);
                root_power.gameObject.SetActive(false);

                panel2SortIndex = 2;
                Panel2Sort(root_level);
            });

            //战力
            UIUtils.JustAddOneButtonEvent(power, () =>
            {
                root_city.gameObject.SetActive(false);
                root_level.gameObject.SetActive(false);
                root_power.gameObject.SetActive(true);

                panel2SortIndex = 3;
                Panel2Sort(root_power);
            });
            // Each init starts with the city-type arrow visible and sorts with isInit set.
            root_city.gameObject.SetActive(true);
            root_level.gameObject.SetActive(false);
            root_power.gameObject.SetActive(false);

            panel2SortIndex = 1;
            Panel2Sort(root_city, true);
        }

        private void OnStarChangeEevent(params object[] obj)
        {
            // Redraws the city tab only while it is the current tab.
            if (m_currentIndex.Equals(2))
            {
                InitPanel2(m_currentPanel);
            }
        }

        //领取奖励
        private void SociatyAwardEvent()
        {
            // City info for the own sociaty uid is fetched first, and the award window opens in
            // the callback.
            GameNetBase.getNet<SociatySystemNet>().GetCityInfo(SociatySystemModel.Inst.MySociatyData.Uid, () => {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyCityAwardWindow, ELoadType.Default);
            });
        }

        int panel2SortIndex;//1.城池、2.等级、3.战力
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="root"></param>
        private void Panel2Sort(Transform root, bool isInit = false)
        {
            // The direction is stored in the arrow root's name. With isInit, or when the name is
            // "0", the name becomes "1", child "0" is shown and SelectCityUpToDown runs. Otherwise
            // the name becomes "0", child "1" is shown and SelectCityDownToUp runs. The list is
            // redrawn in both cases.
            if (isInit)
            {
                root.name = "1";//ImgDown
                root.Find("0").gameObject.SetActive(true);
                root.Find("1").gameObject.SetActive(false);
                SelectCityUpToDown(panel2SortIndex);
            }
            else
            {
                if (root.name == "0")
                {
                    root.name = "1";//ImgDown
                    root.Find("0").gameObject.SetActive(true);
                    root.Find("1").gameObject.SetActive(false);
                    SelectCityUpToDown(panel2SortIndex);
                }
                else
                {
                    root.name = "0";//ImgUp
                    root.Find("0").gameObject.SetActive(false);
                    root.Find("1").gameObject.SetActive(true);
                    SelectCityDownToUp(panel2SortIndex);
                }
            }
            InitPanel2List();
        }

        void InitPanel2List()
        {
            // The scroll list gets the row count and InitOccupyItem. Rows index
            // m_SociatyCityDataList, so the count comes from that same list.
            m_CityMyScrollList.StartUpdataDragInfo(m_SociatyCityDataList.Count, InitOccupyItem, "TSUprefabs/SociatySystemView/Item/SociatyOccupyItem");
        }

        void InitOccupyItem(Transform t, int index)
        {
            // Each row gets the city at its index and a reference to this window.
            SociatyOccupyItem item = t.GetComponent<SociatyOccupyItem>();
            item.InitData(m_SociatyCityDataList[index], this);
        }

        /// <summary>
        /// 科技列表
        /// </summary>
        /// <param name="panel"></param>
        private UITextAnimation techNumberAnimation;
        private void InitPanel3(Transform panel)
        {
            // The tech list is rebuilt only while isInit is true; on later calls only the tech
            // number text is refreshed.
            mTop.gameObject.SetActive(true);
            mTittle.text = Lang.get("Guild_name15");
            AorText techNumber = UIUtils.GetChild<AorText>(panel, "root/icon/techNumber");
            techNumberAnimation = UIUtils.GetChild<UITextAnimation>(panel, "root/icon/techNumber");
            MyScrollList scrollList = UIUtils.GetChild<MyScrollList>(panel, "ScrollList");
            if (isInit)
            {
                isInit = false;
                scrollList.StartUpdataDragInfo(SociatySystemModel.Inst.MySociatyData.SociatyTecDataList.Count, TechItemInit, techItem);
                techNumber.text = GameUtils.NumToFormatString(SociatySystemModel.Inst.MySociatyData.TechNumber);
            }
            else
            {
                techNumber.text = GameUtils.NumToFormatString(SociatySystemModel.Inst.MySociatyData.TechNumber);
            }
        }

        private void TechNumberChange()
        {
            // Animates the number to the current TechNumber. techNumberAnimation is set only once
            // InitPanel3 has run.
            techNumberAnimation.SetValue(SociatySystemModel.Inst.MySociatyData.TechNumber);
        }

        private void TechItemInit(Transform tran, int index)
        {

            // Tech rows read SociatyTecDataList by the index the scroll list passes in.
            SociatyTecItem item = tran.GetComponent<SociatyTecItem>();
            item.InitView(SociatySystemModel.Inst.MySociatyData.SociatyTecDataList[index]);
        }

        //军团队伍列表
        private void InitPanel4(Transform panel)
        {
            // Team data is fetched first. Everything else, including the row order and count, is
            // built in the callback.
            mTop.gameObject.SetActive(true);
            mTittle.text = Lang.get("Guild_name16");
            MyScrollList teamList = UIUtils.GetChild<MyScrollList>(panel, "ScrollList");
            AorText teamNumberAorText = UIUtils.GetChild<AorText>(panel, "teamNumber/value");
            GameNetBase.getNet<SociatySystemNet>().GetSociatyTeamInfo(() => {

                // Shown as created teams over open team IDs, e.g. 2 created of 4 open gives "2/4".
                teamNumberAorText.text = SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.Count + "/" + SociatySystemModel.Inst.MySociatyData.openTeamIDList.Count;
                list.Clear();
                // Sorts open team IDs ascending in place. The comparer returns 1 when x > y and -1
                // otherwise.
                SociatySystemModel.Inst.MySociatyData.openTeamIDList.Sort((int x, int y) =>
                {
                    return x > y ? 1 : -1;
                });

                // Created teams are inserted at the front and open ones without data are appended.
                // Open IDs [1,2,3,4] with teams 2 and 3 created give [3,2,1,4].
                for (int i = 0; i < SociatySystemModel.Inst.MySociatyData.openTeamIDList.Count; i++)
                {
                    int openteamid = SociatySystemModel.Inst.MySociatyData.openTeamIDList[i];
                    if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(openteamid))
                        list.Insert(0, openteamid);

                    else
                        list.Add(openteamid);
                }



                // Rows shown are the created teams, plus one extra slot for a President while open
                // IDs remain. In the example above, a President sees 3 rows (3,2,1) and anyone
                // else sees 2.
                int enableCount = SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.Count;
                if ((enableCount < SociatySystemModel.Inst.MySociatyData.openTeamIDList.Count) && (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President))
                {
                    enableCount++;

                }

                teamList.StartUpdataDragInfo(enableCount, SociatyTeamItemInit, teamItemPath);
            });



        }

        private void SociatyTeamItemInit(Transform tran, int index)
        {
            // A fresh SociatyTeamData is built from the listed ID and is replaced by the stored
            // data when that team exists.
            SociatyTeamItem item = tran.GetComponent<SociatyTeamItem>();

            SociatyTeamData data = new SociatyTeamData(list[index]);
            if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(data.TeamID))
            {
                data = SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[data.TeamID];
            }
            item.InitData(data, this);
        }


        /// <summary>
        /// Fills the application sub-panel. It returns at once without the ApplyJoin permission. It
        /// fades the panel in, marks applications as checked, draws the apply list after dropping
        /// applicants who are already members, and wires close, refuse and agree.
        /// </summary>
        public void InitApplyPanel()
        {
            if (!SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.ApplyJoin))
            {
                return;
            }
            mApply.Find("root").GetComponent<AorUIAnimator>().fadeIN(true);
            SociatySystemModel.Inst.HasCheckApply = true;
            MyScrollList _MyScrollList = mApply.Find("root/ScrollList").GetComponent<MyScrollList>();

            AorRawImage _Background = mApply.Find("root/Background").GetComponent<AorRawImage>();
            _Background.LoadImage("Texture/Common/bg_common_04");

            // Removes applicants whose uid is already in MemberList from the model, then sizes the
            // scroll list from applyDataList.
            CallBack _CallBack = () =>
            {

                List<SociatyMemberData> _sociatyMemberData = SociatySystemModel.Inst.MySociatyData.MemberList;
                applyDataList = SociatySystemModel.Inst.MySociatyData.GetApplyList();
                for (int i = 0; i < applyDataList.Count; i++)
                {
                    SociatyMemberData _tempData = _sociatyMemberData.Find((SociatyMemberData v) =>
                    {
                        return v.Uid == applyDataList[i].Uid;
                    });
                    if (_tempData != null)
                    {
                        SociatySystemModel.Inst.MySociatyData.RemoveApplyData(_tempData);
                    }
                }
                _MyScrollList.StartUpdataDragInfo(applyDataList.Count, RefreshItem3, "TSUprefabs/SociatySystemView/Item/SociatyApplyItem");
            };
            // applyDataList is read before the callback so RefreshItem3 indexes the list that was
            // counted.
            applyDataList = SociatySystemModel.Inst.MySociatyData.GetApplyList();
            _CallBack();
            //相关属性
            AorButton _BtnRefuse = mApply.Find("root/back/BtnRefuse").GetComponent<AorButton>();
            AorButton _BtnAgree = mApply.Find("root/back/BtnAgree").GetComponent<AorButton>();
            Text _TextMemberCount = mApply.Find("root/back/Text").GetComponent<Text>();

            AorButton _close = mApply.Find("root/close").GetComponent<AorButton>();

            // Close fades the panel out and deactivates it when the fade ends.
            UIUtils.JustAddOneButtonEvent(_close, () =>
            {
                mApply.Find("root").GetComponent<AorUIAnimator>().fadeOUT(IsCloseAudio, () =>
                {
                    mApply.gameObject.SetActive(false);
                });

            });

            //拒绝
            UIUtils.JustAddOneButtonEvent(_BtnRefuse, () =>
            {
                // With no applications the panel just hides. Otherwise every applicant uid is
                // joined with commas, e.g. "11,12,13", and sent with flag 0. The panel fades out
                // at once, while the response later clears the apply data and redraws.
                int applyCount = SociatySystemModel.Inst.MySociatyData.GetApplyList().Count;
                if (applyCount.Equals(0))
                {
                    mApply.gameObject.SetActive(false);
                    return;
                }

                string _uids = "";
                List<SociatyMemberData> list = SociatySystemModel.Inst.MySociatyData.GetApplyList();
                for (int i = 0; i < applyCount; i++)
                {
                    _uids += list[i].Uid;
                    if (i != applyCount - 1)
                    {
                        _uids += ",";
                    }
                }
                GameNetBase.getNet<SociatySystemNet>().CheckApply(_uids, 0, (ErlArray erlArray) =>
                {
                    SociatySystemModel.Inst.MySociatyData.ClearApplyData();
                    RefreshView();
                    InitApplyPanel();
                });
                mApply.Find("root").GetComponent<AorUIAnimator>().fadeOUT(IsCloseAudio, () =>
                {
                    mApply.gameObject.SetActive(false);
                });
            });

            // 同意 
            int _currentCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
            // _currentCount is captured when the panel is initialised, and the agree handler below
            // uses this value to compute free slots.
            _TextMemberCount.text = Lang.get("SociatyInfoWindow_11") + " " + _currentCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxMemberCount;
            UIUtils.JustAddOneButtonEvent(_BtnAgree, () =>
            {//同意                
                // When the sociaty is full and applications are pending, the apply data is cleared
                // locally and the view redrawn, with nothing sent.
                if (SociatySystemModel.Inst.MySociatyData.MemberList.Count >= SociatySystemModel.Inst.MySociatyData.MaxMemberCount
                    && SociatySystemModel.Inst.MySociatyData.GetApplyList().Count > 0)
                {

                    //此时军团人数已达上限
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_12"), 0.5f, 0f);
                    SociatySystemModel.Inst.MySociatyData.ClearApplyData();
                    RefreshView();
                    InitApplyPanel();
                }
                else
                {
                    List<SociatyMemberData> applyData = SociatySystemModel.Inst.MySociatyData.GetApplyList();
                    int applyCount = applyData.Count;
                    // Accepts at most the free slots, taken from the front of the apply list: Max
                    // 30, count 27 and 5 applicants give 3 uids.
                    if (_currentCount < SociatySystemModel.Inst.MySociatyData.MaxMemberCount && applyCount > 0)
                    {
                        int _count = SociatySystemModel.Inst.MySociatyData.MaxMemberCount - _currentCount;
                        _count = _count < applyCount ? _count : applyCount;

                        string _uids = "";
                        for (int i = 0; i < _count; i++)
                        {
                            _uids += applyData[i].Uid;
                            if (i != _count - 1)
                            {
                                _uids += ",";
                            }
                        }

                        // Sent with flag 1. If the server returns a different number of entries
                        // than were sent, a float message is shown before the local lists are
                        // updated.
                        GameNetBase.getNet<SociatySystemNet>().CheckApply(_uids, 1, (ErlArray erlArray) =>
                        {
                            int erlArrayLen = erlArray.Value.Length;
                            if (!erlArrayLen.Equals(_count))
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_13"), 0.5f, 0f);
                            }

                            // The sent uids are removed from the apply list. The member list is
                            // then reloaded, memberCount is synced to it, invited entries are
                            // cleared and the view refreshed.
                            string[] _uidArray = _uids.Split(',');
                            List<SociatyMemberData> _delList = new List<SociatyMemberData>();
                            for (int i = 0; i < _uidArray.Length; i++)
                            {
                                SociatyMemberData _tempData = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find((SociatyMemberData v) =>
                                {
                                    return v.Uid.Equals(_uidArray[i]);
                                });
                                _delList.Add(_tempData);
                            }
                            SociatySystemModel.Inst.MySociatyData.RemoveApplyList(_delList);
                            GameNetBase.getNet<SociatySystemNet>().GetMember(() =>
                            {
                                SociatySystemModel.Inst.MySociatyData.memberCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;

                                //清掉已邀请的军团人员中对应玩家
                                string[] uidAttray = _uids.Split(',');
                                for (int x = 0; x < uidAttray.Length; x++)
                                {
                                    long _tempUid = StringUtils.Str2Long(uidAttray[x]);
                                    if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists((SociatyMemberData v) =>
                                    {
                                        return v.Uid.Equals(_tempUid);
                                    }))
                                    {
                                        SociatyMemberData _tempData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find((SociatyMemberData v) =>
                                        {
                                            return v.Uid.Equals(_tempUid);
                                        });
                                        SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(_tempData);
                                    }
                                }

                                RefreshView();
                            });
                            // Rebuilds the apply panel right after the response, before the member
                            // reload completes.
                            InitApplyPanel();
                        });
                    }

                    // The panel fades out as soon as the agree click is handled, without waiting
                    // for the server.
                    mApply.Find("root").GetComponent<AorUIAnimator>().fadeOUT(IsCloseAudio, () =>
                    {
                        mApply.gameObject.SetActive(false);
                    });
                }


            });
        }

        private void RefreshItem3(Transform t, int index)
        {
            // Application rows read applyDataList by index.
            SociatyApplyItem item = t.GetComponent<SociatyApplyItem>();
            item.InitView(applyDataList[index], this);
        }

        /// <summary>
        /// Current apply list shown by the application panel and read by RefreshItem3.
        /// </summary>
        List<SociatyMemberData> applyDataList;
        /// <summary>
        /// Shared by the member grid and the invitation list. Whichever assignment came last
        /// decides what RefreshItem4 reads.
        /// </summary>
        List<SociatyMemberData> nowDataList;

        public void InitInvitationPanel()
        {
            // Recommendations are fetched from the server only when the cached list is empty.
            // Otherwise the cached list is drawn right away.
            mInvitation.Find("root").GetComponent<AorUIAnimator>().fadeIN(IsOpenAudio);
            MyScrollList _MyScrollList = mInvitation.Find("root/ScrollList").GetComponent<MyScrollList>();

            AorRawImage _Background = mInvitation.Find("root/Background").GetComponent<AorRawImage>();
            _Background.LoadImage("Texture/Common/bg_common_04");

            if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Count.Equals(0))
            {
                GameNetBase.getNet<SociatySystemNet>().GetRecomendInvitation(string.Empty, (ErlArray erlArray) =>
                {
                    nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
                    _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
                });
            }
            else
            {
                nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
                _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
            }

            AorButton _close = mInvitation.Find("root/close").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(_close, () =>
            {
                mInvitation.Find("root").GetComponent<AorUIAnimator>().fadeOUT(IsCloseAudio, () =>
                {
                    mInvitation.gameObject.SetActive(false);
                });
            });

            //人数
            Text _TextMemberCount = mInvitation.Find("root/back/Text").GetComponent<Text>();
            // Member count over maximum, taken from MemberList when the panel is initialised.
            int _currentCount = SociatySystemModel.Inst.MySociatyData.MemberList.Count;
            _TextMemberCount.text = Lang.get("SociatyInfoWindow_11") + " " + _currentCount + "/" + SociatySystemModel.Inst.MySociatyData.MaxMemberCount;

            //搜索
            AorButton _BtnSearch = mInvitation.Find("root/search/Btn").GetComponent<AorButton>();
            // Search stops with a message on empty input or on a measured length over 15. Input
            // with denied words is replaced by its masked form. Otherwise the server filters by
            // the text, and an empty result keeps the previous list and shows a message.
            UIUtils.JustAddOneButtonEvent(_BtnSearch, () =>
            {
                //搜索
                InputField _InputFieldSearch = mInvitation.Find("root/search/InputField").GetComponent<InputField>();
                if (string.IsNullOrEmpty(_InputFieldSearch.text))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_15"), 0.5f, 0f);
                    return;
                }
                int inputLenght = GameUtils.GetStringInputLength(_InputFieldSearch.text);
                if (inputLenght > 15)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_16"), 0.5f, 0f);
                }
                else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputFieldSearch.text))
                {
                    var result = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_InputFieldSearch.text);
                    _InputFieldSearch.text = result.Key;
                    PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", result.Value));
                }
                else
                {
                    GameNetBase.getNet<SociatySystemNet>().GetRecomendInvitation(_InputFieldSearch.text, (ErlArray erlArray) =>
                    {
                        if (erlArray.Value.Length.Equals(0))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_18"), 0.5f, 0f);
                            return;
                        }
                        nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
                        _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
                    });
                }
            });
        }

        //换一批
        private void OnBtnRecommanPlayerReplaceClick()
        {
            // Uses the ScrollList under the current tab panel and asks for a new batch with an
            // empty filter.
            MyScrollList _MyScrollList = m_currentPanel.Find("ScrollList").GetComponent<MyScrollList>();
            GameNetBase.getNet<SociatySystemNet>().GetRecomendInvitation(string.Empty, (ErlArray erlArray) =>
            {
                nowDataList = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList;
                _MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem4, "TSUprefabs/SociatySystemView/Item/SociatyRecommendInvitationItem");
            });
        }

        private void RefreshItem4(Transform t, int index)
        {
            // Invitation rows read nowDataList by index.
            SociatyRecommendInvitationItem item = t.GetComponent<SociatyRecommendInvitationItem>();
            item.InitView(nowDataList[index], this);
        }

        private void OnChangeTagIndex(int index, GameObject newObj, GameObject oldObj)
        {
            // While a panel prefab is loading, m_loadfinish is false and tab changes are ignored.
            if (!m_loadfinish)
            {
                return;
            }
            // Every loaded panel is hidden; m_panel6 is also hidden when it exists.
            if (m_panel6 != null)
            {
                for (int i = 0; i < m_panelDic.Count; i++)
                {
                    if (m_panelDic[i] != null)
                    {
                        m_panelDic[i].gameObject.SetActive(false);
                    }
                }
                m_panel6.gameObject.SetActive(false);
            }
            else
            {
                for (int i = 0; i < m_panelDic.Count; i++)
                {
                    if (m_panelDic[i] != null)
                    {
                        m_panelDic[i].gameObject.SetActive(false);
                    }
                }
            }
            // The prefab path is built from the index, e.g. 2 gives ".../Panel2". The callback
            // reads m_currentIndex at completion time, and because further clicks are ignored
            // until then, it still holds the requested index.
            m_currentIndex = index;
            if (m_panelDic[m_currentIndex] == null)
            {
                m_loadfinish = false;

                ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyInfoPanel/Panel" + m_currentIndex, (GameObject go) =>
                {
                    // If the window was destroyed while loading, the overloaded Unity == reports
                    // it as null and the new panel is destroyed. m_loadfinish then stays false.
                    if (this == null)
                    {
                        GameObject.Destroy(go.gameObject);
                    }
                    if (this)
                    {
                        m_panelDic[m_currentIndex] = go.transform;
                        go.transform.SetParent(mRoot, false);

                        m_loadfinish = true;
                        OnTagIndexPartFunction();
                    }

                });

            }
            else
            {
                OnTagIndexPartFunction();
            }
        }

        void OnTagIndexPartFunction()
        {
            // Makes the stored panel current and visible, then calls the init that matches the
            // index. This is the same mapping as m_callBackDic.
            m_currentPanel = m_panelDic[m_currentIndex];
            m_currentPanel.gameObject.SetActive(true);
            if (m_currentIndex.Equals(0))
            {
                InitPanel0(m_currentPanel);
            }
            else if (m_currentIndex.Equals(1))
            {
                InitPanel1(m_currentPanel);
            }
            else if (m_currentIndex.Equals(2))
            {
                InitPanel2(m_currentPanel);
            }
            else if (m_currentIndex.Equals(3))
            {
                InitPanel3(m_currentPanel);
            }
            else if (m_currentIndex.Equals(4))
            {
                InitPanel4(m_currentPanel);
            }
        }

        private void Quit()
        {
            // Map floating info is refreshed with TileDataType.none before the window closes.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMapFloatingInfo, TileDataType.none);
            OnClickCloseBtn();

        }

        protected override void OnDestroy()
        {
            // Handler removal, the private-notice watch stamp, the timer removal and the two
            // closing broadcasts all happen here.
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RechargeSucceed, SociatyMemberUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyMemberUpdate, SociatyMemberUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyInfoUpdate, SociatyInfoUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyStageChange, SociatyStageUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyDismiss, SociatyDismiss);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyApplyUpdate, SociatyApplyUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, SociatyContributionUpdate);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyAbandonCity, SociatyAbandonCity);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyMemberKickOut, SociatyMemberKickOut);

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyGetContributeAward, SociatyGetContributeAward);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyNoticeUpdate, SociatyNoticeUpdate);

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyAllyAgree, OnSociatyAllyAgree);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyAllyRelieve, OnSociatyAllyAgree);

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnSociatyNameChange, OnSociatyNameChange);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnSociatyPositionChange, RefreshViewEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RefreshSociatyCurPanel, RefreshViewEvent);

            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnSociatyNameChange, OnSocNameChange);
            Main.Inst.GlobalEvent.RemoveEvent(eName.SoicatyPowerChange, PowerChanegEvent);
            AppMain.Instance.GlobalEvent.RemoveEvent(SociatySystemEventEnum.City_Star_Change, OnStarChangeEevent);

            // Closing stamps the private-notice watch time with now.
            SociatySystemModel.Inst.SetSociatyNoticeWatchTime_Private(TimeKit.GetNowUnixTime());
            // Stops the cooldown countdown started in OnStart.
            TimerManager.RemoveTimer(_UpdateTimer);
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SociatySystemStateChange);
            // Asks the main-view union red point to update now that the window is gone.
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Union_MainView);
        }

        /// <summary>
        /// clickCallBack
        /// </summary>
        /// <param name="link"></param>
        private void OnJumpClick(string link)
        {
            // Forwards the clicked link text to ChatModel.
            ChatModel.Instance.OnClickSpecFuntion(link);
        }
        #region 进攻界面查看军团人数
        // 进攻军团界面
        Transform OuccpyCityPanel;
        /// <summary>
        /// Fade animator of the attack-city panel, captured when that panel is first created.
        /// </summary>
        AorUIAnimator ouccpyCityPanel_Anim;
        void InitOuccpyCityPanel(Transform panel)
        {
            // Fades the attack-city panel in, wires its close button to fade out and deactivate,
            // and fills its list.
            ouccpyCityPanel_Anim.fadeIN(IsOpenAudio);
            // 关闭按钮
            AorButton closeBtn = panel.Find("root/Background/closeBtn/close").GetComponent<AorButton>();
            AorRawImage bg = panel.Find("root/Background").GetComponent<AorRawImage>();
            bg.LoadImage("Texture/Common/bg_common_01");
            UIUtils.JustAddOneButtonEvent(closeBtn, () =>
            {
                ouccpyCityPanel_Anim.fadeOUT(IsCloseAudio, () =>
                {
                    OuccpyCityPanel.gameObject.SetActive(false);
                });
            });

            MyScrollList mScroView = panel.Find("root/ScrollList").GetComponent<MyScrollList>();
            string itemName = "TSUprefabs/SociatySystemView/Item/SociatyFightCityItem";
                        

            // 初始化列表
            List<SociatyCityData> mSociatyCityDataList = SociatySystemModel.Inst.MySociatyData.GetBelligerencyCity();
            // Cities are listed by stateStartTime ascending, earliest first. The item callback
            // captures this local list, so rows read the list built by this call.
            mSociatyCityDataList = mSociatyCityDataList.OrderBy(v => v.stateStartTime).ToList();
            mScroView.StartUpdataDragInfo(mSociatyCityDataList.Count,
           (Transform tra, int index) =>
            {
                SociatyFightCityItem item = tra.GetComponent<SociatyFightCityItem>();
                item.InitData(mSociatyCityDataList[index]);
            }, itemName);
          
        }

        #endregion
        /// <summary>
        /// Building panel created on the first click of the building button and reused after that.
        /// </summary>
        MapBuildingInfoPanel buildingInfoPanel;
        SociatySendFight mSendFightScrpt;
        //关闭按钮
        public void OnClickCloseBtn()
        {
            // Closes this window type with a null argument.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView, null);
        }      

    }



}
