/*
 * Selects roles in a rectangle anchored at the caster and reaching length along y, then applies
 * effects and fires bullets at each chosen role, each optionally delayed in proportion to y
 * distance. OnEvent fills _cache, trims it by position limit and then by rectangle, and RunEvent
 * consumes and clears it. The effect and bullet delays are independent, so a target may get its
 * effect at once and its bullet later.
 */
using System;
using System.Collections.Generic;
using HonorCore.Mathlib;
using HonorCore.Ref;


namespace BattleSystem
{

/// <summary>
/// 矩形范围技能
/// </summary>
internal class RectangleSkill : EffectSkill
{
    //攻击范围宽度
    public double width;

    //攻击范围长度
    public double length;

    //效果是否延迟触发
    public bool isEffectDelay;

    //所有效果的延迟时间
    public int allEffectDelay;

    //效果距离延迟 -单位像素值/s
    public double delayDistance;


    //子弹是否延迟触发
    public bool isBulletDelay;

    //所有子弹的延迟时间
    public int allBulletDelay;

    //子弹距离延迟 -单位像素值/s
    public double delayDistance2;

    /// <summary>
    /// 目标池设定
    /// </summary>
    /// <param name="caster"></param>
    /// <param name="targets"></param>
    protected override void TargetFilter(BattleRole caster, List<BattleRole> targets)
    {
        targets.RemoveAll(target =>
        {
            // The x test is centred on the caster: width 100 keeps targets within 50 on either
            // side.
            if (Math.Abs(target.position.x - caster.position.x) > width * 0.5)
            {
                return true;
            }

            // Attacker casters reach only toward lower y (offsetY from -length to 0), defender
            // casters only toward higher y (0 to length); a caster in neither camp is limited by x
            // alone.
            var offsetY = target.position.y - caster.position.y;
            if (caster.Camp == BattleCamps.Attacker)
            {
                if (offsetY > 0 || offsetY < -length)
                {
                    return true;
                }
            }

            if (caster.Camp == BattleCamps.Deffener)
            {
                if (offsetY < 0 || offsetY > length)
                {
                    return true;
                }
            }

            return false;
        });
    }

    public override void OnEvent(BattleRole caster, Dictionary<string, object> processData)
    {
        caster.GetInteractiveRolesAndStatusCheck(relationType, _cache, RelationRaceType, RelationSoldierType);
        // Both filters trim the same _cache in place, so only roles passing the position limit
        // reach the rectangle test.
        BattleUtils.BattleTargetFilter(caster, _cache, targetPosLimit);
        TargetFilter(caster, _cache);
        RunEvent(caster, processData);
    }

    /// <summary>
    /// 技能触发
    /// </summary>
    /// <param name="caster"></param>
    /// <param name="processData"></param>
    protected override void RunEvent(BattleRole caster, Dictionary<string, object> processData)
    {
        // hitCount counts targets taken whether or not the probability roll succeeds, so a failed
        // roll still uses up one of maxHitCount; a maxHitCount of 0 means no cap.
        uint hitCount = 0;
        for (var i = 0; i < _cache.Count; i++)
        {
            var target = _cache[i];

            if (maxHitCount != 0 && hitCount >= maxHitCount)
                break;
            hitCount++;
            // With effectProbability exactly 1 no random number is drawn, so the battle's random
            // stream does not advance.
            if (effectProbability == 1f || caster.battle.Random.randomDouble() < effectProbability)
            {
                //执行效果
                if (!isEffectDelay)
                {
                    pushEffect(target, caster, processData);
                }
                else
                {
                    // The wait is the y distance divided by delayDistance, truncated, plus
                    // allEffectDelay; distance 300 at 100 gives 3 plus allEffectDelay. The lambda
                    // captures this iteration's target.
                    caster.battle.Trigger.WaitForTrigger((int) (Math.Abs(caster.position.y - target.position.y) / delayDistance) + allEffectDelay, () =>
                {
                    pushEffect(target, caster, processData);
                });
                }

                //执行子弹
                if (!isBulletDelay)
                {
                    pushBullet(target, caster, processData);
                }
                else
                {
                    caster.battle.Trigger.WaitForTrigger((int) (Math.Abs(caster.position.y - target.position.y) / delayDistance2) + allBulletDelay, () =>
                {
                    pushBullet(target, caster, processData);

                });
                }
            }
        }
        //处理后需要清除缓存
        _cache.Clear();
    }

    private void pushEffect(BattleRole target, BattleRole caster, Dictionary<string, object> processData)
    {
        foreach (ReflectionData<Effect> data in skillEffects)
        {
            var effect = Effect.CreateEffect<Effect>(data,behavior);
            effect.Init(caster, processData);
            target.AddEffects(effect);
        }
    }

    private void pushBullet(BattleRole target, BattleRole caster, Dictionary<string, object> processData)
    {
        for (int i=0;i<bullets.Count;i++)
        {
            ReflectionData<Bullet> data = bullets[i];
            BattleRole bulletTarget = target;
            Bullet bullet = Bullet.CreateBullet<Bullet>(data,behavior);
            // Locking the target happens before Init; each bullet then faces the target, takes its
            // move direction from that heading and joins the caster's scene.
            if (bullet is ITargetLock)
                (bullet as ITargetLock).LockedTarget = bulletTarget;
            bullet.Init(caster, processData);
            if (bulletTarget != null)
                bullet.LookAt(bulletTarget.position);
            bullet.moveDir = bullet.Direction;
            caster.Scene.AddObject(bullet);
        }
    }

}
}
