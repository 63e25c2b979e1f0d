/*
 * Runs a battle between one attacking side and a series of defender waves, one wave per defender
 * center. AddAttacks and AddDefensers set each role's camp and facing, add it to the scene and the
 * map zone, and sort it into per-side caches and living counts. Each update fires due delayed
 * callbacks, advances both loong magic managers, and ends on timeout. It then checks the wave and
 * battle end conditions and updates the stratagem casters. RoleDeath lowers the counts that
 * EnmeyOver and MyOver read. Clearing a wave sets a rest flag, and the next update moves to the
 * following wave.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using HonorCore;
using HonorCore.Mathlib;
using HonorCore.Set;
using UnityEngine;
using GameLib;

#pragma warning disable 1591

namespace BattleSystem
{
    public class SLGBattle : Battle
    {
        [NonSerialized] public MapZoneManager mapZone;
        [NonSerialized] public float myLosePer = 0;
        [NonSerialized] public string rand = "";
        [NonSerialized] public float enemyLosePer = 0;
        /// <summary>
        /// Queues callbacks to run a set number of Update calls later; the SLGBattle update drives
        /// it once per battle update and exposes it through Trigger.
        /// </summary>
        internal class DelayFrameEventTrigger
        {
            /// <summary>
            /// Starts with room for 1000 pending events so that normal use does not grow the list.
            /// </summary>
            private ArrayList<actionInfo> _events = new ArrayList<actionInfo>(1000);
            /// <summary>
            /// Counts Update calls only; it is not tied to the battle's Frame.
            /// </summary>
            private int _currentFrame = 0;


            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void Update()
            {
                // The counter moves before matching, so an event registered with a delay below 1
                // is never reached.
                _currentFrame++;
                // Walks from the end so that removing entry i leaves the entries below i, which
                // are still to be checked, in place.
                for (int i = _events.Size - 1; i > -1; i--)
                {
                    if (_events[i].triggerFrame != _currentFrame)
                        continue;
                    if (_events[i].action != null)
                        _events[i].action();
                    _events.RemoveAtFast(i);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WaitForTrigger(int delayFrame, Action action)
            {
                actionInfo info;
                // Example: with _currentFrame at 5 and delayFrame 3, triggerFrame is 8, so the
                // action runs on the third Update after this call.
                info.triggerFrame = _currentFrame + delayFrame;
                info.action = action;
                _events.Add(info);
            }

            /// <summary>
            /// Pairs a callback with the absolute frame on which it fires; it is a struct, so each
            /// Add stores its own copy.
            /// </summary>
            private struct actionInfo
            {
                public int triggerFrame;
                public Action action;
            }

        }

        /// <summary>
        /// Holds every attacker except the Loong, which is kept alone in _attackerLoong.
        /// </summary>
        private readonly List<BattleRole> _attackers = new List<BattleRole>(10);
        private readonly List<BattleRole> _attackerChiefs = new List<BattleRole>(10);
        private readonly List<BattleRole> _attackerNears = new List<BattleRole>(5);
        private readonly List<BattleRole> _attackerFars = new List<BattleRole>(5);
        private readonly Dictionary<SoldierType, List<BattleRole>> _attackerSoldierDir = new Dictionary<SoldierType, List<BattleRole>>();
        private readonly Dictionary<ERaceType, List<BattleRole>> _attackerRaceDir = new Dictionary<ERaceType, List<BattleRole>>();
        private BattleRole _attackerLoong;
        /// <summary>
        /// Each defender collection has one entry per defender center, indexed by wave number, and
        /// the constructor creates all of them.
        /// </summary>
        private readonly List<List<BattleRole>> _defensers = new List<List<BattleRole>>();
        /// <summary>
        /// Same as _defensers, but without WallBowMan roles.
        /// </summary>
        private readonly List<List<BattleRole>> _defensersBeChoose = new List<List<BattleRole>>();
        /// <summary>
        /// Besides Chief roles, this also receives Wall and Juma roles.
        /// </summary>
        private readonly List<List<BattleRole>> _defenserChiefs = new List<List<BattleRole>>();
        private readonly List<List<BattleRole>> _defenserNears = new List<List<BattleRole>>();
        private readonly List<List<BattleRole>> _defenserFars = new List<List<BattleRole>>();
        private readonly List<Dictionary<SoldierType, List<BattleRole>>> _defenserSoldierDir = new List<Dictionary<SoldierType, List<BattleRole>>>();
        private readonly List<Dictionary<ERaceType, List<BattleRole>>> _defenserRaceDir = new List<Dictionary<ERaceType, List<BattleRole>>>();
        /// <summary>
        /// Has two slots, so a defender Loong can only be registered for wave 0 or 1.
        /// </summary>
        private readonly BattleRole[] _defenserLoong = new BattleRole[2];

        /// <summary>
        /// Index of the wave being fought; _CheckBattleEnd advances it after a wave is cleared.
        /// </summary>
        private int _battleIndex;
        /// <summary>
        /// Set when a wave that is not the last is cleared, so that the next update starts the next
        /// wave instead of checking end conditions.
        /// </summary>
        private bool _waitForRest;
        /// <summary>
        /// Marks whether the Fight state was already entered in this round, so that BattleStart is
        /// sent once; OnBattleStart clears it.
        /// </summary>
        private bool _isFight;
        /// <summary>
        /// Set just before End() is called, either to the attacker on a full clear or to the
        /// defender on a loss or timeout.
        /// </summary>
        private int _victorCamp;
        internal EBattleState _state;
        /// <summary>
        /// When true, the attacker's stratagem caster updates before the defender's in each update;
        /// otherwise the defender's goes first.
        /// </summary>
        internal bool powerComparer;
        public bool isFight => _isFight;
        private DelayFrameEventTrigger _trigger;
        internal DelayFrameEventTrigger Trigger => _trigger;
        public string attackName;
        public string enemyName;
        public Vector2d battleCenter;
        public StratagemsCaster attackerStratagemsCaster;
        public StratagemsCaster defenserStratagemsCaster;
        internal BattleSynchronousTool battleRecordListener;

        /// <summary>
        /// Index 0 is the attacker center and index i+1 is the center of defender wave i; both the
        /// role directions and the AI destinations are derived from these points.
        /// </summary>
        public readonly List<HonorCore.Mathlib.Vector2d> pointCenterFields = new List<Vector2d>(1000);
        public bool isRecordLog = false;
        public EBattleType battleType;
        public int battleTypeInt;
        public BattleConfig Config;

        /// <summary>
        /// attackerCenter is the attackers' field center; defenserCenters holds one center per
        /// defender wave, and each wave gets its own role lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SLGBattle(BattleScene scene, Vector2d attackerCenter, Vector2d[] defenserCenters) : base(scene)
        {
            // Adds the attacker center first so that defender wave i's center lands at index i+1.
            pointCenterFields.Add(attackerCenter);
            pointCenterFields.AddRange(defenserCenters);
            for (int i = 0; i < defenserCenters.Length; i++)
            {
                _defensers.Add(new List<BattleRole>());
                _defensersBeChoose.Add(new List<BattleRole>());
                _defenserChiefs.Add(new List<BattleRole>());
                _defenserNears.Add(new List<BattleRole>());
                _defenserFars.Add(new List<BattleRole>());
                _defenserSoldierDir.Add(new Dictionary<SoldierType, List<BattleRole>>());
                _defenserRaceDir.Add(new Dictionary<ERaceType, List<BattleRole>>());
            }
            // These lists start empty; AddDefenser appends an entry the first time it sees each
            // wave.
            enemysCount = new List<int>(defenserCenters.Length);
            enemyTroopCount = new List<int>(defenserCenters.Length);
            _trigger = new DelayFrameEventTrigger();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAttacker(BattleRole role)
        {
            // A Loong goes into no role list and gets no count; it only fills the single Loong
            // slot.
            if (role.Data.battleRoleType != EBattleRoleType.Loong)
            {
                _attackers.Add(role);
            }
            // Troop and Chief roles raise myAllCount, but only Troop raises myTroopCount. Any
            // other role type is added to _attackers without being counted.
            switch (role.Data.battleRoleType)
            {
                case EBattleRoleType.Troop:
                    myAllCount += 1;
                    myTroopCount += 1;
                    AddAttackerCacheList(role);
                    break;
                case EBattleRoleType.Chief:
                    myAllCount += 1;
                    _attackerChiefs.Add(role);
                    AddAttackerCacheList(role);
                    break;
                // A second attacker Loong replaces the first.
                case EBattleRoleType.Loong:
                    _attackerLoong = role;
                    break;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDefenser(BattleRole role, int battleIndex)
        {
            // Each call can add at most one count entry, so waves must first be registered in
            // order from 0. A first call with battleIndex 1 would add only index 0 and then fail
            // when reading index 1.
            if (enemysCount.Count <= battleIndex)
            {
                enemysCount.Add(0);
            }
            if (enemyTroopCount.Count <= battleIndex)
            {
                enemyTroopCount.Add(0);
            }
            ///增加防守方角色
            if (role.Data.battleRoleType != EBattleRoleType.Loong)
            {
                _defensers[battleIndex].Add(role);
                // WallBowMan roles stay in _defensers but cannot be picked from
                // _defensersBeChoose.
                if (role.Data.battleRoleType != EBattleRoleType.WallBowMan)
                {
                    _defensersBeChoose[battleIndex].Add(role);
                }
            }
            switch (role.Data.battleRoleType)
            {
                // Only Troop and Chief roles reach the near/far, arms-type and race caches;
                // wall-type roles only change the counts and chief lists.
                case EBattleRoleType.Troop:
                    enemysCount[battleIndex] = enemysCount[battleIndex] + 1;
                    enemyTroopCount[battleIndex] = enemyTroopCount[battleIndex] + 1;
                    //角色类型到角色列表字典中
                    AddDefenserSoldierDir(battleIndex, role);
                    break;
                case EBattleRoleType.Chief://// 武将角色
                    _defenserChiefs[battleIndex].Add(role);
                    enemysCount[battleIndex] = enemysCount[battleIndex] + 1;
                    AddDefenserSoldierDir(battleIndex, role);
                    break;
                // WallBowMan counts toward the living total but not toward the troop count, so it
                // only blocks a wave's end when battleTypeInt is at most 100.
                case EBattleRoleType.WallBowMan:
                    enemysCount[battleIndex] = enemysCount[battleIndex] + 1;
                    break;
                // Wall and Juma are counted and listed with the chiefs, so under the all-units
                // rule a wave is not cleared until they fall.
                case EBattleRoleType.Wall:
                case EBattleRoleType.Juma:
                    enemysCount[battleIndex] = enemysCount[battleIndex] + 1;
                    _defenserChiefs[battleIndex].Add(role);
                    break;
                // Overwrites the slot for this wave; battleIndex must be 0 or 1 here.
                case EBattleRoleType.Loong:
                    _defenserLoong[battleIndex] = role;
                    break;
            }


        }

        /// <summary>
        /// 将防守方BattleRole加入Dir字典集合
        /// </summary>
        /// <param name="battleIndex"></param>
        /// <param name="role"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddDefenserSoldierDir(int battleIndex, BattleRole role)
        {
            ///远战兵还是近战兵
            if (role.IsNearType())
            {
                _defenserNears[battleIndex].Add(role);
            }
            else
            {
                _defenserFars[battleIndex].Add(role);
            }
            // Each arms-type and race list is created the first time its key appears, so the
            // dictionaries only hold keys that have at least one role.
            if (!_defenserSoldierDir[battleIndex].ContainsKey(role.Data.armsType))
            {
                _defenserSoldierDir[battleIndex][role.Data.armsType] = new List<BattleRole>();
            }
            _defenserSoldierDir[battleIndex][role.Data.armsType].Add(role);
            if (!_defenserRaceDir[battleIndex].ContainsKey(role.Data.raceType))
            {
                _defenserRaceDir[battleIndex][role.Data.raceType] = new List<BattleRole>();
            }
            _defenserRaceDir[battleIndex][role.Data.raceType].Add(role);
        }



        /// <summary>
        /// 将进攻方BattleRole加入Dir字典集合
        /// </summary>
        /// <param name="role"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAttackerCacheList(BattleRole role)
        {
            // Attackers are split by IsNearType into near and far lists; every Troop and Chief is
            // placed in exactly one of them.
            if (role.IsNearType())
            {
                _attackerNears.Add(role);
            }
            else
            {
                _attackerFars.Add(role);
            }

            ///计算BattleRole到SoldierDir字典中
            if (_attackerSoldierDir.ContainsKey(role.Data.armsType))
            {
                _attackerSoldierDir[role.Data.armsType].Add(role);
            }
            else
            {
                _attackerSoldierDir[role.Data.armsType] = new List<BattleRole>();
                _attackerSoldierDir[role.Data.armsType].Add(role);
            }

            ///增加BattleRole到RaceDir集合中
            if (_attackerRaceDir.ContainsKey(role.Data.raceType))
            {
                _attackerRaceDir[role.Data.raceType].Add(role);
            }
            else
            {
                _attackerRaceDir[role.Data.raceType] = new List<BattleRole>();
                _attackerRaceDir[role.Data.raceType].Add(role);
            }
        }



        public List<BattleRole> Attackers => _attackers;
        public List<BattleRole> AttackerChiefs => _attackerChiefs;
        public BattleRole AttackerLoong => _attackerLoong;
        public List<BattleRole> AttackerNears => _attackerNears;
        public List<BattleRole> AttackerFars => _attackerFars;
        public Dictionary<SoldierType, List<BattleRole>> AttackerSoldierDir => _attackerSoldierDir;
        public Dictionary<ERaceType, List<BattleRole>> AttackerRaceDir => _attackerRaceDir;

        public List<List<BattleRole>> Defensers => _defensers;
        public List<List<BattleRole>> DefensersBeChoose => _defensersBeChoose;
        public List<List<BattleRole>> DefenserChiefs => _defenserChiefs;

        public BattleRole[] DefenserLoong => _defenserLoong;


        public List<List<BattleRole>> DefenserNears => _defenserNears;
        public List<List<BattleRole>> DefenserFars => _defenserFars;
        public List<Dictionary<SoldierType, List<BattleRole>>> DefenserSoldierDir => _defenserSoldierDir;
        public List<Dictionary<ERaceType, List<BattleRole>>> DefenserRaceDir => _defenserRaceDir;

        /// <summary>
        /// Null until the BattleRecord setter is called; nothing here fills it.
        /// </summary>
        private Dictionary<BattleRole, RoleBattleRecord> _damageRecord;
        public Dictionary<BattleRole, RoleBattleRecord> BattleRecord { get => _damageRecord; set => _damageRecord = value; }

        /// <summary>
        /// Holds per-role damage and troop tallies. Apart from the role set in the constructor, all
        /// fields start at zero.
        /// </summary>
        public class RoleBattleRecord
        {
            public BattleRole role;

            public int attackDamage;

            public int normalAttackDamage;

            public int skillAttackDamage;

            public int injuredTroopNum;


            public int lossTroopNum;
            public int affectedDamage;
            public int recoverNum;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RoleBattleRecord(BattleRole role)
            {
                this.role = role;
            }
        }


        /// <summary>
        /// Both managers are optional: every use checks for null, and the magic queries return 0 or
        /// false when a manager is absent.
        /// </summary>
        public LoongMagicManager mylmmanager = null;
        public LoongMagicManager enemylmmanager = null;

        /// <summary>
        /// Sent with each BattleFight event.
        /// </summary>
        public bool isNoChief = false;
        public int LastChooseIndex;
        public bool IsAuto => _autoFight;

        public int BattleIndex => _battleIndex;
        public int VictorCamp => _victorCamp;
        public bool IsCanManual => _isCanManual;

        /// <summary>
        /// Any camp other than BattleCamps.Attacker reads the enemy manager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMagicValue(int camp)
        {
            switch (camp)
            {
                case BattleCamps.Attacker:
                    if (mylmmanager == null)
                        return 0;
                    else
                        return mylmmanager.GetMagic();
                default:
                    if (enemylmmanager == null)
                        return 0;
                    else
                        return enemylmmanager.GetMagic();
            }
        }
        /// <summary>
        /// Returns false when the camp has no manager; otherwise the manager's UseMagic decides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CostMagic(int mp, int camp)
        {
            switch (camp)
            {
                case BattleCamps.Attacker:
                    if (mylmmanager == null)
                        return false;
                    else
                        return mylmmanager.UseMagic(mp);
                default:
                    if (enemylmmanager == null)
                        return false;
                    else
                        return enemylmmanager.UseMagic(mp);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAttacks(params BattleRole[] roles)
        {

            BattleRole role;
            foreach (var item in roles)
            {
                role = item;
                // mapZone must be assigned before this runs, because every role is added to it.
                role.battle = this;
                role.Camp = BattleCamps.Attacker;
                AddAttacker(role);
                Scene.AddObject(role);
                mapZone.Add_(role);
                // All attackers face from the attacker center toward defender wave 0. Example:
                // with the attacker at (0,0) and wave 0 at (10,0), the direction is (1,0). At
                // least one defender center is required.
                Vector2d dirVec = pointCenterFields[1] - pointCenterFields[0];
                role.Direction = dirVec.Normalized;
                Scene.DispatchEvent(EBattleEvent.AddRole, this, role, 0);
            }
        }


        //同时设定角色方向，与加入战场
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddDefensers(int battleIndex, params BattleRole[] roles)
        {
            BattleRole role;
            foreach (var item in roles)
            {
                role = item;
                role.battle = this;
                role.Camp = BattleCamps.Deffener;
                AddDefenser(role, battleIndex);
                Scene.AddObject(role);
                mapZone.Add_(role);
                // Defenders of wave i face from their own center toward the previous center, so
                // wave 0 faces the attacker. With the same points, wave 0 faces (-1,0).
                Vector2d dirVec =
                    pointCenterFields[battleIndex] - pointCenterFields[battleIndex + 1];
                role.Direction = dirVec.Normalized;
                Scene.DispatchEvent(EBattleEvent.AddRole, this, role, battleIndex);
            }
        }



        /// <summary>
        /// The setter does nothing when the value does not change, so events are sent only on a
        /// real change.
        /// </summary>
        public EBattleState State
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _state; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (_state == value)
                    return;
                _state = value;
                if (_state == EBattleState.Fight)
                {
                    if (!_isFight)
                    {
                        // EActionEvent.BattleStart is sent only for the first wave and only once
                        // per round, but BattleFight is sent every time Fight is entered.
                        if (_battleIndex < 1)
                        {
                            Scene.DispatchEvent(EActionEvent.BattleStart);
                        }
                        _isFight = true;
                    }
                    Scene.DispatchEvent(EBattleEvent.BattleFight, _battleIndex, isNoChief);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnBattleStart()
        {
            // Twice the step from the current center to the next one. Example: with centers (0,0)
            // and (10,0) on wave 0, the offset is (20,0). Attackers head to position+(20,0) and
            // defenders to position-(20,0).
            Vector2d offsetVec = (pointCenterFields[_battleIndex + 1] - pointCenterFields[_battleIndex]) * 2;
            for (int i = 0; i < Attackers.Count; i++)
            {
                BattleRole role = Attackers[i];
                // 如果存在AI,则初始化AI目标
                if (role.AI != null)
                {
                    ((BattleAI)role.AI).SetDestination(role.position + offsetVec);
                }
            }

            for (int i = 0; i < Defensers[_battleIndex].Count; i++)
            {
                BattleRole role = Defensers[_battleIndex][i];
                // Only the current wave's defenders are enabled here; later waves are left as they
                // are until their round starts.
                role.Enable = true;
                // 如果存在AI,则初始化AI目标
                if (role.AI != null)
                {
                    ((BattleAI)role.AI).SetDestination(role.position + offsetVec.Inversed);
                }
            }
            Scene.DispatchEvent(EBattleEvent.BattleRoundStart, _battleIndex);
            if (isRecordLog)
                logs.Add("回合开始：\r\n" + battleRecordListener.BuildLog());
            // Goes through the State setter, which skips Run if the battle is already in that
            // state.
            State = EBattleState.Run;
            if (mylmmanager != null)
                mylmmanager.SetEnble();
            if (enemylmmanager != null)
                enemylmmanager.SetEnble();
            // Resets after the state change, so the next entry into Fight sends its start event
            // again.
            _isFight = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnBattleUpdate()
        {
            // Delayed callbacks and magic updates run before the end checks, so they still run on
            // the update that ends the battle.
            _trigger.Update();
            if (mylmmanager != null)
                mylmmanager.Update(Frame * BattleDefine.FRAME_DELTA);
            if (enemylmmanager != null)
                enemylmmanager.Update(Frame * BattleDefine.FRAME_DELTA);

            // A timeout counts as a defender win, even when both sides still have units.
            if (Frame > BattleDefine.BATTLEALLFRAME)
            {
                _victorCamp = BattleCamps.Deffener;
                End();
                return;
            }
            // After a win or loss, the stratagem casters and the log extension are skipped for
            // that update.
            if (_CheckBattleEnd())
                return;
            CheckAutoCastStratagems();
            if (isRecordLog)
                battleRecordListener.ExtandAddLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RoleDeath(int camp, bool isTroop)
        {
            switch (camp)
            {
                case BattleCamps.Attacker:
                    {
                        myAllCount--;
                        if (isTroop)
                        {
                            myTroopCount--;
                        }
                        break;
                    }
                default:
                    {
                        // Defender deaths always lower the counts of the current wave, whatever
                        // wave the role was registered in.
                        int battleIndex = BattleIndex;
                        enemysCount[battleIndex] = enemysCount[battleIndex] - 1;
                        if (isTroop)
                        {
                            enemyTroopCount[battleIndex] = enemyTroopCount[battleIndex] - 1;
                        }
                        break;
                    }
            }


        }
        /// <summary>
        /// 敌方死亡判定
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool EnmeyOver()
        {
            // A battleTypeInt of 100 or less needs every counted defender dead; above 100 only
            // Troop roles matter. Example: one Wall left with no troops ends the wave only in the
            // second case.
            if (battleTypeInt <= 100)
            {
                return enemysCount[BattleIndex] < 1;
            }
            else
            {
                return enemyTroopCount[BattleIndex] < 1;
            }
        }
        /// <summary>
        /// 己方死亡判定
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool MyOver()
        {
            // Uses the same threshold: Troop and Chief at 100 or less, Troop only above it.
            if (battleTypeInt <= 100)
            {
                return myAllCount < 1;
            }
            else
            {
                return myTroopCount < 1;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool _CheckBattleEnd()
        {
            // The update right after a wave is cleared only advances the wave, sends
            // BattleRoundStart and returns false, skipping both end checks.
            if (_waitForRest)
            {
                _waitForRest = false;
                _battleIndex++;
                Scene.DispatchEvent(EBattleEvent.BattleRoundStart, _battleIndex);

                State = EBattleState.Run;
                return false;
            }
            if (EnmeyOver())
            {
                if (defenserStratagemsCaster != null)
                {
                    defenserStratagemsCaster.enable = false;
                }
                // Clearing the last wave (index Count-1) wins at once, with no rest update.
                if (_battleIndex >= _defensers.Count - 1)
                {
                    _victorCamp = BattleCamps.Attacker;
                    End();
                    return true;
                }
                // Clearing a wave that is not the last does not return, so MyOver is still
                // checked. If the attackers are also gone in the same update, the defender wins.
                _waitForRest = true;
                Scene.DispatchEvent(EBattleEvent.BattleRoundEnd, _battleIndex);
            }
            if (MyOver())
            {
                _victorCamp = BattleCamps.Deffener;
                End();
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnBattleEnd()
        {
            // Copies the listener's logs only when recording is on, since battleRecordListener is
            // only used in that case.
            if (isRecordLog)
            {
                logs.AddRange(battleRecordListener.Logs);
            }
            if (mylmmanager != null)
                mylmmanager.SetDisble();
            if (enemylmmanager != null)
                enemylmmanager.SetDisble();
        }

        internal bool _autoFight = false;
        internal bool _isCanManual = false;
        /// <summary>
        /// Attacker counts are single values; defender counts are kept per wave in lists indexed
        /// like _defensers.
        /// </summary>
        private int myAllCount = 0;
        private List<int> enemysCount;
        private int myTroopCount = 0;
        private List<int> enemyTroopCount;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckAutoCastStratagems()
        {
            // Both cooldown managers tick before any caster updates, so the casters see cooldowns
            // that are current for this update. attackerStratagemsCaster must be set.
            attackerStratagemsCaster.Caster.CdManager.Update();
            if (defenserStratagemsCaster != null)
            {
                defenserStratagemsCaster.Caster.CdManager.Update();
            }

            // Only the order of the two caster updates changes; each caster updates exactly once
            // per call.
            if (powerComparer)
            {
                attackerStratagemsCaster.Update();
                if (defenserStratagemsCaster != null)
                {
                    defenserStratagemsCaster.Update();
                }
            }
            else
            {
                if (defenserStratagemsCaster != null)
                {
                    defenserStratagemsCaster.Update();
                }
                attackerStratagemsCaster.Update();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CastStratagems(int index)
        {
            // Manual casts always go through the attacker's caster; the defender's caster only
            // acts in CheckAutoCastStratagems.
            return attackerStratagemsCaster.CastStratagems(index);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CastStratagems(int index, double x, double y)
        {
            return attackerStratagemsCaster.CastStratagems(index, x, y);
        }
    }
}
