/*
 * Holds the settings for a camera shake effect and maps itself to CameraShakeEffect. It gives a
 * shake amplitude for each axis as a double and the shake interval as an integer.
 */
using System;
using System.Runtime.CompilerServices;
using HonorCore.Config;

namespace BattleSystem
{
    [Serializable,NamedSubConfig("相机震动")]
    public class CameraShakeEffectConfig : BattleEffectConfig
    {
        public readonly double AmplitudeX;
        public readonly double AmplitudeY;
        public readonly int ShakeInterval;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Type GetEffectType()
        {
            return typeof(CameraShakeEffect);
        }
    }
}
