/*
 * Defines a configurable battle action that a role drives through OnStart, OnActivity and OnEnd.
 * OnStart records the battle index, so OnActivity ignores ticks after the role's battle index
 * changes. When this instance is the role's super skill, OnStart also spends rage and raises cast
 * events, and OnEnd raises the super-skill or star-skill end event. Check gates use by the enable
 * flag and a status bit. The lookup helpers search awake events and config references by id.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Ref;
using UnityEngine;

namespace BattleSystem
{
    public class BattleBehavior : Behavior, IConfigurable<BattleBehaviorConfig>
    {
        public long id;

        public string[] behaviorAnim;
        public float[] effectTimes;
        public string[] behaviorEffect;
        public EffectPosType[] EffectPoints;
        public bool enable = true;

        public string[] armyEffect;
        public float[] armyDelayTime;

        public long audioId;
        public long[] SkillAudios;
        public float audioDelayTime;

        public double cd;
        public double firstCd;

        public uint skillType;
        public int rageCost;

        public bool isCopy;

        public BattleBehaviorConfig Config
        {
            get { return _config; }
        }


        #region 魔改Action

        /// <summary>
        /// Cached in OnStart and compared again in OnEnd, so OnEnd uses the super skill registered
        /// when this behavior started.
        /// </summary>
        private Behavior superSkill;

        /// <summary>
        /// Compared in OnActivity against the role's current battle index to skip ticks from a
        /// later battle.
        /// </summary>
        private int startBattleIndex;

        private BattleBehaviorConfig _config;

        private List<BattleRole> _targets;

        private Behavior starSkill;

        public void SetConfig(BattleBehaviorConfig config)
        {
            _config = config;
            // SetConfig replaces processData with a new empty dictionary; OnStart and OnEnd clear
            // it.
            processData = new Dictionary<string, object>();
        }

        #endregion

		#region IBattleBehaviorAction

        public override void OnStart(BattleRole role)
        {
            startBattleIndex = role.battle.BattleIndex;
            processData.Clear();
            // TryGetValue leaves superSkill null when no super skill is registered, so the check
            // below returns early.
            role.behaviors.TryGetValue(EBehaviorType.SuperSkill, out superSkill);
            if (role.Target != null)
            {
                role.LookAt(role.Target.position);
            }
            if (superSkill != this)
            {
                return;
            }
            // Rage floors at zero: rage 80 with rageCost 50 becomes 30; rage 30 or 50 with
            // rageCost 50 becomes 0.
            role.Data.SetBaseProperty(ERoleProperty.Rage,
                role.Data[ERoleProperty.Rage] > rageCost ? role.Data[ERoleProperty.Rage]-rageCost : 0);
            role.DispatchEvent(EActionEvent.RageChange, role);
            role.DispatchEvent(EActionEvent.CastSkill, role);
            role.battle.Scene.DispatchEvent(EActionEvent.CastSkill, role, this);
            role.DispatchEvent(EBattleRoleEvent.RoleSkillCast, role, this);
        }

        public override void OnActivity(BattleRole role, double time)
        {
            if (startBattleIndex != role.battle.BattleIndex)
            {
                return;
            }
            base.OnActivity(role, time);
        }

        public override bool Check(BattleRole role)
        {
            // The behavior registered as the plain attack is not stopped by the silence flag.
            if (role.behaviors.ContainsKey(EBehaviorType.Attack) && this == role.behaviors[EBehaviorType.Attack])
            {
                return enable;
            }
            // Any role whose status includes flag 8192 (silence) cannot use this behavior.
            if (role.StatusCheck(8192u))
            {
                return false;
            }
            return enable;
        }

        public override void OnEnd(BattleRole role)
        {
            processData.Clear();
            if (this == superSkill)
            {
                role.DispatchEvent(EBattleRoleEvent.RoleSkillEnd, role, this);
                return;
            }

            // Looked up only when this is not the super skill.
            role.behaviors.TryGetValue(EBehaviorType.StartSkill, out starSkill);
            if (this == starSkill)
            {
                role.DispatchEvent(EBattleRoleEvent.RoleStarSkillEnd, role, this);
            }
        }

        #endregion

        #region Function

        internal BattleSkill GetSkillById(long id)
        {
            // Scans every awake-event list and returns the first BattleSkill whose config id
            // matches; returns null when none does.
            foreach (List<IActionEvent> awakeEvent in _awakeEvents.Values)
            {
                int count = awakeEvent.Count;
                for (int i = 0; i < count; i++)
                {
                    if (awakeEvent[i] is BattleSkill)
                    {
                        if ((awakeEvent[i] as BattleSkill).Config.id == id)
                        {
                            return (BattleSkill) awakeEvent[i];
                        }
                    }
                }
            }
            return null;
        }
        internal BattleEffectConfig GetEffectById(long id)
        {
            // Linear search of Config.ConfigRef for the first BattleEffectConfig with the id;
            // returns null if none matches.
            for (int i = 0; i < Config.ConfigRef.Count; i++)
            {
                if (Config.ConfigRef[i] is BattleEffectConfig)
                {
                    if (Config.ConfigRef[i].id == id)
                    {
                        return (BattleEffectConfig)Config.ConfigRef[i];
                    }
                }
            }
            return null;
        }


        #endregion
    }
}
