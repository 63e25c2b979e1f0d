namespace BattleSystem
{
    /// <summary>
    /// 子弹事件, sent on the battle scene (a bullet's own hit/trigger/end events are Bullet.EBulletEvent).
    /// </summary>
    public enum EBulletEvent
    {
        BulletAdd,              // 子弹加入 (bullet, caster)
        BulletDispose,          // 子弹销毁 (bullet)
        AnalogBulletViewAdd,    // 模拟子弹表现 (config, caster, target)
    }
}
