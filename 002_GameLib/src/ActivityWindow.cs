/*
 * Lists the activities that ActivityModel marks for display and routes each one to its own window
 * by script name. OnStart subscribes to the add, delete and modify events, so the list is rebuilt
 * whenever the set changes; OnDestroy removes the same three handlers. Each rebuild replaces
 * m_Infos, the list that the scroll list's RefreshTab callback indexes, so the row count and the
 * callback read the same snapshot. GetWindowType sends any script name it does not know to the
 * personal rank window.
 */
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The activity list: one tab a running activity; a tab opens the activity's own window with
    /// its short info. Opened with an optional script name, whose activity is opened at once.
    /// </summary>
    public class ActivityWindow : AorWindowBase
    {
        private MyScrollList m_TabList;
        /// <summary>
        /// Snapshot the rows are drawn from; each refresh replaces it rather than editing it.
        /// </summary>
        private List<ActivityShortInfo> m_Infos = new List<ActivityShortInfo>();

        public override void OnAwake()
        {
            base.OnAwake();
            m_TabList = transform.Find("root/tabList/ScrollList").GetComponent<MyScrollList>();
            transform.Find("root/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            AppMain.Instance.GlobalEvent.AddEvent(eName.AddActivity, OnListChange);
            AppMain.Instance.GlobalEvent.AddEvent(eName.DeletActivity, OnListChange);
            AppMain.Instance.GlobalEvent.AddEvent(eName.ModifyActivity, OnListChange);
            // The tabs are filled before a start arg opens an activity, so the list is ready when
            // that activity's window closes.
            RefreshList();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ActivityWindow);
            // A start arg that is not a string, or a script name with no short info, only shows
            // the list.
            if (args != null && args.Length > 0 && args[0] is string)
            {
                ActivityShortInfo info = ActivityModel.Inst.GetActivityShortInfoByScriptName((string)args[0]);
                if (info != null)
                {
                    OpenActivity(info);
                }
            }
        }

        protected override void OnDestroy()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.AddActivity, OnListChange);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.DeletActivity, OnListChange);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.ModifyActivity, OnListChange);
            base.OnDestroy();
        }

        private void OnListChange(params object[] args)
        {
            RefreshList();
        }

        private void RefreshList()
        {
            m_Infos = ActivityModel.Inst.GetShowActivityShortInfos();
            // RefreshTab is called with a row and its index, and the index is read from m_Infos.
            m_TabList.StartUpdataDragInfo(m_Infos.Count, RefreshTab);
        }

        private void RefreshTab(Transform tran, int index)
        {
            ActivityShortInfo info = m_Infos[index];
            // When an activity has no config, its raw script name is shown instead.
            UIUtils.GetChild<AorText>(tran.gameObject, "Name").text = info.Config == null ? info.scriptName : info.Config.name;
            UIUtils.GetChild(tran.gameObject, "RedPoint").SetActive(info.ShowRedPoint);
            // Rows are reused while scrolling, so the click is bound again to this row's entry on
            // every refresh.
            UIUtils.JustAddOneButtonEvent(tran.GetComponent<AorButton>(), () => OpenActivity(info));
        }

        private static void OpenActivity(ActivityShortInfo info)
        {
            // The rations' window reads the activity's config (its times of day).
            object arg = info.scriptName == Def.ActivityScriptName_RewardTheTroops ? (object)info.Config : info;
            // Every activity except the rations gets its ActivityShortInfo as the start arg.
            ShowWindowManager.Instance.OpenUI(GetWindowType(info.scriptName).ToString(), false, null, HonorFore.Asset.ELoadType.Default, arg);
        }

        /// <summary>
        /// The window of an activity script.
        /// </summary>
        private static Def.eWindowType GetWindowType(string scriptName)
        {
            // The three corps script names share the legion rank window; any name not listed here,
            // for example a new script, falls to the personal rank window.
            switch (scriptName)
            {
                case Def.ActivityScriptName_SignIn: return Def.eWindowType.SignInWindow;
                case Def.ActivityScriptName_GiftCodeExchange: return Def.eWindowType.GiftCodeActivityWindow;
                case Def.ActivityScriptName_RewardTheTroops: return Def.eWindowType.ActivityGetPowerWindow;
                case Def.ActivityScriptName_VipGift: return Def.eWindowType.VipGiftView;
                case Def.ActivityScriptName_active_addition: return Def.eWindowType.BuffActivityWindow;
                case Def.ActivityScriptName_active_exchange: return Def.eWindowType.ExchangeActivityWindow;
                case Def.ActivityScriptName_active_total_cash: return Def.eWindowType.TotalRechargeActivityWindow;
                case Def.ActivityScriptName_active_one_cash: return Def.eWindowType.OneRechargeActivityWindow;
                case Def.ActivityScriptName_active_everday_cash: return Def.eWindowType.EveryDayRechargeActivityWindow;
                case Def.ActivityScriptName_active_everday_cash_two: return Def.eWindowType.EveryDayRechargeActivityTwoWindow;
                case Def.ActivityScriptName_active_sign_in: return Def.eWindowType.TimeSignInActivityWindow;
                case Def.ActivityScriptName_active_palace_treasure: return Def.eWindowType.PalaceTreasureActivityWindow;
                case Def.ActivityScriptName_active_corps_boss: return Def.eWindowType.MapBossRankActivityWindow;
                case Def.ActivityScriptName_active_castle_rank: return Def.eWindowType.CityLevelRankActivityWindow;
                case Def.ActivityScriptName_active_duplicate_star_rank: return Def.eWindowType.LevelStarRankActivityWindow;
                case Def.ActivityScriptName_active_corps_town_rank:
                case Def.ActivityScriptName_active_corps_level:
                case Def.ActivityScriptName_active_corps_town_score: return Def.eWindowType.SociatyRankActivityWindow;
                default: return Def.eWindowType.PersonRankActivityWindow;
            }
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityWindow);
        }
    }
}
