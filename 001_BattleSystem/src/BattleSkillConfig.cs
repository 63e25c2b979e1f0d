/*
 * Abstract skill config in which each subclass's GetObject creates its own skill type and SetData
 * copies config values into it. ConfigRef exposes a per-instance list of referenced configs,
 * created empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Config;
using HonorCore.Ref;

namespace BattleSystem
{
    /// <summary>
    /// 战斗效果配置
    /// </summary>
    [Serializable]
    public abstract class BattleSkillConfig : Config, IParsableConfig<BattleSkill>, IConfigRef
    {
        
        private List<Config> _configRef = new List<Config>();

        public abstract BattleSkill GetObject();

        public List<Config> ConfigRef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this._configRef; }
        }

        public abstract void SetData(BattleSkill battleSkill);
    }
}
