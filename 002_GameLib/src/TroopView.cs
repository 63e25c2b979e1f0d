/*
 * Builds troop views animated by GPU skinning. The model loads through the scene manager, and the
 * path switches to an "_ES" variant when the device lacks half-float support. Animation and
 * material changes go through the model's IGPUSkinningPlayerAction rather than a Unity Animator. A
 * static cache keeps the base _Lighting per config id, and each view multiplies it by its own
 * light factor, and by 1.5 more when highlighted. Fade schedules Show, or when fading out hides
 * the shadow and either plays the dead clip or sinks the view, depending on rType. OnDestroy
 * removes those timers.
 */
using System;
using System.Collections.Generic;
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
using HonorFore.View;
using BattleSystem;
using HonorFore.Asset;

namespace GameLib
{
    public class TroopView : ModelView
    {
        /// <summary>
        /// Stays null until the model has loaded. Every animation and material method checks it and
        /// does nothing before then.
        /// </summary>
        private IGPUSkinningPlayerAction _playerAction;

        /// <summary>
        /// Shader property ids are resolved once and reused for every property block write.
        /// </summary>
        private static class Uniforms
        {
            internal static readonly int _Lighting = Shader.PropertyToID("_Lighting");
            internal static readonly int _Alpha = Shader.PropertyToID("_Alpha");
        }
        private Material _material;
        /// <summary>
        /// _originalLight is the base lighting and changLight the per-view factor. Lighting is
        /// always written as their product, with a further 1.5 factor when highlighted.
        /// </summary>
        private float _originalLight;
        private float changLight;
        /// <summary>
        /// Comes from the config's modelType, or is 1 for the path overload. Fade treats 6
        /// differently.
        /// </summary>
        public int rType;
        /// <summary>
        /// Base lighting keyed by config id. The first view loaded for an id reads and stores it,
        /// and later views of that id reuse the stored value instead of reading their own material.
        /// </summary>
        private static Dictionary<long, float> troopLight = new Dictionary<long, float>();
        /// <summary>
        /// 创建小兵ｖｉｅｗ
        /// </summary>
        /// <param name="camp">阵营（攻／守）</param>
        /// <param name="name">名字</param>
        /// <param name="roleCfg">模板配置</param>
        /// <param name="level">模板等级</param>
        /// <param name="finishCallBack">模型加载完成回调</param>
        /// <param name="customCreate">自定义创建逻辑回调</param>
        public static TroopView Create(int camp, string name, RoleViewConfig roleCfg, int level, float light, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.transform.position = new Vector3(0, -99999, 0);


            TroopView roleVbj = gameObject.AddComponent<TroopView>();
            roleVbj.config = roleCfg;
            roleVbj.camp = camp;
            roleVbj.rType = roleCfg.modelType;
			string modelInitPath = roleCfg.GetModelPath(camp, -1);
            // When ARGBHalf render textures are unsupported, "_ES" is appended to the model path.
            if(!SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf))
            {
                modelInitPath += "_ES";
            }
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, modelInitPath, (model) =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                // Unity's == reports a destroyed component as null. If the view was destroyed
                // before loading finished, the model is discarded and the callback still runs, so
                // callers are not left waiting.
                if (roleVbj == null)
                {
                    GameObject.Destroy(model);
                    if (finishCallBack != null)
                    {
                        finishCallBack();
                    }
                    return;
                }
                model.transform.SetParent(roleVbj.transform, false);
                roleVbj._playerAction = model.gameObject.GetComponentInChildren<IGPUSkinningPlayerAction>();
                // On a miss, TryGetValue writes 0 into the out field, which is overwritten on the
                // next line.
                if (!troopLight.TryGetValue(roleCfg.id,out roleVbj._originalLight))
                {
                    roleVbj._originalLight = roleVbj._playerAction.GetMaterialFloatBlock(Uniforms._Lighting);
                    troopLight.Add(roleCfg.id, roleVbj._originalLight);
                }
                roleVbj.changLight = light;

