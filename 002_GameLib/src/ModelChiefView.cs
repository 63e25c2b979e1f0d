/*
 * Builds a character view whose model arrives asynchronously. Each Create returns an empty
 * GameObject at once, then fills it in a load callback that scales the model, parents it as the
 * "root" child, takes its Animator, Animation and material, sets lighting, and adds a shadow and
 * mount points. Lighting is a float on the view's own material: a base value times a multiplier,
 * raised by half when highlighted. Fade and Hide run the appear and disappear sequence through
 * TimerManager timers, a death effect and a DOTween drop, and OnDestroy cancels those timers.
 */
using System.Collections.Generic;
using HonorCore;
using HonorCore.Misc;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Graphics;
using HonorFore.Scene;
using UnityEngine;
using DG.Tweening;
using HonorFore.View;
using HonorCore.Time;

namespace GameLib
{
    public class ModelChiefView : ModelView
    {
        /// <summary>
        /// Asset path of the effect attached to the view when it fades out.
        /// </summary>
        public static string deathEffect = "Effect/effectBuff/timeBuff/siwangbuff/siwangbuff";
        /// <summary>
        /// Base _Lighting value for each role config id. The first config-based Create for an id
        /// fills it, and every later instance with that id reuses it.
        /// </summary>
        private static Dictionary<long, float> chiefLight = new Dictionary<long, float>();

        private Material _material;

        /// <summary>
        /// Lighting value before any scaling. Every brightness change is computed from it, so
        /// repeated calls do not compound.
        /// </summary>
        private float _originalLight;

        /// <summary>
        /// Multiplier applied to _originalLight, fixed at creation: the light argument, or 1 for
        /// the path-based Create.
        /// </summary>
        private float changLight;

