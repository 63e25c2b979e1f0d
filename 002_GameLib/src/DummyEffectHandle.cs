using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Sits on the root of an effect a dummy view plays; once marked IsDispose the effect is
    /// removed.
    /// </summary>
    public class DummyEffectHandle : MonoBehaviour
    {
        public bool IsDispose;

        void Update()
        {
            if (IsDispose)
            {
                Destroy(gameObject);
            }
        }
    }
}
