using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// The player portraits. A portrait id is a UserIconConfig id and the id of the hero
    /// (RoleConfig) whose picture, model and voice it shows. The role portraits are always open; a
    /// card portrait opens with its hero.
    /// </summary>
    public class UserIconModel : ModelBase
    {
        private static UserIconModel instance;

        public static UserIconModel Inst
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserIconModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// The portraits, the one in use first, then the unlocked ones, each by id.
        /// </summary>
        public List<UserIcon> IconList = new List<UserIcon>();

        /// <summary>
        /// The index in IconList chosen in the portrait window.
        /// </summary>
        public int SelectIndex;

        public void RefreshInfo()
        {
            IconList.Clear();
            long[] sids = ConfigManager.Instance.GetConfigSidDic<UserIconConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                UserIconConfig config = GetConfig(sids[i]);
                IconList.Add(new UserIcon(config.id, !config.isCard || BagManager.Inst.GetRolesBySid(config.id).Count > 0));
            }
            long inUse = PlayerModel.Inst.IconId;
            IconList.Sort((a, b) =>
            {
                if ((a.id == inUse) != (b.id == inUse))
                {
                    return a.id == inUse ? -1 : 1;
                }
                if (a.isUnLock != b.isUnLock)
                {
                    return a.isUnLock ? -1 : 1;
                }
                return a.id.CompareTo(b.id);
            });
        }

        public UserIconConfig GetConfig(long id)
        {
            return ConfigManager.Instance.GetConfigFromDic<UserIconConfig>(id);
        }

        public RoleConfig RoleConfig(long id)
        {
            return ConfigManager.Instance.GetConfigFromDic<RoleConfig>(id);
        }

        public string GetIcon(long id)
        {
            RoleConfig config = RoleConfig(id);
            return config == null ? "" : config.icon;
        }

        public string GetBigIcon(long id)
        {
            return GetIcon(id);
        }

        public string GetModel(long id)
        {
            RoleConfig config = RoleConfig(id);
            return config == null ? "" : config.model;
        }

        /// <summary>
        /// The hero's voice, 0 for none.
        /// </summary>
        public long GetIconVoice(long id)
        {
            RoleConfig config = RoleConfig(id);
            return config == null ? 0 : config.Voice;
        }

        /// <summary>
        /// Makes the chosen portrait the player's once the server agrees.
        /// </summary>
        public void SendChangeIcon(CallBack callBack)
        {
            if (SelectIndex < 0 || SelectIndex >= IconList.Count || !IconList[SelectIndex].isUnLock)
            {
                return;
            }
            long id = IconList[SelectIndex].id;
            GameNetBase.getNet<UserInfoNet>().SendUpdateUserIcon(id, () =>
            {
                PlayerModel.Inst.IconId = (int)id;
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnIconUpdate);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            instance = null;
        }
    }
}
