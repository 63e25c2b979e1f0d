/*
 * Cycles short tips from the FormationTipConfig entries of one LoopTipType through three anchor
 * points. A label appears at the first anchor, slides to the second, rests there for the tip's
 * runTime, then slides to the third while a second label brings in the next tip. InitTipConfig
 * fills the pool and starts the StartPlayTip coroutine, which checks labelState once per frame.
 * Tween completion callbacks and TimerManager timers are what move that state forward, so the
 * coroutine itself only acts on Start and MoveEnd. HeroView tips play in pool order and go back to
 * the end of the pool; other types are drawn at random and held out of the pool for a few rounds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
	internal class FormationTipView : MonoSwitch
    {
        /// <summary>
        /// Phases of one tip. Start picks and shows a tip, Remain waits for its entry tween and
        /// pause, MoveEnd sends it out, and End waits for the showNextTipLabel delay before the
        /// next Start. Remain and End do no work in the loop; only callbacks move the state on from
        /// them.
        /// </summary>
        private enum TipLabelState
        {
            Start,
            Remain,
            MoveEnd,
            End,
        }

        /// <summary>
        /// Pool of tips that may be picked next; a picked tip is removed from it until a MoveEnd
        /// puts it back.
        /// </summary>
        private List<FormationTipConfig> tipConfigList;
        private FormationTipConfig tipCache;
        /// <summary>
        /// In random mode, tips held out of the pool, each mapped to how many MoveEnd rounds it has
        /// waited. A tip is not in the pool while it is a key here.
        /// </summary>
        private Dictionary<FormationTipConfig, int> playingConfigDic;
        /// <summary>
        /// Anchors tip1, tip2 and tip3: the entry point, the resting point and the exit point.
        /// </summary>
        private RectTransform[] playTipTransform;
        private AorText tipLabel;
        private AorText nextTipLabel;
        /// <summary>
        /// True while tipLabel carries the incoming tip. It flips at each exit so the two labels
        /// take turns, which lets one leave while the other enters.
        /// </summary>
        private bool tipLabelType = true;
        private TipLabelState labelState;
        /// <summary>
        /// Seconds after an exit starts before the next tip is picked, so the outgoing and incoming
        /// labels overlap by up to this much.
        /// </summary>
        public float showNextTipLabel = 0.5f;
        /// <summary>
        /// Pool size when InitTipConfig ran; random mode holds a tip out for Mathf.Min(5,
        /// configMaxCount) rounds.
        /// </summary>
        private int configMaxCount;
        private LoopTipType currentPlayType;
        private Transform m_Transform;
        private Coroutine playTipCoroutine;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = this.transform;
            // Children must be named tip1 to tip3. Find returns null for a missing child, and the
            // GetComponent call on it then throws.
            playTipTransform = new RectTransform[3];
            for (int i = 1; i <= 3; i++)
            {
                playTipTransform[i - 1] = m_Transform.Find("tip" + i).GetComponent<RectTransform>();
            }
            tipLabel = m_Transform.Find("TipLabel").GetComponent<AorText>();
            nextTipLabel = m_Transform.Find("NextTipLabel").GetComponent<AorText>();
        }

        /// <summary>
        /// Rebuilds the list from the matching configs, dropping entries from any earlier call.
        /// </summary>
        public void InitTipConfig(LoopTipType type)
        {
            currentPlayType = type;
            if (tipConfigList == null)
            {
                tipConfigList = new List<FormationTipConfig>();
            }
            tipConfigList.Clear();
            if (playingConfigDic != null)
            {
                playingConfigDic.Clear();
            }
            // Every FormationTipConfig id is scanned, and only configs of the requested type are
            // kept.
            long[] array = ConfigManager.Instance.GetConfigSidDic<FormationTipConfig>();
            for (int i = 0; i < array.Length; i++)
            {
                FormationTipConfig configFromDic = ConfigManager.Instance.GetConfigFromDic<FormationTipConfig>(array[i]);
                if (configFromDic.type == type)
                {
                    tipConfigList.Add(configFromDic);
                }
            }
            configMaxCount = tipConfigList.Count;
            // Start makes the running loop pick a fresh tip on its next frame.
            labelState = TipLabelState.Start;

            // Any earlier loop is stopped through its handle before a new one starts.
            if (playTipCoroutine != null)
            {
                StopCoroutine(playTipCoroutine);
            }
            playTipCoroutine = StartCoroutine(StartPlayTip());
        }

        void OnDestroy()
        {
            StopCoroutine(StartPlayTip());
        }

        IEnumerator StartPlayTip()
        {
            while (true)
            {
                // Unity's overloaded null check becomes true once this component is destroyed,
                // which ends the loop.
                if (this == null)
                {
                    break;
                }
                switch (labelState)
                {
                    case TipLabelState.Start:
                        // 获得三个tip的准备动画运动顺序，开始播放
                        if (tipConfigList != null && tipConfigList.Count > 0)
                        {
                            if (playingConfigDic == null)
                            {
                                playingConfigDic = new Dictionary<FormationTipConfig, int>();
                            }
                            // With no tips of this type, the state stays Start and nothing is
                            // shown.
                            int index = 0;
                            switch (currentPlayType)
                            {
                                // Always takes the head of the pool. MoveEnd appends the shown tip
                                // back at the tail, so tips rotate in list order.
                                case LoopTipType.HeroView:
                                    // 按顺序
                                    index = 0;
                                    break;
                                default:
                                    // 随机
                                    index = Random.Range(0, tipConfigList.Count);
                                    playingConfigDic.Add(tipConfigList[index], 0);
                                    break;
                            }
                            if (tipLabelType)
                            {
                                tipLabel.text = string.Empty;
                                tipLabel.rectTransform.localPosition = playTipTransform[0].localPosition;
                                tipLabel.text = tipConfigList[index].tipLabel;
                            }
                            else
                            {
                                nextTipLabel.text = string.Empty;
                                nextTipLabel.rectTransform.localPosition = playTipTransform[0].localPosition;
                                nextTipLabel.text = tipConfigList[index].tipLabel;
                            }
                            // runTime is the pause at the rest point; runSpeed is passed as the
                            // tween duration in seconds for both moves.
                            float pauseTime = tipConfigList[index].runTime;
                            tipCache = tipConfigList[index];
                            tipConfigList.RemoveAt(index);

                            Tweener mover;
                            if (tipLabelType)
                            {
                                mover = tipLabel.rectTransform.DOMove(playTipTransform[1].transform.position, tipCache.runSpeed);
                            }
                            else
                            {
                                mover = nextTipLabel.rectTransform.DOMove(playTipTransform[1].transform.position, tipCache.runSpeed);
                            }
                            // SetUpdate(true) makes the tween independent of Time.timeScale, so
                            // tips keep moving while the game is paused or slowed.
                            mover.SetUpdate(true);
                            mover.SetEase(Ease.Linear);
                            // The pause timer starts only after the entry tween finishes, and only
                            // its expiry sets MoveEnd; until then the loop idles in Remain.
                            mover.OnComplete(delegate {
                                TimerManager.AddTimer(pauseTime, delegate { labelState = TipLabelState.MoveEnd; });
                            });
                            labelState = TipLabelState.Remain;
                        }
                        break;
                    case TipLabelState.MoveEnd:
                        switch (currentPlayType)
                        {
                            case LoopTipType.HeroView:
                                tipConfigList.Add(tipCache);
                                playingConfigDic.Remove(tipCache);
                                break;
                            default:
                                // 将字典内的数据运行索引上加，获得顺序;当索引大于一定值的时候清理
                                FormationTipConfig[] keys = new FormationTipConfig[playingConfigDic.Keys.Count];
                                playingConfigDic.Keys.CopyTo(keys, 0);
                                for (int i = 0; i < keys.Length; i++)
                                {
                                    playingConfigDic[keys[i]]++;
                                    // Example with three configs, so the threshold is 3. A is
                                    // shown, then A=1. B is shown, then A=2 and B=1. C is shown,
                                    // then A=3 returns to the pool, B=2 and C=1. So the fourth tip
                                    // is A.
                                    if (playingConfigDic[keys[i]] >= Mathf.Min(5, configMaxCount))
                                    {
                                        playingConfigDic.Remove(keys[i]);
                                        tipConfigList.Add(keys[i]);
                                    }
                                }
                                break;
                        }

                        Tween mc;
                        // The current label leaves toward tip3 and the flag flips, so the next
                        // Start fills the other label.
                        if (tipLabelType)
                        {
                            mc = tipLabel.rectTransform.DOMove(playTipTransform[2].transform.position, tipCache.runSpeed);
                            tipLabelType = !tipLabelType;
                        }
                        else
                        {
                            mc = nextTipLabel.rectTransform.DOMove(playTipTransform[2].transform.position, tipCache.runSpeed);
                            tipLabelType = !tipLabelType;
                        }

                        mc.SetUpdate(true);
                        mc.SetEase(Ease.Linear);
                        // The next Start comes after showNextTipLabel seconds, not when the exit
                        // tween ends.
                        TimerManager.AddTimer(showNextTipLabel, delegate {
                            labelState = TipLabelState.Start;
                        });
                        labelState = TipLabelState.End;
                        break;
                    case TipLabelState.End:
                        break;
                }
                // Waits one frame between state checks.
                yield return 0;
            }
        }
    }
}
