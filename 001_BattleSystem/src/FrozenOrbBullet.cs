/*
 * A bullet that moves by its speed each tick while its angle either turns steadily or is re-rolled
 * at random. When it ends, it fires a timed series of bursts spread evenly around a circle.
 * SetData reads the sub-bullet from the config, and the SubBullet setter makes it the only bullet
 * in Skill. Init then registers Skill for both the trigger and the end events before the base
 * setup runs.
 */
using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Mathlib;
using HonorCore.Ref;

namespace BattleSystem
{
    public class FrozenOrbBullet : Bullet
    {
        private ReflectionData<Bullet> _subBullet;

        public ReflectionData<Bullet> SubBullet
        {
            get { return _subBullet; }
            set
            {
                // Setting this replaces the whole bullet list of Skill, so only the latest
                // sub-bullet is used.
                _subBullet = value;
                Skill.bullets.Clear();
                Skill.bullets.Add(_subBullet);
            }
        }

        //旋转速度
        public double rotationSpeed;
        //爆发次数
        public int explosionCount;

        protected BulletSkill Skill;

        public override void SetData(params object[] args)
        {
            base.SetData(args);
            FrozenOrbBulletConfig config = (FrozenOrbBulletConfig)args[0];
            SubBullet = config.SubBullet.GetObject();
        }

        public override void Init(BattleRole caster, Dictionary<string, object> processData)
        {
            // These registrations happen before base.Init, so the base setup already sees both
            // event entries.
            AddBulletSkills(EBulletEvent.Trigger, Skill);
            AddBulletSkills(EBulletEvent.End, Skill);
            base.Init(caster, processData);
        }

        protected override bool OnDummyRoleUpdate()
        {
            float angle;
            if (rotationSpeed != 0)
            {
                // With a nonzero speed, the angle grows linearly with elapsed time. For example, a
                // timePassed of 2 and a rotationSpeed of 0.5 give 1 radian.
                angle = (float)(timePassed * rotationSpeed);
            }
            else
            {
                // With no rotation speed, a fresh random angle in the range 0 to 2π is drawn on
                // every tick.
                angle = (float)battle.Random.randomValue(0f, 2 * (float)Math.PI);
            }

            // BattleDefine.FRAME_DELTA is one fixed tick (1/30 s), so movement here is speed per second
            // scaled to one tick.
            position += moveDir * speed * BattleDefine.FRAME_DELTA;
            Vector2d dir = Direction;
            dir.Set((float)Math.Cos(angle), (float)Math.Sin(angle));
            return base.OnDummyRoleUpdate();
        }

        protected override void OnBulletEnd()
        {
            if (explosionCount > 0)
            {
                // The bursts are evenly spaced around the circle. For example, 4 bursts give a
                // step of π/2, so the burst angles are 0, π/2, π and 3π/2.
                float dRot = (2 * (float)Math.PI) / explosionCount; ;
                for (int i = 0; i < explosionCount; i++)
                {
                    // The loop variable is copied because every iteration's lambda would otherwise
                    // share the same i and read its final value.
                    int burstIndex = i;
                    // The delays spread the bursts over less than 0.2 seconds, converted to whole
                    // ticks and truncated. For example, with 4 bursts, burst 2 waits 0.2/4·2 = 0.1
                    // s worth of ticks.
                    battle.Trigger.WaitForTrigger((int)(0.2 / explosionCount * burstIndex / BattleDefine.FRAME_DELTA),
                        () =>
                    {
                        Vector2d dir = Direction;
                        dir.Set((float)Math.Cos(dRot * burstIndex), (float)Math.Sin(dRot * burstIndex));

                        // Each burst runs the actions stored in list 2 of bulletSkills.
                        foreach (IActionEvent action in bulletSkills[2])
                        {
                            action.OnEvent(this, processData);
                        }
                    });
                }
            }
        }
    }
}
