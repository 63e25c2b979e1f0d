using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Sits on an effect prefab: the effect removes itself SurvivalTime seconds after it starts.
    /// </summary>
    public class EffectDescript : MonoBehaviour
    {
        public float SurvivalTime = 3f;
        private float m_Passed;

        void Update()
        {
            m_Passed += Time.deltaTime;
            if (m_Passed >= SurvivalTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
