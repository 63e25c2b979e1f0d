/*
 * Runs the dragon star-up tab. The constructor collects the star images and panels and hooks the
 * exchange, up-star and talent buttons. Each assignment to Data calls RefreshUI, which draws the
 * star row, the attribute rows with their next-star increases, the next-star talent text, the cost
 * items, and a glow on the up-star button when upgrading is possible. An up-star reply re-reads
 * the dragon, sets the flag that makes the next SetStar play a trail and burst on the new top
 * star, then redraws this tab and the develop window and raises events. The talent panel is loaded
 * on first use, then reused, hidden and destroyed with the tab.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using System;
using HonorCore.Net;
using DG.Tweening;
using HonorFore.App;

namespace GameLib
{
    internal class MagicDragonUpStarContent : MagicDragonWidget
    {
        public const string CONST_STARATTRITEM_PATH = "TSUprefabs/MagicDragonDevelopWindow/Item/StarAttrItem";

        public const string CONST_COSTITEM_PATH = "TSUprefabs/MagicDragonDevelopWindow/Item/CostItem";

        /// <summary>
        /// The background and star lists are filled in child order and share indexes. SetStar walks
        /// m_Star and indexes the background list with the same index, so a background list shorter
        /// than the star list throws.
        /// </summary>
        List<Image> m_LeftStarbg;
        List<Image> m_LeftStar;
        Transform m_RightStarPanel;
        List<Image> m_RightStarbg;
        List<Image> m_RightStar;
        Transform m_LeftAttPoint;
        AorText m_TalentTitle;
        AorButton m_TalentBtn;
        AorText m_TalentDescribe;
        GameObject m_MaxStarTips;
       
        Transform m_CostPoint;

       MagicDragonData m_Data;

        AorButton m_ExchangeBtn;
        AorButton m_UpStarBtn;
        Transform m_TalentPoint;
        TalentShowPanel m_MagicDragonTalent;

        GameObject mStarAttrItemFab;

        Transform mEffectRoot;
        /// <summary>
        /// actionPath is the trail that CreatEffect moves onto a star, and showPath is the burst
        /// spawned when that move ends.
        /// </summary>
        string actionPath= "Effect/uiEffect/UI_molongshengxing_effect/molong_tuowei_effect";
        string showPath = "Effect/uiEffect/UI_molongshengxing_effect/molong_boom_effect";
        GameObject mEffect;
        HonorFore.App.MonoSwitch mMono;
        public MagicDragonData Data
        {
            get { return m_Data; }
            set {
                m_Data = value;
                RefreshUI();
            }
        }

        public MagicDragonUpStarContent(GameObject obj, HonorFore.App.MonoSwitch mono)
        {
            m_Obj = obj;
            mMono = mono;

            Transform tr = m_Obj.transform;

            m_LeftStarbg = tr.Find("rightInfoPanel/starInfo/leftPanel/leftstarpanel/StarBg").FindAllComponentsInChildrenInOrder<Image>();

            m_LeftStar = tr.Find("rightInfoPanel/starInfo/leftPanel/leftstarpanel/Star").FindAllComponentsInChildrenInOrder<Image>();

            m_RightStarPanel = tr.Find("rightInfoPanel/starInfo/rightPanel");

            m_RightStarbg = tr.Find("rightInfoPanel/starInfo/rightPanel/rightstarpanel/StarBg").FindAllComponentsInChildrenInOrder<Image>();

            m_RightStar = tr.Find("rightInfoPanel/starInfo/rightPanel/rightstarpanel/Star").FindAllComponentsInChildrenInOrder<Image>();

            m_LeftAttPoint = tr.Find("rightInfoPanel/AttributeInfo/leftpoint");
            m_TalentTitle = tr.Find("rightInfoPanel/talentInfo/title").GetComponent<AorText>();
            m_TalentBtn = tr.Find("rightInfoPanel/talentInfo/Btn_Talent").GetComponent<AorButton>();
            m_TalentDescribe = tr.Find("rightInfoPanel/talentInfo/describe").GetComponent<AorText>();
            m_MaxStarTips = tr.Find("rightInfoPanel/BtnPanl/tips").gameObject;

            m_CostPoint = tr.Find("rightInfoPanel/BtnPanl/costPoint");

            m_ExchangeBtn = tr.Find("rightInfoPanel/BtnPanl/Btn_ExchangeRoot/Btn_Exchange").GetComponent<AorButton>();
            m_UpStarBtn = tr.Find("rightInfoPanel/BtnPanl/Btn_UpStar").GetComponent<AorButton>();

            mEffectRoot = tr.Find("rightInfoPanel/BtnPanl/Btn_UpStar/effect");

            m_TalentPoint = tr.Find("TalentPoint");
            m_ExchangeBtn.onClick.AddListener(ExchangeClickEvent);
            m_UpStarBtn.onClick.AddListener(UpStarClickEvent);
            m_TalentBtn.onClick.AddListener(TalentClickEvent);
        }


        private void RefreshUI()
        {
         // The left row shows maxStar slots from the base config, with the first star slots
         // filled. The right panel is always hidden here.
         SetStar(m_LeftStarbg, m_LeftStar, m_Data.mBaseConfig.maxStar, Data.star);
        m_RightStarPanel.gameObject.SetActive(false);

            InitGlobalAttribute();
            InitTalentInfo();
            InitCost();
        }
        #region initCost
        private void InitCost()
        {
            // At max star the tip shows and the cost list, up-star button and exchange button
            // hide. Otherwise one cost item is loaded for each entry of GetUpStarCost.
            UIUtils.ClearChildren(m_CostPoint);
            m_MaxStarTips.SetActive(Data.IsMaxStar);
            m_CostPoint.gameObject.SetActive(!Data.IsMaxStar);
            m_UpStarBtn.gameObject.SetActive(!Data.IsMaxStar);
            m_ExchangeBtn.gameObject.SetActive(!Data.IsMaxStar);
            if (!Data.IsMaxStar)
            {
                var costList = Data.GetUpStarCost();
                for (int i = 0; i < costList.Count; i++)
                {
                    // This copy is needed because a for-loop variable is shared by all closures.
                    // Without it, every async callback would read costList at the final i, which
                    // is past the end.
                    var index = i;
                    ResourceTool.CreatObj(CONST_COSTITEM_PATH, (obj) =>
                    {
                        if (obj == null)
                        {
                            return;
                        }
                        // If the content has lost its object by the time the load returns, the
                        // loaded item is destroyed instead of parented.
                        if (m_Obj == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(m_CostPoint,false);
                        var item = obj.GetComponent<MagicDragonCostItem>();
                        item.Cost = costList[index];

                    },  ELoadType.Default);
                }
            }
            // The button glow is loaded once into mEffect and afterwards only reactivated. When
            // upgrading is not possible, only mEffectRoot is hidden, and the glow hides with it.
            bool bCanUpStar = Data.isCanUpStar();
            if (bCanUpStar)
            {
                if(mEffect==null)
                {
                    mEffectRoot.gameObject.SetActive(true);
                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect",
                        (obj) =>
                      {
                          mEffect = obj;
                          obj.transform.SetParent(mEffectRoot,false);
                      }, ELoadType.Default);
                }
                else
                {
                    mEffectRoot.gameObject.SetActive(true);
                    mEffect.gameObject.SetActive(true);
                }
              

            }
            else
            {
                mEffectRoot.gameObject.SetActive(false);
            }
        }
        #endregion

        #region initTalentInfo
        private void InitTalentInfo()
        {
            // Shows the talent of the next star, or of the top star once maxed. For example, star
            // 2 shows star 3's talent, and at max with MaxStar 5 it shows star 5's.
            int highStar = Data.IsMaxStar ? Data.StarCongfig.MaxStar : Data.star + 1;
            m_TalentTitle.text = Lang.get("MagicDragon_Tab_14", highStar);
            MagicDragonTalentEffectConfig talentConfig = Data.GetTalent(highStar);
            m_TalentDescribe.text = talentConfig.effectDes;
        }
        #endregion

        #region initGlobalAttribute
        private void InitGlobalAttribute()
        {
            UIUtils.ClearChildren(m_LeftAttPoint);
            // As in the level tab, old rows are cleared at once and new ones are added only after
            // the prefab load completes. InitAttrList reads mStarAttrItemFab.
            mMono.AorLoadObj(CONST_STARATTRITEM_PATH
     , (starAttrItemFab) =>
     {
         if (this == null|| starAttrItemFab == null)
         {
             return;
         }
         mStarAttrItemFab = starAttrItemFab as GameObject;
         InitAttrList();
     }, ELoadType.Default);
        }


        private void InitAttrList()
        {
            AttributeClass upAttr = null;
            // The rows list the current star's attributes. Below max star, each row's AddValue is
            // set to what the next star's config gives for the same attribute type, so the item
            // can show the increase. At max star AddValue is left as the data already had it.
            if (!Data.IsMaxStar)
            {
                upAttr = Data.GetStarGlobalAttributeByStarLv(Data.star+1);
            }
            List<AttributeEntity> list = Data.GetStarGlobalAttributeByStarLv(Data.star).getAllAttribute();
            StarAttrItem item = null;
            for (int i = 0; i < list.Count; i++)
            {
                if (upAttr!=null)
                {
                    list[i].AddValue = upAttr.GetAttributeByType(list[i].AttrType);
                }

                item = UIUtils.AddChild(mStarAttrItemFab).GetComponent<StarAttrItem>();
                item.transform.SetParent(m_LeftAttPoint, false);

                item.Init(list[i], true);
            }
        }


        /// <summary>
        /// Merges additions into target. An entry matches when both Addtype and AttributeType are equal.
        /// Matched values in additions are added to AddValue and removed from additions. Both lists are
        /// changed in place.
        /// </summary>
        private List<AttributeEntity> MageAttr(List<AttributeEntity> target, List<AttributeEntity> additions)
        {
            // Example: target holds an attack entry, and additions holds a matching attack entry
            // with Value 10 plus an hp entry with Value 5. Attack's AddValue grows by 10 and that
            // addition is removed. The hp entry gets AddValue 5 and Value 0 and is appended,
            // leaving two entries. FindIndex takes only the first match, so a second matching
            // addition is appended as its own entry.
            for (int i = 0; i < target.Count; i++)
            {
                var index = additions.FindIndex(p => { return p.Addtype == target[i].Addtype && p.AttributeType == target[i].AttributeType; });
                if (index != -1)
                {
                    target[i].AddValue += additions[index].Value;
                    additions.RemoveAt(index);
                }
            }

            if(additions.Count>0)
            {
                for (int i = 0; i < additions.Count; i++)
                {
                    additions[i].AddValue = additions[i].Value;
                    additions[i].Value = 0;
                }

                target.AddRange(additions);
            }

            return target;
        }
        #endregion


        /// <summary>
        /// Inside this method mEffect is the parameter, the star's transform, not the field. The
        /// trail starts at local (-100, 300, 0) and moves to the origin over 0.5 seconds. On
        /// arrival the burst loads, call runs, the trail hides and the burst is parented. A timer
        /// of 1 then clears every child of that transform.
        /// </summary>
        private void CreatEffect(Transform mEffect, string path, string name, CallBack call)
        {
            ResourceTool.CreatObj(actionPath, (trail) =>
            {
                trail.transform.SetParent(mEffect, false);
                trail.transform.localPosition = new Vector3(-100, 300, 0);
                var tween = trail.transform.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
                {
                    ResourceTool.CreatObj(showPath, (burst) =>
                    {
                            if (call != null)
                            call();
                        trail.SetActive(false);
                        burst.transform.SetParent(mEffect, false);
                        TimerManager.AddTimer(1, () =>
                        {
                            UIUtils.ClearChildren(mEffect);
                        });
                    }, ELoadType.Default);
                });
            }, ELoadType.Default);

        }
        /// <summary>
        /// Slot i is visible when i &lt; maxStar and filled when i &lt; StarLv. With maxStar 5 and
        /// StarLv 3, slots 0–4 show and slots 0–2 are filled.
        /// </summary>
        private void SetStar(List<Image> m_Starbg, List<Image> m_Star,int maxStar, int StarLv)
        {
            for (int i = 0; i < m_Star.Count; i++)
            {
                if (i>= maxStar)
                {
                    m_Star[i].gameObject.SetActive(false);
                    m_Starbg[i].gameObject.SetActive(false);
                }
                else
                {
                    m_Star[i].gameObject.SetActive(true);
                    m_Starbg[i].gameObject.SetActive(true);

                }
                if (i < StarLv)
                {
                    // Right after an up-star, the newest filled slot StarLv-1 is not enabled here.
                    // It keeps its prior state until the burst callback enables it, and clearing
                    // the flag makes the effect play once per successful upgrade.
                    if(isShowBoomEffect&&i==StarLv-1)
                    {
                        CreatEffect(m_Star[i].transform, showPath, "boom", () =>
                         {
                             m_Star[StarLv-1].enabled = true;
                         }
                        );
                        isShowBoomEffect = false;
                    }
                    else
                    {
                        m_Star[i].enabled = (i < StarLv);
                    }
                   
                }
                else
                {
                    m_Star[i].enabled =false;
                }
            }
        }

        #region ButtonClick
        private void ExchangeClickEvent()
        {
            if (m_MagicDragonTalent != null)
            {
                m_MagicDragonTalent.gameObject.SetActive(false);
            }
            // The config value is split on '+': the first part becomes an integer cost and the
            // second a float passed to the window, so at least two parts are needed. The second
            // cost is the first GetUpStarCost entry, so that list must not be empty.
            GlobalConfig _value = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(95);
            string[] valueList = _value.value.Split('+');
            var nextStarData = Data.GetUpStarCost()[0];

            var addCountList = new CostInfo[] { new CostInfo(StringUtils.Str2Int(valueList[0])),nextStarData };

            // RefreshUI is passed so the window can redraw this tab after an exchange. That path
            // leaves isShowBoomEffect unset, so no star effect plays.
            CallBack callBack = new CallBack(RefreshUI);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonExchangeWindow, ELoadType.Async, addCountList, StringUtils.Str2Float(valueList[1])
                                              , callBack);
        }

        private void UpStarClickEvent()
        {
            if (m_MagicDragonTalent != null)
            {
                m_MagicDragonTalent.gameObject.SetActive(false);
            }
            // When the cost falls short, the drop source of the first cost entry is shown,
            // whichever entry is actually lacking.
            if (!m_Data.IsUpStarCostEnough)
            {
                var costList = m_Data.GetUpStarCost();
                DropSourceModel.Instance.ShowDropSourceInfo(costList[0].ItemInfo);
                return;
            }
            GameNetBase.getNet<MagicDragonNet>().SendMagicDragonUpStar(Data.mSid, SendMessageCallBack);
        }

        bool isShowBoomEffect;
        private void SendMessageCallBack(int star)
        {
            GameAudioManager.Inst.PlayAudioByID(100028);
            // The flag is set before RefreshUI so that SetStar plays the trail and burst on the
            // new top star. m_Data is assigned directly and RefreshUI is then called once
            // explicitly.
            isShowBoomEffect = true;
            m_Data = MagicDragonModel.Instance.GetMagicDragonData(Data.mSid);
            m_Data.SetStar(star);
            RefreshUI();
            MagicDragonDevelopWindow.View.RefreshUI(m_Data);
            // The heroes take the dragon's new star, as they take a dragon unlocked.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnUpdateProp, RoleData.PropModelType.MagicDragon);

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MagicDragonUpStar);
        }

        private void TalentClickEvent()
        {
            int nHightStar = 0;
            if (MagicDragonModel.Instance.BaseDatas.ContainsKey(m_Data.mBaseConfig.id))
            {
                nHightStar = MagicDragonModel.Instance.BaseDatas[m_Data.mBaseConfig.id].star;
            }

            // The panel is created once, parented under TalentPoint and then reused; later clicks
            // reactivate it and reassign Data. The static AorButton.IsDisableAllBtn flag is
            // cleared once the loaded panel is attached.
            if (m_MagicDragonTalent == null)
            {
            ResourceTool.CreatObj("TSUprefabs/MagicDragonDevelopWindow/TalentPanel"
                    , (obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        if (this == null)
                        {
                             GameObject.Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(m_TalentPoint, false);

                        m_MagicDragonTalent = obj.GetComponent<TalentShowPanel>();
                        m_MagicDragonTalent.Data = Data;
                        AorButton.IsDisableAllBtn = false;
                    }, ELoadType.Default);
            }
            else
            {
                m_MagicDragonTalent.gameObject.SetActive(true);

                m_MagicDragonTalent.Data = Data;
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Hiding the tab also hides an open talent panel; the exchange and up-star clicks hide
            // it as well.
            if (m_MagicDragonTalent!=null&& m_MagicDragonTalent.gameObject.activeSelf)
            {
                m_MagicDragonTalent.gameObject.SetActive(false);
            }
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            // The panel is destroyed and the field is nulled, so a later talent click would load a
            // fresh panel.
            if (m_MagicDragonTalent != null)
            {
                GameObject.Destroy(m_MagicDragonTalent.gameObject);
            }
            m_MagicDragonTalent = null;
        }
        #endregion
    }
}
