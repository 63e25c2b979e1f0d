/*
 * Animates an integer shown in a Text. SetValue either writes the number at once or, after an
 * optional pulse, starts a coroutine that counts the shown value toward the target frame by frame.
 * oldValue is the value on screen and nowValue the target; int.MinValue in oldValue means nothing
 * has been shown yet. When customFunc is set, it replaces plain ToString for every write.
 */
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.App;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    //MonoBehaviour 控制界面值跑动
    public class UITextAnimation : MonoSwitch
    {
        /// <summary>
        /// 数值变化时是否显示放大动画
        /// </summary>
        private bool m_showScale = true;

        public Text txt;

        private int oldValue = int.MinValue;

        private int nowValue = 0;

        /// <summary>
        /// 注入自定义函数来显示文本
        /// </summary>
        public CallBack<Text, int> customFunc = null;

        //初始化
        public void Init(Text txt, int oldVal = -1)
        {
            this.txt = txt;

            // -1 is read as "no previous value", so the first SetValue writes without animating;
            // -1 cannot be given as a real starting value.
            if (oldVal.Equals(-1))
            {
                oldValue = int.MinValue;
            }
            else
            {
                oldValue = oldVal;
            }
        }

        //重置
        public void Reset()
        {
            m_showScale = true;
            oldValue = int.MinValue;

            //防止被销毁的时候scale依然是大于1的数值
            StopAllCoroutines();
            txt.transform.DOKill();
            txt.transform.localScale = Vector3.one;
        }

        //设置数值
        public void SetValue(int value, bool showScale = true)
        {
            if (txt == null)
            {
                return;
            }

            m_showScale = showScale;

            // The first value, or a hidden text or object, skips animation and jumps straight to
            // the target, because coroutines and tweens need an active object.
            if (oldValue == int.MinValue || !txt.isActiveAndEnabled || !gameObject.activeInHierarchy)
            {
                oldValue = value;
                nowValue = value;
                if (customFunc == null)
                {
                    txt.text = value.ToString();
                }
                else
                {
                    customFunc(txt, value);
                }
            }
            else
            {
                // A target equal to the value already shown is ignored.
                if (value == oldValue)
                {
                    return;
                }
                nowValue = value;

                // Any earlier tween is killed and the scale reset, so pulses do not stack.
                txt.transform.DOKill();
                txt.transform.localScale = Vector3.one;
                if (txt.gameObject.activeInHierarchy)
                {
                    if (m_showScale)
                    {
                        // Grows to 1.25 over 0.2 s, and rolling starts only when that finishes;
                        // DoTextRolling scales back to 1 at the end.
                        Tweener tw = txt.transform.DOScale(1.25f, 0.2f).OnComplete(delegate ()
                       {
                           // Unity's overloaded null check catches a component or text destroyed
                           // during the tween.
                           if (this == null || txt == null)
                           {
                               return;
                           }
                           if (txt.gameObject.activeInHierarchy)
                           {
                               StartCoroutine(DoTextRolling());
                           }
                       });
                    }
                    else
                    {
                        if (this == null || txt == null)
                        {
                            return;
                        }
                        if (txt.gameObject.activeInHierarchy)
                        {
                            StartCoroutine(DoTextRolling());
                        }
                    }
                }
            }
        }

        private void OnEnable()
        {
            if (txt != null)
            {
                // A coroutine cut off by disabling never scales the text back, so the scale is
                // reset here.
                StopAllCoroutines();
                txt.transform.localScale = Vector3.one;
            }
        }

        //跑动数值
        private IEnumerator DoTextRolling()
        {
            float time = Time.realtimeSinceStartup;
            // Local copy of the target; if SetValue changes nowValue mid-roll, the timer restarts
            // from the value currently shown.
            int nowV = nowValue;
            while (true)
            {
                //检测上次值
                if (nowV != nowValue)
                {
                    nowV = nowValue;
                    time = Time.realtimeSinceStartup;
                }

                //文本退出条件，目标时间到了
                if (oldValue == nowV)
                {
                    break;
                }

                //这里控制跑动速度
                float K = Mathf.Min(1.0f, (Time.realtimeSinceStartup - time) / 0.8f);
                // K rises from 0 to 1 over 0.8 s, and each frame moves the remaining gap by K,
                // truncated. Example: rolling 0 to 100, a frame at 0.2 s gives K 0.25 and shows
                // 25. At 0.22 s, K 0.275 moves the remaining 75 by 20, to 45. Once K reaches 1,
                // the whole gap closes.
                int t = (int)((nowV - oldValue) * K);

                if (t != 0)
                {
                    oldValue += t;
                    // Within one, it snaps to the target, because a gap of one truncates to no
                    // step until K reaches 1.
                    if (Mathf.Abs(oldValue - nowV) <= 1)
                    {
                        oldValue = nowV;
                    }
                    if (customFunc == null)
                    {
                        txt.text = oldValue.ToString();
                    }
                    else
                    {
                        customFunc(txt, oldValue);
                    }
                }

                // Waits one frame per step.
                yield return 0;
            }

            if (m_showScale)
            {
                // After a pulse, the text stays enlarged for 0.1 s before shrinking back to 1 over
                // 0.2 s.
                yield return new WaitForSeconds(0.1f);
                txt.transform.DOScale(1, 0.2f);
            }
        }
    }
}
