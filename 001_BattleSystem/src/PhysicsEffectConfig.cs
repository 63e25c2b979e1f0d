/*
 * Holds the settings for a physics effect and maps itself to PhysicsEffect. Its only setting is a
 * vertical speed.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("物理效果")]
    public class PhysicsEffectConfig : BattleEffectConfig
    {
        public readonly double VerticalSpeed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(PhysicsEffect);
        }
    }
}
