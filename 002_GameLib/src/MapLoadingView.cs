/*
 * Shows a cloud transition while a map loads. The window loads a cloud effect, then after a short
 * delay announces that loading can go on, and waits for a close event before playing the exit
 * clip. Once that clip has played through, it clears the loading flag, closes itself and
 * broadcasts that loading is complete. The close event has to arrive after the effect has loaded,
 * because the close handler reads the stored effect.
 */
using HonorCore.Config;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class MapLoadingView : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        RawImage mask;
        Transform effect;
        public override void OnAwake()
        {
            base.OnAwake();
            mask = transform.Find("mask").GetComponent(typeof(RawImage)) as RawImage;
            // Tints the mask child black with a very small alpha.
            mask.color = new Color(0,0,0,0.003921569f);
        }
        protected override void OnStart()
        {
            base.OnStart();
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, OnEventClose);
            // Loading is asynchronous. On a null result the callback returns early, effect stays
            // unset and OnLoadingMapInited is never dispatched.
            ResourceTool.CreatObj("Effect/uiEffect/UI_guochang_Cloud/fx_UI_cloud", (sender) => 
            {
                if(sender == null)
                {
                    return;
                }
                // Passing false keeps the effect's local position, rotation and scale relative to
                // this window instead of its world placement.
                sender.transform.SetParent(this.transform, false);
                sender.transform.SetLayer(LayerMask.NameToLayer("UI"));
                sender.transform.localPosition = new Vector3(sender.transform.localPosition.x, sender.transform.localPosition.y, -1000f);
                effect = sender.transform;
                // The audio and the init event fire 0.7 seconds after the effect is attached, not
                // when the window starts.
                TimerManager.AddTimer(0.7f, delegate ()
                {
                    GameAudioManager.Inst.PlayAudioByID(28, false);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.OnLoadingMapInited);
                });
        });
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            LoadingWindow.IsShowLoading = true;
        }
        void OnEventClose(params object[] args)
        {
            Animator ani = effect.GetComponent<Animator>();
            ani.Play("fx_UI_cloud_2");
            StartCoroutine(YieldAniFinish(ani,"fx_UI_cloud_2",0));
        }
        /// <summary>
        /// Polls once per frame. It waits a frame, then treats the clip as done when the layer's
        /// current state has that name and normalizedTime is past 1, meaning more than one full
        /// play. Otherwise it starts a fresh coroutine that checks again on the next frame.
        /// </summary>
        public IEnumerator YieldAniFinish(Animator ani,string aniName,int _layer)
        {
            yield return null;
            var ai = ani.GetCurrentAnimatorStateInfo(_layer);
            if (ai.IsName(aniName) && ai.normalizedTime > 1f)
            {
                // Teardown runs in this order: clear the loading flag, close this window, then
                // notify listeners and the game.
                LoadingWindow.IsShowLoading = false;
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapLoadingView);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.LoadingComplete);
                SGGame.Instance.OnReceiceLoadingFinish();
            }
            else
            {
                StartCoroutine(YieldAniFinish(ani, aniName, _layer));
            }
        }
        protected override void OnDestroy()
        {
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingMapClose, OnEventClose);
            base.OnDestroy();
        }
    }
}
