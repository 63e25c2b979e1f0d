using System.Collections.Generic;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// Which features are open. A feature's FuncOpenConfig row (id = FUNCTION_ID) lists its
    /// unlock conditions, 0 meaning unused: player level, passed stage, finished task, sociaty
    /// level and LordMansion level. Every used condition must hold.
    /// </summary>
    public class FunctionModel : ModelBase
    {
        private static FunctionModel _instance;
        public static FunctionModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FunctionModel();
                }
                return _instance;
            }
        }

        private List<FuncOpenConfig> m_Configs = new List<FuncOpenConfig>();

        /// <summary>
        /// Reads the feature table; called when the user data arrives.
        /// </summary>
        public void Init()
        {
            m_Configs.Clear();
            ConfigManager.Instance.GetConfigDic(m_Configs);
        }

        /// <summary>
        /// Called again once tasks and the rest of the login data are in.
        /// </summary>
        public void InitData()
        {
            Init();
        }

        public FuncOpenConfig GetConfig(FUNCTION_ID id)
        {
            return FuncOpenConfig.GetFuncOpenConfig(id);
        }

        /// <summary>
        /// The features that open exactly at player level lv.
        /// </summary>
        public List<FuncOpenConfig> GetOpenFuncsByUserLv(int lv)
        {
            if (m_Configs.Count == 0)
            {
                Init();
            }
            return m_Configs.FindAll(c => c.userLv == lv);
        }

        /// <summary>
        /// True when every unlock condition of the feature holds. A feature without a config row
        /// is open. When closed and showTip is set, the row's unlock text is shown.
        /// </summary>
        public bool IsOpen(FUNCTION_ID id, bool showTip = false)
        {
            FuncOpenConfig config = GetConfig(id);
            if (config == null || IsReached(config))
            {
                return true;
            }
            if (showTip)
            {
                PopViewManager.Instance.ShowFloatView(config.unlockDesc);
            }
            return false;
        }

        /// <summary>
        /// IsOpen for the battle scene's buttons, same conditions.
        /// </summary>
        public bool IsOpenBattle(FUNCTION_ID id, bool showTip = false)
        {
            return IsOpen(id, showTip);
        }

        private bool IsReached(FuncOpenConfig config)
        {
            if (config.userLv != 0 && PlayerModel.Inst.Lv < config.userLv)
            {
                return false;
            }
            if (config.pveId != 0 && !LevelModel.Instance.OnHasPassed(config.pveId))
            {
                return false;
            }
            if (config.taskId != 0 && !TaskSystemModel.Inst.IsTaskFinishByTaskId(config.taskId))
            {
                return false;
            }
            if (config.unionLv != 0 && (!SociatySystemModel.Inst.HasSociaty() || SociatySystemModel.Inst.MySociatyData.Level < config.unionLv))
            {
                return false;
            }
            if (config.mainCityLv != 0 && BuildingManager.Inst.GetBuildingLv(BuildingSID.LordMansion) < config.mainCityLv)
            {
                return false;
            }
            return true;
        }

        public override void Dispose()
        {
            _instance = null;
        }
    }
}
