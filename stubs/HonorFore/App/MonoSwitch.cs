// Stand-in for HonorFore's MonoSwitch (HonorFore.App): the base of the client's scripts; it turns
// Unity's Awake/Start/Update calls into the OnAwake/OnStart/OnUpdate overrides.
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
