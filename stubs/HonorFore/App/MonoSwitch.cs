// Stand-in for HonorFore's MonoSwitch (HonorFore.App): the base of the client's scripts; it turns
// Unity's Awake/Start/Update calls into the OnAwake/OnStart/OnUpdate overrides.
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.Loader;
using UnityEngine;

namespace HonorFore.App
{
    public partial class MonoSwitch : MonoBehaviour
    {
        private AorLoader _loader;

        /// <summary>Loads this script's assets.</summary>
        private AorLoader AssetLoader
        {
            get
            {
                if (_loader == null)
                {
                    _loader = new AorLoader();
                }
                return _loader;
            }
        }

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
            AssetLoader.AorLoadObj(path, callBack, loadType);
        }

        /// <summary>The sprite of that name in the atlas, with the material (from materialPath when given), for this script.</summary>
        public void AorLoadSprite(string atlasPath, string materialPath, string spriteName, CallBack<Sprite, Material> callBack)
        {
            AssetLoader.AorLoadSprite(atlasPath, materialPath, spriteName, callBack);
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
