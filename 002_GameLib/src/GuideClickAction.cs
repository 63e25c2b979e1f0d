/*
 * Guides the player to click one target: a scene building, a UI button found by path, or a map
 * tile. The constructor parses the config for the matching kind. Each Execute dispatches on
 * m_GuideType, checks again that the target exists and creates the GuideHand once. In force mode
 * the click comes through a virtual button or a clone over an invisible target in
 * TriggerGuideWindow; otherwise a listener waits on the real target. A click sets IsCanNext and
 * calls SetIndex, DestoryHand undoes everything when the target is lost, and CheckState hides or
 * shows the hand by step index.
 */
using DG.Tweening;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.events;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    public class GuideClickAction : GuideAction
    {
        private AorUIManager m_AorUI;
        private Vector2 m_HandOffset;
        private Vector2 m_VirtualPos;
        private Vector2 m_VirtualSize;
        private float m_HandRotationZ;
        private GuideHand m_Hand;
        private Camera m_SceneCamera;
        private long m_BuildingSid;
        /// <summary>
        /// Refreshed on every building Execute; it is set to null when the scene camera is missing.
        /// </summary>
        private MajorCityBuildingItemData m_BuildingInfo;
        private string m_BtnPath;
        private GameObject m_TargetBtnObj;
        private RectTransform m_TargetBtnTran;
        /// <summary>
        /// CanvasGroup on the real button. Forced mode drops its alpha to 0, and a click or
        /// teardown sets it back to 1.
        /// </summary>
        private CanvasGroup m_TargetGroup;
        private AorButton m_TargetBtn;
        private AorUIEventListener m_TargetEventBtn;
        /// <summary>
        /// Copy of the target button, made a child of it in forced UI mode, that takes the player's
        /// click while the real button is transparent.
        /// </summary>
        private GameObject m_CloneAb;
        /// <summary>
        /// Tile coordinates, held as floats but cast back to int when the tile is looked up.
        /// </summary>
        private Vector2 m_MapPoint;
        private TileDataInfo m_TileDataInfo;

        public MajorCityBuildingItemData BuildingInfo
        {
            get { return m_BuildingInfo; }
        }

        public Camera SceneCamera
        {
            get { return m_SceneCamera; }
        }

        public Vector2 HandOffset
        {
            get { return m_HandOffset; }
        }

        public float HandRotationZ
        {
            get { return m_HandRotationZ; }
        }

        public RectTransform TargetBtnTran
        {
            get { return m_TargetBtnTran; }
        }

        public TileDataInfo TileDataInfo
        {
            get { return m_TileDataInfo; }
        }

        /// <summary>
        /// config.Action is compared with the enum names. An Action that matches none of them runs
        /// no Init, so every parsed field keeps its default value.
        /// </summary>
        public GuideClickAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_AorUI = Main.Inst.GetManager<AorUIManager>();
            if (config.Action == GudieTypeEnum.clickBuilding.ToString())
            {
                InitBuilding();
            }
            else if (config.Action == GudieTypeEnum.clickUIButton.ToString())
            {
                InitBtnClick();
            }
            else if (config.Action == GudieTypeEnum.clickMapPoint.ToString())
            {
                InitMapClick();
            }
        }

        /// <summary>
        /// The three Init methods share one Param layout: row 0 is the target, row 1 the hand
        /// offset x,y, row 2 the virtual button position x,y and size w,h, and row 3 the hand's Z
        /// rotation. For example, Param[2] = {"10","20","100","50"} gives m_VirtualPos (10,20) and
        /// m_VirtualSize (100,50).
        /// </summary>
        private void InitBuilding()
        {
            m_BuildingSid = StringUtils.Str2Long(Config.Param[0][0]);
            m_HandOffset = new Vector2(StringUtils.Str2Float(Config.Param[1][0]), StringUtils.Str2Float(Config.Param[1][1]));
            m_VirtualPos = new Vector2(StringUtils.Str2Float(Config.Param[2][0]), StringUtils.Str2Float(Config.Param[2][1]));
            m_VirtualSize = new Vector2(StringUtils.Str2Float(Config.Param[2][2]), StringUtils.Str2Float(Config.Param[2][3]));
            m_HandRotationZ = StringUtils.Str2Float(Config.Param[3][0]);
        }

        private void InitBtnClick()
        {
            // Row 0 holds the button's path under the AorUI manager's transform; the other rows
            // follow the InitBuilding layout.
            m_BtnPath = Config.Param[0][0];
            m_HandOffset = new Vector2(StringUtils.Str2Float(Config.Param[1][0]), StringUtils.Str2Float(Config.Param[1][1]));
            m_VirtualPos = new Vector2(StringUtils.Str2Float(Config.Param[2][0]), StringUtils.Str2Float(Config.Param[2][1]));
            m_VirtualSize = new Vector2(StringUtils.Str2Float(Config.Param[2][2]), StringUtils.Str2Float(Config.Param[2][3]));
            m_HandRotationZ = StringUtils.Str2Float(Config.Param[3][0]);
        }

        private void InitMapClick()
        {
            // Row 0 is parsed as integers, so {"12","34"} gives tile (12,34).
            m_MapPoint = new Vector2(StringUtils.Str2Int(Config.Param[0][0]), StringUtils.Str2Int(Config.Param[0][1]));
            m_HandOffset = new Vector2(StringUtils.Str2Float(Config.Param[1][0]), StringUtils.Str2Float(Config.Param[1][1]));
            m_VirtualPos = new Vector2(StringUtils.Str2Float(Config.Param[2][0]), StringUtils.Str2Float(Config.Param[2][1]));
            m_VirtualSize = new Vector2(StringUtils.Str2Float(Config.Param[2][2]), StringUtils.Str2Float(Config.Param[2][3]));
            m_HandRotationZ = StringUtils.Str2Float(Config.Param[3][0]);
        }

        public override bool Execute()
        {
            // A failing Condition returns Config.IsForce rather than false, the same value the
            // lost-target branches below return.
            if (!Condition()) return Config.IsForce;

            SetMask();
            switch (m_GuideType)
            {
                case GudieTypeEnum.clickBuilding:
                    return BuildingCilck();
                case GudieTypeEnum.clickUIButton:
                    return UIBtnCilck();
                case GudieTypeEnum.clickMapPoint:
                    return MapClick();
                // Any other type returns true and does nothing else.
                default:
                    return true;
            }
        }

        private bool ForceMapClick()
        {
            return true;
        }

        private bool MapClick()
        {
            // Without a map view the hand is torn down; if a hand existed, IsCanNext is reset as
            // well.
            if (MapViewController.Instance == null || MapViewController.Instance.mapView == null)
            {
                DestoryHand();
                return Config.IsForce;
            }

            // During the monster guide, the model's dummy monster position replaces the configured
            // point on every call.
            if (TriggerGuideModel.Instance.IsMonsterGuide)
            {
                if (m_MapPoint != MapModel.Instance.DummyMonsterPoint)
                {
                    m_MapPoint = MapModel.Instance.DummyMonsterPoint;
                }
            }
            m_TileDataInfo = MapViewController.Instance.mapView.GetLiveTile((int)m_MapPoint.x, (int)m_MapPoint.y, true);
            if(m_TileDataInfo == null)
            {
                DestoryHand();
                return Config.IsForce;
            }

            if (m_Hand == null)
            {
                // In forced mode the hand sits on the guide window and a virtual button covers the
                // configured rect. Clicking it finishes the step and replays the click on the
                // tile: the tile's world position is projected through the map view camera to a
                // screen point.
                if (Config.IsForce)
                {
                    m_Hand = GuideHand.Creat(this, TriggerGuideWindow.Instance.transform);
                    TriggerGuideWindow.Instance.SetVirtualBtn(m_VirtualPos, m_VirtualSize, () =>
                    {
                        IsCanNext = true;
                        Vector3 sPos = MapViewController.Instance.mapView.viewCamera.WorldToScreenPoint(m_TileDataInfo.transform.position);
                        MapViewController.Instance.mapView.OnClickMapTile(sPos);
                    });
                }
                else
                {
                    // In unforced mode the hand goes on the UI back layer and IsCanNext is set at
                    // once, so this step does not wait for a click.
                    m_Hand = GuideHand.Creat(this, m_AorUI.UIBackLayer);
                    IsCanNext = true;
                }
            }
            else
            {
                // While the hand is up in the monster guide, the virtual button is moved to the
                // hand's HandPos on each call.
                if (TriggerGuideModel.Instance.IsMonsterGuide)
                {
                    if (m_Hand != null)
                    {
                        TriggerGuideWindow.Instance.SetVirtualBtnPos(m_Hand.HandPos);
                    }
                }
            }
            return true;
        }

        private bool UIBtnCilck()
        {
            // The path is resolved once and cached, but activeInHierarchy is checked on every
            // call. A hidden button tears the hand down, and the hand is built again once the
            // button is active.
            if (m_TargetBtnTran == null)
            {
                m_TargetBtnTran = m_AorUI.transform.Find(m_BtnPath) as RectTransform;
            }
            if (m_TargetBtnTran == null || !m_TargetBtnTran.gameObject.activeInHierarchy)
            {
                DestoryHand();
                return Config.IsForce;
            }
            // Both components are looked up again on every call, and either one is enough to go
            // on.
            m_TargetBtn = m_TargetBtnTran.GetComponentInChildren<AorButton>();
            m_TargetEventBtn = m_TargetBtnTran.GetComponentInChildren<AorUIEventListener>();
            if (m_TargetBtn == null && m_TargetEventBtn == null)
            {
                DestoryHand();
                return Config.IsForce;
            }

            if (Config.IsForce)
            {
                if (m_Hand == null)
                {
                    // The real button stays interactive but becomes invisible at alpha 0.
                    // ignoreParentGroups keeps outer CanvasGroups from changing these settings.
                    m_TargetGroup = m_TargetBtnTran.GetComponent<CanvasGroup>();
                    if (m_TargetGroup == null)
                    {
                        m_TargetGroup = m_TargetBtnTran.gameObject.AddComponent<CanvasGroup>();
                    }
                    m_TargetGroup.alpha = 0.0f;
                    m_TargetGroup.interactable = true;
                    m_TargetGroup.blocksRaycasts = true;
                    m_TargetGroup.ignoreParentGroups = true;
                    // The clone is made under the target, sized to match it and handed to the
                    // guide window at the target's world position.
                    m_CloneAb = UIUtils.AddChild(m_TargetBtnTran.gameObject, null, true);
                    m_CloneAb.GetComponent<RectTransform>().sizeDelta = m_TargetBtnTran.sizeDelta;
                    TriggerGuideWindow.Instance.SetVirtualBtn(m_CloneAb, m_TargetBtnTran.position);

                    m_Hand = GuideHand.Creat(this, TriggerGuideWindow.Instance.BtnPanel);
                    if (m_TargetBtn != null)
                    {
                        // The clone's click listeners are cleared and replaced with OnForceClick.
                        // OnForceClick then invokes the real button's own onClick.
                        m_CloneAb.GetComponentInChildren<AorButton>().onClick.RemoveAllListeners();
                        m_CloneAb.GetComponentInChildren<AorButton>().onClick.AddListener(OnForceClick);
                    }
                    else
                    {
                        m_CloneAb.GetComponentInChildren<AorUIEventListener>().onEventClick.RemoveAllListeners();
                        m_CloneAb.GetComponentInChildren<AorUIEventListener>().onEventClick.AddListener(OnForceEventClick);
                    }
                }
                else
                {
                    // On later calls the clone and the hand are moved to the target's current
                    // position, so they stay over it if it moves.
                    m_CloneAb.transform.position = m_TargetBtnTran.position;
                    m_Hand.transform.position = m_CloneAb.transform.position;
                }
            }
            else
            {
                if (m_Hand == null)
                {
                    // In unforced mode the hand is parented to the real button. Removing before
                    // adding keeps SetClick subscribed at most once across calls: onClick takes
                    // the parameterless overload, onEventClick the two-argument one.
                    m_Hand = GuideHand.Creat(this, m_TargetBtnTran.transform);
                    if (m_TargetBtn != null)
                    {
                        m_TargetBtn.onClick.RemoveListener(SetClick);
                        m_TargetBtn.onClick.AddListener(SetClick);
                    }
                    else
                    {
                        m_TargetEventBtn.onEventClick.RemoveListener(SetClick);
                        m_TargetEventBtn.onEventClick.AddListener(SetClick);
                    }
                }
            }
            return true;
        }

        private bool BuildingCilck()
        {
            // Without a scene camera the building data is cleared and the hand torn down.
            if (MainGameController.Instance == null || MainGameController.Instance.sceneView == null || MainGameController.Instance.sceneView.sceneCamera == null)
            {
                m_BuildingInfo = null;
                DestoryHand();
                return Config.IsForce;
            }

            if (m_SceneCamera == null)
            {
                m_SceneCamera = MainGameController.Instance.sceneView.sceneCamera;
            }
            // The building data is read again on every call, so a building that can no longer be
            // matched tears the hand down.
            m_BuildingInfo = MainGameController.Instance.GetMatchModel(m_BuildingSid);
            if (m_BuildingInfo == null)
            {
                DestoryHand();
                return Config.IsForce;
            }
            if (m_Hand == null)
            {
                // The hand is created once in both modes. In forced mode the virtual button's
                // click finishes the step through SetClick, calls ClickNoBuildingArea, then
                // selects the configured building.
                m_Hand = GuideHand.Creat(this, TriggerGuideWindow.Instance.transform);
                if (Config.IsForce)
                {
                    TriggerGuideWindow.Instance.SetVirtualBtn(m_VirtualPos, m_VirtualSize, () =>
                    {
                        SetClick();
                        MainGameController.Instance.ClickNoBuildingArea();
                        MainGameController.Instance.SetClickBuilding(m_BuildingSid, null);
                    });
                }
            }
            return true;
        }

        /// <summary>
        /// Forwards the same object and pointer data to the real listener, then finishes the step
        /// and removes the forced-mode overlay. It hides the virtual button, destroys the clone and
        /// the hand, and sets the real button's alpha back to 1.
        /// </summary>
        private void OnForceEventClick(GameObject obj, UnityEngine.EventSystems.PointerEventData data)
        {
            if (m_TargetEventBtn != null)
            {
                m_TargetEventBtn.onEventClick?.Invoke(obj, data);
            }
            IsCanNext = true;
            SetIndex();
            if (TriggerGuideWindow.Instance != null)
            {
                TriggerGuideWindow.Instance.HideVirtualBtn();
            }
            if (m_CloneAb != null)
            {
                GameObject.Destroy(m_CloneAb);
            }
            if (m_TargetGroup != null)
            {
                m_TargetGroup.alpha = 1.0f;
            }
            if (m_Hand != null)
            {
                GameObject.Destroy(m_Hand.gameObject);
            }
        }

        /// <summary>
        /// Same sequence as OnForceEventClick, but it invokes the real AorButton's onClick.
        /// </summary>
        private void OnForceClick()
        {
            if (m_TargetBtn != null)
            {
                m_TargetBtn.onClick?.Invoke();
            }
            IsCanNext = true;
            SetIndex();
            if (TriggerGuideWindow.Instance != null)
            {
                TriggerGuideWindow.Instance.HideVirtualBtn();
            }
            if (m_CloneAb != null)
            {
                GameObject.Destroy(m_CloneAb);
            }
            if (m_TargetGroup != null)
            {
                m_TargetGroup.alpha = 1.0f;
            }
            if (m_Hand != null)
            {
                GameObject.Destroy(m_Hand.gameObject);
            }
        }

        /// <summary>
        /// Parameterless form for UnityEvent onClick and for the virtual button callbacks; it
        /// passes nulls to the full overload.
        /// </summary>
        public void SetClick()
        {
            SetClick(null, null);
        }

        /// <summary>
        /// Marks the step done and unsubscribes from both click sources, so a later click does
        /// nothing more, then destroys the hand. It leaves the clone and the virtual button as they
        /// are.
        /// </summary>
        public void SetClick(GameObject obj, UnityEngine.EventSystems.PointerEventData data)
        {
            IsCanNext = true;
            SetIndex();
            if (m_TargetBtn != null)
            {
                m_TargetBtn.onClick.RemoveListener(SetClick);
            }
            if (m_TargetEventBtn != null)
            {
                m_TargetEventBtn.onEventClick.RemoveListener(SetClick);
            }
            if (m_Hand != null && m_Hand.gameObject != null)
            {
                GameObject.Destroy(m_Hand.gameObject);
            }
        }

        /// <summary>
        /// IsCanNext is reset only when a hand existed, so losing the target after the hand was
        /// shown withdraws the step's done flag. A second call with nothing left only sets alpha
        /// back to 1 and hides the virtual button again.
        /// </summary>
        private void DestoryHand()
        {
            if (m_Hand != null && m_Hand.gameObject != null)
            {
                GameObject.Destroy(m_Hand.gameObject);
                m_Hand = null;
                IsCanNext = false;
            }
            if (m_CloneAb != null)
            {
                GameObject.Destroy(m_CloneAb);
                m_CloneAb = null;
            }
            if (m_TargetGroup != null)
            {
                m_TargetGroup.alpha = 1.0f;
            }
            if (TriggerGuideWindow.Instance != null)
            {
                TriggerGuideWindow.Instance.HideVirtualBtn();
            }
        }

        /// <summary>
        /// The virtual button is hidden only when there is no clone; in forced UI mode only the
        /// clone is deactivated.
        /// </summary>
        private void HideHand()
        {
            if (m_Hand != null)
            {
                m_Hand.Hide();
            }
            if (m_CloneAb != null)
            {
                m_CloneAb.SetActive(false);
            }
            else if (TriggerGuideWindow.Instance != null)
            {
                TriggerGuideWindow.Instance.HideVirtualBtn();
            }
        }

        /// <summary>
        /// Forced building steps register the virtual button again each time this runs. Unlike the
        /// callback in BuildingCilck, this one sets IsCanNext and calls SetIndex directly and
        /// leaves the hand in place.
        /// </summary>
        private void ShowHand()
        {
            if (m_Hand != null)
            {
                m_Hand.Show();
            }
            if (m_CloneAb != null)
            {
                m_CloneAb.SetActive(true);
            }
            if (Config.IsForce && this.GuideType == GudieTypeEnum.clickBuilding)
            {
                TriggerGuideWindow.Instance.SetVirtualBtn(m_VirtualPos, m_VirtualSize, () =>
                {
                    IsCanNext = true;
                    SetIndex();
                    MainGameController.Instance.ClickNoBuildingArea();
                    MainGameController.Instance.SetClickBuilding(m_BuildingSid, null);
                }
                );
            }
        }

        /// <summary>
        /// Without steps nothing is hidden. Hidden when the current step index differs from
        /// m_Index; unforced steps are also hidden once IsCanNext is set. For example, with m_Index
        /// 2 and step index 3 it is hidden; with index 2 and IsCanNext true it is hidden only when
        /// not forced.
        /// </summary>
        private bool IsHide
        {
            get
            {
                if (m_Steps == null) { return false; }
                if (Config.IsForce)
                {
                    return m_Steps.Index != m_Index;
                }
                else
                {
                    return m_Steps.Index != m_Index || IsCanNext;
                }
            }
        }

        /// <summary>
        /// Runs on each call, so a visible forced building step calls SetVirtualBtn every time.
        /// </summary>
        public void CheckState()
        {
            if (IsHide)
            {
                HideHand();
            }
            else
            {
                ShowHand();
            }
        }

        /// <summary>
        /// Base disposal runs first, then the hand, clone and virtual button are torn down.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            DestoryHand();
        }
    }

}
