// Stand-in for HonorFore's SceneManager (HonorFore.Scene): loads the game's 3D scenes (each a
// placeholder object made from its prefab path, under the manager) and keeps the loaded ones.
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine;

namespace HonorFore.Scene
{
    public partial class SceneManager : MonoBehaviour
    {
        private readonly List<GameScene> _scenes = new List<GameScene>();

        /// <summary>The scene entered last (null when none is loaded).</summary>
        public GameScene LastScene
        {
            get { return _scenes.Count > 0 ? _scenes[_scenes.Count - 1] : null; }
        }

        /// <summary>Loads the scene at the path (its root active or not) and hands it over.</summary>
        public void EnterScene(string path, CallBack<GameScene> callBack, ELoadType loadType = ELoadType.Default, bool active = true)
        {
            GameObject root = ResourceTool.Instantiate(path, transform, null);
            if (root != null)
            {
                root.SetActive(active);
            }
            GameScene scene = new GameScene(path, root);
            _scenes.Add(scene);
            if (callBack != null)
            {
                callBack(scene);
            }
        }

        /// <summary>Unloads the scene (its objects are destroyed).</summary>
        public void RemoveScene(GameScene scene)
        {
            if (scene != null && _scenes.Remove(scene) && scene.sceneRoot != null)
            {
                Destroy(scene.sceneRoot);
            }
        }

        /// <summary>A loaded scene of the path, or null.</summary>
        public GameScene GetLoadedScene(string path)
        {
            return _scenes.Find(s => s.path == path);
        }

        /// <summary>
        /// Makes an instance of the prefab at the path (by the custom maker when given, else from
        /// Resources) under the parent (the manager when null) and hands it over.
        /// </summary>
        public void AddGameObject(Transform parent, string path, CallBack<GameObject> callBack, Action<string, Action<GameObject>, ELoadType> customCreate = null)
        {
            Transform root = parent != null ? parent : transform;
            Action<GameObject> made = go =>
            {
                if (go != null)
                {
                    go.transform.SetParent(root, false);
                }
                if (callBack != null)
                {
                    callBack(go);
                }
            };
            if (customCreate != null)
            {
                customCreate(path, made, ELoadType.Default);
            }
            else
            {
                made(ResourceTool.Instantiate(path, root, null));
            }
        }

        /// <summary>Gives the object the scene's baked light (nothing is drawn here).</summary>
        public void SetSceneObjLightMap(GameObject obj)
        {
        }
    }
}
