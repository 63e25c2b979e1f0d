/*
 * Fills a hero detail panel from one RoleData: level and experience bar, combat power, troop type,
 * aptitude, a main attribute grid, a full attribute list and a row of skill buttons. OnShowRole
 * looks the role up by uid, collapses the detailed attribute view, then calls RoleExpUpdate and
 * UpdateView; UpdateView rebuilds attributes through InitAttribute and binds one SkillBtnItem per
 * skill. Attribute rows and skill buttons are kept in lists and reused on later refreshes rather
 * than recreated. The constructor subscribes UpdateView to stage, star, level and skill-level
 * events and OnExit removes them; UpdateView reads m_RoleData, which only OnShowRole assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Config;
using DG.Tweening;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;

#pragma warning disable 1591
namespace GameLib
{
    internal class HeroWindowInfo : HeroChildPanel
    {
        private GameObject m_objWgt;
        private HeroWindow m_parent;
        private Transform mMax;
        private RoleData m_RoleData;

        private GridLayoutGroup mainAttrGrid;
        private Transform attribute_Hero;
        private Transform attribute_Soldier;
        private AorButton mHideBtn;
        private AorButton mHideInfoBtn;
        private Transform mMask;
        private Transform mAttInfoRoot;
        private Transform mAttributeItem;
        private Transform mAttributeInfoItem;
        private Transform mSkillItem;
        private Transform mSkillRoot;



        private AorText mFighText;
        private AorText mHeroTypeText;
        private AorImage mHeroTypeIcon;
        private AorText mHeroAptitude;

        private int m_oldFighting;

        /// <summary>
        /// The four attributes shown in the compact grid; their order is the order of the grid
        /// cells.
        /// </summary>
        private List<PropType> mainProps = new List<PropType>() { PropType.attack, PropType.hp, PropType.defence, PropType.soldier_num };
        /// <summary>
        /// Every attribute listed in the expanded view; InitAttribute splits it into a hero group
        /// and a soldier group using IsHeroType.
        /// </summary>
        private List<PropType> allProps = new List<PropType> {
            PropType.attack,
            PropType.hp,
            PropType.defence,
            PropType.soldier_num,
            PropType.s_attack,
            PropType.s_defence,
            PropType.hit,
            PropType.dodge,
            PropType.crit,
            PropType.tenacity,
            PropType.AttackSpeed,
            PropType.moveSpeed,
            PropType.attackRange,
            PropType.anger,
            PropType.angerSpeed,
            PropType.PugongReduction,
            PropType.PugongRate,
            PropType.SkillReduction,
            PropType.SkillRate
        };

        /// <summary>
        /// Attributes stored as fractions and shown multiplied by 100 with a "%" suffix, e.g. 0.15
        /// becomes "15%". The formatting is applied only in the hero group loop of InitAttribute.
        /// </summary>
        private List<PropType> PercentList = new List<PropType>()
        {
            PropType.PugongReduction,
            PropType.PugongRate,
            PropType.SkillReduction,
            PropType.SkillRate,
            PropType.Vampire
        };

        private Transform mBtn_Close;

        private bool m_onlyShow = false;

        private AorText _lv;
        private Slider _expSlider;
        private AorText _lvExp;
        private AorButton mBtn_OpenLevel;
        private GameObject mUpLevelRed;

        /// <summary>
        /// Only s_attack and s_defence count as soldier attributes. With allProps as shown, 17
        /// entries go to the hero group and 2 to the soldier group.
        /// </summary>
        private bool IsHeroType(PropType propType)
        {
            if (propType == PropType.s_attack || propType == PropType.s_defence)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves every widget by a fixed child path under obj, so the prefab hierarchy must
        /// match these paths. It also hooks the buttons and registers the global event handlers
        /// that OnExit removes.
        /// </summary>
        public HeroWindowInfo(GameObject obj, HeroWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;
            mMax = UIUtils.GetChild(m_objWgt.transform, "Level/Max");
            _lv = m_objWgt.transform.Find("Level/Lbl_Level").GetComponent<AorText>();
            _expSlider = m_objWgt.transform.Find("Level/Sld_Exp").GetComponent<Slider>();
            _lvExp = m_objWgt.transform.Find("Level/Sld_Exp/Lbl_Exp").GetComponent<AorText>();
            mainAttrGrid = UIUtils.GetChild<GridLayoutGroup>(m_objWgt, "Attr/Mask/Content/Grid_Attr");
            attribute_Hero = UIUtils.GetChild(m_objWgt.transform, "Attr/AttInfo/Content/ScrollList/Content/Grid_Attr_Hero");
            attribute_Soldier = UIUtils.GetChild(m_objWgt.transform, "Attr/AttInfo/Content/ScrollList/Content/Grid_Attr_Soldier");
            mHideBtn = UIUtils.GetChild<AorButton>(m_objWgt, "Attr/Mask/Content/hideBtn");
            mHideInfoBtn = UIUtils.GetChild<AorButton>(m_objWgt, "Attr/AttInfo/Content/hideBtn");
            mAttributeItem = UIUtils.GetChild(m_objWgt.transform, "Prefab/AttItem");
            mAttributeInfoItem = UIUtils.GetChild(m_objWgt.transform, "Prefab/AttInfoItem");
            mSkillRoot = UIUtils.GetChild(m_objWgt.transform, "Skill");
            mSkillItem = UIUtils.GetChild(m_objWgt.transform, "Prefab/SkillItem"); ;
            mMask = UIUtils.GetChild(m_objWgt.transform, "Attr/Mask");
            mAttInfoRoot = UIUtils.GetChild(m_objWgt.transform, "Attr/AttInfo");
            mBtn_OpenLevel = UIUtils.GetChild<AorButton>(m_objWgt, "Level/Btn_OpenLevel");
            mUpLevelRed = UIUtils.GetChild(m_objWgt, "Level/Btn_OpenLevel/Tip");
            mFighText = UIUtils.GetChild<AorText>(m_objWgt, "Fight/FightText");

            //兵种
            mHeroTypeText = UIUtils.GetChild<AorText>(m_objWgt, "Army/Bg_1/Text");
            mHeroTypeIcon = UIUtils.GetChild<AorImage>(m_objWgt, "Army/Image");
            //天赋
            mHeroAptitude = UIUtils.GetChild<AorText>(m_objWgt, "aptitude/Bg_1/Text");

            // The two attribute panels get separate background textures, one for the compact view
            // and one for the expanded view.
            AorRawImage m_attr = UIUtils.GetChild<AorRawImage>(m_objWgt, "Attr/Mask/Content");
            m_attr.LoadImage("Texture/Common/bg_role_02");

            AorRawImage m_attrInfo = UIUtils.GetChild<AorRawImage>(m_objWgt, "Attr/AttInfo/Content");
            m_attrInfo.LoadImage("Texture/Common/bg_role_03");

            mHideBtn.onClick.AddListener(HideBtnClick);
            mHideInfoBtn.onClick.AddListener(HideInfoBtnClick);
            // Each handler registered here has a matching RemoveEvent in OnExit; add new
            // subscriptions in both places.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnTickOut, TickOut);
            mBtn_OpenLevel.onClick.AddListener(OpenLevelWindow);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStage, UpdateView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStar, UpdateView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, UpdateView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.SkillLevelUp, UpdateView);
        }

        /// <summary>
        /// Opens the expanded attribute view. It rebuilds the scroll content layout first so its
        /// size is current when shown, hides the compact view, then grows the expanded view from Y
        /// scale 0 to 1 over 0.2 seconds.
        /// </summary>
        private void HideBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            var oneScrollRect = m_objWgt.transform.Find("Attr/AttInfo/Content/ScrollList/Content") as RectTransform;
            if (oneScrollRect != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(oneScrollRect);
            }
            mMask.gameObject.SetActive(false);
            mAttInfoRoot.gameObject.SetActive(true);
            mAttInfoRoot.localScale = new Vector3(mAttInfoRoot.localScale.x, 0, mAttInfoRoot.localScale.z);
            mAttInfoRoot.DOScaleY(1, 0.2f);
        }

        /// <summary>
        /// Reverses HideBtnClick. The compact view reappears at once, and the expanded view shrinks
        /// to Y scale 0 and is deactivated only when the tween completes.
        /// </summary>
        private void HideInfoBtnClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            mMask.gameObject.SetActive(true);

            mAttInfoRoot.DOScaleY(0, 0.2f).OnComplete(() =>
            {
                mAttInfoRoot.gameObject.SetActive(false);
            });
        }

        private void OpenLevelWindow()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroUpLevelWindow, ELoadType.Async, m_RoleData);
        }

        #region 属性
        /// <summary>
        /// Writes m_RoleData's attributes into three row lists. Each loop reuses an existing row at
        /// index i and instantiates a new one from the prefab only when the list is still short, so
        /// repeated refreshes do not add duplicate rows.
        /// </summary>
        private void InitAttribute()
        {
            GameObject go;
            int i;
            for (i = 0; i < mainProps.Count; i++)
            {
                // The list grows one element per new index, so reaching index == Count means this
                // row does not exist yet.
                if (i == mainPropItems.Count)
                {
                    go = UIUtils.AddChild(mAttributeItem.gameObject, mainAttrGrid.transform);
                    mainPropItems.Add(go);
                }
                else
                {
                    go = mainPropItems[i];
                }
                Text t_text = go.transform.Find("Value").GetComponent<AorText>();
                AorImage t_icon = go.transform.Find("Icon").GetComponent<AorImage>();
                // Icon sprite names come from the enum name, e.g. PropType.attack loads
                // "icon_attack".
                t_icon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + mainProps[i].ToString(), (icon) =>
                {
                    icon.SetNativeSize();
                });

                double value = m_RoleData.GetPropByType(mainProps[i]);
                string valueStr = value.ToString();
                // Values of 1000 or more are shown in thousands, cut (not rounded) to two
                // decimals. For example 12345 → 12.34500 → "12.34k", and 1999.9 → 1.99990 →
                // "1.99k".
                if (value>=1000)
                {
                    valueStr = (value / 1000.0f).ToString("f5");
                    var index= valueStr.IndexOf('.');
                    valueStr = valueStr.Substring(0, index + 3)+"k";
                }
                t_text.text = valueStr;

            }
            // The split is recomputed on every call from allProps; the hero rows go under
            // attribute_Hero and the soldier rows under attribute_Soldier.
            List<PropType> PropType_Hero = new List<PropType>();
            List<PropType> PropTyep_Malison = new List<PropType>();

            for (i = 0; i < allProps.Count; i++)
            {
                if (IsHeroType(allProps[i]))
                {
                    PropType_Hero.Add(allProps[i]);
                }
                else
                {
                    PropTyep_Malison.Add(allProps[i]);
                }
            }

            // Hero rows show a localized name and the value, with percent formatting for
            // PercentList members.
            for (i = 0; i < PropType_Hero.Count; i++)
            {
                if (i >= propList_Hero.Count)
                {
                    go = UIUtils.AddChild(mAttributeInfoItem.gameObject, attribute_Hero.transform);
                    propList_Hero.Add(go);
                }
                else
                {
                    go = propList_Hero[i];
                }

                Text t_type = go.transform.Find("Type").GetComponent<AorText>();
                Text t_value = go.transform.Find("Value").GetComponent<AorText>();
                t_type.text = Lang.get(PropType_Hero[i].ToString());

                bool isPercent = PercentList.Contains(PropType_Hero[i]);
                double tmpNum = m_RoleData.GetPropByType(PropType_Hero[i]);
                if (isPercent)
                {
                    tmpNum = tmpNum * 100f;
                }

                t_value.text = tmpNum.ToString() + (isPercent ? "%" : "");
            }

            // Soldier rows print the raw value with no percent handling.
            for (i = 0; i < PropTyep_Malison.Count; i++)
            {
                if (i >= propList_Soldier.Count)
                {
                    go = UIUtils.AddChild(mAttributeInfoItem.gameObject, attribute_Soldier.transform);
                    propList_Soldier.Add(go);
                }
                else
                {
                    go = propList_Soldier[i];
                }

                Text t_type = go.transform.Find("Type").GetComponent<AorText>();
                Text t_value = go.transform.Find("Value").GetComponent<AorText>();

                t_type.text = Lang.get(PropTyep_Malison[i].ToString());
                t_value.text = m_RoleData.GetPropByType(PropTyep_Malison[i]).ToString();
            }
        }
        #endregion

        /// <summary>
        /// Experience is cumulative. The RoleExpConfig for Lv-1 gives the total at which the
        /// current level began, and the config for Lv gives the total needed for the next level.
        /// The bar shows only the part within the current level.
        /// </summary>
        public void RoleExpUpdate(params object[] args)
        {
            bool refresh = false;
            if (args.Length>0)
                refresh = (bool)args[0];
            
            long expOld = 0;
            // At level 1 there is no previous entry, so the level starts at 0 experience.
            if (m_RoleData.Lv > 1)
            {
                RoleExpConfig oldConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv - 1);
                expOld = oldConfig.Exp;
            }

            RoleExpConfig expConfig = ConfigManager.Instance.GetConfigFromDic<RoleExpConfig>(m_RoleData.Lv);
            // Example: Lv 3, config(2).Exp = 300, config(3).Exp = 800, Exp = 550 → text "250/500"
            // and slider 0.5.
            _lvExp.text = (m_RoleData.Exp - expOld) + "/" + (expConfig.Exp - expOld);
            float l_value = (float)(m_RoleData.Exp - expOld) / (float)(expConfig.Exp - expOld);
            _expSlider.value = l_value;
            mMax.gameObject.SetActive(m_RoleData.Lv >= m_RoleData.MaxLv);
            _lvExp.gameObject.SetActive(true);
            // At or above MaxLv the numeric text is hidden, the Max marker is shown and the bar is
            // drawn full whatever the ratio above gave.
            if (m_RoleData.Lv >= m_RoleData.MaxLv)
            {
                _lvExp.gameObject.SetActive(false);
                mMax.gameObject.SetActive(true);
                _expSlider.value = 1.0f;
            }
        }


        /// <summary>
        /// Refreshes everything except the experience bar. It takes params so it can be registered
        /// directly as a global event handler; the arguments are ignored.
        /// </summary>
        public void UpdateView(params object[] args)
        {
            m_oldFighting = m_RoleData.Fighting;
            //更新属性
            InitAttribute();
            _lv.text = Lang.get("Common_Level_4", m_RoleData.Lv);
            mFighText.text = m_RoleData.Fighting.ToString();
            // The troop type label key is built by appending commanderType to "HeroPos", and the
            // same type selects the icon sprite.
            mHeroTypeText.text = Lang.get("HeroPos" + m_RoleData.baseConfig.commanderType);
            mHeroTypeIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetSoldierSpriteNameByType(m_RoleData.baseConfig.commanderType),
                (image) =>
                {
                    image.SetNativeSize();
                });
            mHeroAptitude.text = m_RoleData.baseConfig.aptitude.ToString();
            //处理技能信息
            for (int i = 0; i < m_RoleData.mSkillDatas.Length; i++)
            {
                var skillData = m_RoleData.mSkillDatas[i];
                if (skillData == null)
                {
                    continue;
                }
                // A skill is open once the hero's Stage reaches the skill's openCondition. Locked
                // skills are still shown, grayed and without level text.
                bool isOpen = m_RoleData.Stage >= skillData.baseData.openCondition;
                //1.获取当前数据
                if (mSkillBtnItem.Count <= i)
                {
                    GameObject go = null;
                    go = UIUtils.AddChild(mSkillItem.gameObject, mSkillRoot);
                    SkillBtnItem mItem = new SkillBtnItem(go);
                    mItem.InitData(skillData, isOpen, SkillItemClick);
                    mSkillBtnItem.Add(mItem);
                }
                else
                {
                    mSkillBtnItem[i].InitData(skillData, isOpen, SkillItemClick);
                    // 2.ui 的更新
                }
            }
            // The red dot on the level button follows RoleData.CheckUpLevel.
            mUpLevelRed.SetActive(m_RoleData.CheckUpLevel());
        }

        //技能点击后，查看详细界面信息
        private void SkillItemClick(SkillData mData)
        {
            // Opens the skill detail window with the clicked skill and the current role.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroWindowSkill, ELoadType.Async, mData, m_RoleData);
        }


        private List<GameObject> mainPropItems = new List<GameObject>();
        private List<GameObject> propList_Hero = new List<GameObject>();
        private List<GameObject> propList_Soldier = new List<GameObject>();

        //技能数组 
        private List<SkillBtnItem> mSkillBtnItem = new List<SkillBtnItem>();

        private int tempLv = 1;


        //新接口实现
        public void OnShowRole(long sid, string uid, bool onlyShow = false)
        {
            m_onlyShow = onlyShow;
            //隐藏所有武将属性界面
            mMask.gameObject.SetActive(true);
            mAttInfoRoot.gameObject.SetActive(false);
            mAttInfoRoot.localScale = new Vector3(1, 0, 1);

            RoleData roleData = BagManager.Inst.GetRoleDataByUid(uid);
            tempLv = roleData.Lv;
            m_RoleData = roleData;
            m_oldFighting = m_RoleData.Fighting;
            // Passes true as the refresh flag. This must run after m_RoleData is assigned because
            // it reads the level and experience.
            RoleExpUpdate(true);

            UpdateView();
            // Applies the same max-level display as RoleExpUpdate again after UpdateView has run.
            mMax.gameObject.SetActive(m_RoleData.Lv >= m_RoleData.MaxLv);
            _lvExp.gameObject.SetActive(true);
            if (m_RoleData.Lv >= m_RoleData.MaxLv)
            {
                _lvExp.gameObject.SetActive(false);
                mMax.gameObject.SetActive(true);
                _expSlider.value = 1.0f;
            }
        }

        public override void ShowWgt()
        {
            m_objWgt.SetActive(true);
        }

        public override void HideWgt()
        {
            m_objWgt.SetActive(false);
        }

        public void OnBtnResposeClick()
        {
        }

        /// <summary>
        /// Removes the event handlers added in the constructor, using the same method references.
        /// ShowWgt and HideWgt dereference m_objWgt, which is nulled here, so they cannot be called
        /// after this.
        /// </summary>
        public override void OnExit()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnTickOut, TickOut);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStage, UpdateView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, UpdateView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, UpdateView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SkillLevelUp, UpdateView);
            m_objWgt = null;
        }

        void TickOut(params object[] args)
        {

        }
    }


    /// <summary>
    /// One skill slot. It shows the skill icon, its level, a lock marker and an upgrade hint, and
    /// reports clicks through a callback.
    /// </summary>
    public class SkillBtnItem
    {
        private AorRawImage mRawImage;
        private AorButton mBtn;
        private SkillData mData;
        private Transform mLock;
        private Transform mUpLevel;
        private Transform mLvTrans;
        private AorText mLvText;

        /// <summary>
        /// The prefab must have children named RawImage, lock, canUpLevel and Lv (with a value
        /// child), plus an AorButton on the root.
        /// </summary>
        public SkillBtnItem(GameObject go)
        {
            mRawImage = go.transform.Find("RawImage").GetComponent<AorRawImage>();
            mLock = go.transform.Find("lock");
            mUpLevel = go.transform.Find("canUpLevel");
            mLvTrans = go.transform.Find("Lv");
            mLvText = mLvTrans.Find("value").GetComponent<AorText>();
            mBtn = go.GetComponent<AorButton>();
        }

        /// <summary>
        /// Can be called repeatedly on the same item. Listeners are cleared first so a reused
        /// button invokes only the latest callback.
        /// </summary>
        public void InitData(SkillData data, bool isOpen, CallBack<SkillData> call)
        {
            mData = data;
            mRawImage.LoadImage(data.baseData.icon);
            mLock.gameObject.SetActive(!isOpen);
            mLvTrans.gameObject.SetActive(isOpen);
            mBtn.onClick.RemoveAllListeners();

            long money = PlayerModel.Inst.GetCoinCount(ResType.Res_Money);
            mLvText.text = Lang.get("Common_Level_4", mData.Lv);

            // The upgrade hint appears only for an open skill below max level, when the player's
            // Res_Money covers the current cost and the HeroSkillUp function is open.
            if (data.IsMaxLv || !isOpen)
            {
                mUpLevel.gameObject.SetActive(false);
            }
            else
            {
                int curCost = data.GetCurCost;
                bool isShow = money >= curCost && FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroSkillUp);
                mUpLevel.gameObject.SetActive(isShow);
            }

            // The lambda reads the mData field when clicked, so it passes whichever skill the item
            // was last bound to.
            mBtn.onClick.AddListener(() =>
            {
                call.Invoke(mData);
            });
            mRawImage.SetGray(!isOpen);
        }
    }
}
