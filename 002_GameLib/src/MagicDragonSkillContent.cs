/*
 * Drives the skill tab of a dragon panel. It fills a list of skill items from a MagicDragonData
 * and shows the chosen skill's stats, experience bar and upgrade cost. It also sends one-step or
 * ten-step upgrade requests. Setting Data, or receiving a server reply, rebuilds the list through
 * SetSkillItem and the detail through RefreshSkillShow, while clicking an item only redraws the
 * detail. The chosen skill is kept both as m_ChooseData and as m_ChooseIndex, so a rebuilt list
 * reselects the same entry. After an upgrade reply, floating exp tips and effects are loaded
 * asynchronously and placed under the scale and outbreak points.
 */
using System;
using System.Collections.Generic;
using LitJson;
using HonorCore.Config;
using HonorCore.Misc;
using UnityEngine;
using HonorCore.Net;
using HonorCore.Net.Erl;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorFore.App;

namespace GameLib
{
   /// <summary>
   /// Derives from MagicDragonWidget, so Show and Hide go through the shared current-widget slot;
   /// Hide is overridden to also switch off the upgrade effects.
   /// </summary>
   internal class MagicDragonSkillContent : MagicDragonWidget
    {
        MagicDragonData m_Data;
        MagicDragonSkillData m_ChooseData;
        /// <summary>
        /// Starts at 0, so the first skill in the list is chosen when Data is first set; it is
        /// updated on item clicks and read back when the list is rebuilt to reselect the same
        /// entry.
        /// </summary>
        int m_ChooseIndex = 0;

        /// <summary>
        /// Resource paths for asynchronous loaders: the skill item is loaded once per skill on
        /// every list rebuild, and the tips item on every upgrade reply.
        /// </summary>
        public const string CONST_SKILL_ITEM = "TSUprefabs/MagicDragonDevelopWindow/Item/skillItem";
        public const string CONST_TIPS_ITEM = "TSUprefabs/MagicDragonDevelopWindow/Item/tipsItem";

        Transform m_ItemPoint;

        AorText m_Name;
        AorImage m_TypeIcon;
        AorText m_CDLabel;
        AorText m_MagicLabel;
        AorText m_Describe;
        AorText m_UpDescribe;

        Slider m_Slider;
        Transform m_LinePanel;
        /// <summary>
        /// Template cloned once per experience point by RefreshSkillShow to draw tick marks on the
        /// bar.
        /// </summary>
        GameObject m_LinePrefeb;
        AorText m_ExpLabel;
        Transform m_ScalePoint;
        Transform m_OutbreaksPoint;

        AorButton m_OnceBtn;
        AorButton m_TenTimesBtn;
        GameObject m_UpgradePanel;
        AorText m_LimitTips;        
        Transform m_SelectArrow;
        GameObject m_MaxTips;

        MagicDragonSkillCostItem m_OneCost;
        MagicDragonSkillCostItem m_TenCost;

        /// <summary>
        /// Tips prefab cached by AddExpTipsShow; InitTipsItem clones it, so it must be set before
        /// InitTipsItem runs.
        /// </summary>
        GameObject mTipsItemFab;
        /// <summary>
        /// Effect instances created on first use by SetEffect and reused afterwards; they stay null
        /// until then, which is why RefreshSkillShow switches them off with null-conditional calls.
        /// </summary>
        GameObject m_ScaleEffect, m_OutbreaksEffect;

        MonoSwitch mMono;

        /// <summary>
        /// m_Obj must be assigned before Init, since Init looks up every child under it.
        /// </summary>
        public MagicDragonSkillContent(GameObject _obj, MonoSwitch mono)
        {
            m_Obj = _obj;
            mMono = mono;
            Init();          
        }
        /// <summary>
        /// Setting the data rebuilds the skill list and the detail panel at once; if no skill is
        /// chosen yet, the skill at m_ChooseIndex is chosen first.
        /// </summary>
        public MagicDragonData Data
        {
            set
            {
                m_Data = value;
                if (m_ChooseData == null) m_ChooseData = m_Data.SkillList[m_ChooseIndex];
                RefreshUI();
            }
        }

