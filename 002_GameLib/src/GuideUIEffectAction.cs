using UnityEngine;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// Represents the delegate function of send UIEffect.
    /// </summary>.
    public class GuideUIEffectAction : GuideAction
    {
        /// <summary>
        /// The effectpath the wish send.
        /// </summary>.
        private string m_EffectPath;

        /// <summary>
        /// The position of effect.
        /// </summary>
        private Vector2 m_Pos;

        /// <summary>
        /// The hold time of effect.
        /// </summary>.
        private int m_Time;

        /// <summary>
        /// If need to wait  destroy complete.
        /// </summary>.
        private bool m_IsDestroyCompelete;

        /// <summary>
        /// The effect gameobject.
        /// </summary>.
        private GameObject m_EffectObj;

        /// <summary>
        /// Determines whether or not the unit is currently creating an effect.
        /// </summary>.
        private bool m_IsCreat;

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>.
        /// <param name="config">The configuration.</param>.
        /// <param name="index">The index.</param>.
        public GuideUIEffectAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }

        /// <summary> Executes this object. </summary>.
        ///
        /// <returns> true if it succeeds, false if it fails. </returns>
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            SetMask();

            // m_IsCreat covers the gap between the request and its callback, so repeated Execute
            // calls request only one effect.
            if (m_EffectObj == null && !m_IsCreat)
            {
                m_IsCreat = true;

                // Without the wait flag the step may advance at once; with it, only after the
                // callback hands back the effect object.
                if (!m_IsDestroyCompelete)
                {
                    IsCanNext = true;
                }

                TriggerGuideWindow.Instance.SetUIEffect(m_EffectPath, m_Pos, m_Time, (obj) => 
                {
                    // The object is kept so Dispose can remove it; m_IsCreat is cleared only after
                    // the object is stored.
                    m_EffectObj = obj;
                    m_IsCreat = false;

                    if (m_IsDestroyCompelete)
                    {
                        IsCanNext = true;
                    }
                });
            }

            return true;
        }

        /// <summary>
        /// Dispose of this object's resources.
        /// </summary>   
        public override void Dispose()
        {
            base.Dispose();

            // The effect is destroyed along with the action so it does not remain on screen after
            // the step ends.
            if (m_EffectObj != null)
            {
                Object.Destroy(m_EffectObj);
            }
        }
    }
}
