/*
 * Teaches a battle skill by animating a hint effect from the skill view toward a target hero, with
 * the skill view following it as a guided drag. Execute works in stages across calls. First it
 * finds the battle controller; once a battle manager exists it looks up the skill view. It then
 * moves that view into the guide window's button panel, hooks its drag callbacks and loads the
 * effect. Donghua tweens the effect toward the hero and passes each point to GuideDraging.
 * OnDraging hands control to the player, and OnSkillEnd restores the skill view, unpauses the
 * battle and finishes the step.
 */
using System.Collections.Generic;
using DG.Tweening;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    #region 引导功能-教授技能

    public class GuideskillTeaching : GuideAction
    {
        private long m_SkillId;
        private string m_EffectPath;
        private long m_HeroSid;
        private BattleController m_Battle;
        private Transform m_SkillParent;
        private ThirtySixStrategiesView m_Skill;
        private GameObject m_EffectObj;
        private List<RoleView> m_TargetRole;
        private AorUIManager m_AorUI;
        private Tweener m_Tweener;
        public GuideskillTeaching(GuideActionConfig config, int index = 0) : base(config, index)
        {
            m_SkillId = StringUtils.Str2Long(config.Param[0][0]);
            m_EffectPath = config.Param[1][0];
            m_HeroSid = StringUtils.Str2Long(config.Param[2][0]);
            // The UI manager is fetched once here and reused for every screen/world conversion.
            m_AorUI = Main.Inst.GetManager<AorUIManager>();
        }
        //战场
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            SetMask();
            if (m_Battle == null)
            {
                m_Battle =
                ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage, null).GetComponent<BattleController>();
            }
            else if (m_Battle.m_BattleManager != null)
            {
                if (m_Skill == null)
                {
                    m_Skill = m_Battle.GetSKillView(m_SkillId);
                }
                else
                {
                    SetWait(true);
                    m_Skill.CreateSkillCircle();
                    m_SkillParent = m_Skill.transform.parent;
                    // worldPositionStays is true, so the skill view keeps its on-screen place in
                    // the guide panel. m_SkillParent is restored in OnSkillEnd or Dispose.
                    m_Skill.transform.SetParent(TriggerGuideWindow.Instance.BtnPanel, true);
                    m_Skill.OnEndDragFirst = OnSkillEnd;
                    m_Skill.OnDraging = OnDraging;
                    //设置特效
                    ResourceTool.CreatObj(m_EffectPath, (GameObject obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }

                        // The effect is discarded if the action or the skill view is gone by the
                        // time loading finishes.
                        if (this == null || m_Skill == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }

                        m_EffectObj = obj;

                        obj.transform.SetParent(m_Skill.transform, false);
                        (obj.transform as RectTransform).anchoredPosition = new Vector2((m_Skill.transform as RectTransform).sizeDelta.x / 2, (m_Skill.transform as RectTransform).sizeDelta.y / 2);
                        Donghua();
                    });


                }
            }
            return true;
        }
        //设置特效
        public void Donghua()
        {
            m_TargetRole = m_Battle.m_BattleManager.GetRoleViewBySid(m_HeroSid);
            // Only the first role view matching the hero's sid is used. If there is none, no tween
            // is created and the effect stays on the skill view.
            if (m_TargetRole != null && m_TargetRole.Count > 0)
            {
                Vector3 pos = m_Battle.m_BattleManager.battleCamera.WorldToScreenPoint(m_TargetRole[0].transform.position);
                RectTransform tran = m_EffectObj.transform.parent as RectTransform;
                // The hero's world position goes through the battle camera to the screen, then to
                // a UI world point at the canvas plane distance, so the tween runs in the effect's
                // own space.
                pos = m_AorUI.UICamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, -m_AorUI.CanvasPlaneDistance));
                tran = m_EffectObj.transform as RectTransform;
                // Loops forever; it stops only through Pause in OnDraging or Kill in OnSkillEnd or
                // Dispose.
                m_Tweener = DOTween.To(() =>
                {
                    return tran.position;
                }, (p =>
                {
                    tran.position = p;
                }), pos, 2.6f).SetLoops(-1).SetEase(Ease.InOutQuad).OnUpdate(() =>
                {
                    if (m_Skill != null)
                    {
                        // Passes the effect's current screen point to the skill view so its drag
                        // visuals track the hint.
                        m_Skill.GuideDraging(m_AorUI.UICamera.WorldToScreenPoint(tran.position));
                    }
                });
            }
        }

        public void OnDraging()
        {
            // Once the player starts dragging, the mask is cancelled and the hint is hidden and
            // paused.
            CancelMask();
            if (m_EffectObj != null)
            {
                m_EffectObj.SetActive(false);
            }
            if (m_Tweener != null)
            {
              m_Tweener.Pause();
            }
        }
        public void OnSkillEnd()
        {
            // The battle manager is unpaused before the skill view goes back to its parent.
            m_Battle.m_BattleManager.Pause = false;
            if (m_Skill != null)
            {
                m_Skill.transform.SetParent(m_SkillParent, true);
            }
            if (m_EffectObj != null)
            {
                GameObject.Destroy(m_EffectObj);
            }
            if (m_Tweener != null)
            {
              m_Tweener.Kill();
            }
            m_Tweener = null;
            // Clearing m_Skill keeps Dispose from reparenting the view a second time.
            m_Skill = null;
            this.IsCanNext = true;
            SetWait(false);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (m_Skill != null)
            {
                m_Skill.transform.SetParent(m_SkillParent, true);
            }
            if (m_EffectObj != null)
            {
                GameObject.Destroy(m_EffectObj);
            }
            if (m_Tweener != null)
            {
              m_Tweener.Kill();
            }
            m_Tweener = null;
        }
    }
    #endregion
}