        /// <summary>
        /// Caches the panel's children by fixed hierarchy paths and binds both upgrade buttons to
        /// the shared UpgradeSkillEvent path.
        /// </summary>
        public void Init()
        {
            Transform tran = m_Obj.transform;
            m_ItemPoint = tran.Find("rightInfoPanel/SkillItemPanel/point");

            m_Name = tran.Find("rightInfoPanel/InfoPanel/topInfo/nameAndType/name").GetComponent<AorText>();
            m_TypeIcon = tran.Find("rightInfoPanel/InfoPanel/topInfo/nameAndType/typeIcon").GetComponent<AorImage>();
            m_CDLabel = tran.Find("rightInfoPanel/InfoPanel/topInfo/CD/value").GetComponent<AorText>();
            m_MagicLabel = tran.Find("rightInfoPanel/InfoPanel/topInfo/magic/value").GetComponent<AorText>();
            m_Describe = tran.Find("rightInfoPanel/InfoPanel/describe").GetComponent<AorText>();
            m_UpDescribe = tran.Find("rightInfoPanel/upgradePanel/describe").GetComponent<AorText>();

            m_Slider = tran.Find("rightInfoPanel/upgradePanel/ExpBar/slider").GetComponent<Slider>();
            m_LinePanel = tran.Find("rightInfoPanel/upgradePanel/ExpBar/slider/Fill Area/Panel");
            m_LinePrefeb = tran.Find("rightInfoPanel/upgradePanel/ExpBar/slider/Fill Area/line").gameObject;
            m_ExpLabel = tran.Find("rightInfoPanel/upgradePanel/ExpBar/Lbl_Exp").GetComponent<AorText>();
            m_ScalePoint = tran.Find("rightInfoPanel/upgradePanel/ExpBar/scalePoint");
            m_OutbreaksPoint = tran.Find("rightInfoPanel/upgradePanel/ExpBar/outbreaksPoint");

            m_OnceBtn = tran.Find("rightInfoPanel/upgradePanel/Btn_OnceRoot/Btn_Once").GetComponent<AorButton>();
            m_TenTimesBtn = tran.Find("rightInfoPanel/upgradePanel/Btn_TenTimesRoot/Btn_TenTimes").GetComponent<AorButton>();
            m_UpgradePanel = tran.Find("rightInfoPanel/upgradePanel").gameObject;

            m_LimitTips = tran.Find("rightInfoPanel/limit/lockTips").GetComponent<AorText>();
            m_SelectArrow = tran.Find("rightInfoPanel/InfoPanel/bg/arrow");
            m_MaxTips = tran.Find("rightInfoPanel/limit/maxLv").gameObject;
            m_OneCost = tran.Find("rightInfoPanel/upgradePanel/Btn_OnceRoot/CostRoot/SkillCostItem").GetComponent<MagicDragonSkillCostItem>();
            m_TenCost = tran.Find("rightInfoPanel/upgradePanel/Btn_TenTimesRoot/CostRoot/SkillCostItem").GetComponent<MagicDragonSkillCostItem>();

            m_OnceBtn.onClick.AddListener(OnceBtnClickEvent);
            m_TenTimesBtn.onClick.AddListener(TenTimesCliclEvent);
        }

        /// <summary>
        /// Full redraw: the list is rebuilt first, then the detail panel for m_ChooseData.
        /// </summary>
        void RefreshUI()
        {
            SetSkillItem();
            RefreshSkillShow();
        }

        /// <summary>
        /// Fills the detail panel for m_ChooseData and decides which bottom section shows; the
        /// description and lock texts are reset first so text from a previously chosen skill does
        /// not linger.
        /// </summary>
        void RefreshSkillShow()
        {
            m_Name.text = m_ChooseData.ConfigData.SkillName;
            m_CDLabel.text = m_ChooseData.CooldownTime.ToString();
            m_MagicLabel.text = m_ChooseData.MagicCost.ToString();
            m_Describe.text = m_ChooseData.Describe;
            m_UpDescribe.text = "";

            ExperienceUtils utils = m_ChooseData.GetExperienceUtils();
            m_Slider.minValue = 0;
            // The exp needed for the next level becomes the slider range, and the value is the exp
            // already gained within the current level, so the bar shows progress toward the next
            // level rather than total exp.
            long max = utils.GetUpLvNeedExpByLv(m_ChooseData.GetLv());
            m_Slider.maxValue = max;
            m_Slider.value = utils.GetCurrentLvHaveExp(m_ChooseData.Exp);
            //刷新节点
            UIUtils.ClearChildren(m_LinePanel);
            // One tick per exp point after the old ones are cleared: if the next level needs 5
            // exp, five line clones are added under m_LinePanel.
            for (int i = 0; i < max; i++)
            {
                GameObject line = UIUtils.AddChild(m_LinePrefeb);
                line.transform.SetParent(m_LinePanel, false);
                line.SetActive(true);
            }
            m_ExpLabel.text = utils.GetExpBarStr(m_ChooseData.Exp);
            m_LimitTips.text = "";

            SetCost();//刷新道具需求

            bool isUp = m_ChooseData.IsUp;
            // Effects from an earlier upgrade are switched off whenever the detail is redrawn.
            m_ScaleEffect?.SetActive(false);
            m_OutbreaksEffect?.SetActive(false);

            // Max-level and locked skills both hide the upgrade panel and return early; the
            // max-level check comes first, so a maxed skill shows the max tip rather than the lock
            // text.
            if (m_ChooseData.IsMaxLv)
            {
                m_UpgradePanel.SetActive(false);
                m_MaxTips.SetActive(true);
                return;
            }
            m_MaxTips.SetActive(false);

            if (!m_ChooseData.IsUnlock)
            {
                m_UpgradePanel.SetActive(false);
                m_LimitTips.text = Lang.get("MagicDragon_Tab_29", m_ChooseData.ConfigData.UnlockLv);
                return;
            }

          // Reached only for an unlocked skill below max level.
          m_UpgradePanel.SetActive(true);
          m_MaxTips.transform.parent.gameObject.SetActive(true);
            int lv = m_ChooseData.IsLimitToDragon;
        }

