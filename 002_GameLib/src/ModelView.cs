/*
 * Wraps a loaded character model and plays its animations through either a Mecanim Animator or a
 * legacy Animation component. The static Create methods return a ModelView at once and attach the
 * model asynchronously. When it loads, they parent it, look up the animation components, add a
 * shadow and run the optional finish callback. Play and cross-fade calls record what is playing in
 * nowState. OnPause copies nowState into lastState, and OnPlay replays it, except during the DEAD
 * or ESCAPE animations.
 */
using UnityEngine;
using HonorCore.Misc;
using System;
 
 
using HonorCore;
using HonorFore.App;
using HonorFore.Scene;
using HonorFore.GUI;
using DG.Tweening;
 
 
using HonorFore.Graphics;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Graphics.PlaneShadowProjector;
using HonorFore.Asset;
namespace GameLib
{
	public class ModelView : RoleView
	{
		/// <summary>
		/// Null until the model finishes loading. When present, it takes priority over
		/// modelAnimation in every play, check and speed call.
		/// </summary>
		protected Animator modelAnimator;

        public Animator ModelAnimator
		{
			get { return modelAnimator; }
			set { modelAnimator = value; }
		}

		/// <summary>
		/// Last animation request that succeeded: its name, wrap, speed, start time and clip
		/// length.
		/// </summary>
		protected AniPlayInfo nowState;

        public AniPlayInfo NowState
		{
			get { return nowState; }
		}

        /// <summary>
        /// Snapshot taken by OnPause and replayed by OnPlay. Its aniName is cleared once it has
        /// been replayed.
        /// </summary>
        protected AniPlayInfo lastState;

        /// <summary>
        /// 模型动画组件
        /// </summary>
		protected Animation modelAnimation;

        public Animation ModelAnimation
        {
            get { return modelAnimation; }
            set { modelAnimation = value; }
        }

        /// <summary>
        /// 创建精灵模型
        /// </summary>
        /// <param name="camp">阵营 1-5</param>
        /// <param name="name">物体名</param>
        /// <param name="roleCfg">配置信息</param>
        /// <returns>模型ModelView</returns>
        public static ModelView Create(int camp, string name, RoleViewConfig roleCfg, int level, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            GameObject root = new GameObject(name);
            // The root starts at y = -99999 rather than at the origin, so it stays far away until
            // a caller moves it.
            root.transform.position = new Vector3(0f, -99999f, 0f);
            ModelView roleView = root.AddComponent<ModelView>();
            roleView.config = roleCfg;
            roleView.camp = camp;

            // The model loads asynchronously. Until the callback runs, modelAnimator,
            // modelAnimation and the attach points are null.
            AppMain.Instance.GetManager<SceneManager>().AddGameObject(null, roleCfg.GetModelPath(camp, level),
                (model) =>
                {
                    model.transform.localScale = new Vector3(roleCfg.scale, roleCfg.scale, roleCfg.scale);
                    model.transform.localRotation = Quaternion.identity;
                    model.transform.localPosition = Vector3.zero;
                    model.name = "root";
                    model.transform.SetParent(roleView.transform, false);

                    // Searching for the components must come after SetParent; otherwise the new
                    // model's components are not below roleView yet.
                    roleView.modelAnimator = roleView.gameObject.GetComponentInChildren<Animator>();
                    roleView.modelAnimation = roleView.gameObject.GetComponentInChildren<Animation>();
                    CreateShadowPlane(model, roleCfg.shadowscale);

                    CreateModelPoint(roleView, model);

                    if (finishCallBack != null)
                        finishCallBack();
                },
                customCreate);
            // Returned before the model is attached, so callers should wait for finishCallBack
            // before playing animations.
            return roleView;
        }

        public static void CreateModelPoint(ModelView modelView, GameObject root)
        {
            // Transform.Find looks only among direct children of the loaded model, by name. Any
            // point that is missing stays null.
            modelView.castLPoint = root.transform.Find("CastLPoint");
            modelView.castRPoint = root.transform.Find("CastRPoint");
            modelView.headPoint = root.transform.Find("HeadPoint");
            modelView.bodyPoint = root.transform.Find("BodyPoint");
        }

