using HonorFore.Asset;
namespace GameLib
{
    /// <summary>
    /// The hero the hero window shows, and whether it is shown only (another player's hero, no
    /// operations).
    /// </summary>
    public class HeroInfoModel : ModelBase
    {
        private static HeroInfoModel instance;

        public static HeroInfoModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new HeroInfoModel();
                }
                return instance;
            }
        }

        public RoleData CurRoleData { get; private set; }
        public bool OnlyShow { get; private set; }
        public RoleSortOrder SortOrder { get; private set; }

        public void OpenPanel(RoleData role, RoleSortOrder sortOrder, bool onlyShow)
        {
            CurRoleData = role;
            SortOrder = sortOrder;
            OnlyShow = onlyShow;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroWindow, ELoadType.Async);
        }

        /// <summary>
        /// The window moved on to another hero.
        /// </summary>
        public void UpdateRoleData(RoleData role)
        {
            CurRoleData = role;
        }

        public void ClosePanel()
        {
            CurRoleData = null;
            OnlyShow = false;
        }
    }
}