        /// <summary>
        /// Only the first cost entry is used. The ten-times cost is the single-step need multiplied
        /// by 10 for the same item sid, so a need of 3 shows as 30.
        /// </summary>
        void SetCost()
        {
            List<CostInfo> costList = m_ChooseData.GetUpgradeCost();
            m_OneCost.InitOfDragon(costList[0]);

            CostInfo tenCost = new CostInfo(costList[0].ItemInfo.sid);
            tenCost.NeedCount = costList[0].NeedCount * 10;
            m_TenCost.InitOfDragon (tenCost);
        }

        //刷新技能列表
        void SetSkillItem()
        {
            // Old items are removed at once so they are not mixed with the new ones when the
            // asynchronous loads below complete.
            UIUtils.ClearChildrenImmediate(m_ItemPoint);

            List<MagicDragonSkillData> SkillList = m_Data.SkillList;
            for (int i = 0; i < SkillList.Count; i++)
            {
                // Copied per iteration so each load callback sees its own index, not the loop's
                // final value.
                int index = i;
                ResourceTool.CreatObj(CONST_SKILL_ITEM, (GameObject obj) =>
                  {
                      if (obj == null) return;
                      // The widget root may be gone by the time the load completes; the new item
                      // is then destroyed instead of being parented.
                      if (m_Obj == null)
                      {
                          UnityEngine.Object.Destroy(obj);
                          return;
                      }

                   obj.transform.SetParent(m_ItemPoint,false); 
                      
                      obj.transform.localScale = Vector3.one;
                      obj.SetActive(true);
                      MagicDragonSkillItem skillItem = obj.transform.GetComponent<MagicDragonSkillItem>();
                      skillItem.index = index;
                      skillItem.Data = SkillList[index];
                      skillItem.ClickCallBack = OnSkillItemClickEvent;

                      if (m_ChooseIndex == skillItem.index)//保持刷新前的技能项选中状态
                      {
                        // Forces layout so the new item's position is current before it is marked
                        // selected.
                        Canvas.ForceUpdateCanvases();
                          skillItem.SetSelect();
                      }

                  });
            }
        }

        /// <summary>
        /// Relies on SkillItemBase.ChooseItem already pointing at the clicked item. The arrow moves
        /// to that item's x only, keeping its own y and z, and the item's index is stored so a
        /// later list rebuild reselects it. Only the detail is redrawn here.
        /// </summary>
        void OnSkillItemClickEvent(MagicDragonSkillData _data)
        {
            m_SelectArrow.transform.position = new Vector3(SkillItemBase.ChooseItem.transform.position.x, m_SelectArrow.transform.position.y, m_SelectArrow.transform.position.z);
            m_ChooseData = _data;
            m_ChooseIndex=SkillItemBase.ChooseItem.index;

            RefreshSkillShow();
        }

        void OnceBtnClickEvent()
        {
            UpgradeSkillEvent(false);
        }

        void TenTimesCliclEvent()
        {
            UpgradeSkillEvent(true);
        }

        /// <summary>
        /// Checks run in order: locked, max level, dragon level limit, then item cost, and each
        /// failure returns without sending. For the dragon level limit, a non-zero value is the
        /// level reported in the message. The request carries the dragon sid, the skill index and a
        /// count of 10 or 1, and the reply goes to SendMessageCallBack.
        /// </summary>
        void UpgradeSkillEvent(bool _IsTen)
        {
            if (m_ChooseData == null) return;

            if (!m_ChooseData.IsUnlock)//技能是否解锁
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_29", m_ChooseData.ConfigData.UnlockLv), 0.5f);
                return;
            }

            if (m_ChooseData.IsMaxLv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_28"), 0.5f);
                return;
            }

            int lv = m_ChooseData.IsLimitToDragon;
            if (lv != 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_27", lv), 0.5f);
                return;
            }

            if (!m_ChooseData.CostIsEnough(true))
            {
                return;
            }  
            GameNetBase.getNet<MagicDragonNet>().SendMagicDragonUpSkillLevel(m_Data.mSid, m_ChooseData.Index, _IsTen ? 10 : 1, SendMessageCallBack);      
        }

