using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Destroys its object delayTime seconds after it is added (an effect that removes itself).
    /// </summary>
    public class ES_DelayDestroy : MonoBehaviour
    {
        public float delayTime;
        private float m_Passed;

        void Update()
        {
            m_Passed += Time.deltaTime;
            if (m_Passed >= delayTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
