/*
 * Shows one guild technology with its next level, cost, unlock condition and bonus, and sends a
 * level-up request when the upgrade button is pressed. InitView fills the cell from a
 * SociatyTecData and registers the click handler. Once the server confirms an upgrade, the handler
 * plays an effect, writes the new level into the model, reloads the entry and calls InitView
 * again. It then dispatches RefreshSociatyCurPanel and AddAttrRecalculate.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using System;
using HonorCore;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;
using DG.Tweening;

namespace GameLib
{
    /// <summary>
    /// 公会科技格子
    /// </summary>
    public class SociatyTecItem : MonoSwitch
    {
        private AorText m_name;
        private AorText m_Condition;
        private AorText m_num;
        private AorText m_Des;
        private Transform m_Root;
        private AorButton m_btn;
        private SociatyTecData m_SociatyTecData;
        private Transform mMax;
        private Transform m_Transform;
        private Transform mEffect;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            m_name = m_Transform.Find("name").GetComponent<AorText>();
            m_Condition = m_Transform.Find("condition").GetComponent<AorText>();
            m_num = m_Transform.Find("btn/needNum").GetComponent<AorText>();
            m_Des = m_Transform.Find("des").GetComponent<AorText>();
            m_btn = m_Transform.Find("btn").GetComponent<AorButton>();
            m_Root = m_Transform.Find("Root");
            mMax = m_Transform.Find("Max");
            mEffect = m_Transform.Find("Effect");
        }

        public void InitView(SociatyTecData data)
        {
            m_SociatyTecData = data;
            // The label shows the level the upgrade would reach, e.g. Lv 2 shows level 3. At max
            // level it shows the current level instead.
            m_name.text = data.config.name + "\n" + Lang.get("Common_Level_4", data.IsMaxLevel ? data.Lv : data.Lv + 1);
            m_num.text = data.LevelUpExp.ToString();

            // The cost text is white when the guild's tech points cover the cost, and red
            // otherwise.
            if (SociatySystemModel.Inst.MySociatyData.TechNumber >= data.LevelUpExp)
                m_num.color = ColorTools.Color_White;
            else
                m_num.color = ColorTools.Color_NewBigRed;

            // The condition holds the required stage at index 0 and the required guild level at
            // index 1. It turns green only when both are met.
            var condition = data.GetCurUpCondition();
            var lang = Lang.get("SociatyStage" + condition[0]) + Lang.get("Common_Level_4", condition[1]);
            if (SociatySystemModel.Inst.MySociatyData.CurSociatyStage >= condition[0] && SociatySystemModel.Inst.MySociatyData.Level >= condition[1])
                m_Condition.color = (ColorTools.Color_NewGreen);
            else
                m_Condition.color = (ColorTools.Color_NewRed);
            m_Condition.text = lang;

            var lv = data.Lv;
            //加成
            string cur = string.Empty;
            string newCur = string.Empty;
            // PercentGet is indexed by level. At max level the description is cut before its
            // placeholder and the current bonus is appended. For "Attack +{0}", LastIndexOf('0')
            // finds the 0, and minus one lands on "{", leaving "Attack +". Below max level, the
            // next level's bonus fills the placeholder.
            if (data.IsMaxLevel)
            {
                cur = data.config.PercentGet[data.Lv];
                m_Des.text = data.config.desc.Substring(0, data.config.desc.LastIndexOf('0') - 1) + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, cur);
            }
            else
            {
                newCur = data.config.PercentGet[lv + 1];
                m_Des.text = string.Format(data.config.desc, ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, newCur));
            }


            mMax.gameObject.SetActive(data.IsMaxLevel);

            // The button appears only if the player's position has tec permission and the tech is
            // not maxed.
            bool isShow = SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SociatyTec);
            m_btn.gameObject.SetActive(isShow && !data.IsMaxLevel);
            ItemPref itemPref = m_Root.Find("ItemPref").GetComponent<ItemPref>();
            itemPref.SetData(data, false, false);
            m_btn = m_Transform.Find("btn").GetComponent<AorButton>();
            // InitView runs again after every upgrade, so the handler is registered through this
            // helper. Checks run in order: max level, tech points, stage, then guild level. The
            // first failure shows its tip and stops.
            UIUtils.JustAddOneButtonEvent(m_btn, () =>
             {
                 if (data.IsMaxLevel)
                 {
                     PopViewManager.Instance.ShowFloatView(Lang.get("Common_ReachMaxLevel"), 0.5f);
                     Log.Error("满级");
                     return;
                 }
                 if (SociatySystemModel.Inst.MySociatyData.TechNumber < data.LevelUpExp)
                 {
                     PopViewManager.Instance.ShowFloatView(Lang.get("Tips_Sociaty1"), 0.5f);
                     return;
                 }
                 if (SociatySystemModel.Inst.MySociatyData.CurSociatyStage < condition[0])
                 {
                     PopViewManager.Instance.ShowFloatView(Lang.get("Tips_Sociaty2"), 0.5f);
                     return;
                 }
                 if (SociatySystemModel.Inst.MySociatyData.Level < condition[1])
                 {
                     PopViewManager.Instance.ShowFloatView(Lang.get("Tips_Sociaty3"), 0.5f);
                     return;
                 }
                 // Requests the next level, e.g. Lv 2 sends "3".
                 int nextLv = m_SociatyTecData.Lv + 1;
                 GameNetBase.getNet<SociatySystemNet>().SociatyTechUpLevel(m_SociatyTecData.config.id.ToString(), nextLv.ToString(), () =>
                 {
                     // The effect is loaded only the first time; after that it is toggled off and
                     // on to replay it. A 2-second timer hides it, checking mEffect first because
                     // the item may be gone by then.
                     if (mEffect.childCount == 0)
                     {
                         ResourceTool.CreatObj("Effect/uiEffect/Gonghui_keji_shengji/gonghui_keji_shengji_Effect", obj =>
                         {
                             obj.transform.SetParent(mEffect, false);
                         });
                     }
                     else
                     {

                         mEffect.gameObject.SetActive(false);
                         mEffect.gameObject.SetActive(true);
                     }
                     TimerManager.AddTimer(2f, () =>
                     {
                         if (mEffect != null)
                             mEffect.gameObject.SetActive(false);
                     });
                     // The model is updated with the new level and the same team ID. The entry is
                     // then read back so InitView shows the stored data.
                     SociatySystemModel.Inst.MySociatyData.UpdateTecData(m_SociatyTecData.config.id, nextLv, m_SociatyTecData.teamID);
                     m_SociatyTecData = SociatySystemModel.Inst.MySociatyData.GetTecData(m_SociatyTecData.config.id);
                     InitView(m_SociatyTecData);
                     Main.Inst.GlobalEvent.DispatchEvent(eName.RefreshSociatyCurPanel);
                     Main.Inst.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
                 });
             });
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
