/*
 * Drives one battle role's decisions by registering named status checks and named decisions with
 * the AI base, then acting on whichever decision fires. Init binds the role, creates the checkers
 * and keys them by the ABS_ names. Each Load method then adds a decision keyed by an ABD_ name,
 * with a condition listing statuses that must be true (Positive) or false (Negative), plus a
 * callback. Init must run before any Load or Set call, since those use the role and the checkers
 * it creates. The callbacks turn a decision into a role behavior, falling back to the role's
 * default behavior when moving or acting is not possible.
 */
using System;
using HonorCore.Mathlib;

namespace BattleSystem
{
    public class BattleAI : AI
    {
        /// <summary>
        /// Status keys: Init registers a checker under them, and decision conditions refer to them
        /// by these strings.
        /// </summary>
        public const string ABS_ENEMY_DETECTED = "ABS_EnemyDetected";
        public const string ABS_IN_MAX_RANGE = "ABS_InMaxRange";
        public const string ABS_ATTACK_OUT_CD = "ABS_AttackInCD";
        public const string ABS_SUPER_SKILL_CHARGED = "ABS_SuperSkillCharged";
        public const string ABS_ROLE_IN_CONTROLLED = "ABS_RoleInControlled";
        public const string ABS_DESTINATION_ARRIVAL = "ABS_DestinationArrival";

        /// <summary>
        /// Decision keys; each Load method registers one with its condition and done callback.
        /// </summary>
        public const string ABD_ADVANCE = "ABD_Advance";
        public const string ABD_ATTACK = "ABD_Attack";
        public const string ABD_SUPER_SKILL = "ABD_SuperSkill";
        public const string ABD_GET_CLOSE = "ABD_GetClose";


