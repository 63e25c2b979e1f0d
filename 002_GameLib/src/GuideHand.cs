/*
 * Places a pointing-hand effect over the target of a click guide action. Creat makes an inactive
 * GameObject under the given parent, and Init picks a layout from the action's GuideType. Building
 * and map targets get a canvas-sized rect whose effect a FloatingItemHandler keeps over a world
 * object seen through a camera; UI button targets copy the button's RectTransform. The effect
 * loads asynchronously, and the load callback parents it and only then activates the hand, so
 * OnUpdate stays idle until an effect exists. Hide and Show toggle the loaded effect, not the hand
 * object.
 */
using System;
using HonorFore.App;
using UnityEngine;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;

namespace GameLib
{
    public class GuideHand : MonoSwitch
    {
        public const string CONST_HAND_PATH = "Effect/uiEffect/UI_shouzhi_effect/ui_zhishi_effect";

        GuideClickAction m_Action;

        GameObject m_HandEffect;
        FloatingItemHandler m_FloatHandler;
        RectTransform m_RectTrans;

        /// <summary>
        /// The object is named after the action's index and created inactive; only the effect's
        /// load callback activates it.
        /// </summary>
        public static GuideHand Creat(GuideAction action, Transform parent)
        {
            var obj = new GameObject();
            obj.name = "GuideHand" + action.Index;
            obj.transform.SetParent(parent, false);
            obj.SetActive(false);
            var hand = obj.AddComponent<GuideHand>();
            hand.Init(action);
            return hand;
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        private void Init(GuideAction action)
        {
            // The cast throws InvalidCastException if the action is not a GuideClickAction.
            m_Action = (GuideClickAction)action;
            m_RectTrans = GetComponent<RectTransform>();
            // A plain new GameObject has only a Transform, so a RectTransform is added for the
            // layout code below.
            if (m_RectTrans == null)
            {
                m_RectTrans = gameObject.AddComponent<RectTransform>();
            }
            RefreshData();
        }

        void RefreshData()
        {
            // Any other guide type loads no effect, so the hand stays inactive and OnUpdate
            // returns early.
            if (m_Action.GuideType == GudieTypeEnum.clickBuilding)
            {
                InitBuildingClick();
            }
            else if (m_Action.GuideType == GudieTypeEnum.clickUIButton)
            {
                InitUIBtnClick();
            }
            else if (m_Action.GuideType == GudieTypeEnum.clickMapPoint)
            {
                InitMapClick();
            }
        }

        /// <summary>
        /// Once the effect exists, each update lets the action check its own state.
        /// </summary>
        protected override void OnUpdate()
        {
            if (m_HandEffect == null || m_Action == null) return;

            m_Action.CheckState();
        }

        #region Init

        void InitBuildingClick()
        {
            // Centred anchors and a size equal to the UI canvas make the hand cover the whole
            // stage.
            m_RectTrans.anchorMin = Vector2.one * 0.5f;
            m_RectTrans.anchorMax = Vector2.one * 0.5f;
            m_RectTrans.sizeDelta = Main.Inst.GetManager<AorUIManager>().transform.FindChild("AorUICanvas#").GetComponent<RectTransform>().sizeDelta;
            // Dividing by StageScale.x cancels the stage scaling; a stage scale of 2 halves the
            // local scale.
            m_RectTrans.localScale = m_RectTrans.localScale / Main.Inst.GetManager<AorUIManager>().StageScale.x;

            ResourceTool.CreatObj(CONST_HAND_PATH, obj =>
            {
                // A failed load leaves the hand inactive without an effect.
                if (obj == null) return;
                // Unity's overloaded == makes this test true once the hand has been destroyed
                // during the load, and the loaded object is then destroyed instead of attached.
                if (this == null || gameObject == null)
                {
                    GameObject.Destroy(obj);
                    return;
                }
                m_HandEffect = obj;
                m_HandEffect.transform.SetParent(transform, false);

                // The handler keeps the effect's rect over the building's collider as seen by the
                // action's scene camera.
                m_FloatHandler = FloatingItemHandler.createFloatingItemHandler(Main.Inst.GetManager<AorUIManager>(), m_Action.BuildingInfo.BuildingPosReferCollider, m_HandEffect.GetComponent<RectTransform>(), m_Action.SceneCamera,
                    ScaleType.UniformScale, 288, ScaleModeType.HeightMatch);
                m_FloatHandler.DistanceLimit = 600;
                // HandOffset is applied as a screen-space offset from the tracked point.
                m_FloatHandler.SrceenOffset = m_Action.HandOffset;

                m_HandEffect.transform.localRotation = Quaternion.Euler(0, 0, m_Action.HandRotationZ);

                gameObject.SetActive(true);
            });


        }

        void InitUIBtnClick()
        {
            // Copying anchors, size and world position makes the hand rect sit exactly on the
            // target button.
            m_RectTrans.anchorMin = m_Action.TargetBtnTran.anchorMin;
            m_RectTrans.anchorMax = m_Action.TargetBtnTran.anchorMax;
            m_RectTrans.sizeDelta = m_Action.TargetBtnTran.sizeDelta;
            m_RectTrans.position = m_Action.TargetBtnTran.position;
            ResourceTool.CreatObj(CONST_HAND_PATH, obj =>
            {
                if (obj == null) return;
                if (this == null || gameObject == null)
                {
                    GameObject.Destroy(obj);
                    return;
                }
                m_HandEffect = obj;
                m_HandEffect.transform.SetParent(transform, false);

                var rect = m_HandEffect.GetComponent<RectTransform>();
                // The effect is anchored to the hand rect's bottom-left corner, takes the button's
                // size and is shifted by HandOffset.
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.zero;
                rect.sizeDelta = m_RectTrans.sizeDelta;
                rect.anchoredPosition = m_Action.HandOffset;

                m_HandEffect.transform.localRotation = Quaternion.Euler(0, 0, m_Action.HandRotationZ);

                gameObject.SetActive(true);
            });

        }

        void InitMapClick()
        {
            m_RectTrans.anchorMin = Vector2.one * 0.5f;
            m_RectTrans.anchorMax = Vector2.one * 0.5f;
            m_RectTrans.sizeDelta = Main.Inst.GetManager<AorUIManager>().transform.FindChild("AorUICanvas#").GetComponent<RectTransform>().sizeDelta;
            m_RectTrans.localScale = m_RectTrans.localScale / Main.Inst.GetManager<AorUIManager>().StageScale.x;

            ResourceTool.CreatObj(CONST_HAND_PATH, obj =>
            {
                if (obj == null) return;
                if (this == null || gameObject == null)
                {
                    GameObject.Destroy(obj);
                    return;
                }
                m_HandEffect = obj;
                m_HandEffect.transform.SetParent(transform, false);

                // Map targets track the tile's transform through the map view camera, with their
                // own scale and distance values.
                m_FloatHandler = FloatingItemHandler.createFloatingItemHandler(Main.Inst.GetManager<AorUIManager>(), m_Action.TileDataInfo.transform, m_HandEffect.GetComponent<RectTransform>(), MapViewController.Instance.mapView.viewCamera,
                    ScaleType.UniformScale, 15f, ScaleModeType.HeightMatch);
                m_FloatHandler.DistanceLimit = 200;
                m_FloatHandler.SrceenOffset = m_Action.HandOffset;

                m_HandEffect.transform.localRotation = Quaternion.Euler(0, 0, m_Action.HandRotationZ);

                gameObject.SetActive(true);
            });


        }
        #endregion Init

        public void Hide()
        {
            // Before the effect has loaded, Hide and Show do nothing.
            if (m_HandEffect != null && m_HandEffect.activeSelf)
            {
                m_HandEffect.SetActive(false);
            }
        }

        public void Show()
        {
            if (m_HandEffect != null && !m_HandEffect.activeSelf)
            {
                m_HandEffect.SetActive(true);
            }
        }

        public Vector2 HandPos
        {
            get
            {
                // Returns the effect's world position with z dropped, or zero while no effect is
                // loaded.
                if (m_HandEffect != null)
                {
                    return m_HandEffect.transform.position;
                }
                return Vector2.zero;
            }
        }
    }
}
