/*
 * Moves a UI element to a given anchored position and then removes it. Init stores the target and
 * starts a 0.7-second linear DOTween sequence on the element's RectTransform, and the sequence's
 * completion destroys the whole GameObject, so each instance flies only once.
 */
using HonorFore.App;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening;

namespace GameLib
{
    public class EffectFlyController : MonoSwitch
    {
        RectTransform mMoveElement;

        Vector2 mTargetPosition;

        public override void OnAwake()
        {
            base.OnAwake();
            mMoveElement = this.transform.GetComponent<RectTransform>();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        public void Init(Vector2 _ScreenPosition)
        {
            mTargetPosition = _ScreenPosition;
            ShowFlyEffect();
        }

        void ShowFlyEffect()
        {
            // Covers Init being called while the field is still unset by fetching the
            // RectTransform again. Without one there is nothing to tween, so the object is
            // destroyed at once.
            if (mMoveElement == null)
            {
                mMoveElement = this.transform.GetComponent<RectTransform>();
                if(mMoveElement == null)
                {
                    Destroy(gameObject);
                    return;
                }
            }
            Sequence _Sequence = DOTween.Sequence();
			_Sequence.Append(mMoveElement.DOAnchorPos(mTargetPosition, 0.7f).SetEase(Ease.Linear));
			_Sequence.SetEase(Ease.Linear).OnComplete(() =>
            {
                Destroy(gameObject);
            });
			_Sequence.Play();
        }
    }

}
