/*
 * Adds camera-shake parameters to a battle effect: the base SetData fills the shared fields, then
 * the amplitude vector is built from the config's X and Y values and the shake interval is copied.
 */
using HonorCore.Mathlib;
using System.Runtime.CompilerServices;

namespace BattleSystem
{
    public class CameraShakeEffect : BattleEffect
    {
        public Vector2d amplitude = Vector2d.One;       // 震幅
        public int shakeInterval;    // 震频(毫秒)

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CameraShakeEffect() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(params object[] args)
        {
            // The cast runs before base.SetData, so a wrong config type fails before any field is
            // written.
            CameraShakeEffectConfig config = (CameraShakeEffectConfig)args[0];
            base.SetData(args);
            amplitude = new Vector2d(config.AmplitudeX, config.AmplitudeY);
            shakeInterval = config.ShakeInterval;
        }
    }
}
