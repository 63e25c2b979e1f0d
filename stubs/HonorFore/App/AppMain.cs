// Stand-in for HonorFore's AppMain (HonorFore.App): the MonoBehaviour that runs the client: it makes
// the framework's managers, keeps the app-wide events, and drives the net layer and timers each frame.
using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.Audio;
using HonorFore.Graphics;
using HonorFore.GUI.AorUI;
using HonorFore.Scene;
using UnityEngine;

namespace HonorFore.App
{
    /// <summary>
    /// Awake sets Instance and calls InitResRoot; Start calls Init (so settings given between the
    /// two, such as the SDK flags, are in place) and then marks the app inited. The framework's
    /// managers (UI, graphics, audio, scene) are made by Init, each once, as a component on a child
    /// object; the game adds its own through AddManager. GetManager gives null for a type that was
    /// never added.
    /// </summary>
    public partial class AppMain : MonoBehaviour
    {
        public static AppMain Instance { get; private set; }

        public static bool IsInited { get; private set; }

        private readonly List<object> _managers = new List<object>();

        /// <summary>App-wide events (login, logout, UI and game notices).</summary>
        public EventListeners GlobalEvent { get; private set; }

        /// <summary>Assets come from Resources here, never from asset bundles.</summary>
        public bool UsedAssetBundle
        {
            get { return false; }
        }

        protected virtual void Awake()
        {
            Instance = this;
            IsInited = false;
            GlobalEvent = new EventListeners();
            InitResRoot();
        }

        protected virtual void Start()
        {
            Init();
            IsInited = true;
        }

        protected virtual void InitResRoot()
        {
        }

        /// <summary>Makes the framework's managers, then lets the game pick its draw card.</summary>
        public virtual void Init()
        {
            CreateManager<AorUIManager>();
            CreateManager<GraphicsManager>();
            CreateManager<AudioManager>();
            CreateManager<SceneManager>();
            SetupDrawCard();
        }

        protected virtual void SetupDrawCard()
        {
        }

        private T CreateManager<T>() where T : Component
        {
            T manager = GetManager<T>();
            if (manager == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                go.transform.SetParent(transform, false);
                manager = go.AddComponent<T>();
                AddManager(manager);
            }
            return manager;
        }

        /// <summary>The manager of that type (or derived from it); null when none was added (or it was destroyed).</summary>
        public T GetManager<T>() where T : class
        {
            foreach (object manager in _managers)
            {
                T found = manager as T;
                if (found != null && !IsDestroyed(manager))
                {
                    return found;
                }
            }
            return null;
        }

        private static bool IsDestroyed(object manager)
        {
            UnityEngine.Object unityObject = manager as UnityEngine.Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }

        /// <summary>Adds a manager once; a component of another object is moved under the app.</summary>
        public void AddManager(object manager)
        {
            if (manager == null || _managers.Contains(manager))
            {
                return;
            }
            _managers.Add(manager);
            Component component = manager as Component;
            if (component != null && component.transform.parent == null && component.gameObject != gameObject)
            {
                component.transform.SetParent(transform, false);
            }
        }

        /// <summary>The shader of that name (the app keeps its shaders loaded; here from Resources).</summary>
        public Shader GetConstShader(string name)
        {
            return Resources.Load<Shader>(name);
        }

        /// <summary>Path of a config table under Resources.</summary>
        public string GetConfigPath(string path)
        {
            return "Config/" + path;
        }

        protected virtual void FixedUpdate()
        {
        }

        /// <summary>Runs the net layer's received work (replies, pushes, connect calls) and the timers.</summary>
        protected virtual void Update()
        {
            ConnectManager.Instance().Update();
            TimerManager.Update();
        }

        /// <summary>Logs out: the game's subclass clears its data after this.</summary>
        public virtual void ReleaseGame()
        {
        }
    }
}
