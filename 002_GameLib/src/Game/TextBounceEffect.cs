/*
 * Makes a set of text transforms bob up and down on local Y in a staggered wave, with one
 * endlessly looping DOTween tween per transform. Init stores the transforms and allocates the
 * tween array, and StartTween builds the tweens. The enable, disable and destroy hooks resume,
 * pause and kill them. The isPlayTween flag and the tweeners array are shared by all these paths,
 * and they decide whether Init resumes existing tweens or builds new ones.
 */
using DG.Tweening;
using HonorFore.App;
using UnityEngine;

namespace Game
{
    public class TextBounceEffect : MonoSwitch
    {
        public float moveTop = 10f;
        public float moveTime = 1f;
        public float delayTime = 0.5f;

        Transform[] textTrans;
        Tweener[] tweeners;
        /// <summary>
        /// True while the tweens run; OnDisable and OnDestroy clear it so that a later Init or
        /// OnEnable can start them again.
        /// </summary>
        bool isPlayTween = false;

        public void Init(Transform[] texts, bool isStart = true)
        {
            textTrans = texts;

            if (isPlayTween)
            {
                return;
            }

            // A non-null array means tweens were built before, so paused ones are resumed rather
            // than rebuilt. Entries still null, because Init ran with isStart false and StartTween
            // never followed, are skipped.
            if (tweeners != null)
            {
                for (int i = 0; i < tweeners.Length; i++)
                {
                        if (tweeners[i] != null && !tweeners[i].IsPlaying())
                        {
                            isPlayTween = true;
                            tweeners[i].Play();
                        }
                }
            }
            else
            {
                tweeners = new Tweener[texts.Length];
                if (isStart)
                {
                    StartTween();
                }
            }
        }

        public void StartTween()
        {
            isPlayTween = true;

            var count = textTrans.Length;

            for (int i = 0; i < count; i++)
            {
                var index = i;

                _TweenLoop(index);
            }
        }

        void _TweenLoop(int index = 0)
        {
            // Builds nothing until Init has allocated the tween array.
            if (tweeners == null || textTrans == null || textTrans.Length == 0)
            {
                return;
            }

            // Each text moves from its current local Y to moveTop and back forever. The delay
            // staggers the starts: with delayTime 0.5, index 2 starts after 1 second.
            tweeners[index] = textTrans[index].DOLocalMoveY(moveTop, moveTime).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).OnPause(delegate () {
                // Covers a later Init that swapped in a shorter transform array than the one this
                // index came from.
                if (textTrans == null || textTrans.Length <= index)
                {
                    return;
                }

                //以防万一
                textTrans[index].localPosition = new Vector3(textTrans[index].localPosition.x, 0, 0);
            }).SetDelay(delayTime * index);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (textTrans != null)
            {
                if (!isPlayTween)
                {
                    Init(textTrans);
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (tweeners != null)
            {
                for (int i = 0; i < tweeners.Length; i++)
                {
                    // Pausing triggers each OnPause callback, which snaps the text back to local Y
                    // 0 until it is resumed.
                    tweeners[i].Pause();
                }
            }
            isPlayTween = false;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (tweeners != null)
            {
                for (int i = 0; i < tweeners.Length; i++)
                {
                    // Kill(true) completes each tween before removing it.
                    tweeners[i].Kill(true);
                }

                tweeners = null;
            }

            isPlayTween = false;
        }
    }
}
