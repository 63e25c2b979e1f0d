/*
 * Tilts a UI panel toward the pointer while the pointer is over it and eases it back to its start
 * rotation after the pointer leaves. Pointer enter and exit only set m_IsEnter; each update either
 * samples the mouse position into m_pos or, once outside, sets m_pos to the panel's own screen
 * centre so the target tilt becomes zero. Swing turns the offset from the centre into a clamped
 * ratio from -1 to 1, smooths it into m_Rot and applies it as Euler angles scaled by range on top
 * of the start rotation.
 */
using HonorFore;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLib
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(AorImage))]
    public class SwingPanel : HonorFore.App.MonoSwitch, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {

        /// <summary>
        /// Maximum tilt in degrees: x turns about the Y axis from horizontal offset, y turns about
        /// the X axis from vertical offset.
        /// </summary>
        [SerializeField] private Vector2 range = new Vector2(7f, 5f);

        private Transform m_Transfrom;
        private Vector2 m_Rot = Vector2.zero;
        private Vector3 m_pos = Vector3.zero;
        private Vector3 m_CenterPos = Vector3.zero;
        private RectTransform m_RectTran;
        private Quaternion m_Start;
        private Transform m_Canvas;
        private bool m_IsDown;
        public bool m_IsEnter = false;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transfrom = transform;
            m_RectTran = m_Transfrom as RectTransform;
            m_Start = m_Transfrom.localRotation;
            // The canvas is found by name once, so it must exist when the panel wakes.
            m_Canvas = GameObject.Find("AorUICanvas#").transform;
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            OnUpdateShow();
        }

        private void OnUpdateShow()
        {
            if (m_IsEnter == true)
            {
                GetTouchCount();
                Swing();
            }
            else
            {
                if (m_Transfrom.localRotation != m_Start)
                {
                    SetPos(ref m_pos.x, ref m_pos.y);
                    Swing();
                }
            }
        }

        private void GetTouchCount()
        {
            m_pos = Input.mousePosition;
        }

        /// <summary>
        /// Finds the panel's geometric centre in screen pixels: the pivot correction moves
        /// localPosition to the rect's middle, for example +100 on x for width 200 and pivot x 0,
        /// then canvas and UI camera transforms convert it.
        /// </summary>
        private void SetPos(ref float x, ref float y)
        {
            m_CenterPos.x = this.transform.localPosition.x;
            m_CenterPos.y = this.transform.localPosition.y;
            m_CenterPos.z = this.transform.localPosition.z;
            RectTransform rect = this.transform as RectTransform;
            m_CenterPos.x += rect.rect.width * (0.5f - rect.pivot.x);
            m_CenterPos.y += rect.rect.height * (0.5f - rect.pivot.y);
            m_CenterPos = m_Canvas.TransformPoint(m_CenterPos);
            AorUIManager _uiManager = AppMain.Instance.GetManager<AorUIManager>();
            m_CenterPos = _uiManager.UICamera.WorldToScreenPoint(m_CenterPos);
            x = m_CenterPos.x;
            y = m_CenterPos.y;
        }

        private void Swing()
        {
            // Using 0.48 of the size gives full tilt slightly before the edge: for width 200 the
            // half is 96, so a pointer 48 pixels right of centre gives ratio 0.5 and a target of
            // 3.5 degrees.
            float _halfWidth = m_RectTran.rect.width * 0.48f;
            float _halfHeight = m_RectTran.rect.height * 0.48f;
            float _posZeroX = 0;
            float _posZeroY = 0;
            SetPos(ref _posZeroX, ref _posZeroY);
            float _xReL = Mathf.Clamp((m_pos.x - _posZeroX) / _halfWidth, -1f, 1f);
            float _yReL = Mathf.Clamp((m_pos.y - _posZeroY) / _halfHeight, -1f, 1f);

            // Moving deltaTime*5 of the gap each frame is about 8% at 60 fps, so the tilt eases in
            // rather than snapping.
            m_Rot = Vector2.Lerp(m_Rot, new Vector2(_xReL, _yReL), Time.deltaTime * 5);
            m_Transfrom.localRotation = m_Start * Quaternion.Euler(-m_Rot.y * range.y, m_Rot.x * range.x, 0);
        }

        public void OnMove(AxisEventData eventData)
        {

        }

        public void OnPointerDown(PointerEventData eventData)
        {
            m_IsDown = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            m_IsDown = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            m_IsEnter = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            m_IsEnter = false;
        }
    }
}
