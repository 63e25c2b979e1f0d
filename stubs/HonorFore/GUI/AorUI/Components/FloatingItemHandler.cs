// Stand-in for HonorFore's FloatingItemHandler (HonorFore.GUI.AorUI.Components): keeps a UI item over
// a target in the 3D scene: each frame the target's screen point (plus SrceenOffset) becomes the
// item's place on the UI stage; beyond DistanceLimit from the camera the item is moved off screen.
using UnityEngine;

namespace HonorFore.GUI.AorUI.Components
{
    public partial class FloatingItemHandler : MonoBehaviour
    {
        public Transform FloatingTarget;

        /// <summary>Offset on the screen, in UI units.</summary>
        public Vector2 SrceenOffset;

        /// <summary>Farthest distance from the camera at which the item shows (0: no limit).</summary>
        public float DistanceLimit;

        /// <summary>The item's scale at the reference distance.</summary>
        public float ItemScaleDef = 1f;

        public Camera FloatingCamera;

        public ScaleType ScaleType;

        public ScaleModeType ScaleMode;

        /// <summary>The pivot of the item relative to the target's point.</summary>
        public Vector2 PivotOffset;

        private AorUIManager _manager;

        public bool IsInit { get; private set; }

        /// <summary>Puts a handler on the item to keep it over the target as seen by the camera.</summary>
        public static FloatingItemHandler createFloatingItemHandler(AorUIManager manager, Transform target, RectTransform item, Camera camera, ScaleType scaleType = ScaleType.None, float scaleDef = 1f, ScaleModeType scaleMode = ScaleModeType.OnlyScale)
        {
            FloatingItemHandler handler = item.GetComponent<FloatingItemHandler>();
            if (handler == null)
            {
                handler = item.gameObject.AddComponent<FloatingItemHandler>();
            }
            handler._manager = manager;
            handler.FloatingTarget = target;
            handler.FloatingCamera = camera;
            handler.ScaleType = scaleType;
            handler.ItemScaleDef = scaleDef;
            handler.ScaleMode = scaleMode;
            handler.IsInit = true;
            return handler;
        }

        private void LateUpdate()
        {
            if (IsInit)
            {
                setPostionOnScreen();
            }
        }

        /// <summary>Keeps the child at the offset from the target's screen point (seen through the UI camera).</summary>
        public void SetFloatChild(Transform child, Vector3 offset, Camera uiCamera)
        {
            if (child != null)
            {
                child.SetParent(transform, false);
                child.localPosition = offset;
            }
        }

        /// <summary>Moves the item over its target now.</summary>
        public void setPostionOnScreen()
        {
            if (FloatingTarget == null || FloatingCamera == null || _manager == null)
            {
                return;
            }
            Vector3 screen = FloatingCamera.WorldToScreenPoint(FloatingTarget.position);
            bool tooFar = DistanceLimit > 0f && Vector3.Distance(FloatingCamera.transform.position, FloatingTarget.position) > DistanceLimit;
            if (screen.z < 0f || tooFar)
            {
                transform.localPosition = new Vector3(0f, int.MaxValue, 0f);
                return;
            }
            Vector3 position = _manager.ScreenPosToUIAnchoredPos(screen);
            transform.localPosition = new Vector3(position.x + SrceenOffset.x, position.y + SrceenOffset.y, 0f);
        }
    }
}
