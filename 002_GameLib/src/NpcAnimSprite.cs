/*
 * Plays a scripted NPC sprite by running its config's action list as an endless loop.
 * Initialization places and scales the object, sets the sprite player to loop the first tag, and
 * starts the queue. Each ExcuteQueueAction call advances index, wrapping to 0, decodes one int
 * array, and starts a step whose end (tween completion, timer or direct call) calls
 * ExcuteQueueAction again. A stop action ends the chain. Durations are counted in frames at 60 per
 * second.
 */
using UnityEngine;
using System;
using HonorFore.Asset;
using HonorCore;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Time;

using HonorFore.GUI.AorUI.Components;
using DG.Tweening.Core;

namespace GameLib
{
    public class NpcAnimSprite : MonoBehaviour
    {
        /// <summary>
        /// 0 无 1 移动 2 X方向移动 3 Y方向移动 4 Z方向移动 
        /// 5 淡入 6 淡出 7 延迟 8 随机延迟 9 播放动画 10 X翻转 11 停止
        /// </summary>
        private enum Action
        {
            /// <summary>
            /// action[0] is compared against these members cast to int, so their order sets the
            /// config codes.
            /// </summary>
            none,
            move,
            moveX,
            moveY,
            moveZ,
            fadeIn,
            fadeOut,
            delay,
            randomDelay,
            playAnim,
            flipX,
            stop
        }
        SimpleSpritePlayer anim;
        NpcConfig conf;
        /// <summary>
        /// Starts at -1 so the first advance reads action 0.
        /// </summary>
        int index = -1;
        public void Initialization(NpcConfig conf)
        {
            this.conf = conf;
            index = -1;
            transform.localPosition = new Vector3(conf.position[0], conf.position[1], conf.position[2]);
            // Scale is a percentage and x is negated: a scale of 100 gives (-1, 1, 1).
            transform.localScale = new Vector3(-conf.scale / 100f, conf.scale / 100f, 1);
            anim = transform.Find("Root").GetComponent<SimpleSpritePlayer>();
            anim.FPS = conf.speed;
            // tags[0] is the starting animation; playAnim later plays tags[action[1]].
            anim.animGroupStartName = conf.tags[0];
            anim.clipWrapMode = WrapMode.Loop;
            if (conf.actions.Length > 0)
            {
                ExcuteQueueAction();
            }
        }

        void ExcuteQueueAction()
        {
            if (conf.actions.Length <= 0)
                return;
            index++;
            if (index >= conf.actions.Length)
            {
                index = 0;
            }
            // Layouts: move is [code, x, y, z, speed], moveX/Y/Z is [code, coordinate, speed],
            // fades and delay are [code, frames], randomDelay is [code, min, max].
            int[] action = conf.actions[index];
            if (action.Length >= 5 && action[0] == (int)Action.move)
                DoNpcMove(action[1], action[2], action[3], action[4]);
            else if (action.Length >= 3 && action[0] == (int)Action.moveX)
            {
                Vector3 now = transform.localPosition;
                // The kept axes are truncated to whole numbers.
                DoNpcMove(action[1], (int)now.y, (int)now.z, action[2]);
            }
            else if (action.Length >= 3 && action[0] == (int)Action.moveY)
            {
                Vector3 now = transform.localPosition;
                DoNpcMove((int)now.x, action[1], (int)now.z, action[2]);
            }
            else if (action.Length >= 3 && action[0] == (int)Action.moveZ)
            {
                Vector3 now = transform.localPosition;
                DoNpcMove((int)now.x, (int)now.y, action[1], action[2]);
            }
            else if (action.Length >= 2 && action[0] == (int)Action.fadeIn)
                DoFade(1, action[1] / 60f);
            else if (action.Length >= 2 && action[0] == (int)Action.fadeOut)
                DoFade(0, action[1] / 60f);
            else if (action.Length >= 2 && action[0] == (int)Action.delay)
                DoDelay(action[1] / 60f);
            else if (action.Length >= 3 && action[0] == (int)Action.randomDelay)
            {
                // The int Range excludes max, so [8, 30, 90] waits 30 to 89 frames, 0.5 to about
                // 1.48 s.
                int time = UnityEngine.Random.Range(action[1], action[2]);
                DoDelay(time / 60f);
            }
            else if (action.Length >= 2 && action[0] == (int)Action.playAnim)
            {
                anim.Play(conf.tags[action[1]], WrapMode.Loop, false);
                // Waits about 1/60 s before the next action.
                DoDelay(0.0166666675f * 60 / 60);
            }
            else if (action.Length >= 1 && action[0] == (int)Action.flipX)
            {
                transform.localScale = new Vector3(-transform.localScale.x,
                    transform.localScale.y, transform.localScale.z);
                DoDelay(0.0166666675f * 60 / 60);
            }
            else if (action.Length >= 1 && action[0] == (int)Action.stop)
            {

            }
            else
                Log.Warning("未知的NPC(" + conf.id + ")指令:" + action[0]);
        }

        /// <summary>
        /// Speed is units per second: 300 units at speed 100 is a 3 s linear move, after which the
        /// next action runs.
        /// </summary>
        void DoNpcMove(int x, int y, int z, int speed)
        {
            Vector3 pos = new Vector3(x, y, z);
            if (pos.Equals(transform.localPosition))
                return;
            float distance = Vector3.Distance(pos, transform.localPosition);
            float time = distance / speed;
            transform.DOLocalMove(pos, time).SetEase(Ease.Linear).OnComplete(ExcuteQueueAction);
        }

        void DoFade(float value, float time)
        {
            anim.GetComponent<SpriteRenderer>().DOFade(value, time);
            // The fade is not awaited; the next action starts at once while it plays.
            ExcuteQueueAction();
        }

        void DoDelay(float time)
        {
            if (time == 0)
            {
                // A zero delay continues immediately without a timer.
                ExcuteQueueAction();
                return;
            }
            TimerManager.AddTimer(time, () =>
            {
                // The timer can fire after the NPC is destroyed; Unity's overloaded null check
                // stops the chain then.
                if (this != null)
                    ExcuteQueueAction();
            });
        }
    }
}
