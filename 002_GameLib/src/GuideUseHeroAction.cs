/*
 * Guides the player to drag a hero into a formation slot by animating a hint effect that drags the
 * selected hero item itself. Execute finds the formation view; once the view has a selected item,
 * it moves that item into the guide window, hooks its drag callbacks and loads the effect. Donghua
 * loops the effect toward the slot and feeds each position to the item as a drag. A real drag
 * pauses the hint. OnDragingEnd then either resumes the hint after a failed drop or restores the
 * item and finishes the step.
 */
using DG.Tweening;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameLib
{
    #region 引导功能-上阵武将
    public class GuideUseHeroAction : GuideAction
    {
        private int m_FormationIndex;
        private string m_EffectPath;
        private GameObject m_EffectObj;
        private LevelFormationView m_View;
        private FormationHeroItem m_HeroItem;
        private RectTransform m_HeroItemParen;
        private Tween m_Tweener;
        private PointerEventData m_PointData;
        private AorUIManager m_AorUI;
        public GuideUseHeroAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_EffectPath = config.Param[0][0];
            m_FormationIndex = StringUtils.Str2Int(config.Param[1][0]);
        }
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }
            if (m_View == null)
            {
                m_View = ShowWindowManager.Instance.FindWindow(Def.eWindowType.LevelFormationView, null).GetComponent<LevelFormationView>();
            }

            // The m_HeroItem == null test keeps this setup from running twice. m_HeroItem is
            // cleared only after a successful drop.
            if (m_View != null && m_HeroItem == null && m_View.GetSelectItem() != null)
            {

                SetMask();
                SetWait(true);

                m_HeroItem = m_View.GetSelectItem();
                m_View.IsGuide = true;
                m_HeroItemParen = m_HeroItem.transform.parent as RectTransform;
                // The item is moved into the guide window's hero content. m_HeroItemParen
                // remembers its old parent so OnDragingEnd can put it back.
                m_HeroItem.transform.SetParent(TriggerGuideWindow.Instance.GetHeroContent(), false);
                m_AorUI = Main.Inst.GetManager<AorUIManager>();
                m_HeroItem.OnItemDraggingCall = OnDraging;
                m_View.FromationPanel.OnCheckPositionCall = OnDragingEnd;
                //设置特效
                ResourceTool.CreatObj(m_EffectPath, (GameObject obj) =>
                 {
                     if (obj == null)
                     {
                         return;
                     }

                     // If this branch is taken, the loaded effect is destroyed instead of being
                     // attached.
                     if (this == null)
                     {
                         GameObject.Destroy(obj);
                         return;
                     }

                     m_EffectObj = obj;

                     obj.transform.SetParent(m_HeroItem.transform, false);
                     Donghua();
                 });
            }
            return true;
        }
        //设置特效
        public void Donghua()
        {
            Vector3 endPos = m_View.GetModelScencePos(m_FormationIndex);
            RectTransform tran = m_EffectObj.transform.parent as RectTransform;
            // Converts the slot's screen position into a UI world point at the canvas plane
            // distance, so the effect can be tweened in its own space.
            endPos = m_AorUI.UICamera.ScreenToWorldPoint(new Vector3(endPos.x, endPos.y, -m_AorUI.CanvasPlaneDistance));
            tran = m_EffectObj.transform as RectTransform;
            // Each 1.5-second loop starts again from the effect's starting point with InOutQuad
            // easing. The loop runs until it is paused or killed.
            m_Tweener = DOTween.To(() =>
            {
                return tran.position;
            }, (p =>
            {
                tran.position = p;
            }), endPos, 1.5f)
                .SetLoops(-1).SetEase(Ease.InOutQuad)
                .OnUpdate(() =>
                {
                    if (m_PointData == null)
                    {
                        // A single PointerEventData is created on first use and reused for every
                        // step.
                        m_PointData = new PointerEventData(EventSystem.current);
                    }
                    m_PointData.position = m_AorUI.UICamera.WorldToScreenPoint(tran.position);
                    if (m_HeroItem != null)
                    {
                        // This is a simulated drag: the hero item follows the effect across the
                        // screen as if the player were dragging it.
                        m_HeroItem.OnItemDragging(m_PointData);
                    }
                });
        }

        public void OnDraging()
        {
            if (m_EffectObj != null)
            {
                // A real drag hides the hint and pauses the tween so the simulated drags stop
                // overriding the player's input.
                m_EffectObj.SetActive(false);
            }
            if (m_Tweener != null)
            {
                m_Tweener.Pause();
            }
        }

        public void OnDragingEnd(bool data)
        {
            if (this == null)
            {
                return;
            }
            // A false result means the drop failed. The hint resumes and the item is marked as not
            // dragged so it can be tried again.
            if (!data)
            {
                if (m_EffectObj != null)
                {
                    m_EffectObj.SetActive(true);
                }
                if (m_Tweener != null)
                {
                    m_Tweener.Play();
                }
                m_HeroItem.IsDraged = false;
                return;
            }

            if (m_View != null)
            {
                m_View.IsGuide = false;
            }
            if (m_HeroItem != null)
            {
                // worldPositionStays is true, so the item keeps its on-screen position when it
                // goes back to its old parent.
                m_HeroItem.transform.SetParent(m_HeroItemParen, true);
            }
            if (m_EffectObj != null)
            {
                GameObject.Destroy(m_EffectObj);
            }
            if (m_Tweener != null)
            {
                // Kill(false) stops the tween without running its completion.
                m_Tweener.Kill(false);
            }
            m_Tweener = null;
            m_HeroItem = null;
            this.IsCanNext = true;
            SetIndex();
            SetWait(false);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (m_EffectObj != null)
            {
                GameObject.Destroy(m_EffectObj);
            }
            if (m_Tweener != null)
            {
                m_Tweener.Kill(false);
            }
            m_Tweener = null;
        }
    }

    #endregion
}
