namespace GameLib
{
    /// <summary>
    /// 系统公告: the server's notices. A system notice is shown as a floating text; a new notice
    /// of the notice board opens the notice window.
    /// </summary>
    public class SystemInfoModel : ModelBase
    {
        private static SystemInfoModel instance;

        public static SystemInfoModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SystemInfoModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The text is a language key or the notice itself.
        /// </summary>
        public void OnReceiveSystemInfoNotice(string info)
        {
            if (!string.IsNullOrEmpty(info))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get(info));
            }
        }

        public void OnReceiveNewSystemInfoNotice(string info)
        {
            if (!ServerNoticeWindow.isThisOpen)
            {
                ServerNoticeWindow.isThisOpen = true;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = null;
        }
    }
}
