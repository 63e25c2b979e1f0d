/*
 * Floating tip text. Tips sets the label, and on start the object rises from its local origin to a
 * height of 60 over 0.6 seconds with an ease-out, then destroys itself.
 */
using HonorCore;
using HonorFore.App;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class TipsItem : MonoSwitch
    {
        private AorText m_Tips;
        /// <summary>
        /// Write-only, and it needs OnAwake to have found the label first.
        /// </summary>
        public string Tips
        {
            set
            {
                m_Tips.text = value;
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_Tips = transform.Find("value").GetComponent<AorText>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            transform.localPosition = Vector3.zero;
            DOTween.To(() =>
            {
                return transform.localPosition.y;
            }, (p) =>
            {
                // The two-argument Vector3 keeps x and z at zero while only y moves.
                transform.localPosition = new Vector3(0, p);
            }, 60, 0.6f).SetEase(Ease.OutSine).OnComplete(OnComplete);
        }

        private void OnComplete()
        {
            Object.Destroy(gameObject);
        }
    }
}
