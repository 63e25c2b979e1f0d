/*
 * Describes one place an item can be obtained: a function type plus an ID, turned at construction
 * into a display name, an icon and a click action. The constructor stores type and ID, InitContent
 * reads the function config (and, for level types, the level config), and only then does
 * InitFunctionGuide build the action. Because of this order, a type change made in InitContent,
 * such as a hard level becoming EleteLevel, is seen when the action is built. Level sources with a
 * positive ID get an action that checks unlock state, stamina and remaining attempts before
 * opening a sweep or level-detail window. Every other source goes to FunctionGuide.GuideFunction.
 */
using System;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore;
using HonorFore.Asset;
namespace GameLib
{
    public class DropSourceData
    {
        /// <summary>
        /// Function config for m_DropType. The non-level path checks it for null and only logs a
        /// warning when it is missing.
        /// </summary>
        private FuncOpenConfig funcConfig;
        private Action m_kFunctionGuide;
        private string m_strDropName;
        private string m_Icon;
        private FUNCTION_ID m_DropType;
        //跳转类型  参考FunctionConfigSet 里的servceType（这个主要是奖励掉落物品相关配置）
        private long m_DropId = 0;
        //跳转id (如副本是副本id   )


        public FUNCTION_ID DropType { get { return m_DropType; } }
        public long DropId { get { return m_DropId; } }
        public string DropName { get { return m_strDropName; } }
        public string Icon { get { return m_Icon; } }
        public Action Function { get { return m_kFunctionGuide; } }


        public DropSourceData(FUNCTION_ID type, long id)
        {
            m_DropType = type;
            m_DropId = id;
            InitContent();
            InitFunctionGuide();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        void InitContent()
        {
            funcConfig = FunctionModel.Instance.GetConfig(m_DropType);
            if (m_DropType == FUNCTION_ID.NormalLevel || m_DropType == FUNCTION_ID.EleteLevel)
            {
                // A level type whose ID has no LevelConfig falls back to the function config's
                // icon and name, the same as non-level sources.
                if (!ConfigManager.Instance.IsExistConfigFromDic<LevelConfig>(m_DropId))
                {
                    m_Icon = funcConfig.showIcon;
                    // A non-empty dropDesc is used as the name unchanged; otherwise the name is
                    // built from the DropSource_Drop text with the config's name.
                    if (funcConfig.dropDesc != "")
                    {
                        m_strDropName = funcConfig.dropDesc;
                    }
                    else
                    {
                        m_strDropName = Lang.get("DropSource_Drop", funcConfig.name);
                    }
                }
                else
                {
                    var levelConfig = ConfigManager.Instance.GetConfigFromDic<LevelConfig>(m_DropId);
                    // Difficulty comes from the level itself, not from the type passed in. A level
                    // passed as NormalLevel but rated Difficulty is switched to EleteLevel here,
                    // which later changes its banner and label in DropSourceItem.
                    LevelDifficultyType diffculty = LevelModel.Instance.GetLevelDiffcultByLevelId(levelConfig);
                    m_Icon = levelConfig.icon;
                    // A difficulty other than Normal or Difficulty leaves the name empty.
                    string str="";
                    if (diffculty == LevelDifficultyType.Normal)
                    {
                        str = levelConfig.dropName;     //普通
                    }
                    else if (diffculty == LevelDifficultyType.Difficulty)
                    {
                        str = levelConfig.dropName;     //精英
                        m_DropType = FUNCTION_ID.EleteLevel;
                    }
                    m_strDropName = str;
                }
            }
            else
            {
                if (funcConfig != null)
                {
                    m_Icon = funcConfig.showIcon;
                    if (funcConfig.dropDesc != "")
                    {
                        m_strDropName = funcConfig.dropDesc;
                    }
                    else
                    {
                        m_strDropName = Lang.get("DropSource_Drop", funcConfig.name);
                    }
                }
                else
                {
                    // For an unknown type, the name and icon keep their default null values.
                    Log.Warning("Error dropSourceType , type: " + m_DropType);
                }
            }
        }

        /// <summary>
        /// 按钮跳转事件
        /// </summary>
        void InitFunctionGuide()
        {
            if (m_DropType == FUNCTION_ID.NormalLevel || m_DropType == FUNCTION_ID.EleteLevel)
            {
                // Level types with an ID of 0 or less skip this block and get the generic function
                // guide below.
                if (m_DropId > 0)
                {
                    m_kFunctionGuide = () =>
                    {
                        // All checks run at click time, not at construction, so they use the
                        // player's current state.
                        if (LevelModel.Instance.CheckEnableJump(m_DropId))
                        {
                            LevelItemData nLevelItemData = LevelModel.Instance.GetLevelItemData(this.m_DropId);
                            float power = nLevelItemData.config.strength;
                            // If the level's stamina cost is above the player's current PvE
                            // points, the not-enough-resource prompt is shown and nothing opens;
                            // e.g. a cost of 6 with 5 points stops here.
                            if (power > PlayerModel.Inst.PvePoint)
                            {
                                CommonModel.Inst.ResNotEought(ResType.Res_Pve, Lang.get("LevelDetailWindow_14"), false, null);
                            }
                            else
                            {
                                // Once used attempts reach the level's maxTimes, a float tip is
                                // shown and nothing opens.
                                if (nLevelItemData.AllFightTimes >= nLevelItemData.config.maxTimes)
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelTimeRunOut"), 0.5f, 0f, false);
                                    return;
                                }
                                LevelModel.Instance.IsFromDropMode = true;
                                bool passed = LevelModel.Instance.OnHasPassed(m_DropId);
                                if (passed)
                                {
                                    // The level ID is stored on DropSourceModel in both branches
                                    // before the next window opens; DropSourceWindow's close
                                    // button resets it to 0.
                                    DropSourceModel.Instance.mLevelID = m_DropId;
                                    // Passed levels open the sweep window. Its callback broadcasts
                                    // LevelFightCountChanged, which DropSourceWindow listens to in
                                    // order to rebuild its list.
                                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.LevelSweepWindow, ELoadType.Default, new CallBack(() =>
                                    {
                                        Main.Inst.GlobalEvent.DispatchEvent(eName.LevelFightCountChanged);
                                    }));
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.DropSourceView_Close);
                                }
                                else
                                {
                                    DropSourceModel.Instance.mLevelID = m_DropId;
                                    FunctionGuide.Instance.GuideFighDetailFB(m_DropId);
                                    //副本详情界面不关闭
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.DropSourceView_Close);
                                }
                            }
                        }
                        else
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelNotOpen"), 0.5f, 0f, false);
                        }
                    };
                    return;
                }
            }
           
            // Fallback for non-level types and for level types without a positive ID: guide to the
            // function with its config, then close the drop-source view.
            m_kFunctionGuide = () =>
            {
                FunctionGuide.Instance.GuideFunction(m_DropType, funcConfig);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.DropSourceView_Close);
            };
        }
    }
}
