/*
 * Shows a team battle report taken from a mail, in one of two panels. OnAwake caches both panels
 * and the close button and stores this instance in the static View. OnStart reads the start
 * arguments that ShowWindowManager holds for this window type, unpacks them into fields, keeps the
 * array in CurrentArgs and calls RefreshUI. RefreshUI turns on the panel for a battle without
 * combat or the win/fail panel, based on the battle type, and passes it its data.
 */
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class ReadMailForTeamReportWindow : AorWindowBase
    {
        private TeamReportWinOrFailContent m_WinOrFailContent;
        private TeamReportNobattleContent m_NobattleContent;

        private bool m_IsShare;
        private TeamReportType mReportType;
        private TeamBattleType TeamBType;

        private bool isMass;

        private MailData m_Data;

        public MailData Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
            }
        }

        /// <summary>
        /// Set in OnAwake and cleared in OnDestroy, so View is null while no window of this type is
        /// alive.
        /// </summary>
        static private ReadMailForTeamReportWindow m_View;
        static public ReadMailForTeamReportWindow View
        {
            get { return m_View; }
        }
        /// <summary>
        /// Holds the array from the most recent OnStart, in the same element order as read there.
        /// </summary>
        static public object[] CurrentArgs;

        private AorButton m_CloseBtn;

        public override void OnAwake()
        {
            base.OnAwake();
            m_View = this;
            m_WinOrFailContent = transform.Find("root/content/WinOrFailView").GetComponent<TeamReportWinOrFailContent>();
            m_NobattleContent = transform.Find("root/content/notBattleContent").GetComponent<TeamReportNobattleContent>();
            m_CloseBtn = transform.Find("root/closeBtn").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Expected layout is [0] MailData, [1] TeamReportType, [2] tag text, [3]
            // TeamBattleType, [4] mass flag, [5] optional share flag; fewer than five elements or
            // a wrong type at 1–4 throws, while index 0 becomes null through the as-cast.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ReadMailForTeamReportWindow);
            mReportType = (TeamReportType)args[1];
            mTagDesc = (string)args[2];
            TeamBType = (TeamBattleType)args[3];
            Data = args[0] as MailData;
            isMass = (bool)args[4];
            // When the sixth element is absent, m_IsShare keeps its current value, which is false
            // on a fresh window.
            if (args.Length > 5)
            {
                m_IsShare = (bool)args[5];
            }
            CurrentArgs = args;
            RefreshUI();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_View = null;
        }

        /// <summary>
        /// Exactly one of the two panels is active afterwards; m_Data must be non-null on both
        /// paths or this throws.
        /// </summary>
        private void RefreshUI()
        {
            if (TeamBType == TeamBattleType.notBattle)
            {
                m_NobattleContent.gameObject.SetActive(true);
                m_WinOrFailContent.gameObject.SetActive(false);
                // This panel receives only the general report inside the mail's battle report
                // data, not the whole mail.
                m_NobattleContent.Data = m_Data.m_BattleReportData.GeneralReport;
            }
            else
            {
                m_NobattleContent.gameObject.SetActive(false);
                m_WinOrFailContent.gameObject.SetActive(true);
                // The report type and the mass and share flags are assigned before Data, so they
                // are already in place when the panel receives its data.
                m_WinOrFailContent.mReportType = mReportType;
                m_WinOrFailContent.isMass = isMass;
                m_WinOrFailContent.m_IsShare = m_IsShare;
                m_WinOrFailContent.Data = m_Data;
            }
        }


        /// <summary>
        /// 报告向造成最高伤害的英雄移动
        /// </summary>
        public void ContentJump(Vector3 pos)
        {

            // Delegates to the win/fail panel whichever panel is currently active.
            m_WinOrFailContent.ContentJump(pos);
        }

        private void CloseWindow()
        {
            // Closes by the same window type key that OnStart used to fetch its arguments.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ReadMailForTeamReportWindow);
        }

        /// <summary>
        /// Filled from args[2] in OnStart; starts empty.
        /// </summary>
        string mTagDesc = string.Empty;
    }
}