        public BattleRole Role
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _role;
            }
        }

        public Vector2d Destination { get; private set; }
        public EnemyDetectedChecker edChecker
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _edChecker;
            }
        }

        /// <summary>
        /// The AI base draws its random values from the battle's own generator, not from a separate
        /// source.
        /// </summary>
        protected override double RandomNumber
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _role.battle.Random.randomDouble();
            }
        }

        private BattleRole _role;
        private EnemyDetectedChecker _edChecker;

        /// <summary>
        /// The in-range checker is kept in a field so SetAttackRange and GetAttackRange can reach
        /// it after Init registers it.
        /// </summary>
        private AttackRangeChecker _fARChecker;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BattleAI()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void Init(BattleRole role)
        {
            _role = role;
            // Links the role back to this AI before the checkers are built from the role.
            role.AI = this;
            _edChecker = new EnemyDetectedChecker(role);
            _fARChecker = new AttackRangeChecker(role, AttackRangeChecker.eCheckMode.InRange);
            SetStatusChecker(ABS_ENEMY_DETECTED, _edChecker);
            SetStatusChecker(ABS_IN_MAX_RANGE, _fARChecker);
            SetStatusChecker(ABS_ATTACK_OUT_CD, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.Attack));
            SetStatusChecker(ABS_ROLE_IN_CONTROLLED, new RoleControllStatusChecker(role));
            // Only chiefs get a rage check. Other role types have no ABS_SUPER_SKILL_CHARGED
            // checker registered.
            if (role.Data.battleRoleType == EBattleRoleType.Chief)
            {
                SetStatusChecker(ABS_SUPER_SKILL_CHARGED, new SkillUsableChecker(role, SkillUsableChecker.eSkillType.SuperSkill));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadAdvanceAI()
        {
            // Advance fires only while no enemy is detected and the role is neither dead nor
            // uncontrollable.
            AICondition condition = new AICondition();
            condition.Negative.Add(ABS_ENEMY_DETECTED);
            condition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_ADVANCE, condition);
            AddDecisionInfoEvents(ABD_ADVANCE, new DecisionDoneCallBack(OnAdvanceDecisionDone));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadAttackAI()
        {
            AICondition condition = new AICondition();
            // Attack needs the target in range and the plain attack usable, meaning the role is
            // not already running a battle behavior.
            condition.Positive.Add(ABS_IN_MAX_RANGE);
            condition.Positive.Add(ABS_ATTACK_OUT_CD);
            condition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_ATTACK, condition);
            AddDecisionInfoEvents(ABD_ATTACK, new DecisionDoneCallBack(OnAttackDecisionDone));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadSuperSkillAI()
        {
            AICondition condition = new AICondition();
            // Uses the same range and control rules as attack, but is gated on the super skill
            // check instead of the attack check.
            condition.Positive.Add(ABS_IN_MAX_RANGE);
            condition.Positive.Add(ABS_SUPER_SKILL_CHARGED);
            condition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_SUPER_SKILL, condition);
            AddDecisionInfoEvents(ABD_SUPER_SKILL, new DecisionDoneCallBack(OnSuperSkillDecisionDone));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LoadGetCloseAI()
        {
            AICondition condition = new AICondition();
            // Get-close covers the gap between detection and range: an enemy is detected but is
            // not yet within attack range.
            condition.Positive.Add(ABS_ENEMY_DETECTED);
            condition.Negative.Add(ABS_IN_MAX_RANGE);
            condition.Negative.Add(ABS_ROLE_IN_CONTROLLED);
            AddDecisions(ABD_GET_CLOSE, condition);
            AddDecisionInfoEvents(ABD_GET_CLOSE, new DecisionDoneCallBack(OnGetCloseDecisionDone));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetDestination(Vector2d destination)
        {
            Destination = destination;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSceneCenter(double MaxAttackrange, Vector2d center)
        {
            // Example: MaxAttackrange 5 gives an arrival band of 12 around center.y, since the
            // checker adds lineOffset (7).
            _edChecker.SetCenter(MaxAttackrange, center);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetAttackRange(double attackrange)
        {
            // The range is stored squared, so GetAttackRange after SetAttackRange(4) returns 16.
            _fARChecker.SetAttackRange(attackrange);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double GetAttackRange()
        {
            return _fARChecker.GetAttackRange();
        }

        /***********************增加的回调事件 //*********************************/
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnAdvanceDecisionDone()
        {
            // A role with zero move speed cannot advance, so it takes its default behavior
            // instead.
            if (_role.Data[ERoleProperty.MoveSpeed] == 0.0)
            {
                _role.DoDefaultBehavior(false);
                return;
            }
            // Moves toward Destination, which holds whatever SetDestination last gave it.
            MoveToBehavior behavior = (MoveToBehavior)_role.behaviors[EBehaviorType.MoveTo];
            behavior.destination = Destination;
            behavior.speed = Role.Data[ERoleProperty.MoveSpeed];
            _role.DoBehavior(behavior, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual void OnAttackDecisionDone()
        {
            Behavior behavior = _role.behaviors[EBehaviorType.Attack];
            Role.DispatchEvent(EActionEvent.ReadyAttackOrSkill);
            // The battle state switches to Fight before the attack is tried, so it is set even
            // when the attack behavior fails and the default runs.
            Role.battle.State = EBattleState.Fight;
            if (!Role.DoBehavior(behavior, false))
            {
                Role.DoDefaultBehavior(false);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnSuperSkillDecisionDone()
        {
            Behavior behavior = Role.behaviors[EBehaviorType.SuperSkill];
            // Unlike attack, a super skill raises the scene-wide BattleReady event and leaves the
            // battle state unchanged.
            Role.Scene.DispatchEvent(EBattleEvent.BattleReady);
            Role.DispatchEvent(EActionEvent.ReadyAttackOrSkill);
            if (!Role.DoBehavior(behavior, false))
            {
                Role.DoDefaultBehavior(false);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void OnGetCloseDecisionDone()
        {
            // Uses the plain Move behavior with no destination, unlike advance, which sets one on
            // MoveTo.
            MoveBehavior behavior = (MoveBehavior)_role.behaviors[EBehaviorType.Move];
            if (_role.Data[ERoleProperty.MoveSpeed] == 0.0)
            {
                _role.DoDefaultBehavior(false);
                return;
            }
            // A sleeping role also stays put and takes its default behavior.
            if (_role.IsSleep())
            {
                _role.DoDefaultBehavior(false);
                return;
            }
            behavior.speed = Role.Data[ERoleProperty.MoveSpeed];
            _role.DoBehavior(behavior, false);
        }
    }
}
