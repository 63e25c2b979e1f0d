using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// What the stage cell activation panel shows: the hero, the cell, and what to run when the
    /// player confirms the activation.
    /// </summary>
    public class ActiveStageCellModel
    {
        private static ActiveStageCellModel _instance;
        public static ActiveStageCellModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ActiveStageCellModel();
                }
                return _instance;
            }
        }

        public RoleData CurRole;
        public RiseStageCellConfig Config;
        public CallBack CloseCallBack;

        public void OpenPanel(RoleData role, RiseStageCellConfig config, CallBack closeCallBack)
        {
            CurRole = role;
            Config = config;
            CloseCallBack = closeCallBack;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ActiveStageCellWindow.ToString());
        }

        /// <summary>
        /// The panel is gone; what it showed is dropped.
        /// </summary>
        public void ClosePanel()
        {
            CurRole = null;
            Config = null;
            CloseCallBack = null;
        }
    }
}
