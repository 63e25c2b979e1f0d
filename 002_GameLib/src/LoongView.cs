/*
 * Builds a view whose model is loaded through the scene manager. On load it caches the skinned
 * mesh material and its tint colour, registers a shadow, and attaches trail and halo effects to
 * body and head mount points found under the loaded model. PointInit reads a flight path from a
 * battle view config. PlaySuperSkill snaps the view to a position, restarts its mount-point
 * effects and plays the attack clip. For camp 0 it then hands over to LoongFly, which repeats a
 * flight along that path until coroutines are stopped. Update can fade the tint alpha, and
 * OnDestroy stops coroutines and destroys the attached effects.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GPUSkinning;
using HonorCore.Config;
using System.Collections;
using HonorCore.Misc;
using HonorCore;
using HonorFore.Scene;
using BattleSystem;
using HonorFore.Asset;
using HonorFore.Graphics;
using HonorFore.Graphics.FastShadowProjector;

namespace GameLib
{
    public class LoongView : ModelView
    {
        /// <summary>
        /// Clip names passed to PlayAnim. PlaySuperSkill plays SKILL and LoongFly plays FLYING.
        /// </summary>
        public static string FLYINTO = "opening" ;
        public static string SKILL = "attack" ;
        public static string FLYING = "run" ;

        /// <summary>
        /// Mount-point paths relative to the view. They resolve only after the loaded model,
        /// renamed "root", has been parented.
        /// </summary>
        private const string bodyPointPath = "root/body_point";
        private const string headPointPath = "root/head_point";

        /// <summary>
        /// Per-view material and its tint colour. Update's fade writes the tint back to this
        /// material.
        /// </summary>
        private Material _material;
        private Color _tintColor;

        private Transform loongBody;
        private Transform loongHead;
        private GameObject[] bodyEffect;//身体两个拖尾特效
        private GameObject[] headEffect;//头部三个光环特效
        /// <summary>
        /// Taken from the model after GraphicsManager.AddShadow. Only the config overload of Create
        /// sets it, and SetShadow toggles it.
        /// </summary>
        public ModelShadowProjector _ModelShadowProjector;
        /// <summary>
        /// 创建龙Ｖｉｅｗ
        /// </summary>
        /// <param name="camp">阵营（攻／守）</param>
        /// <param name="name">名字</param>
        /// <param name="roleCfg">模板配置</param>
        /// <param name="level">模板等级</param>
        /// <param name="finishCallBack">模型加载完成回调</param>
        /// <param name="customCreate">自定义创建逻辑回调</param>
        public static RoleView Create(int camp, string name, RoleViewConfig roleCfg, int level, float light, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            // Parks the holder far below the scene until the caller positions it, as the
            // siege-machine view does.
            GameObject viewObj = new GameObject(name);
            viewObj.transform.position = new Vector3(0, -99999, 0);

            LoongView loongView = viewObj.AddComponent<LoongView>();
            loongView.config = roleCfg;
            loongView.camp = camp;

            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.GetModelPath(camp, level), (model) =>
            {
                model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                model.transform.SetParent(loongView.transform, false);
                loongView.modelAnimator = loongView.gameObject.GetComponentInChildren<Animator>();
                // Renderer.material gives this renderer its own material instance, so the
                // _Lighting and _TintColor changes below affect only this view. The model must
                // contain a SkinnedMeshRenderer.
                loongView._material = model.GetComponentInChildren<SkinnedMeshRenderer>().material;
                loongView._tintColor = loongView._material.GetColor("_TintColor");

                // Scales the freshly loaded material's lighting by light. For example, _Lighting
                // 1.2 with light 0.5 becomes 0.6.
                var lighting = loongView._material.GetFloat("_Lighting");
                loongView._material.SetFloat("_Lighting", lighting * light);
                AppMain.Instance.GetManager<GraphicsManager>().AddShadow(model);
                // The projector is looked up after AddShadow and used without a null check, so the
                // model must hold a ModelShadowProjector by this point.
                loongView._ModelShadowProjector = model.GetComponentInChildren<ModelShadowProjector>();
                loongView._ModelShadowProjector.SetAlwaysShow(true);

                // Effects are loaded only after the model is parented, because LoadOtherEffect
                // finds its mount points by path under "root".
                loongView.LoadOtherEffect(roleCfg.bodyEffect, roleCfg.headEffect);
                ModelView.CreateModelPoint(loongView, model);
                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            }, customCreate);

            return loongView;
        }

        /// <summary>
        /// 创建龙Ｖｉｅｗ
        /// </summary>
        /// <param name="finishCallBack">模型加载完成回调</param>
        /// <param name="customCreate">自定义创建逻辑回调</param>
        public static LoongView Create(string path, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            GameObject viewObj = new GameObject(path);
            viewObj.transform.position = new Vector3(0, -99999, 0);

            LoongView loongView = viewObj.AddComponent<LoongView>();
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, path, (model) =>
            {
                model.transform.localScale = Vector3.one;
                model.transform.localRotation = Quaternion.identity;
                model.transform.localPosition = Vector3.zero;
                model.name = "root";
                model.transform.SetParent(loongView.transform, false);
                loongView.modelAnimator = loongView.gameObject.GetComponentInChildren<Animator>();
                loongView._material = model.GetComponentInChildren<SkinnedMeshRenderer>().material;
                loongView._tintColor = loongView._material.GetColor("_TintColor");
                // On this path a shadow is added only when GraphicsQuality is above 0. No
                // projector or mount-point effects are set up, so SetShadow, PlaySuperSkill and
                // LoongFly need a view built by the config overload.
                if (AppMain.Instance.GetManager<GraphicsManager>().GraphicsQuality > 0) AppMain.Instance.GetManager<GraphicsManager>().AddShadow(model);
                ModelView.CreateModelPoint(loongView, model);
                if (finishCallBack != null)
                {
                    finishCallBack();
                }
            }, customCreate);

            return loongView;
        }

        public void SetShadow(bool active)
        {
            _ModelShadowProjector.enabled = active;
        }

        /// <summary>
        /// Creates one effect per path and parents it at the body or head mount point with zero
        /// local position and rotation. Each array is sized up front and each slot is filled when
        /// its object arrives, so a slot may still be null while its load is pending. A null or
        /// empty list leaves that array unset.
        /// </summary>
        public void LoadOtherEffect(string[] bodys, string[] heads)
        {
            loongBody = transform.Find(bodyPointPath);
            loongHead = transform.Find(headPointPath);
            if (bodys != null && bodys.Length > 0)
            {
                bodyEffect = new GameObject[bodys.Length];
                for (int i = 0; i < bodys.Length; i++)
                {
                    // The loop index is copied because the lambdas capture variables. Without the
                    // copy, every callback would see the final value of i and write past the
                    // array.
                    int index = i;
                    ResourceTool.CreatObj(bodys[index], (obj) =>
                    {
                        obj.transform.SetParent(loongBody);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        bodyEffect[index] = obj;
                    });
                }
            }
            if (heads != null && heads.Length > 0)
            {
                headEffect = new GameObject[heads.Length];
                for (int i = 0; i < heads.Length; i++)
                {
                    int index = i;
                    ResourceTool.CreatObj(heads[index], (obj) =>
                    {
                        obj.transform.SetParent(loongHead);
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        headEffect[index] = obj;
                    });
                }
            }
        }


        public override void PlayAnim(string aniName, WrapMode wrap, float speed, float startTime)
        {
            base.PlayAnim(aniName, wrap, speed, startTime);
        }
        public override void OnPlay()
        {

        }

        /// <summary>
        /// Switches the first renderer's material to the occlusion shader and sets _OcclusionColor
        /// from 0–255 components divided by 255.
        /// </summary>
        public void ChangeShader()
        {
            Material material = transform.GetComponentInChildren<Renderer>().material;
            material.shader = AppMain.Instance.GetConstShader("Custom/Light/Diffuse - Human - OcclusionShade");
            material.SetColor("_OcclusionColor", new Color(120 / 255f, 120 / 255f, 104 / 255f, 26 / 255f));
        }

        /// <summary>
        /// Fading does nothing for this view.
        /// </summary>
        public override void Fade(bool isFadeIn, float time)
        {
        }
        /// <summary>
        /// State for the tint fade in Update. While _updateFade is set, the tint alpha moves from
        /// _nowAlpha toward _targetAlpha over _tweenTime seconds.
        /// </summary>
        private bool _updateFade = false;
        private float _nowAlpha;
        private float _targetAlpha;
        private float _tweenTime;
        protected override void Update()
        {
            base.Update();

            if (_updateFade)
            {
                // The step per frame is (_nowAlpha − _targetAlpha) / _tweenTime × deltaTime. For
                // example, 1 → 0 over 2 s at deltaTime 0.02 lowers alpha by 0.01 per frame and
                // ends after about 100 frames. The stop test only suits a decreasing fade, and the
                // last frame can land up to one step below the target.
                float alpha = _tintColor.a - (this._nowAlpha - this._targetAlpha) / this._tweenTime * Time.deltaTime;
                this._tintColor = new Color(_tintColor.r, _tintColor.g, _tintColor.b, alpha);
                this._material.SetColor("_TintColor", this._tintColor);
                if (alpha <= _targetAlpha)
                {
                    this._updateFade = false;
                }
            }
        }


        public override string[] Anims { get { return null; } }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stopping coroutines keeps a pending Waitfor from calling LoongFly on a destroyed
            // view. The loop then destroys every effect slot.
            StopAllCoroutines();
            if (headEffect != null && headEffect.Length > 0)
            {
                for (int i = 0; i < headEffect.Length; i++)
                {
                    Destroy(headEffect[i]);
                }
                headEffect = null;
            }
            if (bodyEffect != null && bodyEffect.Length > 0)
            {
                for (int i = 0; i < bodyEffect.Length; i++)
                {
                    Destroy(bodyEffect[i]);
                }
                bodyEffect = null;
            }
        }

        public override string CurrentAnim
        {
            // Reports the clip name recorded in nowState.
            get { return nowState.aniName; }
        }
        /// <summary>
        /// Each row of the config's LoongPath is read as x, y, z, so every row needs at least three
        /// values. The first row also becomes starPos, where LoongFly starts. This must run before
        /// LoongFly.
        /// </summary>
        public void PointInit(long battleViewID)
        {
            BattleViewConfig battleViewConfig = ConfigManager.Instance.GetConfigFromDic<BattleViewConfig>(battleViewID, null);
            float[][] loongpath = battleViewConfig.LoongPath;
            paths = new Vector3[loongpath.Length];
            for (int i = 0; i < loongpath.Length; i++)
            {
                if(i==0)
                {
                    starPos = new Vector3(loongpath[i][0], loongpath[i][1], loongpath[i][2]);
                }
                paths[i] = new Vector3(loongpath[i][0], loongpath[i][1], loongpath[i][2]);
            }
        }
        private Vector3[] paths;
        private Vector3 starPos;
        public void PlaySuperSkill(Vector3 tPosition,SLGBattle battle,int camp)
        {
            SetShadow(true);
            // Stopping coroutines and killing tweens cancels any flight loop already running, so
            // the skill always starts from tPosition.
            StopAllCoroutines();
            this.transform.DOKill();
            transform.position = tPosition;
            transform.rotation = Quaternion.Euler(0, 180, 0);
            // Switching the mount points off and on again re-runs enable on their attached
            // effects.
            loongBody.gameObject.SetActive(false);
            loongHead.gameObject.SetActive(false);
            loongBody.gameObject.SetActive(true);
            loongHead.gameObject.SetActive(true);
            PlayAnim(LoongView.SKILL, WrapMode.Once, 1, 0);
            // Only camp 0 goes on to fly, once the attack clip's length has passed. Other camps
            // stay at tPosition.
            if (camp == 0)
            {
                StartCoroutine(Waitfor(NowState.length, LoongFly));
            }
            
        }
        IEnumerator  Waitfor(float time,Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }
        /// <summary>
        /// Each cycle shows the shadow and jumps to starPos. It flies the path in 10 s along a
        /// linear Catmull-Rom route, looking slightly ahead along it. After 10 s it hides the
        /// shadow and, after another 10 s parked at the path's end, starts the next cycle, so one
        /// loop takes 20 s.
        /// </summary>
        public void LoongFly()
        {
            SetShadow(true);
            transform.position = starPos;
            PlayAnim(LoongView.FLYING, WrapMode.Loop, 1, 0);
            transform.DOPath(paths, 10, PathType.CatmullRom, PathMode.Full3D, 10).SetLookAt(0.05f).SetEase(Ease.Linear);
            StartCoroutine(Waitfor(10, () =>
            {
                SetShadow(false);
                StartCoroutine(Waitfor(10, LoongFly));
            }));
        }
    }
}
