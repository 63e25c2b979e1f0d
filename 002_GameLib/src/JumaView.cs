/*
 * Builds a siege-machine view whose model is loaded through the scene manager and parented under a
 * new holder object that starts far below the scene. SetStatus takes a ratio. Each time the ratio
 * crosses 0.8, 0.5 or 0.2 on the way down, it spawns a stronger fire effect on the view, and each
 * later effect removes the one before it. Fade plays the juma_boom clip backward or forward,
 * toggles the death effect under the model, removes the last fire effect and schedules Show or
 * Hide through TimerManager. OnDestroy removes those timers so they cannot run against a destroyed
 * view.
 */
using System;
using DG.Tweening;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GPUSkinning;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore;
using HonorCore.Time;
using HonorFore.Scene;
using BattleSystem;
using HonorFore.Asset;

namespace GameLib
{
    public class JumaView : ModelView
    {

        private int _status = 0;
        /// <summary>
        /// Resource paths of the fire effects that SetStatus spawns at the 0.8, 0.5 and 0.2
        /// thresholds, in that order.
        /// </summary>
        public static readonly string effect1 = "Effect/scenesEffect/Juma_effect/Juma_Fire_EFFECT_best_low";
        public static readonly string effect2 = "Effect/scenesEffect/Juma_effect/Juma_Fire_EFFECT_low";
        public static readonly string effect3 = "Effect/scenesEffect/Juma_effect/Juma_Fire_EFFECT_more";
        /// <summary>
        /// Fire effect currently attached for each stage. Stage two destroys stage one's object and
        /// stage three destroys stage two's when they arrive, and Fade destroys stage three's.
        /// </summary>
        GameObject step1Effect;
        GameObject step2Effect;
        GameObject step3Effect;
        BattleManager _BattleManager;
        /// <summary>
        /// 创建攻城器械view
        /// </summary>
        /// <param name="camp">阵营（攻/守）</param>
        /// <param name="name">名字</param>
        /// <param name="roleCfg">模板配置</param>
        /// <param name="level">模板等级</param>
        /// <param name="finishCallBack">模型加载完成回调</param>
        /// <param name="customCreate">自定义创建逻辑回调</param>
        public static JumaView Create(int camp, string name, RoleViewConfig roleCfg, int level, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            // The empty holder is parked at y = -99999 until the caller places the view, so it is
            // kept out of sight while the model is still loading.
            GameObject gameObject = new GameObject(name);
            gameObject.transform.position = new Vector3(0, -99999, 0);

            JumaView roleVbj = gameObject.AddComponent<JumaView>();
            roleVbj.config = roleCfg;
            roleVbj.camp = camp;

            // Create returns the view at once, and modelAnimator and modelAnimation are only
            // assigned when this callback runs. Callers that need them should wait for
            // finishCallBack.
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.GetModelPath(camp, level), (model) =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                // Naming the model "root" is what lets Fade find "root/deathEffect" under the
                // view.
                model.name = "root";
                // Passing false keeps the local scale, rotation and position just set, so they are
                // relative to the view rather than to world space.
                model.transform.SetParent(roleVbj.transform, false);
                roleVbj.modelAnimator = roleVbj.gameObject.GetComponentInChildren<Animator>();
                roleVbj.modelAnimation = roleVbj.gameObject.GetComponentInChildren<UnityEngine.Animation>();
                if (finishCallBack != null)
                {
                    finishCallBack();
                }

            }, customCreate);