		/// <summary>
		/// 创建精灵模型
		/// </summary>
		/// <param name="Path">模型路径</param>
		/// <returns>模型ModelView</returns>
		public static ModelView Create(string Path, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
		{
            // This overload sets no config or camp, uses unit scale, and adds the shadow through
            // GraphicsManager instead of a ShadowPlane.
            GameObject root = new GameObject(Path);
            root.transform.localPosition = Vector3.zero; ;
            ModelView roleView = root.AddComponent<ModelView>();

			AppMain.Instance.GetManager<SceneManager>().AddGameObject(null,Path,
                (model) =>
                {
                    model.transform.localScale = Vector3.one;
                    model.transform.localRotation = Quaternion.identity;
                    model.transform.localPosition = Vector3.zero;
                    model.name = "root";
                    model.transform.SetParent(roleView.transform, false);

                    roleView.modelAnimator = roleView.gameObject.GetComponentInChildren<Animator>();
                    roleView.modelAnimation = roleView.gameObject.GetComponentInChildren<Animation>();

                    AppMain.Instance.GetManager<GraphicsManager>().AddShadow(model);

                    if (finishCallBack!=null)
                        finishCallBack();
                },
                customCreate);
            return roleView;
		}
		
        public static void CreateShadowPlane(GameObject model,float scale)
        {
			ShadowPlane plane = model.GetComponent<ShadowPlane>();
			// An existing ShadowPlane is reused, so calling this again only updates the scale and
			// adds no second component.
			if (plane == null)
            {
				plane=model.AddComponent<ShadowPlane>();
			}
			plane.SetScale(scale);
		}
		

        public static void HideShadow(GameObject model)
        {
            // Only the first ShadowPlane found in the hierarchy is disabled.
            ShadowPlane plane = model.GetComponentInChildren<ShadowPlane>();
            if (plane != null)
            {
                plane.enabled = false;
            }            
        }

        /// <summary>
        /// Returns the length in seconds of the first controller clip named clipName. It returns 0
        /// for a null animator, an empty name, no controller, no clips or no match. For example,
        /// with clips idle (1.5 s) and run (0.8 s), "run" gives 0.8 and "jump" gives 0.
        /// </summary>
        public static float GetClipLength(Animator animator, string clipName)
        {
            if (animator == null || string.IsNullOrEmpty(clipName) || animator.runtimeAnimatorController == null)
                return 0f;

            RuntimeAnimatorController controller = animator.runtimeAnimatorController;
            AnimationClip[] clips = controller.animationClips;
            if (clips == null || clips.Length == 0)
                return 0f;

            for (int i = 0; i < clips.Length; i++)
            {
                AnimationClip clip = clips[i];
                if (clip != null && clip.name == clipName)
                    return clip.length;
            }
            return 0f;
        }


		public virtual void SetModelLight(bool isLight)
		{
		}

        #region [通用动作处理 Action] 
         
        public override void PlayAnim(string aniName, WrapMode wrap, float speed = 1f, float startTime = 0f)
        {
            PlayAnimAction(aniName,wrap,speed, startTime);
        }

        public bool IsHasAnimation(string aniName)
        {
            // Only layer 0 of the Animator is checked. If an Animator exists, the legacy Animation
            // component is not consulted.
            if (modelAnimator != null)
                return modelAnimator.HasState(0, Animator.StringToHash(aniName));
            else if(modelAnimation != null && modelAnimation[aniName] != null)
                return true;
            else
                return false;
        }

        private void PlayAnimAction(string aniName, WrapMode wrap, float speed, float startTime)
        {
            if (modelAnimator != null)
            {
                // Speed is applied even when the state is then rejected.
                modelAnimator.speed = speed;
                // Animator.Play takes startTime as normalized time (0 to 1 of the clip). On a
                // missing state or an inactive object it logs a warning and leaves nowState
                // unchanged.
                if (modelAnimator.gameObject.activeInHierarchy && modelAnimator.HasState(0, Animator.StringToHash(aniName)))
                    modelAnimator.Play(aniName, 0, startTime);
                else
                {
                    Log.Warning(new string[]{ gameObject.name, "默认层不存在此动画或模型未激活",aniName,modelAnimator.gameObject.activeInHierarchy+"" });
                    return;
                }

                // The wrap mode is written to the first clip that layer 0 reports.
                AnimatorClipInfo[] acinfo = modelAnimator.GetCurrentAnimatorClipInfo(0);
                if (acinfo != null && acinfo.Length > 0)
                    acinfo[0].clip.wrapMode = wrap;
                nowState.aniName = aniName;
                nowState.wrap = wrap;
                nowState.speed = speed;
                nowState.startTime = startTime;
                nowState.length=GetClipLength(modelAnimator, aniName);
            }
            else if(modelAnimation != null && modelAnimation[aniName] != null)
            {
                // In the legacy branch, AnimationState.time is in seconds, and nowState is copied
                // back from the state after Play.
                AnimationState state = modelAnimation[aniName];
                state.speed = (float)speed;
                state.wrapMode = wrap;
                state.time = (float)startTime;
                modelAnimation.Play(aniName);
                nowState.aniName = state.name;
                nowState.wrap = state.wrapMode;
                nowState.speed = state.speed;
                nowState.startTime = state.time;
                nowState.length = modelAnimation[aniName].clip.length;
            }
        }

        /// <summary>
        /// transitionDuration is used only by the Animator branch. The legacy branch calls Play,
        /// and startTime is recorded in nowState but is not passed to CrossFade.
        /// </summary>
        public override void CrossFadeAnim(string aniName, float transitionDuration, WrapMode wrap, float speed = 1, float startTime = 0)
        {
            CrossFadeAnimActionAction(aniName, transitionDuration,wrap,speed, startTime);
        }

        private void CrossFadeAnimActionAction(string aniName, float transitionDuration, WrapMode wrap, float speed,  float startTime)
        {
            if (modelAnimator != null)
            {
                modelAnimator.speed = speed;
                if (modelAnimator.gameObject.activeInHierarchy && modelAnimator.HasState(0, Animator.StringToHash(aniName)))
                    modelAnimator.CrossFade(aniName, transitionDuration);
                else
                {
                    Log.Warning(new string[] { modelAnimator.name, "默认层不存在此动画或模型未激活", aniName, modelAnimator.gameObject.activeInHierarchy + "" });
                    return;
                }

                AnimatorClipInfo[] acinfo = modelAnimator.GetCurrentAnimatorClipInfo(0);
                if (acinfo != null && acinfo.Length > 0)
                    acinfo[0].clip.wrapMode = wrap;
                nowState.aniName = aniName;
                nowState.wrap = wrap;
                nowState.speed = speed;
                nowState.startTime = startTime;
                nowState.length = GetClipLength(modelAnimator, aniName);
            }
            else if(modelAnimation != null && modelAnimation[aniName] != null)
            {
                AnimationState state = modelAnimation[aniName];
                state.speed = (float)speed;
                state.wrapMode = wrap;
                state.time = (float)startTime;
                modelAnimation.Play(aniName);
                nowState.aniName = state.name;
                nowState.wrap = state.wrapMode;
                nowState.speed = state.speed;
                nowState.startTime = state.time;
                nowState.length = modelAnimation[aniName].clip.length;
            }
        }

        /// <summary>
        /// Only the Animator's speed changes; a legacy Animation keeps its per-state speeds.
        /// </summary>
        public override void SetAnimSpeed(float speed)
        {
            if (modelAnimator != null)
            {
                modelAnimator.speed = speed;
            }
        }

        /// <summary>
        /// 正在播放的动作
        /// </summary>
        public override string CurrentAnim
        {
            get
            {
                // Returns an empty string instead of null when nothing has been played, so
                // comparisons with AnimName values stay simple.
                return nowState.aniName != null ? nowState.aniName : "";
            }
        }
        /// <summary>
        /// 动作列表
        /// </summary> 
        public override string[] Anims
        {
            // Always throws, so callers cannot list the animations of this view.
            get { throw new NotSupportedException(); }
        }

        public override void OnPause()
        {
            OnPauseAction();
        }

        private void OnPauseAction()
        {
            // The DEAD and ESCAPE animations are never paused or resumed, so they keep playing.
            if (CurrentAnim == AnimName.DEAD || CurrentAnim == AnimName.ESCAPE)
                return;
            // Saves the current request before OnParade replaces it, so OnPlay can restore it.
            lastState = nowState;
            OnParade();
        }
        public override void OnPlay()
        {
            OnPlayAction();
        }

        private void OnPlayAction()
        {
            if (CurrentAnim == AnimName.DEAD || CurrentAnim == AnimName.ESCAPE)
                return;
            if (lastState.aniName != null)
            {
                // Replays from the recorded startTime, not from where the animation was paused.
                // Clearing aniName keeps a second OnPlay from replaying it.
                PlayAnim(lastState.aniName, lastState.wrap, lastState.speed, lastState.startTime);
                lastState.aniName = null;
            }
        }        
        #endregion
	}
}
