// Stand-in only (no such class in DOTween): the hidden object whose Update steps the tweens.
using UnityEngine;

namespace DG.Tweening
{
    internal partial class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update();
        }
    }
}
