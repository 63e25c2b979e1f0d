// Stand-in for HonorFore's AorUIAnimator (HonorFore.GUI.AorUI.Animtion): fades its UI object in and out
// (with the open or close sound when asked); the fade is done at once here.
using HonorCore.Misc;
using UnityEngine;

namespace HonorFore.GUI.AorUI.Animtion
{
    public partial class AorUIAnimator : MonoBehaviour
    {
        /// <summary>Shows the object (fully opaque), then calls back.</summary>
        public void fadeIN(bool playAudio, CallBack finish = null)
        {
            gameObject.SetActive(true);
            SetAlpha(1f);
            if (finish != null)
            {
                finish();
            }
        }

        /// <summary>Fades the object out, then calls back.</summary>
        public void fadeOUT(bool playAudio, CallBack finish = null)
        {
            SetAlpha(0f);
            if (finish != null)
            {
                finish();
            }
        }

        private void SetAlpha(float alpha)
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = alpha;
            }
        }
    }
}
