/*
 * Drives the soldier panel inside a hero window, switching between a star-up view and an awaken
 * view each time Data is assigned. Assigning Data clears the current choice and picks a view from
 * the star and awaken limits. The view then fills reused soldier cards, attribute rows and cost
 * rows, all loaded asynchronously, so each load callback checks the panel root before attaching
 * its result. The star-up and awaken buttons re-check money, items and other conditions, send a
 * request through SoldierNet, write the returned values back to the role in BagManager, refresh
 * the hero window and open a success window. RoleInfo must be set before Data, because the star-up
 * view reads attributes from it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using HonorCore.Net;
using HonorCore.Misc;
using GameLib;
using HonorFore.Asset;
using HonorFore.App;

namespace GameLib
{
	/// <summary>
	/// Class Hero window soldier.
	/// </summary>
	public class HeroWindowSoldier : HeroChildPanel
	{
        /// <summary>
        /// Soldier card prefab, loaded by CreatSoldierItem into m_InfoContent; at most two cards
        /// exist at once, held in m_LeftItem and m_RightItem.
        /// </summary>
        public const string CONST_SOLDIER_ITEM_PATH = "TSUprefabs/HeroView/Item/SoldierItem";

        /// <summary>
        /// Attribute row prefab, loaded through the parent window in SetSoldierAttribute and cloned
        /// once per attribute row.
        /// </summary>
        public const string CONST_SOLDIER_ATTRIBUTE_PATH = "TSUprefabs/HeroView/Item/AttributeItem";

        // 消耗显示
        public const string CONST_SOLDIER_COST_PATH = "TSUprefabs/HeroView/Item/SoldierCostItem";

        /// <summary>
        /// Static handle set by the constructor and cleared in OnExit, so View returns the most
        /// recently built panel until it exits.
        /// </summary>
        private static HeroWindowSoldier m_View;

        private AorText m_Titile;
        private Transform m_InfoContent;
        private GameObject m_ItemAorrw;
        private Transform m_CostPanel;
        private AorButton m_StarLvUPBtn;
        private Transform m_StarLvUPEffectRoot;
        private GameObject m_Describepanel;
        private AorText m_DescribeText;
        private AorButton m_ExchangeBtn;
        private GameObject m_MaxLvTips;
        private AorButton m_HelpBtn;

        private AorButton m_AwakeDetailBtn;
        private AorButton m_AwakeBtn;
        private Transform m_AwakeEffectRoot;

        private Transform m_AttributePoint;
        private AorButton m_StarDetailBtn;

        /// <summary>
        /// Root object of the panel; async load callbacks treat a null root as a closed panel and
        /// drop or destroy what they loaded.
        /// </summary>
        private GameObject m_Obj;

        /// <summary>
        /// Cards are created on first use and reused after that; the left card shows the current
        /// level in the star view and the first awaken option in the awaken view.
        /// </summary>
        private SoldierItem m_LeftItem;
        private SoldierItem m_RightItem;

        /// <summary>
        /// Template loaded by SetSoldierAttribute; InitAttrsItem clones it for each row instead of
        /// loading the prefab again.
        /// </summary>
        private GameObject mAttributeItemObj;

        public static HeroWindowSoldier View => m_View;
        private HeroWindow m_Parent;

        private SoldierData m_Data;
        /// <summary>
        /// The setter always rebuilds the whole panel, even when the same object is assigned again.
        /// </summary>
        public SoldierData Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                m_Data = value;
                OnSetDataRefresh();
            }
        }

        /// <summary>
        /// Role that owns the soldier; used for attribute lists, the success windows and the prop
        /// update after a change.
        /// </summary>
        public RoleData RoleInfo;

        /// <summary>
        /// Card picked in the awaken view; null means no option is chosen, which blocks awakening
        /// and shows the default description.
        /// </summary>
        private SoldierItem m_ChooseItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameLib.HeroWindowSoldier"/> class.
        /// </summary>
        /// <param name="obj">Object.</param>
        public HeroWindowSoldier(GameObject obj, HeroWindow parent)
        {
            // Every child is found by a fixed path, so the prefab hierarchy must match these paths
            // or the GetComponent calls fail.
            m_Obj = obj;
            m_Parent = parent;
            Transform trans = m_Obj.transform;
            m_Titile = trans.Find("content/UpStarPanel/titleContent/title").GetComponent<AorText>();
            m_InfoContent = trans.Find("content/UpStarPanel/infoContent");
            m_ItemAorrw = trans.Find("content/UpStarPanel/infoContent/arrow").gameObject;
            m_CostPanel = trans.Find("content/UpStarPanel/CostPanel");
            m_StarLvUPBtn = trans.Find("content/UpStarPanel/btnPanel/Btn_LevelUp").GetComponent<AorButton>();
            m_StarLvUPEffectRoot = trans.Find("content/UpStarPanel/btnPanel/Btn_LevelUp/effect");
            m_Describepanel = trans.Find("content/UpStarPanel/DescribePanel").gameObject;
            m_DescribeText = trans.Find("content/UpStarPanel/DescribePanel/describeText").GetComponent<AorText>();
            m_ExchangeBtn = trans.Find("content/UpStarPanel/btnPanel/Btn_ExchangeRoot/Btn_Exchange").GetComponent<AorButton>();
            m_MaxLvTips = trans.Find("content/UpStarPanel/MaxLvbg").gameObject;
            m_AttributePoint = trans.Find("content/UpStarPanel/AttrShowContent/Point").transform;
            m_StarDetailBtn = trans.Find("content/UpStarPanel/AttrShowContent/Btn_detail").GetComponent<AorButton>();
            m_HelpBtn = trans.Find("content/UpStarPanel/titleContent/Btn_Help").GetComponent<AorButton>();
            m_AwakeDetailBtn = trans.Find("content/UpStarPanel/DescribePanel/Btn_detail").GetComponent<AorButton>();
            m_AwakeBtn = trans.Find("content/UpStarPanel/btnPanel/Btn_AwakeRoot/Btn_Awake").GetComponent<AorButton>();
            m_AwakeEffectRoot = trans.Find("content/UpStarPanel/btnPanel/Btn_AwakeRoot/Btn_Awake/effect");


            // Panel buttons get their listeners once here; the soldier cards get their click
            // handlers on every refresh in InitSoldierItem.
            m_StarLvUPBtn.onClick.AddListener(StarUpClickEvent);
            m_ExchangeBtn.onClick.AddListener(ExchangeClickEvent);
            m_StarDetailBtn.onClick.AddListener(DetailBtnEvent);
            m_HelpBtn.onClick.AddListener(HelpBtnEvent);
            m_AwakeBtn.onClick.AddListener(AwakenClickEvent);
            m_AwakeDetailBtn.onClick.AddListener(AwakeDetailBtnEvent);
            m_View = this;
        }

        /// <summary>
        /// Show this instance.
        /// </summary>
        public override void ShowWgt()
        {
            base.ShowWgt();
            m_Obj.SetActive(true);
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public override void HideWgt()
        {
            base.HideWgt();
            m_Obj.SetActive(false);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Clearing the static handle stops View from returning a panel that has already
            // exited.
            m_View = null;
        }

        /// <summary>
        /// 刷新士兵信息
        /// </summary>
        private void OnSetDataRefresh()
        {
            // The choice is cleared first so the awaken view starts unselected, unless
            // InitSoldierItem selects a single option.
            m_ChooseItem = null;
            // The hero sid is passed to SetRedTips whenever the soldier can either awaken or star
            // up.
            if (m_Data.IsAwaken || m_Data.IsUpStar)
            {
                SoldierModel.Instance.SetRedTips(m_Data.HeroSid);
            }
            // Star level not at max gives the star view; max star but not max awaken gives the
            // awaken view; both at max falls back to the star view, which then shows the max-level
            // tip.
            if (!m_Data.IsMaxStar)
            {
                StarLvShow();
            }
            else if (!m_Data.IsMaxAwaken)
            {
                SoldierAwakenShow();
            }
            else
            {
                StarLvShow();
            }
        }


        // 升星界面
        private void StarLvShow()
        {
            // The star view hides the awaken button group and shows the attribute area, because
            // both views share the same panel.
            m_AwakeBtn.transform.parent.gameObject.SetActive(false);
            m_AttributePoint.transform.parent.gameObject.SetActive(true);
            m_Titile.text = Lang.get("HeroView_Tab6");
            m_Describepanel.SetActive(false);
            // This is true only when both limits are reached, which is the only way the star view
            // is reached with IsMaxStar set.
            bool isMaxLv = m_Data.IsMaxStar && m_Data.IsMaxAwaken;
            m_CostPanel.gameObject.SetActive(!isMaxLv);
            m_MaxLvTips.SetActive(isMaxLv);
            m_ItemAorrw.SetActive(isMaxLv == false);
            // The preview is a new SoldierData one star above the current one; for example, star 3
            // previews star 4. It is null at max level, so the right card hides and the rows show
            // current values only.
            SoldierData nextLvData = isMaxLv ? null : new SoldierData((int)m_Data.config.id, m_Data.StarLv + 1, m_Data.HeroSid, 
                m_Data.HeroUID, IsShowArow: true);

            
            // In the star view the cards show stars, cannot be selected and get no click handler.
            InitSoldierItem(m_Data, nextLvData, true, false, null);
            

            // Old rows are removed now because the new rows arrive later through an async load.
            UIUtils.ClearChildren(m_AttributePoint);
            // Attributes come from RoleInfo for a given star level; newAttrs stays null at max
            // level, and InitAttrsItem relies on that.
            AttributeEntity[] attrs = RoleInfo.GetSoldierShowAttr(m_Data.StarLv).ToArray();
            AttributeEntity[] newAttrs = nextLvData != null ? RoleInfo.GetSoldierShowAttr(nextLvData.StarLv).ToArray() : null;
            SetSoldierAttribute(attrs, newAttrs);

            // SetStarCost replaces the cost panel contents with the money row and the item row for
            // the current star level.
            SetStarCost();
            m_StarLvUPBtn.gameObject.SetActive(!isMaxLv);
            // The exchange group is shown only when the config has a nonzero exchange soldier id,
            // the same test ExchangeClickEvent uses.
            m_ExchangeBtn.transform.parent.gameObject.SetActive(m_Data.config.ExchengeSoldierID != 0);
            // A scale of -1 on x mirrors the exchange background while an upgrade is still
            // possible; at max level it is left unmirrored.
            m_ExchangeBtn.transform.Find("bg").localScale = !isMaxLv ? new Vector3(-1, 1, 1) : Vector3.one;
            
            // Tips are off here, so this check only decides whether the button glow is shown and
            // stays silent.
            bool canUpStar = CheckCanUpStar(false);
            ShowEffect(m_StarLvUPEffectRoot, canUpStar);
        }

        /// <summary>
        /// 创建或显示特效
        /// </summary>
        /// <param name="root"></param>
        /// <param name="isShow"></param>
        private void ShowEffect(Transform root, bool isShow)
        {
            // The effect prefab is created under root only when root has no children; later calls
            // only turn root on or off.
            if (isShow)
            {
                if (root.childCount == 0)
                {
                    root.gameObject.SetActive(true);
                    HonorFore.Asset.ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", obj =>
                    {
                        obj.transform.SetParent(root, false);
                    });
                }
                else
                {
                    root.gameObject.SetActive(true);
                }
            }
            else
            {
                root.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 设置当前消耗信息
        /// </summary>
        private void SetStarCost()
        {
            // The panel is cleared, then two rows are requested: money cost and item cost for the
            // current star level.
            UIUtils.ClearChildren(m_CostPanel);
            HonorFore.Asset.ResourceTool.CreatObj(CONST_SOLDIER_COST_PATH, attrObj =>
            {
                // A failed load is ignored, and a row that arrives after the panel root is gone is
                // destroyed instead of being attached.
                if (attrObj == null) return;
                if (m_Obj == null)
                {
                    Object.Destroy(attrObj);
                    return;
                }
                attrObj.SetActive(true);
                attrObj.transform.SetParent(m_CostPanel,false);
                attrObj.transform.localScale = Vector3.one;
                // The money row uses the fixed id 90005 with the amount from GetUpStarMoneyCost
                // for the current star level.
                attrObj.GetComponent<SoldierCostItem>().Init(90005, SoldierModel.Instance.GetUpStarMoneyCost(m_Data.config,m_Data.StarLv));
            });

            HonorFore.Asset.ResourceTool.CreatObj(CONST_SOLDIER_COST_PATH, attrObj =>
            {
                if (attrObj == null) return;
                if (m_Obj == null)
                {
                    Object.Destroy(attrObj);
                    return;
                }
                attrObj.SetActive(true);
                attrObj.transform.SetParent(m_CostPanel,false);
                attrObj.transform.localScale = Vector3.one;
                // The first two elements of the returned array are passed to Init as the item
                // row's first two arguments.
                var props = SoldierModel.Instance.GetUpstarItemCost(m_Data.config, m_Data.StarLv);
                attrObj.GetComponent<SoldierCostItem>().Init(props[0], props[1], false, true);

            });
        }

        /// <summary>
        /// 设置当前属性信息
        /// </summary>
        /// <param name="attrs"></param>
        /// <param name="newAttrs"></param>
        private void SetSoldierAttribute( AttributeEntity[] attrs, AttributeEntity[] newAttrs)
        {
            // It returns early only when both lists are null or empty; if just the current list is
            // empty, rows are still built from the next-level list.
            if (attrs == null || attrs.Length == 0)
            {
                if (newAttrs == null || newAttrs.Length == 0)
                {
                    return;
                }
            }
			// This load goes through the parent window's AorLoadObj; the callback does nothing if
			// the result is null or the panel root is gone.
			m_Parent.AorLoadObj(CONST_SOLDIER_ATTRIBUTE_PATH, (obj) =>
			{
                if (obj == null || m_Obj == null) return;
                mAttributeItemObj = obj as GameObject;
                InitAttrsItem(attrs, newAttrs);
			});
        }

        private void InitAttrsItem(AttributeEntity[] attrs, AttributeEntity[] newAttrs)
        {
            AttributeItem item;
            // isNewLvMax is true whenever next-level attributes exist, that is, whenever the star
            // view is not at max level.
            bool isNewLvMax = newAttrs != null;
            AttributeEntity entity;
            if (isNewLvMax)
            {
                // Preview branch: for each next-level attribute, the matching current entity gets
                // the next value in AddValue. For example, current Attack 100 and next 120 gives
                // Value 100 and AddValue 120. An entity found in attrs is the array's own instance
                // and is changed in place.
                for (int i = 0; i < newAttrs.Length; i++)
                {
                    entity = GetAttributeByType(attrs, newAttrs[i].AttributeType);
                    entity.AddValue = newAttrs[i].Value;
                    // Both branches build a row the same way: clone the template, parent it under
                    // m_AttributePoint without keeping world position, then fill it from the
                    // entity.
                    if (i == 0)
                    {
                        item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                        item.transform.SetParent(m_AttributePoint, false);
                        item.InitByAttributeEntity(entity);
                    }
                    else
                    {
                        item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                        item.transform.SetParent(m_AttributePoint, false);
                        item.InitByAttributeEntity(entity);
                    }
                }
            }
            else
            {
                // Max-level branch: newAttrs is null here, so the lookup always returns a fresh
                // zero entity. Its AddValue becomes 0 and its Value is the current one; for
                // example, Attack 100 gives Value 100 and AddValue 0.
                for (int i = 0; i < attrs.Length; i++)
                {
                    entity = GetAttributeByType(newAttrs, attrs[i].AttributeType);
                    entity.AddValue = entity.Value;
                    entity.Value = attrs[i].Value;
                    if (i == 0)
                    {
                        item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                        item.transform.SetParent(m_AttributePoint, false);
                        item.InitByAttributeEntity(entity);
                    }
                    else
                    {
                        item = UIUtils.AddChild(mAttributeItemObj).GetComponent<AttributeItem>();
                        item.transform.SetParent(m_AttributePoint, false);
                        item.InitByAttributeEntity(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by type string, where the first match wins; a null array or no match
        /// returns a new zero-valued entity that is not added to the array.
        /// </summary>
        private AttributeEntity GetAttributeByType(AttributeEntity[] attr, string type)
        {
            if (attr == null)
            {
                return new AttributeEntity(type, 0);
            }
            for (int i = 0; i < attr.Length; i++)
            {
                if (attr[i].AttributeType == type)
                {
                    return attr[i];
                }
            }
            return new AttributeEntity(type, 0);
        }

        /// <summary>
        /// 初始化士兵Item
        /// </summary>
        private void InitSoldierItem(SoldierData leftData, SoldierData rightData , bool isShowStar, bool isSelect, CallBack<SoldierItem> clickCall)
        {
            // When leftData is null the existing left card is left untouched, keeping its old data
            // and visibility.
            if (leftData != null)
            {
                // The first time, the item is created asynchronously. This path applies the data,
                // the star state and the click handler, and selects it when it is the only path in
                // selectable mode.
                if (m_LeftItem == null)
                {
                    CreatSoldierItem(m_InfoContent, (item) =>
                    {
                        m_LeftItem = item;
                        item.Data = leftData;
                        if (isShowStar)
                        {                            
                            item.ShowStar();
                        }
                        else
                        {
                            item.HideStar();
                        }
                        m_LeftItem.SetBtnClickEvent(clickCall);
                        if (isSelect && rightData == null)
                        {
                            SelectSoldierEvent(item);
                        }
                    });
                }
                else
                {
                    m_LeftItem.Data = leftData;
                    if (isShowStar)
                    {
                        m_LeftItem.ShowStar();
                    }
                    else
                    {
                        m_LeftItem.HideStar();
                    }
                    // On reuse, a card stays selected only if it is already the chosen card; since
                    // each refresh clears m_ChooseItem, the card ends up unselected unless the
                    // no-right-data branch below selects it.
                    if (isSelect)
                    {
                        m_LeftItem.IsSelect = m_ChooseItem == m_LeftItem;
                    }
                    else
                    {
                        // In non-select mode both the card flag and the stored choice are cleared,
                        // so a later awaken click finds nothing chosen.
                        m_LeftItem.IsSelect = false;
                        m_ChooseItem = null;
                    }
                    m_LeftItem.SetBtnClickEvent(clickCall);
                    m_LeftItem.gameObject.SetActive(true);
                }
            }
            // The right card follows the same create-or-reuse pattern, but its creation callback
            // never changes selection.
            if (rightData != null)
            {
                if (m_RightItem == null)
                {
                    CreatSoldierItem(m_InfoContent, (item) =>
                    {
                        m_RightItem = item;
                        item.Data = rightData;
                        if (isShowStar)
                        {
                            item.ShowStar();
                        }
                        else
                        {
                            item.HideStar();
                        }
                        m_RightItem.SetBtnClickEvent(clickCall);
                    });
                }
                else
                {
                    m_RightItem.Data = rightData;
                    if (isShowStar)
                    {
                        m_RightItem.ShowStar();
                    }
                    else
                    {
                        m_RightItem.HideStar();
                    }
                    if (isSelect)
                    {
                        m_RightItem.IsSelect = m_ChooseItem == m_RightItem;
                    }
                    else
                    {
                        m_RightItem.IsSelect = false;
                        m_ChooseItem = null;
                    }
                    m_RightItem.SetBtnClickEvent(clickCall);
                    m_RightItem.gameObject.SetActive(true);
                }
            }
            else
            {
                // With no right data the right card hides. In select mode the left card becomes
                // the choice, for example when an awaken config lists only one id; on the very
                // first call the left card is still loading, and the creation callback does the
                // selection instead.
                if (m_RightItem != null)
                {
                    m_RightItem.gameObject.SetActive(false);
                }
                if (isSelect && m_LeftItem != null)
                {
                    m_LeftItem.IsSelect = true;
                    m_ChooseItem = m_LeftItem;
                }
            }
        }

        /// <summary>
        /// 创建士兵Item
        /// </summary>
        /// <param name="parent"></param>
        private void CreatSoldierItem(Transform parent, CallBack<SoldierItem> finishCall)
        {
            // The callback receives the SoldierItem component of the loaded card; a null load is
            // dropped, and a card loaded after the panel root is gone is destroyed.
            HonorFore.Asset.ResourceTool.CreatObj(CONST_SOLDIER_ITEM_PATH, (obj) =>
            {
                if(obj == null)
                {
                    return;
                }
                if (m_Obj == null)
                {
                    Object.Destroy(obj);
                    return;
                }
                obj.transform.SetParent(parent, false);
                finishCall?.Invoke(obj.GetComponent<SoldierItem>());
            });
        }

        /// <summary>
        /// 士兵觉醒界面
        /// </summary>
        private void SoldierAwakenShow()
        {
            // In the awaken view the title shows the config's soldier type name instead of the
            // star-up tab text.
            m_Titile.text = m_Data.config.SoldierTypeName;
            m_Describepanel.SetActive(true);
            m_MaxLvTips.SetActive(false);
            m_CostPanel.gameObject.SetActive(true);
            m_ExchangeBtn.transform.parent.gameObject.SetActive(false);
            m_StarLvUPBtn.gameObject.SetActive(false);
            m_ItemAorrw.SetActive(false);
            m_AttributePoint.transform.parent.gameObject.SetActive(false);
            // Only the first two awaken ids are shown, at level 0, with the first on the left and
            // the second on the right; an empty list gives no cards.
            int[] ids = m_Data.config.AwakenSoldierID;
            var leftData = ids.Length > 0 ? new SoldierData(ids[0], 0, m_Data.HeroSid, m_Data.HeroUID) : null;
            var rightData = ids.Length > 1 ? new SoldierData(ids[1], 0, m_Data.HeroSid, m_Data.HeroUID) : null;
            // Select mode is on and SelectSoldierEvent is the click handler, so clicking a card
            // makes it the awaken choice.
            InitSoldierItem(leftData, rightData, false, true, new CallBack<SoldierItem>(SelectSoldierEvent));
            // This text is read right after InitSoldierItem; when the cards are still loading for
            // the first time, the choice is null and the default text stays until
            // SelectSoldierEvent updates it.
            m_DescribeText.text = m_ChooseItem != null ? m_ChooseItem.Data.config.desc : Lang.get("Soldier_14");
            m_AwakeDetailBtn.gameObject.SetActive(m_ChooseItem != null);
            SetAwakeCost();
            m_AwakeBtn.transform.parent.gameObject.SetActive(true);
            // Tips are off, so this only decides whether the awaken button glow is shown.
            bool canAwake = CheckCanAwake();
            ShowEffect(m_AwakeEffectRoot, canAwake);
        }

        /// <summary>
        /// Awakening costs come from the config alone, with no star level, and a failed load is
        /// discarded rather than attached.
        /// </summary>
        private void SetAwakeCost()
        {
            UIUtils.ClearChildren(m_CostPanel);
            HonorFore.Asset.ResourceTool.CreatObj(CONST_SOLDIER_COST_PATH, attrObj =>
            {
                if (this == null || attrObj == null)
                {
                    if (attrObj != null)
                    {
                        Object.Destroy(attrObj);
                    }
                    return;
                }
                attrObj.SetActive(true);
                attrObj.transform.SetParent(m_CostPanel, false);
                attrObj.transform.localScale = Vector3.one;
                attrObj.GetComponent<SoldierCostItem>().Init(90005, SoldierModel.Instance.GetAwakenMoneyCost(m_Data.config));
            });

            HonorFore.Asset.ResourceTool.CreatObj(CONST_SOLDIER_COST_PATH, attrObj =>
            {
                if (this == null || attrObj == null)
                {
                    if (attrObj != null)
                    {
                        Object.Destroy(attrObj);
                    }
                    return;
                }
                attrObj.SetActive(true);
                attrObj.transform.SetParent(m_CostPanel,false);
                attrObj.transform.localScale = Vector3.one;
                var props = SoldierModel.Instance.GetAwakenItemCost(m_Data.config);
                attrObj.GetComponent<SoldierCostItem>().Init(props[0], props[1], false, true);

            });
        }

        /// <summary>
        /// The checks run in order: function open, then money, then items; the first failure
        /// returns false. isTips is passed to each check, so a click can show a tip while a refresh
        /// stays silent.
        /// </summary>
        private bool CheckCanUpStar(bool isTips = true)
        {

            //功能开放
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.SoldierStrengthen, isTips))
            {
                return false;
            }
            //金钱不足
            if (!m_Data.UpStarMoneyIsEnough(isTips))
            {
                return false;
            }
            //道具不足
            if (!m_Data.UpStarPropIsEnough(isTips))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The request is sent only after the checks pass with tips on; the callback receives the
        /// new star level.
        /// </summary>
        private void StarUpClickEvent()
        {
            bool isCanUp = CheckCanUpStar(true);
            if (!isCanUp)
            {
                return;
            }
            GameNetBase.getNet<SoldierNet>().SendSoldierUpStar(m_Data.HeroUID, (lv) =>
            {
                GameAudioManager.Inst.PlayAudioByID(100024);
                // The old snapshot is taken before StarLv changes, so the success window can
                // compare the old and new levels.
                SoldierData oldSoldierData = new SoldierData((int)m_Data.config.id, m_Data.StarLv, m_Data.HeroSid, m_Data.HeroUID);
                m_Data.StarLv = lv;
                // The bag's role is updated first, so the hero window refresh below reads the new
                // level.
                BagManager.Inst.GetRoleDataByUid(m_Data.HeroUID).SetSoldierStarLv(lv);
                if (HeroWindow.View != null)
                {
                    HeroWindow.View.RefreshSoldier(BagManager.Inst.GetRoleDataByUid(m_Data.HeroUID));
                }
                ///打开升星成功界面
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierSuccessShowWindow, ELoadType.Async, oldSoldierData, m_Data, RoleInfo, OpenOper.UpStar);
                // The role's soldier props are updated after the success window is requested.
                RoleInfo.OnUpdateProp(RoleData.PropModelType.Soldier);
                // 抛出事件刷新引导
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);

            });
        }

        /// <summary>
        /// Same money and item checks as the click path, without tips, plus hero quality; the
        /// result only drives the button glow.
        /// </summary>
        private bool CheckCanAwake()
        {
            //金钱不足
            if (!m_Data.AwakenMoneyIsEnough(false))
            {
                return false;
            }
            //道具不足

            if (!m_Data.AwakenPropIsEnough(false))
            {
                return false;
            }

            //英雄品质不足
            if (!m_Data.IsEnoughHeroQuality)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The click path requires a chosen card first, then checks money and items with tips on.
        /// </summary>
        private void AwakenClickEvent()
        {
            if (m_ChooseItem == null)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Soldier_15"), 0.5f);
                return;
            }
            //金钱不足
            if (!m_Data.AwakenMoneyIsEnough(true))
            {
                return;
            }
            //道具不足
            if (!m_Data.AwakenPropIsEnough(true))
            {
                return;
            }

            //英雄品质不足
            if (!m_Data.IsEnoughHeroQuality)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Soldier_09"), 0.5f);
                return;
            }
            // The request is wrapped in a callback so it can run directly or after the player
            // confirms.
            CallBack call = () =>
            {
                // GetAwakeIndex turns the chosen card's config id into the index that is sent; the
                // reply gives the new soldier sid and level.
                GameNetBase.getNet<SoldierNet>().SendSoldierAwaken(m_Data.HeroUID,  m_Data.GetAwakeIndex((int)m_ChooseItem.Data.config.id), (sid, lv) =>
                 {
                     GameAudioManager.Inst.PlayAudioByID(100025);
                     // The snapshot uses the pre-awaken data, and the role in the bag then takes
                     // the returned level and sid.
                     SoldierData oldSoldierData = new SoldierData((int)m_Data.config.id, m_Data.StarLv, m_Data.HeroSid, m_Data.HeroUID);
                     RoleData roleData = BagManager.Inst.GetRoleDataByUid(m_Data.HeroUID);
                     roleData.SetSoldierStarLv(lv);
                     roleData.SetSoldierSid(sid);
                     if (HeroWindow.View != null)
                     {
                         HeroWindow.View.RefreshSoldier(BagManager.Inst.GetRoleDataByUid(m_Data.HeroUID));
                     }
                     // The returned sid and level are also stored on the old snapshot, and a new
                     // SoldierData built from them is passed to the success window.
                     oldSoldierData.AwakenSid = sid;
                     oldSoldierData.AwakenLv = lv;
                    //打开觉醒成功界面
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierSuccessShowWindow, ELoadType.Async, oldSoldierData, new SoldierData(sid, lv, m_Data.HeroSid, m_Data.HeroUID), RoleInfo, OpenOper.Awake);
                     // 抛出事件刷新引导
                     AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
                     RoleInfo.OnUpdateProp(RoleData.PropModelType.Soldier);
                 });
            };
            //消耗材料需要提醒玩家
            if (m_Data.config.AwakenSoldierID.Length > 1)
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Soldier_10", ColorTools.HandlerTextAddColor(ColorTools.Qulity_Orange, m_ChooseItem.Data.config.SoldierTypeName)),
                                Lang.get("Soldier_11"), "", (obj) =>
                {
                    call?.Invoke();
                });
            }
            else
            {
                call?.Invoke();
            }
        }

        private void ExchangeClickEvent()
        {
            // This guard matches the test that decides whether the exchange group is visible at
            // all.
            if (m_Data.config.ExchengeSoldierID != 0)
            {
                // The exchange window receives the current data and a new SoldierData for the
                // exchange soldier at the same star level.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierUpShowWindow, ELoadType.Async, m_Data,
                    new SoldierData(m_Data.config.ExchengeSoldierID, m_Data.StarLv, m_Data.HeroSid, m_Data.HeroUID),
                    RoleInfo);
            }
        }

        private void SelectSoldierEvent(SoldierItem item)
        {
            // Picking a different card deselects the old one; clicking the chosen card again keeps
            // it selected rather than toggling it off.
            if (m_ChooseItem != null && m_ChooseItem != item)
            {
                m_ChooseItem.IsSelect = false;
                m_ChooseItem = item;
                m_ChooseItem.IsSelect = true;
            }
            else
            {
                m_ChooseItem = item;
                m_ChooseItem.IsSelect = true;
            }
            // The description and detail button are updated on every pick, because
            // SoldierAwakenShow set them before any card was chosen.
            m_DescribeText.text = m_ChooseItem != null ? m_ChooseItem.Data.config.desc : Lang.get("Soldier_14");
            m_AwakeDetailBtn.gameObject.SetActive(m_ChooseItem != null);
        }

        private void HelpBtnEvent()
        {
            // The help window receives the help text and the current mouse position.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierHelpWindow, ELoadType.Async, Lang.get("Soldier_13"), Input.mousePosition);
        }

        private void DetailBtnEvent()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierDetailAttributeWindow, ELoadType.Async, RoleInfo);
        }

        private void AwakeDetailBtnEvent()
        {
            // The comparison window needs a chosen awaken option; it is opened with the current
            // data and the chosen card's data.
            if (m_ChooseItem == null)
            {
                return;
            }
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierComparisonWindow, ELoadType.Async, m_Data, m_ChooseItem.Data, RoleInfo);
        }
	}
}
