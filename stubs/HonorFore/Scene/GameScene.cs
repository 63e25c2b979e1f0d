// Stand-in for HonorFore's GameScene (HonorFore.Scene): a loaded 3D scene (its root object, made from
// the scene's prefab path).
using UnityEngine;

namespace HonorFore.Scene
{
    public partial class GameScene
    {
        internal GameScene(string path, GameObject root)
        {
            this.path = path;
            sceneRoot = root;
        }

        /// <summary>The prefab path the scene was loaded from.</summary>
        public string path { get; private set; }

        public GameObject sceneRoot { get; private set; }

        /// <summary>The scene's light and fog settings.</summary>
        public EnvironmentSet environmentSet { get; } = new EnvironmentSet();
    }
}
