using System;
using System.Collections.Generic;
using HonorCore.Misc;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Opens the team select window to pick which of the player's teams on a map target to
    /// recall, and reopens it with fewer teams after each recall.
    /// </summary>
    public class FormationRecallModel
    {
        private static FormationRecallModel _instance;
        public static FormationRecallModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FormationRecallModel();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The window's last arguments; the team list (index 2) is replaced on refresh.
        /// </summary>
        private object[] m_Args;

        public void ShowRecallView(int armySid, CallBack<int> recall, Func<int, string> upDesc, Func<int, string> downDesc)
        {
            ShowRecallView(new List<int> { armySid }, recall, upDesc, downDesc);
        }

        /// <summary>
        /// Recall with two description lines for the selected team.
        /// </summary>
        public void ShowRecallView(List<int> teams, CallBack<int> recall, Func<int, string> upDesc, Func<int, string> downDesc)
        {
            Open(new object[] { FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.VisitRecall, teams, recall, upDesc, downDesc });
        }

        /// <summary>
        /// Recall from a map position back to startPos, with the march shown; desc fills the
        /// description of the selected team.
        /// </summary>
        public void ShowPosRecallView(List<int> teams, CallBack<int> recall, Vector2 startPos, Vector2 showPos, Action<int, CallBack<string>> desc)
        {
            Open(new object[] { FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.ShowPosVisitRecall, teams, recall, showPos, startPos, desc });
        }

        private void Open(object[] args)
        {
            if (((List<int>)args[2]).Count == 0)
            {
                return;
            }
            m_Args = args;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow.ToString(), false, null, HonorFore.Asset.ELoadType.Default, args);
        }

        public void CloseView()
        {
            m_Args = null;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationWindow);
        }

        /// <summary>
        /// Shows the window again with the teams still there.
        /// </summary>
        public void RefreshView(List<int> teams)
        {
            if (m_Args == null)
            {
                return;
            }
            object[] args = (object[])m_Args.Clone();
            args[2] = teams;
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.FormationWindow);
            Open(args);
        }
    }
}
