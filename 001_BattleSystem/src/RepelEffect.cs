/*
 * Pushes a target in a straight line by a set distance, with chiefs and other troops using their
 * own distance and speed. OnStart picks the distance, the direction (away from the caster or along
 * the caster's facing) and a fixed per-step offset. Each OnTrigger then moves the target one step
 * until it reaches that distance from its start.
 */
using HonorCore.Mathlib;
using HonorCore.Ref;
namespace BattleSystem
{
    class RepelEffect : BattleEffect
    {
        private double chiefDis;
        private double troopDis;
        private double chiefSpeed;
        private double troopSpeed;

        /// <summary>
        /// 从施法者位置算起并否
        /// </summary>
        private bool isCasterPoint;

        private Vector2d repelDir;
        private Vector2d startPos;
        private double distance;

        private Vector2d posOffset;
        public override void SetData(params object[] args)
        {
            RepelEffectConfig data = args[0] as RepelEffectConfig;
            base.SetData(args);
            chiefDis = data.chiefDis;
            troopDis = data.troopDis;
            chiefSpeed = data.chiefSpeed;
            troopSpeed = data.troopSpeed;
            isCasterPoint = data.isCasterPoint;
        }

        public override void OnStart(BattleRole target)
        {
            base.OnStart(target);
            // Juma and Wall roles are never moved; the effect disperses at once.
            if (target.Data.battleRoleType == EBattleRoleType.Juma)
            {
                isDisperse = true;
                return;
            }
            if (target.Data.battleRoleType == EBattleRoleType.Wall)
            {
                isDisperse = true;
                return;
            }

            startPos = target.position;
            distance = target.Data.battleRoleType == EBattleRoleType.Chief ? chiefDis : troopDis;
            if (isCasterPoint)
            {
                repelDir = (target.position - Caster.position);
            }
            else
            {
                repelDir = Caster.Direction;
            }

            // The step count is distance over speed, so each offset's length equals the speed;
            // distance 4 and speed 0.5 give 8 steps of 0.5.
            double frames = distance / (target.Data.battleRoleType == EBattleRoleType.Chief ? chiefSpeed : troopSpeed);
            repelDir = repelDir.Normalized * distance;
            posOffset = repelDir / frames;
            // Squared so OnTrigger can compare against DistanceSquared; after the 8th step, 16 <
            // 16 fails and OnTrigger returns false.
            distance *= distance;
        }
        public override bool OnTrigger(BattleRole target)
        {
            // A dead target ends the push by dispersing the effect instead of moving it.
            if (target.CheckDeath())
            {
                isDisperse = true;
                return true;
            }

            target.position.Add(posOffset);
            return target.position.DistanceSquared( startPos) < distance;
        }
    }
}
