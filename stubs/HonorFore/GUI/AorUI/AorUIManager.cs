// Stand-in for HonorFore's AorUIManager (HonorFore.GUI.AorUI): the UI root (camera, canvas, stage
// and layers); it makes windows from their prefab paths and keeps the open ones and the current page.
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Components;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace HonorFore.GUI.AorUI
{
    /// <summary>
    /// Hierarchy: the manager, its "UICamera" and "AorUICanvas#" (a Canvas) holding "Stage" (sized
    /// StageSize, scaled to the screen by ScaleMode), whose children are the layers: UIBackLayer
    /// and UIBackLayerB (floating items) below one layer per EAorLayerType, then "FloatingLayerT"
    /// (floating items above the windows, with its named sub-layers).
    /// </summary>
    public partial class AorUIManager : MonoBehaviour
    {
        /// <summary>Size of the stage the UI was authored for.</summary>
        public Vector2 StageSize = new Vector2(1280f, 720f);

        public ScaleModeType ScaleMode = ScaleModeType.OnlyScale;

        public bool IsNotchScreen;

        /// <summary>Space kept free for a notch (x at each side, y at top and bottom).</summary>
        public Vector2 NotchSize;

        /// <summary>Languages written right to left.</summary>
        public bool isRTL;

        /// <summary>Raised for each floating item added to a back layer.</summary>
        public UnityEvent<FloatingItemHandler> OnFloatUIInit = new UnityEvent<FloatingItemHandler>();

        private readonly Dictionary<string, RectTransform> _subFloatingLayers = new Dictionary<string, RectTransform>();
        private readonly List<AorWindowBase> _windows = new List<AorWindowBase>();
        private readonly Dictionary<int, RectTransform> _layers = new Dictionary<int, RectTransform>();
        private Canvas _canvas;

        public Camera UICamera { get; private set; }

        public RectTransform Stage { get; private set; }

        /// <summary>Scale of the stage to the screen (x and y).</summary>
        public Vector3 StageScale
        {
            get { return Stage.localScale; }
        }

        public RectTransform UIBackLayer { get; private set; }

        public RectTransform UIBackLayerB { get; private set; }

        /// <summary>Floating items shown above the windows.</summary>
        public RectTransform FloatingLayerT { get; private set; }

        /// <summary>The window shown as the page (set when a stage's page has opened).</summary>
        public AorWindowBase CurrentPage { get; private set; }

        private void Awake()
        {
            GameObject cameraObject = new GameObject("UICamera");
            cameraObject.transform.SetParent(transform, false);
            UICamera = cameraObject.AddComponent<Camera>();
            UICamera.orthographic = true;

            GameObject canvasObject = new GameObject("AorUICanvas#");
            canvasObject.transform.SetParent(transform, false);
            canvasObject.AddComponent<RectTransform>();
            _canvas = canvasObject.AddComponent<Canvas>();
            canvasObject.AddComponent<GraphicRaycaster>();

            Stage = CreateLayer("Stage", canvasObject.transform);
            UIBackLayer = CreateLayer("UIBackLayer", Stage);
            UIBackLayer.gameObject.AddComponent<Canvas>();
            UIBackLayerB = CreateLayer("UIBackLayerB", Stage);
            UIBackLayerB.gameObject.AddComponent<Canvas>();
            foreach (EAorLayerType layer in Enum.GetValues(typeof(EAorLayerType)))
            {
                _layers[(int)layer] = CreateLayer(layer.ToString(), Stage);
            }
            FloatingLayerT = CreateLayer("FloatingLayerT", Stage);
            UpdateStageSize();
        }

        private static RectTransform CreateLayer(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return rect;
        }

        /// <summary>
        /// Sizes the stage to the screen: HeightMatch keeps the authored height and widens the stage
        /// to the screen's aspect (less the notch at both sides); otherwise the stage keeps its size
        /// and is scaled to fit the screen.
        /// </summary>
        public void UpdateStageSize()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            Vector2 size = StageSize;
            if (ScaleMode == ScaleModeType.HeightMatch)
            {
                size.x = StageSize.y * screenWidth / screenHeight;
                if (IsNotchScreen)
                {
                    size.x -= NotchSize.x * 2f;
                }
            }
            float scale = Mathf.Min(screenWidth / size.x, screenHeight / size.y);
            Stage.anchorMin = Stage.anchorMax = new Vector2(0.5f, 0.5f);
            Stage.sizeDelta = size;
            Stage.localScale = new Vector3(scale, scale, 1f);
        }

        /// <summary>The stage's scale as a vector (x and y equal: the stage is scaled by height).</summary>
        public Vector3 GetHeightBaseMode()
        {
            float scale = Screen.height / StageSize.y;
            return new Vector3(scale, scale, 1f);
        }

        /// <summary>A screen position in stage units, from the stage's centre.</summary>
        public Vector3 ScreenPosToUIAnchoredPos(Vector2 screenPos)
        {
            Vector3 scale = StageScale;
            return new Vector3((screenPos.x - Screen.width * 0.5f) / scale.x, (screenPos.y - Screen.height * 0.5f) / scale.y, 0f);
        }

        public RectTransform GetLayerById(int id)
        {
            RectTransform layer;
            return _layers.TryGetValue(id, out layer) ? layer : null;
        }

        /// <summary>
        /// Makes the window of the prefab path (on the top layer until its caller places it) and
        /// hands it over; the window's object is named after the prefab.
        /// </summary>
        public void GetUI(string path, CallBack<AorWindowBase> callBack, ELoadType loadType = ELoadType.Default)
        {
            GameObject go = ResourceTool.Instantiate(path, GetLayerById((int)EAorLayerType.WindowTop), typeof(AorWindowBase));
            if (go == null)
            {
                HonorCore.Log.Error("AorUIManager", "GetUI", "no prefab at " + path);
                return;
            }
            AorWindowBase window = go.GetComponent<AorWindowBase>();
            window.Path = path;
            _windows.RemoveAll(w => w == null);
            _windows.Add(window);
            if (callBack != null)
            {
                callBack(window);
            }
        }

        /// <summary>An open window made from the path, or null.</summary>
        public AorWindowBase IsUiExist(string path)
        {
            _windows.RemoveAll(w => w == null);
            return _windows.Find(w => w.Path == path && w.IsOpen);
        }

        /// <summary>The open window made from the path becomes the current page.</summary>
        public void SetCurrentPage(string path)
        {
            AorWindowBase page = IsUiExist(path);
            if (page != null)
            {
                CurrentPage = page;
            }
        }
    
        public FloatingItemHandler AddFloatingUiItemToUIBackLayer(Transform target, RectTransform item, Camera camera, Vector2 pivotOffset = default(Vector2), Vector2 screenOffset = default(Vector2), ScaleType scaleType = ScaleType.None, float scaleDef = 1f, ScaleModeType scaleMode = ScaleModeType.OnlyScale)
        {
            return AddFloatingItem(UIBackLayer, target, item, camera, pivotOffset, screenOffset, scaleType, scaleDef, scaleMode);
        }

        public FloatingItemHandler AddFloatingUiItemToUIBackLayerB(Transform target, RectTransform item, Camera camera, Vector2 pivotOffset = default(Vector2), Vector2 screenOffset = default(Vector2), ScaleType scaleType = ScaleType.None, float scaleDef = 1f, ScaleModeType scaleMode = ScaleModeType.OnlyScale)
        {
            return AddFloatingItem(UIBackLayerB, target, item, camera, pivotOffset, screenOffset, scaleType, scaleDef, scaleMode);
        }

        public FloatingItemHandler AddFloatingUiItemToFloatingLayerT(Transform target, RectTransform item, Camera camera, Vector2 pivotOffset = default(Vector2), Vector2 screenOffset = default(Vector2), ScaleType scaleType = ScaleType.None, float scaleDef = 1f, ScaleModeType scaleMode = ScaleModeType.OnlyScale)
        {
            return AddFloatingItem(FloatingLayerT, target, item, camera, pivotOffset, screenOffset, scaleType, scaleDef, scaleMode);
        }

        /// <summary>Puts the item on the layer, over the target as the camera sees it.</summary>
        private FloatingItemHandler AddFloatingItem(RectTransform layer, Transform target, RectTransform item, Camera camera, Vector2 pivotOffset, Vector2 screenOffset, ScaleType scaleType, float scaleDef, ScaleModeType scaleMode)
        {
            item.SetParent(layer, false);
            FloatingItemHandler handler = FloatingItemHandler.createFloatingItemHandler(this, target, item, camera, scaleType, scaleDef, scaleMode);
            handler.PivotOffset = pivotOffset;
            handler.SrceenOffset = screenOffset;
            handler.setPostionOnScreen();
            OnFloatUIInit.Invoke(handler);
            return handler;
        }

        /// <summary>The named layer inside FloatingLayerT (made the first time).</summary>
        public RectTransform AddSubFloatingTLayerByName(string name)
        {
            RectTransform layer;
            if (!_subFloatingLayers.TryGetValue(name, out layer) || layer == null)
            {
                layer = CreateLayer(name, FloatingLayerT);
                _subFloatingLayers[name] = layer;
            }
            return layer;
        }

        /// <summary>The UI takes pointer input (false: clicks pass to nothing).</summary>
        public bool CanRaycast
        {
            get
            {
                GraphicRaycaster raycaster = _canvas.GetComponent<GraphicRaycaster>();
                return raycaster == null || raycaster.enabled;
            }
            set
            {
                GraphicRaycaster raycaster = _canvas.GetComponent<GraphicRaycaster>();
                if (raycaster != null)
                {
                    raycaster.enabled = value;
                }
            }
        }

        /// <summary>Distance of the canvas plane from the UI camera.</summary>
        public float CanvasPlaneDistance = 100f;

        /// <summary>Shows or hides the floating items of the back layers.</summary>
        public void ShowUIBackLayer(bool show)
        {
            UIBackLayer.gameObject.SetActive(show);
            UIBackLayerB.gameObject.SetActive(show);
        }

        /// <summary>The named layer inside UIBackLayer (made the first time).</summary>
        public RectTransform AddSubFloatingLayerToUIBackLayer(string name)
        {
            RectTransform layer = GetSubFloatingLayerFromUIBackLayer(name);
            return layer != null ? layer : CreateLayer(name, UIBackLayer);
        }

        /// <summary>The named layer inside UIBackLayer, or null.</summary>
        public RectTransform GetSubFloatingLayerFromUIBackLayer(string name)
        {
            return UIBackLayer.Find(name) as RectTransform;
        }

        /// <summary>Puts the item on the floating layer (the back layer when none is given).</summary>
        public void AddToFloatingLayer(RectTransform item, RectTransform layer)
        {
            item.SetParent(layer != null ? layer : UIBackLayer, false);
        }

        /// <summary>Listens again for the switch of the UI camera's HDR (after the app's events were cleared); HDR is not drawn here.</summary>
        public void AddEnableHDRChangeEvent()
        {
        }

        /// <summary>Fades the screen to cover over the time, then calls back (the fade is not drawn).</summary>
        public void RTFadeIn(float time, CallBack callBack)
        {
            if (callBack != null)
            {
                callBack();
            }
        }

        /// <summary>Fades the cover away over the time, then calls back (the fade is not drawn).</summary>
        public void RTFadeOut(float time, CallBack callBack)
        {
            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
