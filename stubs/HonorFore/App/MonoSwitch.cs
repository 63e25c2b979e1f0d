// Stand-in for HonorFore's MonoSwitch (HonorFore.App): the base of the client's scripts; it turns
// Unity's Awake/Start/Update calls into the OnAwake/OnStart/OnUpdate overrides.
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;

namespace HonorFore.App
{
    public partial class MonoSwitch : MonoBehaviour
    {
        /// <summary>OnStart has run.</summary>
        public bool isStarted { get; private set; }

        protected virtual void Awake()
        {
            OnAwake();
        }

        protected virtual void Start()
        {
            isStarted = true;
            OnStart();
        }

        protected virtual void Update()
        {
            OnUpdate();
        }

        /// <summary>Loads the asset at the path for this script and hands it over.</summary>
        public void AorLoadObj(string path, CallBack<Object> callBack, ELoadType loadType = ELoadType.Default)
        {
            ResourceTool.LoadObj(path, callBack, loadType);
        }

        public virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
