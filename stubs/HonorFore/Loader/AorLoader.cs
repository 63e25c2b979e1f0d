// Stand-in for HonorFore's AorLoader (HonorFore.Loader): loads assets for one owner and lets them all
// go at once (Dispose).
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;

namespace HonorFore.Loader
{
    public partial class AorLoader
    {
        private readonly List<string> _loaded = new List<string>();

        public void AorLoadObj(string path, CallBack<Object> callBack, ELoadType loadType = ELoadType.Default)
        {
            _loaded.Add(path);
            ResourceTool.LoadObj(path, callBack, loadType);
        }

        /// <summary>The sprite of that name in the atlas, with the atlas's material (from materialPath when given).</summary>
        public void AorLoadSprite(string atlasPath, string materialPath, string spriteName, CallBack<Sprite, Material> callBack)
        {
            _loaded.Add(atlasPath);
            Sprite sprite = Resources.Load<Sprite>(string.IsNullOrEmpty(spriteName) ? atlasPath : atlasPath + "/" + spriteName);
            Material material = string.IsNullOrEmpty(materialPath) ? null : Resources.Load<Material>(materialPath);
            if (callBack != null)
            {
                callBack(sprite, material);
            }
        }

        /// <summary>Lets every asset it loaded go.</summary>
        public void Dispose()
        {
            foreach (string path in _loaded)
            {
                ResourceTool.ReleaseObj(path);
            }
            _loaded.Clear();
        }
    }
}