        /// <summary>
        /// Reply element 0 is read as the skill's new total exp, and element 1 as the value shown
        /// in the tips. The level is read before the exp is applied so it can be compared
        /// afterwards.
        /// </summary>
        void SendMessageCallBack(ErlArray array)
        {
            int oldLv = m_ChooseData.GetLv();

            long exp = StringUtils.Str2Long(array.Value[0].GetValueString());
            // Dragon data is fetched again from the model by sid. The new exp is then written both
            // into it and into m_ChooseData before the list and detail are redrawn.
            m_Data = MagicDragonModel.Instance.GetMagicDragonData(m_Data.mSid);
            m_Data.SetSkillExp(m_ChooseData.ConfigData.id, exp);
            m_ChooseData.Exp= exp;       
            SetSkillItem();
            RefreshSkillShow();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MagicDragonSkillUp);
            // On a level-up, the result window opens with m_ChooseData as its start argument and
            // the tips play without the bar effect; otherwise the tips also trigger the effect.
            if (m_ChooseData.GetLv() > oldLv)
            {               
                AddExpTipsShow(StringUtils.Str2Int(array.Value[1].GetValueString()));
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.MagicDragonSkillWindow, ELoadType.Default, m_ChooseData);
            }
            else
            {               
                AddExpTipsShow(StringUtils.Str2Int(array.Value[1].GetValueString()), true);
            }
        }

        /// <summary>
        /// Loads the tips prefab on every call. Unless the widget root is gone or the load failed,
        /// it caches the prefab and builds the tips from it.
        /// </summary>
        void AddExpTipsShow(int value, bool isShowEffect = false)
        {
            mMono.AorLoadObj(CONST_TIPS_ITEM,
                (UnityEngine.Object tipsItemFab) =>
                {
                    if (m_Obj == null||tipsItemFab==null)
                    {
                        return;
                    }
                    mTipsItemFab = tipsItemFab as GameObject;
                    InitTipsItem(value, isShowEffect);
                });
        }        
        /// <summary>
        /// A green tip is always placed under the scale point. A value above 1 adds an orange tip
        /// under the outbreak point and plays a different sound than a value of 1 or less. With
        /// isShowEffect set, the scale effect plays, and for values above 1 the outbreak effect
        /// plays too.
        /// </summary>
        void InitTipsItem(int value,  bool isShowEffect = false)
        {
            TipsItem item = UIUtils.AddChild(mTipsItemFab).GetComponent<TipsItem>();
            item.transform.SetParent(m_ScalePoint, false);
            item.Tips= ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green, Lang.get("MagicDragon_Tab_44", value));
            if (isShowEffect) SetEffect(true);
            if (value > 1)
            {
                GameAudioManager.Inst.PlayAudioByID(100030);
                item = UIUtils.AddChild(mTipsItemFab).GetComponent<TipsItem>();
                item.transform.SetParent(m_OutbreaksPoint, false);
                if (isShowEffect) SetEffect(false);
                item.Tips = ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, Lang.get("MagicDragon_Tab_45", value));
            }
            else
            {
                GameAudioManager.Inst.PlayAudioByID(100029);
            }
        }

        /// <summary>
        /// An existing effect is restarted by switching it off and then on. The first call for each
        /// kind loads the effect asynchronously, stores it in the matching field and parents it
        /// under the matching point, so later calls take the restart path.
        /// </summary>
        void SetEffect(bool isScale)
        {
            if (isScale&&m_ScaleEffect != null)
            {
                m_ScaleEffect.SetActive(false);
                m_ScaleEffect.SetActive(true);
                return;
            }
            else if(!isScale && m_OutbreaksEffect != null)
            {
                m_OutbreaksEffect.SetActive(false);
                m_OutbreaksEffect.SetActive(true);
                return;
            }
            ResourceTool.CreatObj("Effect/uiEffect/UI_molongshengxing_effect/molong_skillup_effect", (GameObject obj) =>
            {
                if (obj == null) return;
                if (this == null)
                {
                    UnityEngine.Object.Destroy(obj);
                    return;
                }

                if (isScale)
                {
                    m_ScaleEffect = obj;
                }
                else
                {
                    m_OutbreaksEffect = obj;
                }
                obj.transform.SetParent(isScale?m_ScalePoint:m_OutbreaksPoint, false);              
                obj.SetActive(true);                

            });
        }      

        /// <summary>
        /// Effects are switched off before the base Hide deactivates the root and clears the
        /// current-widget slot.
        /// </summary>
        public override void Hide()
        {
            if (m_ScaleEffect != null)
            {
                m_ScaleEffect.SetActive(false);
            }
            if (m_OutbreaksEffect != null)
            {
                m_OutbreaksEffect.SetActive(false);
            }
            base.Hide();
        }
    }
}