            return roleVbj;
        }

        /// <summary>
        /// 创建攻城器械view
        /// </summary>
        /// <param name="finishCallBack">模型加载完成回调</param>
        /// <param name="customCreate">自定义创建逻辑回调</param>
        public static JumaView Create(string path, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            // The path-only overload uses unit scale and leaves config and camp unset.
            GameObject gameObject = new GameObject(path);
            gameObject.transform.position = new Vector3(0, -99999, 0);

            JumaView roleVbj = gameObject.AddComponent<JumaView>();
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, path, (model) =>
            {
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                model.transform.SetParent(roleVbj.transform, false);
                roleVbj.modelAnimator = roleVbj.gameObject.GetComponentInChildren<Animator>();
                roleVbj.modelAnimation = roleVbj.gameObject.GetComponentInChildren<UnityEngine.Animation>();
                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            }, customCreate);

            return roleVbj;
        }

        public override string[] Anims
        {
            get { return null; }
        }

        public override void PlayAnim(string anim, WrapMode wrap, float speed, float startTime = 0)
        {
            base.PlayAnim(anim, wrap, speed, startTime);
        }

        /// <summary>
        /// A threshold fires only on the call that crosses it downward, judged against the ratio
        /// stored by the previous call. With lastPer at 1, SetStatus(0.6) crosses only 0.8 and
        /// requests effect1. A following SetStatus(0.1) crosses 0.5 and 0.2 in one call and
        /// requests effect2 and effect3 together. A rising value spawns nothing, and a value that
        /// rises above a threshold and falls again crosses it again.
        /// </summary>
        public void SetStatus(double per)
        {
            // The battle manager is fetched on first use and cached.
            if (_BattleManager == null)
                _BattleManager = AppMain.Instance.GetManager<BattleManager>();

            if (this.lastPer > step1Per && per <= step1Per)
            {
                _BattleManager.CreateEffectObj(effect1, (obj) =>
                {
                    step1Effect = obj;
                    SetTrans(obj.transform);
                });
            }
            if (this.lastPer > step2Per && per <= step2Per)
            {
                // When stage two's object arrives it destroys stage one's effect, so normally only
                // one fire effect stays attached.
                _BattleManager.CreateEffectObj(effect2, (obj) =>
                {
                    if (step1Effect != null)
                    {
                        Destroy(step1Effect);
                    }
                    step2Effect = obj;
                    SetTrans(obj.transform);
                });
            }
            if (this.lastPer > step3Per && per <= step3Per)
            {
                _BattleManager.CreateEffectObj(effect3, (obj) =>
                {
					if (step2Effect != null)
                    {
                        Destroy(step2Effect);
                    }
                    step3Effect = obj;
                    SetTrans(obj.transform);
                });
            }

            // This is stored last so that every threshold test above compares against the previous
            // call's ratio.
            this.lastPer = per;
        }
        /// <summary>
        /// Parents an effect under the view and resets its local transform, so the effect sits at
        /// the view's origin with unit scale.
        /// </summary>
        private void SetTrans(Transform trans)
        {
            trans.SetParent(this.transform);
            trans.localPosition=Vector3.zero;
            trans.localScale=Vector3.one;
            trans.localRotation=Quaternion.Euler(0,0,0);
        }
        private readonly double step1Per = 0.8f;
        private readonly double step2Per = 0.5;
        private readonly double step3Per = 0.2f;
        /// <summary>
        /// This starts at 1, so the first call at or below 0.8 already counts as crossing the first
        /// threshold.
        /// </summary>
        private double lastPer = 1;
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(Show);
            TimerManager.RemoveTimer(Hide);
        }

        public override void OnParade()
        {

        }

        public override void OnPlay()
        {
        }

        /// <summary>
        /// Fading in plays juma_boom at speed -1 with ClampForever. Fading out plays it forward and
        /// plays audio id 100004.
        /// </summary>
        public override void Fade(bool isFadeIn, float time)
        {
            if (isFadeIn)
            {
                PlayAnim("juma_boom", WrapMode.ClampForever, -1);
            }
            else
            {
                PlayAnim("juma_boom", WrapMode.Default, 1);
                GameAudioManager.Inst.PlayAudioByID(100004,false);
            }

            // This needs the model loaded, because it looks up the death effect by path under
            // "root". The effect is shown only when fading out.
            transform.Find("root/deathEffect").gameObject.SetActive(!isFadeIn);
            if (step3Effect != null)
            {
                Destroy(step3Effect);
            }
            

            // After time seconds, Show runs for a fade-in and Hide runs for a fade-out.
            if (isFadeIn)
            {
                TimerManager.AddTimer(time, Show);
            }
            else
            {
                TimerManager.AddTimer(time, Hide);
            }
        }
        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Sinks the view 10 units over 1.5 seconds with an InCirc ease, then deactivates it. It
        /// does not call the base Hide.
        /// </summary>
        public override void Hide()
        {
            float oldY = this.transform.position.y;
            this.transform.DOMoveY(oldY-10, 1.5f).SetEase(Ease.InCirc).OnComplete(() => { this.gameObject.SetActive(false); });
        }
    }
}
