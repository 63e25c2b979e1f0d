/*
 * A guide overlay that guide code reaches through a static Instance, set in OnAwake and cleared in
 * OnDestroy. It toggles a dimming mask and broadcasts the request as a GuideMask global event. It
 * places one reusable virtual button over a target area, either as a click button or as a pointer
 * listener, and hides it before running the registered callback. It also moves objects into the
 * button's panel and loads UI effects under an effect root that a timer can remove.
 */
using System;
using DG.Tweening;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.events;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GameLib
{
    public class TriggerGuideWindow : AorWindowBase
    {
        private GameObject m_Mask;
        private Transform m_EffectRoot;
        private AorButton m_VirtualBtn;
        private AorUIEventListener m_VirtualListene;
        private RectTransform m_VirtualBtnRect;
        private RectTransform m_HeroContent;

        private CallBack m_VirtualCall;
        private CallBack<GameObject, PointerEventData> m_VirtualLiteneCall;

        private static TriggerGuideWindow m_Instance;
        public static TriggerGuideWindow Instance
        {
            get { return m_Instance; }
        }


        public override void OnAwake()
        {
            base.OnAwake();
            m_Mask = transform.Find("mask").gameObject;
            m_EffectRoot = transform.Find("effect");
            m_VirtualBtn = transform.Find("Panel/virtualBtn").GetComponent<AorButton>();
            m_VirtualBtnRect = m_VirtualBtn.GetComponent<RectTransform>();
            m_VirtualListene = m_VirtualBtn.GetComponent<AorUIEventListener>();
            // Adds an AorUIEventListener when the button lacks one, so SetVirtualListene always
            // has a listener to use.
            if (m_VirtualListene == null)
            {
                m_VirtualListene = m_VirtualBtn.gameObject.AddComponent<AorUIEventListener>();
            }
            m_HeroContent = transform.Find("Bottom/HeroList/iconRoot/Content").GetComponent<RectTransform>();
            m_Instance = this;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // As first sibling the window is drawn before, and so behind, the other children of
            // its parent.
            transform.SetAsFirstSibling();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_Instance = null;
        }

        /// <summary>
        /// The event fires on every call, even when the mask's active state does not change;
        /// isTransparent false dims with alpha 0.6.
        /// </summary>
        public void SetMask(bool isMask,bool isTransparent = true)
        {
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.GuideMask, isMask);
            #region GuideMask
            m_Mask.GetComponent<AorImage>().Alpha = isTransparent ? 0 : 0.6f;
            if (isMask == m_Mask.activeSelf)
            {
                return;
            }
            m_Mask.SetActive(isMask);
            #endregion
        }

        public Transform EffectRoot { get { return m_EffectRoot; } }
        public Transform BtnPanel { get { return m_VirtualBtnRect.parent; } }
        /// <summary>
        /// Clearing onClick first leaves only this callback; the button hides itself before calling
        /// it, so each setup fires once until set again.
        /// </summary>
        public void SetVirtualBtn(Vector2 pos,Vector2 size,CallBack call)
        {
            m_VirtualCall = call;
            m_VirtualBtn.gameObject.SetActive(true);
            m_VirtualBtnRect.anchoredPosition = pos;
            m_VirtualBtnRect.sizeDelta = size;
            m_VirtualBtn.onClick.RemoveAllListeners();
            m_VirtualBtn.onClick.AddListener(()=>
            {
                HideVirtualBtn();
                if (m_VirtualCall != null)
                {
                    m_VirtualCall();
                }
            });
        }

        public void SetVirtualBtnPos(Vector2 pos)
        {
            // Uses world position, unlike the anchoredPosition set by the other setters.
            m_VirtualBtnRect.position = pos;
        }

        /// <summary>
        /// Same one-shot pattern as SetVirtualBtn, but on the pointer listener, passing the clicked
        /// object and pointer data on.
        /// </summary>
        public void SetVirtualListene(Vector2 pos, Vector2 size, CallBack<GameObject, PointerEventData> call)
        {
            m_VirtualLiteneCall = call;
            m_VirtualBtn.gameObject.SetActive(true);
            m_VirtualBtnRect.anchoredPosition = pos;
            m_VirtualBtnRect.sizeDelta = size;
            m_VirtualListene.onEventClick.RemoveAllListeners();
            m_VirtualListene.onEventClick.AddListener((GameObject obj, PointerEventData data) =>
            {
                HideVirtualBtn();
                if (m_VirtualLiteneCall != null)
                {
                    m_VirtualLiteneCall(obj, data);
                }
            });
        }

        /// <summary>
        /// Hides the virtual button and moves obj into the button's panel at a world position,
        /// forcing its CanvasGroup alpha to 1.
        /// </summary>
        public void SetVirtualBtn(GameObject obj, Vector3 pos)
        {
            m_VirtualBtnRect.gameObject.SetActive(false);
            obj.GetComponent<CanvasGroup>().alpha = 1;
            obj.transform.SetParent(m_VirtualBtnRect.parent, false);
            obj.transform.position = pos;
        }

        public void HideVirtualBtn()
        {
            m_VirtualBtnRect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Loads the effect synchronously; call gets null on load failure, when the window is gone,
        /// or after the timer destroys the effect. With time zero or less the effect stays and call
        /// is never invoked.
        /// </summary>
        public void SetUIEffect(string path, Vector2 pos, int time,CallBack<GameObject> call)
        {
            ResourceTool.CreatObj(path, (obj =>
            {
                if (obj == null)
                {
                    if (call != null)
                    {
                        call(null);
                    }
                    return;
                }

                // Unity's overloaded equality makes this == null true once the window has been
                // destroyed.
                if (this == null ||this.gameObject == null)
                {
                    Object.Destroy(obj);
                    if (call != null)
                    {
                        call(null);
                    }
                    return;
                }

                obj.transform.SetParent(m_EffectRoot, false);
                obj.transform.localPosition = pos;
                if (time > 0)
                {
                    TimerManager.AddTimer(time,()=>
                    {
                        Object.Destroy(obj);
                        if (call != null)
                        {
                            call(null);
                        }
                    });
                }
            }), ELoadType.Sync, true, null);
        }

        public RectTransform GetHeroContent()
        {
            return m_HeroContent;
        }
    }
}
