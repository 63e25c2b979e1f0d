/*
 * Adds no fields to BulletConfig and only maps itself to PunctureBullet, so all of its settings
 * come from BulletConfig.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("穿刺子弹","PunctureBullet")]
    public class PunctureBulletConfig : BulletConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(PunctureBullet);
        }
    }
}
