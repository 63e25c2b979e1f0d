/*
 * Scrolls horn messages across the main view one at a time. ParseNextMsg takes the next message
 * from HornModel, and the first time it loads the laba_effect prefab. ShowHornInfoInfo then sets
 * the text and starts StarAnimation after 1.5 s. When both scroll passes end, FinishHornInfo
 * reports the message to HornModel and fetches the next, so playback chains until the queue
 * returns null. Horn_Update events start playback when idle, and m_bIsPlaying keeps them from
 * interrupting a message mid-scroll.
 */
namespace GameLib
{
    using DG.Tweening;
    using HonorCore.Enent;
    using HonorCore.Misc;
    using HonorCore.Time;
    using HonorFore.App;
    using HonorFore.Asset;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class MainView_HornInfo : MonoSwitch
    {
        private GameObject m_objHornInfo;
        private Text m_txtHornInfo;
        private RectTransform m_rectTxtHornInfo;
        private RectTransform m_rectMask;
        /// <summary>
        /// Set to true by ShowHornInfoInfo and back to false by FinishHornInfo.
        /// </summary>
        private bool m_bIsPlaying;
        private HornInfo m_HornInfo;
        /// <summary>
        /// Mask width, captured once in OnStart. StarAnimation uses it for both the scroll distance
        /// and the restart position.
        /// </summary>
        private float m_nWidth;
        private ParticleHideController m_kParticleHide;
        private GameObject effectObj;

        /// <summary>
        /// Unregisters the three timer callbacks and both event listeners that this component adds.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(new Action(this.StarAnimation));
            TimerManager.RemoveTimer(new Action(this.ParseNextMsg));
            TimerManager.RemoveTimer(new Action(this.ParseNextMsgIfIdle));
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Horn_Update2, new EventCallBack(this.OnReceiveHornInfoUpdate2));
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.Horn_Update, new EventCallBack(this.OnReceiveHornInfoUpdate));
        }

        private void FinishHornInfo()
        {
            HornModel.Instance.FinishHorn(this.m_HornInfo);
            this.m_bIsPlaying = false;
            this.ParseNextMsg();
        }

        private void OnReceiveHornInfoUpdate(params object[] args)
        {
            if (!this.m_bIsPlaying)
            {
                this.ParseNextMsg();
            }
            else
            {
                // While a message is playing, the queue is checked again 0.4 s later and the next one
                // is parsed only if nothing is playing by then.
                TimerManager.AddTimer(0.4f, new Action(this.ParseNextMsgIfIdle), true, false);
            }
        }

        private void ParseNextMsgIfIdle()
        {
            if (!this.m_bIsPlaying)
            {
                this.ParseNextMsg();
            }
        }

        private void OnReceiveHornInfoUpdate2(params object[] args)
        {
            bool isShow = (bool) args[0];
            base.gameObject.transform.localScale = isShow ? new Vector3(1f, 1f, 1f) : new Vector3(1f, 1f, 10000f);
        }

        private void ParseNextMsg()
        {
            // A null result means the queue is empty, and both the banner and the text are hidden.
            this.m_HornInfo = HornModel.Instance.GetNextHorn();
            if (this.m_HornInfo == null)
            {
                this.m_objHornInfo.SetActive(false);
                this.m_txtHornInfo.gameObject.SetActive(false);
            }
            else
            {
                this.SetEffectJianGuang();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            this.m_objHornInfo = UIUtils.GetChild(base.gameObject, "Info", true);
            this.m_txtHornInfo = UIUtils.GetChild<Text>(this.m_objHornInfo, "Mask/Text", true);
            this.m_rectTxtHornInfo = this.m_txtHornInfo.GetComponent<RectTransform>();
            this.m_rectMask = UIUtils.GetChild(this.m_objHornInfo, "Mask", true).GetComponent<RectTransform>();
            this.m_nWidth = this.m_rectMask.sizeDelta.x;
            AppMain.Instance.GlobalEvent.AddEvent(eName.Horn_Update, new EventCallBack(this.OnReceiveHornInfoUpdate));
            AppMain.Instance.GlobalEvent.AddEvent(eName.Horn_Update2, new EventCallBack(this.OnReceiveHornInfoUpdate2));
            this.ParseNextMsg();
        }

        private void ShowHornInfoInfo()
        {
            if (!string.IsNullOrEmpty(this.m_HornInfo.m_Content))
            {
                this.m_bIsPlaying = true;
                // Any running tween on the text is killed and the text reset to x 0 before the new
                // content is set.
                this.m_rectTxtHornInfo.DOKill(false);
                this.m_rectTxtHornInfo.anchoredPosition = new Vector2(0f, 1.6f);
                this.m_txtHornInfo.gameObject.SetActive(true);
                this.m_txtHornInfo.text = string.Format("<color=#fa4e4e>({0})</color><color=#7fb05e>{1}</color>:{2}", this.m_HornInfo.m_strServer, this.m_HornInfo.m_strPlayer, this.m_HornInfo.m_Content);
                this.m_objHornInfo.SetActive(true);
                // Removing the timer before adding it leaves only one pending StarAnimation, even
                // if messages are shown in quick succession.
                TimerManager.RemoveTimer(new Action(this.StarAnimation));
                TimerManager.AddTimer(1.5f, new Action(this.StarAnimation), true, false);
            }
        }

        private void SetEffectJianGuang()
        {
            if (this.effectObj != null)
            {
                this.ShowHornInfoInfo();
            }
            else
            {
                ResourceTool.CreatObj("Effect/Ui_effect/laba_effect/laba_effect", delegate (GameObject _LoadObject) {
                    // this == null is Unity's destroyed-object check. If the component was
                    // destroyed while the effect was loading, the new instance is destroyed
                    // instead of being attached.
                    if (this == null)
                    {
                        UnityEngine.Object.Destroy(_LoadObject);
                    }
                    else if (_LoadObject != null)
                    {
                        this.effectObj = _LoadObject;
                        _LoadObject.transform.SetParent(this.m_objHornInfo.gameObject.transform, false);
                        _LoadObject.transform.localPosition = new Vector3(260f, 0f, 0f);
                        this.ShowHornInfoInfo();
                        if (this.m_kParticleHide == null)
                        {
                            this.m_kParticleHide = _LoadObject.AddComponent<ParticleHideController>();
                        }
                    }
                }, ELoadType.Default, true, null);
            }
        }

        /// <summary>
        /// Scrolls in two linear passes whose durations scale with moveWidth: 0.01 s per unit, then
        /// 0.02 s per unit. For a mask of 400 and a text of 300, moveWidth is 500: the first pass
        /// ends at x -500 after 5 s, the text jumps to 350, and the second pass runs to -500 over
        /// 10 s before FinishHornInfo.
        /// </summary>
        private void StarAnimation()
        {
            float textWidth = this.m_txtHornInfo.preferredWidth;
            float moveWidth = (this.m_nWidth * 0.5f) + this.m_txtHornInfo.preferredWidth;
            this.m_rectTxtHornInfo.DOLocalMoveX(moveWidth * -1f, moveWidth * 0.01f, false).SetEase(Ease.Linear).OnComplete(delegate {
                this.m_rectTxtHornInfo.anchoredPosition = new Vector2((this.m_nWidth * 0.5f) + (textWidth * 0.5f), 1.6f);
                this.m_rectTxtHornInfo.DOLocalMoveX(moveWidth * -1f, moveWidth * 0.02f, false).SetEase(Ease.Linear).OnComplete(delegate {
                    this.FinishHornInfo();
                });
            });
        }
    }
}