        /// <summary> 根据角色配置生成角色模型，并初始化基本属性 </summary>
        public static ModelChiefView Create(int camp, string name, RoleViewConfig roleCfg,int level,float light ,CallBack finishCallBack = null , System.Action<string, System.Action<GameObject>, ELoadType> customCreate = null)
        {
            var go = new GameObject(name);
            // Parks the empty root far below the scene until the model loads and is attached.
            go.transform.position = new Vector3(0,-99999f, 0);
            var chiefView = go.AddComponent<ModelChiefView>();
            chiefView.config = roleCfg;
            chiefView.camp = camp;
            // The load is asynchronous, so the returned view has no model, animator or material
            // until this callback runs; wait for finishCallBack before using them.
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.GetModelPath(camp,level), model =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                // Unity's null check is true once the view has been destroyed. The late model is
                // then discarded, but finishCallBack still fires so callers are not left waiting.
                if (chiefView == null)
                {
                    Destroy(model);
                    if (finishCallBack != null) finishCallBack();
                    return;
                }
                // 装入根节点
                model.transform.SetParent(chiefView.transform, false);

                // 加载角色动画
                chiefView.modelAnimator = model.gameObject.GetComponent<Animator>();
                chiefView.modelAnimation = model.gameObject.GetComponent<Animation>();

                // Renderer.material gives this renderer its own material instance, so the lighting
                // changes below affect only this model. Only the first renderer found among the
                // children is used.
                chiefView._material = model.GetComponentInChildren<Renderer>().material;
                // On a cache miss, the shader value is read and stored. This read happens before
                // the SetFloat below, so the cached value is unscaled.
                if(!chiefLight.TryGetValue(roleCfg.id, out chiefView._originalLight))
                {
                    chiefView._originalLight = chiefView._material.GetFloat(Uniforms._Lighting);
                    chiefLight.Add(roleCfg.id, chiefView._originalLight);
                }
                chiefView.changLight = light;
                // Example: base 0.8 and light 1.25 give _Lighting 1.0.
                chiefView._material.SetFloat(Uniforms._Lighting, chiefView._originalLight * chiefView.changLight);

                // 加影子
                ModelView.CreateShadowPlane(model, roleCfg.shadowscale);

                // 加挂载点
                ModelView.CreateModelPoint(chiefView, model);

                if (finishCallBack != null) finishCallBack();
            }
            ,customCreate);
            return chiefView;
        }

        /// <summary>
        /// Creates a view straight from an asset path, with no role config or camp. Scale is 1, the
        /// lighting multiplier is 1 and nothing is cached.
        /// </summary>
        public static ModelChiefView Create(string path, CallBack finishCallBack = null, System.Action<string, System.Action<GameObject>, ELoadType> customCreate = null)
        {
            var go = new GameObject(path);
            go.transform.position = new Vector3(0, -99999f, 0);
            var chiefView = go.AddComponent<ModelChiefView>();
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, path, model =>
            {
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                if (chiefView == null)
                {
                    Destroy(model);
                    if (finishCallBack != null) finishCallBack();
                    return;
                }
                // 装入根节点
                model.transform.SetParent(chiefView.transform, false);

                // 加载角色动画
                chiefView.modelAnimator = model.gameObject.GetComponent<Animator>();
                chiefView.modelAnimation = model.gameObject.GetComponent<Animation>();

                chiefView._material = model.GetComponentInChildren<Renderer>().material;
                // Falls back to 1 when the shader has no _Lighting property.
                chiefView._originalLight = chiefView._material.HasProperty(Uniforms._Lighting)? chiefView._material.GetFloat(Uniforms._Lighting) : 1;
                chiefView.changLight = 1;

                // 加影子
                AppMain.Instance.GetManager<HonorFore.Graphics.GraphicsManager>().AddShadow(model);

                // 加挂载点
                ModelView.CreateModelPoint(chiefView, model);

                if (finishCallBack != null) finishCallBack();
            }
            , customCreate);
            return chiefView;
        }

        public override void SetModelLight(bool isLight)
        {
            // Example: base 0.8 and multiplier 1.25 give 1.5 highlighted and 1.0 otherwise, so
            // turning the highlight off restores the exact creation value.
            var lighting = isLight ? _originalLight * this.changLight *1.5f: _originalLight * this.changLight;
            _material.SetFloat(Uniforms._Lighting, lighting);
        }

        public override void OnParade()
        {
            PlayAnim(AnimName.STAND, WrapMode.Loop);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cancels Show or Hide timers still pending from Fade so they do not run on a
            // destroyed view.
            TimerManager.RemoveTimer(Show);
            TimerManager.RemoveTimer(Hide);
        }
        public override void Fade(bool isFadeIn, float time)
        {
            // Fade-in only schedules Show after the given time.
            if (isFadeIn)
            {
                TimerManager.AddTimer(time, Show, true);
            }
            else
            {
                // Fade-out hides the shadow and attaches the death effect at the view's origin.
                // Hide is scheduled only after that effect has loaded.
                ModelView.HideShadow(gameObject);
                AppMain.Instance.GetManager<BattleManager>().CreateEffectObj(deathEffect, (obj) =>
                {
                    obj.transform.SetParent(transform);
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                    // Hide waits at least 1.8 s: time 0.5 gives 1.8, and time 3 gives 3.
                    TimerManager.AddTimer(System.Math.Max(1.8f, time), Hide, true);
                }, ELoadType.Default);
            }
        }

        public override void Hide()
        {
            
            // Flags each effect root created by PlayEffect under this view, so its handle can
            // dispose of it.
            var effects =  transform.GetComponentsInChildren<DummyEffectHandle>();
            if(effects != null)
            {
                for(int i=0;i< effects.Length;i++)
                {
                    effects[i].IsDispose = true;
                }
            }
            // Sinks the view 10 units over 1.5 s with an accelerating ease, then deactivates the
            // whole GameObject.
            transform.DOMoveY(transform.position.y - 10, 1.5f).SetEase(Ease.InCirc).OnComplete(() => gameObject.SetActive(false));
        }

        public override GameObject PlayEffect(string effect, Transform effectParent, CallBack<object> callBack, System.Action<string, System.Action<GameObject>, ELoadType> customCreate = null)
        {
            // The root and its DummyEffectHandle exist immediately and are returned before the
            // asset loads. The loaded object is handed to CreatObjFinish together with this root
            // and callBack.
            var effectRoot = new GameObject(effect);
            var handle = effectRoot.AddComponent<DummyEffectHandle>();
            // With no parent the root goes under this view. Either way it starts at its parent's
            // origin and copies this view's world rotation.
            effectRoot.transform.SetParent(effectParent ?? transform, false);
            if (effectParent != null)
            {
                effectRoot.transform.localPosition = Vector3.zero;
            }
            else
            {
                effectRoot.transform.position = this.transform.position;
            }
            effectRoot.transform.eulerAngles = this.transform.eulerAngles;

            // When customCreate is given, it replaces the default ResourceTool loader and uses the
            // same callback shape.
            if (customCreate != null)
            {
                customCreate(effect, (obj) =>
                {
                    if (obj == null)
                    {
                        // A missing asset is logged, and callBack receives null.
                        Log.Warning(GetType().Name, "PlayEffect", "could not find Effect:" + effect);
                        if (callBack != null) callBack(null);
                    }

                    CreatObjFinish(obj, effectRoot, callBack);
                    
                }, ELoadType.Default);
            }
            else
            {
                ResourceTool.CreatObj(effect, (obj) =>
                {
                    if (obj == null)
                    {
                        Log.Warning(GetType().Name, "PlayEffect", "could not find Effect:" + effect);
                        if (callBack != null) callBack(null);
                    }

                    CreatObjFinish(obj, effectRoot, callBack);

                }, ELoadType.Default);
            }

            return effectRoot;
        }

        /// <summary> 着色器参数ID </summary>
        static class Uniforms
        {
            /// <summary>
            /// Shader property IDs are looked up once and reused for every HasProperty, GetFloat
            /// and SetFloat call.
            /// </summary>
            internal static readonly int _Lighting = Shader.PropertyToID("_Lighting");
            internal static readonly int _Alpha = Shader.PropertyToID("_Alpha");

        }
    }
}
