/*
 * Runs the dragon level-up tab. The constructor finds its child widgets by fixed paths and hooks
 * the once and five-times buttons. Each assignment to Data redraws combat power, the level label,
 * the exp bar, the max-level tip and the attribute rows. Either button goes through
 * UpgradeLvEvent, which checks the exp pool, the player-level cap and max level before sending an
 * upgrade request for a count of 1 or 5. The reply handler re-reads the dragon from
 * MagicDragonModel, animates the bar from the old exp to the returned one, rebuilds the attribute
 * rows, refreshes the develop window and raises prop and red-point events.
 */
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net;
using HonorFore.App;


namespace GameLib
{
    internal class MagicDragonUpLevelContent : MagicDragonWidget
    {
        public const string CONST_ATTRIBUTE_ITEM = "TSUprefabs/MagicDragonDevelopWindow/Item/upLvAttrItem";
        public const string CONST_MAGICDRAGON_INFO = "TSUprefabs/MagicDragonDevelopWindow/Item/MagicDragonInfoItem";

        private GameObject mAttributeItemFab;

        AorText m_LvLabel;
        ExperienceBar m_Expbar;
        Transform m_AttriPoint;
        AorButton m_OnceBtn;
        AorButton m_FiveTimesBtn;
        AorText m_PowerText;
        GameObject m_MaxTips;

        MagicDragonData m_Data;
        public MagicDragonData Data {
            get { return m_Data; }
            set {
                m_Data = value;
                RefreshUI();
            }
        }

        ExperienceUtils m_ExpUtils;
        /// <summary>
        /// Holds the most recently constructed content: each constructor call overwrites it, so
        /// with several instances only the last one is reachable.
        /// </summary>
        private static MagicDragonUpLevelContent m_Instance;
        public static MagicDragonUpLevelContent Instance
        {
            get
            {
                return m_Instance;
            }
        }

        HonorFore.App.MonoSwitch mMono;
        public MagicDragonUpLevelContent(GameObject obj, HonorFore.App.MonoSwitch mono)
        {
            // The child paths are fixed. If a child is missing, Find returns null and the
            // GetComponent call after it throws.
            m_Obj = obj;
            Transform tr = m_Obj.transform;
            mMono = mono;
            m_LvLabel = tr.Find("rightInfoPanel/expInfo/lvLabel").GetComponent<AorText>();
            m_Expbar = tr.Find("rightInfoPanel/expInfo/ExpBar").GetComponent<ExperienceBar>();
            m_AttriPoint = tr.Find("rightInfoPanel/AttributeInfo/point");
            m_OnceBtn = tr.Find("rightInfoPanel/BtnPanl/Btn_OnceRoot/Btn_Once").GetComponent<AorButton>();
            m_FiveTimesBtn = tr.Find("rightInfoPanel/BtnPanl/Btn_FiveTimes").GetComponent<AorButton>();
            m_PowerText = tr.Find("rightInfoPanel/powerPanel/Panel/value").GetComponent<AorText>();
            m_MaxTips = tr.Find("rightInfoPanel/MaxLvTips").gameObject;
            m_OnceBtn.onClick.AddListener(OneKeyClickBtn);
            m_FiveTimesBtn.onClick.AddListener(FiveTimesBtnClickEvent);
            m_Instance = this;
        }

        private void RefreshUI()
        {
            m_PowerText.text = m_Data.Fight.ToString();
            m_LvLabel.text =Lang.get("MagicDragon_Tab_10",m_Data.lv);
            m_ExpUtils = m_Data.ExpLvInfo;
            // ExpInfo's first argument is the previous exp, which the upgrade reply passes in. A
            // plain refresh passes -1 there instead.
            m_Expbar.Init(new ExpInfo(-1, m_Data.exp, m_ExpUtils));
            // Max level is judged from the level that the exp table derives from exp, not from lv.
            bool isMaxlv = m_ExpUtils.IsMaxlv(m_ExpUtils.GetLvByExp(m_Data.exp));
            m_MaxTips.SetActive(isMaxlv);
            // The parent here is BtnPanl, which also holds the once button's root. At max level
            // both buttons therefore hide while the tip shows.
            m_FiveTimesBtn.transform.parent.gameObject.SetActive(!isMaxlv);
            var list = m_Data.GetMagicDragonBattleAttributeByLv(m_Data.lv).getAllAttribute();

            SetAttribute(list);
        }

