using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Shake effect of a hero card's camera (a component on the card's camera).
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
    }
}