                // For example, a base of 1.2 with light 0.5 writes 0.6.
                roleVbj._playerAction.SetMaterialPropertyBlock(Uniforms._Lighting, roleVbj._originalLight * roleVbj.changLight);
                ModelView.CreateShadowPlane(model, roleCfg.shadowscale);
                ModelView.CreateModelPoint(roleVbj, model);
                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            }, customCreate);

            return roleVbj;
        }

        /// <summary>
        /// 创建小兵ｖｉｅｗ
        /// </summary>
        /// <param name="finishCallBack">模型加载完成回调</param>
        /// <param name="customCreate">自定义创建逻辑回调</param>
        public static TroopView Create(string path, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            GameObject gameObject = new GameObject(path);
            gameObject.transform.position = new Vector3(0, -99999, 0);

            TroopView roleVbj = gameObject.AddComponent<TroopView>();
            roleVbj.rType = 1;
            // This overload checks RGBAHalf texture support before appending "_ES". It uses
            // changLight 1, skips the lighting cache and write, and creates a shadow plane with
            // scale 0.
            if (!SystemInfo.SupportsTextureFormat(TextureFormat.RGBAHalf))
            {
                path += "_ES";
            }
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, path, (model) =>
            {
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                if (roleVbj == null)
                {
                    GameObject.Destroy(model);
                    if (finishCallBack != null)
                    {
                        finishCallBack();
                    }
                    return;
                }
                model.transform.SetParent(roleVbj.transform, false);
                roleVbj._playerAction = model.gameObject.GetComponentInChildren<IGPUSkinningPlayerAction>();
                roleVbj._originalLight = roleVbj._playerAction.GetMaterialFloatBlock(Uniforms._Lighting);
                roleVbj.changLight = 1;

                ModelView.CreateShadowPlane(model, 0);
                ModelView.CreateModelPoint(roleVbj, model);
                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            }, customCreate);

            return roleVbj;
        }

        /// <summary>
        /// Sets the clip's wrap mode to loop on the GPU skinning player. This needs the model
        /// loaded.
        /// </summary>
        public void SetMainSceneAni(string ani)
        {
            _playerAction.SetClipWrapMode(ani, GPUSkinningDef.GPUSkinningWrapMode.LOOP);
        }

        /// <summary>
        /// Works like the config overload, but always resolves the model path with 2 as its first
        /// argument whatever camp is passed. The callback receives the view.
        /// </summary>
        public static TroopView CreatInMainScene(string name, string ani, RoleViewConfig roleCfg, float light, Action<TroopView> finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null, int camp = 0, int level = 0)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.transform.position = new Vector3(0, -99999, 0);

            TroopView roleVbj = gameObject.AddComponent<TroopView>();
            roleVbj.config = roleCfg;
            roleVbj.camp = camp;
            roleVbj.rType = roleCfg.modelType;
            string modelInitPath = roleCfg.GetModelPath(2, -1);
            if (!SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf))
            {
                modelInitPath += "_ES";
            }
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, modelInitPath, (model) =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                if (roleVbj == null)
                {
                    GameObject.Destroy(model);
                    if (finishCallBack != null)
                    {
                        // Here the callback receives a view that already compares equal to null.
                        finishCallBack(roleVbj);
                    }
                    return;
                }
                model.transform.SetParent(roleVbj.transform, false);
                roleVbj._playerAction = model.gameObject.GetComponentInChildren<IGPUSkinningPlayerAction>();
                if (!troopLight.TryGetValue(roleCfg.id, out roleVbj._originalLight))
                {
                    roleVbj._originalLight = roleVbj._playerAction.GetMaterialFloatBlock(Uniforms._Lighting);
                    troopLight.Add(roleCfg.id, roleVbj._originalLight);
                }
                roleVbj.changLight = light;

                roleVbj._playerAction.SetMaterialPropertyBlock(Uniforms._Lighting, roleVbj._originalLight * roleVbj.changLight);
                ModelView.CreateShadowPlane(model, roleCfg.shadowscale);
                ModelView.CreateModelPoint(roleVbj, model);
                if (finishCallBack != null)
                {
                    finishCallBack(roleVbj);
                }
            }, customCreate);

            return roleVbj;
        }

        public void SetModelAlphaNum(float num)
        {
            if (this._playerAction != null)
            {
                // The value is clamped to 0–1, so 1.4 becomes 1 and -0.2 becomes 0.
                _playerAction.SetMaterialPropertyBlock(Uniforms._Alpha, Mathf.Clamp(num,0,1));
            }
        }
        public override void SetModelLight(bool isLight)
        {
            // With a base of 1.2 and changLight 0.5, this writes 0.9 when lit and 0.6 otherwise.
            if(this._playerAction!=null)
            _playerAction.SetMaterialPropertyBlock(Uniforms._Lighting, isLight ? _originalLight * changLight * 1.5f : _originalLight * changLight);
        }
        private void InitLight()
        {

        }
        public override void PlayAnim(string aniName, WrapMode wrap, float speed = 1f, float startTime = 0f)
        {
            if (this._playerAction != null)
            {
                // Only the clip, speed and start time reach the player. The wrap mode is just
                // recorded in nowState, and nothing is recorded before the model loads.
                _playerAction.Play(aniName, speed, startTime);
                nowState.aniName = aniName;
                nowState.wrap = wrap;
                nowState.speed = speed;
                nowState.startTime = startTime;
            }
        }

        public override void CrossFadeAnim(string aniName, float transitionDuration, WrapMode wrap, float speed = 1, float startTime = 0)
        {
            if (this._playerAction != null)
            {
                // Like PlayAnim, this records nowState only when the player exists, and the wrap
                // mode is not passed to the player.
                _playerAction.CrossFade(aniName, speed, startTime, transitionDuration);
                nowState.aniName = aniName;
                nowState.wrap = wrap;
                nowState.speed = speed;
                nowState.startTime = startTime;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes every callback that Fade can schedule, so none runs against a destroyed
            // view.
            TimerManager.RemoveTimer(Show);
            TimerManager.RemoveTimer(Hide);
            TimerManager.RemoveTimer(ObjectFalse);
            _playerAction = null;
        }

        /// <summary>
        /// Marks every child DummyEffectHandle as disposed, then sinks the view 10 units over 1.5
        /// seconds with an InCirc ease and deactivates it.
        /// </summary>
        public override void Hide()
        {
            DummyEffectHandle[] handles = this.transform.GetComponentsInChildren<DummyEffectHandle>();
            if (handles != null)
            {
                for (int i = 0; i < handles.Length; i++)
                {
                    handles[i].IsDispose = true;
                }
            }
            this.transform.DOMoveY(this.transform.position.y - 10, 1.5f).SetEase(Ease.InCirc).OnComplete(() => { this.gameObject.SetActive(false); });
        }
        private void ObjectFalse()
        {
            gameObject.SetActive(false);
        }
        public override void Fade(bool isFadeIn, float time)
        {
            // For rType 6, fading out plays the dead clip and deactivates the view after a fixed 1
            // second, ignoring time. Other types wait time seconds and then sink through Hide.
            // Fading in schedules Show after time seconds for both.
            if (rType == 6)
            {
                if (isFadeIn)
                {
                    TimerManager.AddTimer(time, Show);
                }
                else
                {
                    HideShadow(gameObject);
                    PlayAnim(AnimName.DEAD, WrapMode.Default, 1);
                    TimerManager.AddTimer(1, ObjectFalse);
                }
            }
            else
            {
                if (isFadeIn)
                {
                    TimerManager.AddTimer(time, Show);
                }
                else
                {
                    HideShadow(gameObject);
                    TimerManager.AddTimer(time, Hide);
                }
            }
        }
    }
}