        private void SetAttribute(List<AttributeEntity> list)
        {
           UIUtils.ClearChildren(m_AttriPoint);
            // The old rows are cleared at once, but new rows are added only when the prefab load
            // completes. The prefab is kept in mAttributeItemFab, which InitAttributeItem reads,
            // so that method can only run after the load.
            mMono.AorLoadObj(CONST_ATTRIBUTE_ITEM, (attributeItemFab) =>
            {
                if (m_Obj == null|| attributeItemFab==null)
                {
                    return;
                }
                mAttributeItemFab = attributeItemFab as GameObject;
                InitAttributeItem(list);
            }, ELoadType.Default);
        }

        private void InitAttributeItem(List<AttributeEntity> list)
        {
            foreach (var attr in list)
            {
                var attrItemFab = UIUtils.AddChild(mAttributeItemFab);
                attrItemFab.transform.SetParent(m_AttriPoint, false);
                attrItemFab.SetActive(true);
                InitForUpLv(attr, attrItemFab.transform.Find("title").GetComponent<AorText>(), attrItemFab.transform.Find("value").GetComponent<AorText>());
            }
        }

        private void InitForUpLv(AttributeEntity attr, AorText title, AorText value)
        {
            // Types are compared as strings against enum names. Attack and defence get hero
            // language keys, and any other type is itself used as the key.
            if(attr.AttributeType==PropType.attack.ToString())
            {
                title.text = Lang.get("HeroAttack");
            }
            else  if(attr.AttributeType==PropType.defence.ToString())
            {
                title.text = Lang.get("HeroDefence");
            }
            else
            {
                title.text = Lang.get(attr.AttributeType);
            }
            value.text = attr.GetValueDes();
        }


        private void OneKeyClickBtn()
        {
            UpgradeLvEvent(true);
        }

        private void FiveTimesBtnClickEvent()
        {
            UpgradeLvEvent(false);
        }

        private void UpgradeLvEvent(bool IsOneKey)
        {
            // The checks run in order and each one stops the upgrade. An exp pool below 1 shows
            // where to get the item, a dragon level at or above the player's level shows one
            // message, and max level shows another.
            if (PlayerModel.Inst.GetCoinCount(ResType.Res_MagicDragonExpPool) < 1)
            {
                DropSourceModel.Instance.ShowDropSourceInfo(ItemData.GetNewItemData(90018));
                return;
            }

            if (Data.lv >= PlayerModel.Inst.Lv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_11"), 0.5f, 0);
                return;
            }
            if (Data.IsMaxLv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_12"), 0.5f, 0);
                return;
            }
            // The once button sends a count of 1 and the five-times button sends 5.
            // SendMessageCallBack then receives the resulting exp.
            GameNetBase.getNet<MagicDragonNet>().SendMagicDragonUpLevel(Data.mSid, IsOneKey ? 1 : 5, SendMessageCallBack);
        }

        private void SendMessageCallBack(long exp)
        {
            GameAudioManager.Inst.PlayAudioByID(100027);

            // oldExp is read before m_Data is replaced so that the bar can animate from it. m_Data
            // is set directly rather than through Data, because the setter's RefreshUI would
            // re-init the bar with -1 and lose that starting point.
            long oldExp = m_Data.exp;
            m_Data = MagicDragonModel.Instance.GetMagicDragonData(Data.mSid);

            m_Data.SetExp(exp);
            // One handler writes m_Data.lv to the label and the other writes whatever level the
            // bar passes. m_ExpUtils is still the table from the last RefreshUI.
            m_Expbar.Init(new ExpInfo(oldExp, exp, m_ExpUtils), () =>
            {
                m_LvLabel.text = Lang.get("MagicDragon_Tab_10", m_Data.lv);
            },
                (lv) =>
                {
                    m_LvLabel.text = Lang.get("MagicDragon_Tab_10", lv);
                });
           var list = m_Data.GetMagicDragonBattleAttributeByLv(m_Data.lv).getAllAttribute();
            SetAttribute(list);

            // RefreshUI's max-level handling is repeated here because RefreshUI is not called on
            // this path.
            bool isMaxlv = m_ExpUtils.IsMaxlv(m_ExpUtils.GetLvByExp(m_Data.exp));
            m_MaxTips.SetActive(isMaxlv);
            m_FiveTimesBtn.transform.parent.gameObject.SetActive(!isMaxlv);

            MagicDragonDevelopWindow.View.RefreshUI(m_Data);
            // The heroes take the dragon's new level, as they take a dragon unlocked.
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnUpdateProp, RoleData.PropModelType.MagicDragon);

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MagicDragonUpLevel);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MagicDragonSkillUp);
        }
    }

    public class DragonUpLvAttrItem
    {
        AorText m_Title;
        AorText m_Value;

    }
}
