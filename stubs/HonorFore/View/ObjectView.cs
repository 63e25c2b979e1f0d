// Stand-in for HonorFore's ObjectView (HonorFore.View): the view of a game object in a 3D scene
// (animations, effects, showing), driven by its controller.
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;

namespace HonorFore.View
{
    /// <summary>
    /// An effect is played in a root object of its own (under the given parent, or under the
    /// shared effect root at the view's place) that PlayEffect returns at once; the effect's
    /// prefab is made into it by the custom maker when given, else from Resources. The view holds
    /// the controllers added to it; at most one of them is active and is stepped each frame.
    /// </summary>
    public abstract partial class ObjectView : MonoBehaviour
    {
        private static GameObject s_EffectRoot;
        private Transform _cacheTrans;
        private readonly List<IViewController> _controllers = new List<IViewController>();

        /// <summary>Parent of the effects played without a parent.</summary>
        protected static GameObject _effectRoot
        {
            get
            {
                if (s_EffectRoot == null)
                {
                    s_EffectRoot = new GameObject("EffectRoot");
                }
                return s_EffectRoot;
            }
        }

        public Transform cacheTrans
        {
            get
            {
                if (_cacheTrans == null)
                {
                    _cacheTrans = transform;
                }
                return _cacheTrans;
            }
        }

        /// <summary>The controller driving the view (null when none is enabled).</summary>
        public IViewController ActiveController { get; private set; }

        public bool IsVisible { get; private set; } = true;

        /// <summary>The animation playing.</summary>
        public abstract string CurrentAnim { get; }

        /// <summary>The animations the view has.</summary>
        public abstract string[] Anims { get; }

        public abstract void PlayAnim(string aniName, WrapMode wrap, float speed = 1f, float startTime = 0f);

        public abstract void CrossFadeAnim(string aniName, float transitionDuration, WrapMode wrap = WrapMode.Loop, float speed = 1f, float startTime = 0f);

        public abstract void SetAnimSpeed(float speed);

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
            if (ActiveController != null)
            {
                ActiveController.Update();
            }
        }

        protected virtual void OnDestroy()
        {
            SetControllerDisable();
            foreach (IViewController controller in _controllers.ToArray())
            {
                controller.OnDestroy();
            }
            _controllers.Clear();
        }

        /// <summary>Gives the view the controllers (each one once); none of them is enabled yet.</summary>
        public void AddControllers(params IViewController[] controllers)
        {
            foreach (IViewController controller in controllers)
            {
                if (controller != null && !_controllers.Contains(controller))
                {
                    controller.View = this;
                    _controllers.Add(controller);
                }
            }
        }

        /// <summary>The view's first controller of the type, or the default when it has none.</summary>
        public T GetController<T>() where T : IViewController
        {
            foreach (IViewController controller in _controllers)
            {
                if (controller is T)
                {
                    return (T)controller;
                }
            }
            return default(T);
        }

        /// <summary>Makes the view's controller of the type the active one (the one before is disabled).</summary>
        public void SetControllerEnable<T>() where T : IViewController
        {
            T controller = GetController<T>();
            if (controller == null || ReferenceEquals(controller, ActiveController))
            {
                return;
            }
            SetControllerDisable();
            ActiveController = controller;
            controller.OnEnable();
        }

        /// <summary>Disables the active controller; the view then has none.</summary>
        public void SetControllerDisable()
        {
            IViewController active = ActiveController;
            if (active != null)
            {
                ActiveController = null;
                active.OnDisable();
            }
        }

        public virtual void Show()
        {
            IsVisible = true;
        }

        public virtual void Hide()
        {
            IsVisible = false;
        }

        /// <summary>Shows the view's renderers or hides them (the object stays active).</summary>
        public void SetVisible(bool visible)
        {
            IsVisible = visible;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                renderer.enabled = visible;
            }
        }

        /// <summary>Fades the view in or out over the time (not drawn here).</summary>
        public virtual void Fade(bool isFadeIn, float time = 0.5f)
        {
        }

        /// <summary>Lights the model or not (not drawn here).</summary>
        public virtual void SetModelLight(bool isLight)
        {
        }

        /// <summary>
        /// Plays the effect prefab at the path; returns its root object. The callback gets the
        /// effect's object (null when there is none).
        /// </summary>
        public virtual GameObject PlayEffect(string effect, Transform transform = null, CallBack<object> callBack = null, Action<string, Action<GameObject>, ELoadType> create = null)
        {
            GameObject effectRoot = new GameObject(effect);
            if (transform != null)
            {
                effectRoot.transform.SetParent(transform, false);
            }
            else
            {
                effectRoot.transform.SetParent(_effectRoot.transform, false);
                effectRoot.transform.position = cacheTrans.position;
                effectRoot.transform.rotation = cacheTrans.rotation;
            }
            if (create != null)
            {
                create(effect, obj => CreatObjFinish(obj, effectRoot, callBack), ELoadType.Default);
            }
            else
            {
                ResourceTool.CreatObj(effect, obj => CreatObjFinish(obj, effectRoot, callBack));
            }
            return effectRoot;
        }

        /// <summary>Puts the made effect into its root and calls back with it.</summary>
        protected void CreatObjFinish(GameObject obj, GameObject effectRoot, CallBack<object> callBack)
        {
            if (obj != null && effectRoot != null)
            {
                obj.transform.SetParent(effectRoot.transform, false);
            }
            if (callBack != null)
            {
                callBack(obj);
            }
        }

        /// <summary>Ends an effect (its object is destroyed).</summary>
        public static void DisposeEffect(GameObject effect)
        {
            if (effect != null)
            {
                Destroy(effect);
            }
        }
    }
}
