/*
 * Extends BulletConfig and maps itself to FrozenOrbBullet. It holds one nested BulletConfig as
 * SubBullet, so one bullet config can sit inside another.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    /// <summary>
    /// 冰球子弹配置
    /// </summary>
    [Serializable,NamedSubConfig("冰球子弹","FrozenOrbBullet")]
    public class FrozenOrbBulletConfig : BulletConfig
    {
        public readonly BulletConfig SubBullet;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(FrozenOrbBullet);
        }
    }
}
