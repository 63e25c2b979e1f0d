/*
 * Drives the equipment strengthening window: it shows one piece of equipment with its info panel,
 * a preview of its strengthen level and stat, the coin cost, and buttons for a single step, a
 * multi-step strengthen and replacement. OnStart wires the buttons, reads the current equipment
 * and role from HeroEquipModel, subscribes to RoleEquipUpdate and calls InitView. InitView routes
 * through UpdateEquipInfo, which lazily loads two prefabs and then runs UpdateAttr and UpdateCost.
 * A strengthen request goes to the server, and its reply in StrengthCallback writes the new level
 * back to the equipment and role before redrawing the view and showing a floating stat gain.
 * m_EquipData and m_RoleData are the state every step reads.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
//装备强化
    internal class EquipmentStrengthWindow : MonoSwitch
    {
        private CallBack m_CallBack;

        /// <summary>
        /// Role whose equipment is shown, read once in OnStart. When it is null, strengthen
        /// requests send an empty user uid, and the role write-back, red point and property refresh
        /// are skipped.
        /// </summary>
        private RoleData m_RoleData;
        /// <summary>
        /// Equipment that every panel, cost figure and request works on. InitView, UpdateEquipInfo
        /// and RoleEquipUpdate reassign it, and StrengthCallback changes its intersify level in
        /// place.
        /// </summary>
        private EquipData m_EquipData;
        private GameObject m_objWindow;
        private EquipInfoPanel m_kCurEquipInfo;

        /// <summary>
        /// Equipment list for the bag view, read together with SelectedIndex. InitBagEquip does
        /// nothing while this list is null.
        /// </summary>
        private List<EquipData> CurrentEquipData;
        private int SelectedIndex;

        private AorButton m_btnReplace; //替换页面按钮
        private RedPointPref m_kRedPoint_Replace;
        private Transform strengthPanel;
        private ItemPref m_kCurEquipPref;
        /// <summary>
        /// Item slots for the role's worn parts, where index i holds part i + 1. An entry stays
        /// null until its prefab has loaded.
        /// </summary>
        private List<ItemPref> m_kEquipList = new List<ItemPref>();
        private GameObject m_objAttrTemp;

        private GameObject m_objAttrParent;
        private AorRawImage m_objMaxLevel; //满级
        private GameObject m_objMaxObject; //最高阶
        private AorRawImage m_objMaxObjectIcon; //最高阶图
        private Transform m_objMaxObjectAttr;
        private GameObject mMaxObjectAttr;

        private AorButton m_btnStrengthen; //升一阶
        private AorButton m_btnStrengthenMax; //强化到满阶
        private HeroEquipWindow mHeroEquipWindow;
        private GameObject m_objCost;
        private Transform mEffect;
        private Text m_txtCost_CurMoney;
        private Text m_txtCost_MaxMoney;

        private AorRawImage equipBG;
        private Transform m_FireEffectlayer;
        private GameObject mEquipmentStrenthEffect;
        private Transform mStengthEffectRoot;
        private Transform mAllStengthEffectRoot;
        private int m_currentEquipmentResonanceLv;
        /// <summary>
        /// Target sizeDelta for the window. InitView uses element 0 when the model has role data
        /// and element 1 in the bag view.
        /// </summary>
        private Vector3[] m_nScales =
        {
            new Vector3(1050, 584, 0), // 有阵容
            new Vector3(890, 584, 0) // 常规
        };

        //记录强化前的战力
        private int m_oldFighting;

        /// <summary>
        /// WidgetInit must run first, because InitView uses the red point and window object that it
        /// resolves.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            WidgetInit();

            // Both values come from the shared model before the first InitView. Only m_EquipData
            // is reassigned later, and m_RoleData keeps this value for the window's life.
            m_EquipData = HeroEquipModel.Inst.NowEquipData as EquipData;
            m_RoleData = HeroEquipModel.Inst.roleData;
            //界面层级控制
            ParticleHideController control = m_FireEffectlayer.gameObject.AddComponent<ParticleHideController>();
            control.UseActiveHandle();
            control.rootName = name;

            // The effect loads asynchronously, so the callback can run after this window is
            // already gone.
            ResourceTool.CreatObj("Effect/Ui_effect/Zhuangbeiqianghua_effect/Zhuangbeiqianghua01_effect",
                (_LoadObject) =>
                {
                    // Unity's overloaded equality makes a destroyed component compare equal to
                    // null. A late-loaded effect is therefore destroyed instead of being parented
                    // to a dead layer.
                    if (null == this)
                    {
                        GameObject.Destroy(_LoadObject);
                        return;
                    }

                    if (_LoadObject != null)
                    {
                        _LoadObject.transform.SetParent(m_FireEffectlayer, false);
                        _LoadObject.transform.localPosition = new Vector3(5, 267, 0);
                    }
                });

            // Paired with RemoveEvent in OnDestroy. It is registered before InitView, so an update
            // raised during the first draw is still received.
            Main.Inst.GlobalEvent.AddEvent(eName.RoleEquipUpdate, RoleEquipUpdate);
            InitView();
        }

        private void WidgetInit()
        {
            // Every lookup is relative to the "Window" child. The widgets inside the strength
            // panel are resolved later in LoadStrengthPanel, because that prefab only exists after
            // loading at runtime.
            m_objWindow = UIUtils.GetChild(gameObject, "Window");

            m_btnReplace = UIUtils.GetChild<AorButton>(m_objWindow, "CurEquip/Btn_Replace");
            m_btnReplace.onClick.AddListener(OnBtnReplaceClick); //替换页面按钮
            m_kRedPoint_Replace = UIUtils.GetChild<RedPointPref>(m_btnReplace.gameObject, "RedPointPref");

            m_FireEffectlayer = UIUtils.GetChild(m_objWindow, "Strengthen/FireEffectlayer").transform;
            m_btnStrengthen = UIUtils.GetChild<AorButton>(m_objWindow, "Strengthen/Btn_StrengthOnce"); //升1阶
            mStengthEffectRoot = UIUtils.GetChild(m_objWindow, "Strengthen/Btn_StrengthOnce/effect").transform;
            m_btnStrengthen.onClick.AddListener(OnBtnStrengthClick);
            m_btnStrengthenMax = UIUtils.GetChild<AorButton>(m_objWindow, "Strengthen/Btn_StrengthAll"); //快速强化
            mAllStengthEffectRoot = UIUtils.GetChild(m_objWindow, "Strengthen/Btn_StrengthAll/effect").transform;
            m_btnStrengthenMax.onClick.AddListener(OnBtnStrengthAllClick);
        }

        /// <summary>
        /// Handles a role-equipment change. If an EquipData comes in as the first argument, the
        /// view switches to the model's NowEquipData. Otherwise it falls back to the first worn
        /// part, and it closes the window when no part is worn.
        /// </summary>
        private void RoleEquipUpdate(params object[] args)
        {
            EquipData WhoisWear = null;
            if (args.Length != 0)
            {
                WhoisWear = args[0] as EquipData;
            }

            if (WhoisWear != null)
            {
                m_EquipData = WhoisWear;
                //替换装备后 默认显示状态装备
                m_EquipData = HeroEquipModel.Inst.NowEquipData as EquipData;
            }
            else
            {
                m_EquipData = null;
                // For an enum, GetHashCode returns its underlying value. The loop therefore tries
                // part values 1 up to jiao's value in order and stops at the first part that is
                // worn.
                for (int i = 1; i <= EquipPart.jiao.GetHashCode(); i++)
                {
                    EquipData vEquipData = m_RoleData.FindEquipmentWithPart((EquipPart)i);
                    if (vEquipData != null)
                    {
                        m_EquipData = vEquipData;
                        break;
                    }
                }
            }

            // With no equipment left to show there is nothing to draw, so the window closes
            // itself.
            if (m_EquipData != null)
            {
                InitView();
            }
            else
            {
                CloseView();
            }
        }

        /// <summary>
        /// Must be called before any strengthen reply arrives, because StrengthCallback calls
        /// InitRoleEquip on this owner with no null check.
        /// </summary>
        public void InitHeroEquipWindow(HeroEquipWindow heroEquipWindow)
        {
            mHeroEquipWindow = heroEquipWindow;
        }

        //更新界面显示
        public void InitView()
        {
            // With no role data in the model, the window is in bag mode: it hides the replace red
            // point, uses the narrower size and takes its equipment from the bag list.
            if (HeroEquipModel.Inst.roleData == null) //背包界面
            {
                m_kRedPoint_Replace.Hide();
                m_objWindow.GetComponent<RectTransform>().sizeDelta = m_nScales[1];
                InitBagEquip();
                return;
            }

            m_kRedPoint_Replace.Show();
            m_objWindow.GetComponent<RectTransform>().sizeDelta = m_nScales[0];

            // NowEquipData is read again on every call, so the piece shown is whatever the model
            // currently holds.
            m_EquipData = HeroEquipModel.Inst.NowEquipData as EquipData;
            UpdateEquipInfo(m_EquipData);
        }

        /// <summary>
        /// Passed to HeroEquipModel.OpenPanel as the replace callback. A null result leaves the
        /// view unchanged.
        /// </summary>
        private void RefreshViewAfterReplace(EquipData data)
        {
            if (data == null)
            {
                return;
            }

            UpdateEquipInfo(data);
        }

        /// <summary>
        /// The field is set before the loads so that both callbacks, which may run later, read the
        /// latest m_EquipData rather than this argument. If the method is called again during a
        /// load, the newest equipment is what gets drawn.
        /// </summary>
        public void UpdateEquipInfo(EquipData _equipData)
        {
            m_EquipData = _equipData;

            LoadEquipInfoPanel(() =>
            {
                m_kCurEquipInfo.RefreshPanel(m_EquipData, m_RoleData, false);
            });
            LoadStrengthPanel(() =>
            {
                //强化面板的显示
                m_kCurEquipPref.SetData(m_EquipData, false);
                UpdateAttr();
                UpdateCost();
            });
        }

        /// <summary>
        /// Stays true while the info panel prefab is loading. A call that arrives in that time
        /// returns without ever invoking its callback, so only the first caller's callback runs.
        /// </summary>
        bool IsLoad1 = false;

        private void LoadEquipInfoPanel(CallBack _callback)
        {
            if (IsLoad1)
            {
                return;
            }

            if (m_kCurEquipInfo == null)
            {
                IsLoad1 = true;
                ResourceTool.CreatObj("TSUprefabs/HeroEquipView/HeroSelectEquipInfo", (_panel) =>
                {
                    // Drops the instance if the window was destroyed while the prefab was loading.
                    if (null == this || null == gameObject)
                    {
                        GameObject.Destroy(_panel);
                        return;
                    }

                    // Passing false keeps the prefab's local layout under CurEquip instead of
                    // preserving its world position.
                    _panel.transform.SetParent(m_objWindow.transform.Find("CurEquip"), false);
                    m_kCurEquipInfo = _panel.GetComponent<EquipInfoPanel>();
                    // The flag is cleared before the callback runs, so a callback that triggers
                    // another refresh goes straight down the already-loaded path.
                    IsLoad1 = false;
                    _callback.Invoke();
                });
            }
            else
            {
                _callback.Invoke();
            }
        }

        /// <summary>
        /// Load guard for the strength panel, with the same rules as IsLoad1: calls made during the
        /// load are dropped.
        /// </summary>
        bool IsLoad2 = false;

        private void LoadStrengthPanel(CallBack _callback)
        {
            if (IsLoad2)
            {
                return;
            }

            if (strengthPanel == null)
            {
                IsLoad2 = true;
                ResourceTool.CreatObj("TSUprefabs/Equipment/EquipmentStrength_StrengthPanel", (_panel) =>
                {
                    if (null == this || null == gameObject)
                    {
                        GameObject.Destroy(_panel);
                        return;
                    }

                    strengthPanel = _panel.transform;
                    strengthPanel.SetParent(m_objWindow.transform.Find("Strengthen/Root"), false);

                    // UpdateAttr and UpdateCost depend on these widgets. They are therefore only
                    // called from this load callback, or directly once strengthPanel exists.
                    m_objCost = UIUtils.GetChild(_panel, "Cost");
                    mEffect = UIUtils.GetChild(_panel.transform, "Effect");
                    m_txtCost_CurMoney = UIUtils.GetChild<Text>(m_objCost, "Once/Gold", true);
                    m_txtCost_MaxMoney = UIUtils.GetChild<Text>(m_objCost, "Max/Gold", true);

                    m_objAttrParent = UIUtils.GetChild(_panel, "Attr");
                    m_objAttrTemp = UIUtils.GetChild(m_objAttrParent, "AttrItem");
                    m_kCurEquipPref = UIUtils.GetChild<ItemPref>(_panel, "Equip");
                    m_objMaxLevel = UIUtils.GetChild<AorRawImage>(_panel, "ObjMaxLevel");
                    // m_objMaxObject and m_objMaxObjectIcon resolve the same "MaxObject" child,
                    // one as its GameObject and one as its raw image.
                    m_objMaxObject = UIUtils.GetChild(_panel, "MaxObject");
                    m_objMaxObjectIcon = UIUtils.GetChild<AorRawImage>(_panel, "MaxObject");
                    m_objMaxObjectAttr = m_objMaxObject.transform.Find("Attr");
                    mMaxObjectAttr = UIUtils.GetChild(_panel, "MaxAttr");
                    equipBG = UIUtils.GetChild<AorRawImage>(_panel.transform, "EquipBG");
                    equipBG.LoadImage("Texture/Hero/EquipStrengBG");
                    m_objMaxLevel.LoadImage("Texture/Hero/banner_green_02");
                    m_objMaxObjectIcon.LoadImage("Texture/Hero/banner_green_01");
                    IsLoad2 = false;

                    _callback.Invoke();
                });
            }
            else
            {
                _callback.Invoke();
            }
        }

        /// <summary>
        /// Shows the bag entry at SelectedIndex, which must be a valid index into CurrentEquipData.
        /// </summary>
        private void UpdateEquipInfo()
        {
            UpdateEquipInfo(CurrentEquipData[SelectedIndex]);
        }

        //刷新属性
        private void UpdateAttr()
        {
            // Fetches the attribute lists for the current level and the next one. Only the first
            // entry of each is displayed.
            int curLv = m_EquipData.intersify;
            var curStr = EquipmentModel.Instance.GetIntensifyAttrByLv(m_EquipData, curLv);
            var nextStr = EquipmentModel.Instance.GetIntensifyAttrByLv(m_EquipData, curLv + 1);

            Transform parNow = m_objAttrParent.transform.Find("Attr");

            //旧属性
            AorText oldAttrName = m_objAttrTemp.transform.Find("Old").GetComponent<AorText>();
            oldAttrName.text = Lang.get("Map_Info_Lv", curLv);
            //新属性
            AorText newAttrName = m_objAttrTemp.transform.Find("New").GetComponent<AorText>();
            newAttrName.text = Lang.get("Map_Info_Lv", curLv + 1);

            //增加属性
            AorImage addAttrIcon = m_objAttrParent.transform.Find("Attr/icon").GetComponent<AorImage>();
            AorText addAttrValue = m_objAttrParent.transform.Find("Attr/Num").GetComponent<AorText>();
            addAttrIcon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + nextStr[0].Key);
            // The gain is the difference between the two levels, shown to one decimal. For
            // example, current "12.5" and next "15" give "12.5+2.5", with the 2.5 coloured.
            var ValueOffset = (nextStr[0].Value.ToDouble() - curStr[0].Value.ToDouble()).ToString("f1");
            addAttrValue.text = curStr[0].Value + "+" + string.Format("<color=#3ec69e>{0}</color>", ValueOffset);

            // The panel has three states. Below max level it shows the level comparison. At max
            // level while intersify is still under StrengthenMax it shows the max-level banner.
            // Otherwise it shows the top-tier object with its final stat.
            if (m_EquipData.IsReachMaxLevel())
            {
                //  最高阶属性提升
                if (m_EquipData.intersify < m_EquipData.GetBaseData<EquipConfig>().StrengthenMax)
                {
                    m_objMaxLevel.gameObject.SetActive(true);
                    m_objMaxObject.SetActive(false);
                    m_objAttrParent.SetActive(false);
                    mMaxObjectAttr.SetActive(false);


                    //旧属性
                    AorText maxOldAttrName = m_objMaxLevel.transform.Find("Attr/AttrItem/Old").GetComponent<AorText>();
                    maxOldAttrName.text = Lang.get("Map_Info_Lv", curLv);

                    //增加属性
                    AorImage maxAttrIcon = m_objMaxLevel.transform.Find("Attr/Attr/icon").GetComponent<AorImage>();
                    AorText maxAttrValue = m_objMaxLevel.transform.Find("Attr/Attr/Num").GetComponent<AorText>();
                    maxAttrIcon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + nextStr[0].Key);
                    maxAttrValue.text = curStr[0].Value;
                }
                else
                {
                    AorText maxOldAttrName = mMaxObjectAttr.transform.Find("AttrItem/Old").GetComponent<AorText>();
                    maxOldAttrName.text = Lang.get("Map_Info_Lv", curLv);
                    AorImage maxAttrIcon = mMaxObjectAttr.transform.Find("Attr/icon").GetComponent<AorImage>();
                    AorText maxAttrValue = mMaxObjectAttr.transform.Find("Attr/Num").GetComponent<AorText>();
                    maxAttrIcon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + curStr[0].Key);
                    maxAttrValue.text = curStr[0].Value;

                    m_objMaxLevel.gameObject.SetActive(false);
                    // Clears MaxObject/Attr so that children left over from an earlier refresh do
                    // not stay visible.
                    UIUtils.ClearChildren(m_objMaxObjectAttr);
                    mMaxObjectAttr.SetActive(true);
                    m_objMaxObject.SetActive(true);
                    m_objAttrParent.SetActive(false);
                }
            }
            else
            {
                m_objMaxLevel.gameObject.SetActive(false);
                m_objMaxObject.SetActive(false);
                mMaxObjectAttr.SetActive(false);
                m_objAttrParent.SetActive(true);
            }

            // The replace red point only has a role to check against in role mode. It uses the
            // equipment's part from its base config.
            if (m_RoleData != null)
                m_kRedPoint_Replace.InitHeroEquip_Pos(m_RoleData, (EquipPart)(m_EquipData.baseConfig.equipPart));
        }

        //刷新花费
        private void UpdateCost()
        {
            // Uses the same state split as UpdateAttr. At max level the cost is hidden, and both
            // buttons stay visible only while intersify is below StrengthenMax.
            if (m_EquipData.IsReachMaxLevel())
            {
                if (m_EquipData.intersify < m_EquipData.GetBaseData<EquipConfig>().StrengthenMax)
                {
                    m_objCost.SetActive(false);
                    //当前阶可以继续强化
                    m_btnStrengthen.gameObject.SetActive(true);
                    m_btnStrengthenMax.gameObject.SetActive(true);
                }
                else
                {
                    m_objCost.SetActive(false);
                    //到达最高阶
                    m_btnStrengthen.gameObject.SetActive(false);
                    m_btnStrengthenMax.gameObject.SetActive(false);
                }

                ShowEffect(mStengthEffectRoot, false);
                ShowEffect(mAllStengthEffectRoot, false);
            }
            else
            {
                m_objCost.SetActive(true);
                m_btnStrengthen.gameObject.SetActive(true);
                m_btnStrengthenMax.gameObject.SetActive(true);

                EquipStrengthConfig vEquipStrengthConfig =
                    ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(m_EquipData.baseData.id);
                // The level indexes the Money table, so it is clamped to the last valid step. For
                // example, intersify 10 with CanStrengthMax 10 reads Money[9].
                int lv = m_EquipData.intersify;
                int max = m_EquipData.CanStrengthMax;
                if (lv >= max)
                {
                    lv -= 1;
                }

                int vCost = vEquipStrengthConfig.Money[lv];

                bool bShowEffect = true;
                // Both texts start with the cost of one step. The multi-step text is replaced
                // below only when the player can afford the step and more than one step is
                // possible.
                m_txtCost_CurMoney.text = vCost + "";
                m_txtCost_MaxMoney.text = vCost + "";
                // When the player cannot pay for one step, both cost texts turn the warning colour
                // and neither button effect is shown.
                if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, vCost, false))
                {
                    m_txtCost_CurMoney.color = new Color32(250, 78, 78, 250);
                    m_txtCost_MaxMoney.color = new Color32(250, 78, 78, 250);
                    bShowEffect = false;
                    ShowEffect(mStengthEffectRoot, false);
                }
                else
                {
                    ShowEffect(mStengthEffectRoot, true);
                    m_txtCost_CurMoney.color = new Color32(255, 227, 99, 250);
                    m_txtCost_MaxMoney.color = new Color32(255, 227, 99, 250);
                }

                bool expIsOpen = FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength);
                if (bShowEffect)
                {
                    // OneKeyStrengthNum gives the number of steps for a multi-step strengthen. The
                    // total cost list from the current level is searched for the entry whose sid
                    // equals Res_Money's value widened to long.
                    int num = m_EquipData.OneKeyStrengthNum();
                    if (num > 0)
                    {
                        var needlist = m_EquipData.GetStrengthCost(m_EquipData.intersify, num);
                        for (int i = 0; i < needlist.Count; i++)
                        {
                            if (needlist[i].sid.Equals((long)ResType.Res_Money.GetHashCode()))
                            {
                                m_txtCost_MaxMoney.text = needlist[i].NeedCount + "";
                            }
                        }

                        ShowEffect(mAllStengthEffectRoot, true);
                    }
                    else
                    {
                        ShowEffect(mAllStengthEffectRoot, false);
                    }
                }
                else
                {
                    ShowEffect(mAllStengthEffectRoot, false);
                }
            }
        }

        /// <summary>
        /// Loads the button effect prefab only into an empty root. Later calls just switch the root
        /// on or off.
        /// </summary>
        private void ShowEffect(Transform root, bool isShow)
        {
            if (isShow)
            {
                if (root.childCount == 0)
                {
                    root.gameObject.SetActive(true);
                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", (obj) =>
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
        /// Bag-mode entry point: it takes the selected index from BagViewModel and shows that
        /// entry.
        /// </summary>
        private void InitBagEquip()
        {
            if (CurrentEquipData == null)
            {
                return;
            }

            SelectedIndex = BagViewModel.Inst.SelectIndex;
            UpdateEquipInfo();
        }

        //不带参数，只显示 角色穿着的部位
        private void InitRoleEquip()
        {
            if (m_RoleData == null)
            {
                return;
            }

            List<long[]> equipids = m_RoleData.EquipList;
            for (int index = 0; index < 4; index++)
            {
                // A per-iteration copy, so each load callback fills its own slot rather than the
                // final loop value.
                int _index = index;
                if (_index + 1 > m_kEquipList.Count)
                {
                    m_kEquipList.Add(null);
                }

                if (m_kEquipList[_index] == null)
                {
                    ResourceTool.CreatObj("TSUprefabs/Equipment/EquipmentStrength_Item", (_item) =>
                    {
                        if (null == this || null == gameObject)
                        {
                            GameObject.Destroy(_item);
                            return;
                        }

                        // If another pass already filled this slot while the load was pending,
                        // that item is destroyed and replaced by the new one.
                        if (m_kEquipList[_index] != null)
                        {
                            GameObject.Destroy(m_kEquipList[_index].gameObject);
                        }

                        m_kEquipList[_index] = _item.GetComponent<ItemPref>();
                        SetRoleEquipItem(m_kEquipList[_index], _index);
                    });
                }
                else
                {
                    SetRoleEquipItem(m_kEquipList[_index], _index);
                }
            }
            
            // Runs straight away, without waiting for the slot prefabs to load.
            UpdateEquipInfo(m_EquipData);
        }

        /// <summary>
        /// Binds one slot to the part _index + 1. Selection compares config ids (baseData.id), not
        /// equipment uids.
        /// </summary>
        private void SetRoleEquipItem(ItemPref _itemp, int _index)
        {
            EquipData data = m_RoleData.FindEquipmentWithPart((EquipPart)(_index + 1));
            _itemp.SetData(data, false);
            _itemp.SetSelect(data != null && data.baseData.id == m_EquipData.baseData.id);
            // Clicking a worn piece highlights its slot and shows it. Clicking an empty slot opens
            // the wear flow for that part.
            _itemp.SetClick((go) =>
            {
                if (data != null)
                {
                    OnBtnItemClick(_index);
                    UpdateEquipInfo(data);
                }
                else
                {
                    PutOnEquip(_index + 1);
                }
            });
        }


        /// <summary>
        /// Highlights the clicked slot and clears the highlight on every other slot.
        /// </summary>
        private void OnBtnItemClick(int index)
        {
            for (int i = 0; i < m_kEquipList.Count; i++)
            {
                if (i == index)
                {
                    m_kEquipList[i].SetSelect(true);
                }
                else
                {
                    m_kEquipList[i].SetSelect(false);
                }
            }
        }

        /// <summary>
        ///单次强化 
        /// </summary>
        private void OnBtnStrengthClick() //强化消耗
        {
            // The checks run in order: feature unlocked, not at max level, CanStrength. Each
            // failure shows its own tip and sends nothing.
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength, true))
            {
                return;
            }

            if (!m_EquipData.IsReachMaxLevel())
            {
                if (m_EquipData.CanStrength())
                {
                    string sopUserUid = "";
                    if (m_RoleData != null)
                    {
                        sopUserUid = m_RoleData.uid;
                        // The power value is recorded before the request goes out.
                        m_oldFighting = m_RoleData.Fighting;
                    }
                    // Asks the server for exactly one step. The callback receives times 1, so the
                    // floating gain covers a single step.
                    GameNetBase.getNet<EquipmentNet>().StrengthEquip(sopUserUid, m_EquipData.uid, 1,
                        (array) =>
                        {
                            StrengthCallback(array, 1);
                            GameAudioManager.Inst.PlayAudioByID(26);
                        });
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CoinNotEnough"));
                }
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ReachMaxLevel"));
            }
        }

        /// <summary>
        /// 快速强化
        /// </summary>
        private void OnBtnStrengthAllClick() //强化消耗
        {
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.Equip_Strength, true))
            {
                return;
            }

            if (!m_EquipData.IsReachMaxLevel())
            {
                if (m_EquipData.CanStrength())
                {
                    string sopUserUid = "";
                    if (m_RoleData != null)
                    {
                        sopUserUid = m_RoleData.uid;
                        m_oldFighting = m_RoleData.Fighting;
                    }
                    // The step count is fixed at click time. The same num is sent to the server
                    // and to the callback, which scales the floating gain by it.
                    int num = m_EquipData.OneKeyStrengthNum();
                    GameNetBase.getNet<EquipmentNet>().StrengthEquip(sopUserUid, m_EquipData.uid, num,
                        (array) =>
                        {
                            StrengthCallback(array, num);
                            GameAudioManager.Inst.PlayAudioByID(26);
                        });
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CoinNotEnough"));
                }
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_ReachMaxLevel"));
            }
        }

        //详情强化响应回调
        private void StrengthCallback(object array, int times)
        {
            // The reply holds the new level as a string at index 0 and a resource array at index
            // 1.
            var vUids = array as HonorCore.Net.Erl.ErlArray;
            m_EquipData.intersify = vUids.Value[0].GetValueString().Str2Int();

            ErlArray tResource = vUids.Value[1] as ErlArray;
            ResourceUtils.RefreshResource(tResource);

            if (m_RoleData != null)
            {
                // Writes the new level into the role's own copy, so role-side data matches the
                // equipment.
                m_RoleData.SetEquipmentIntersify(m_EquipData.uid.Str2Long(), m_EquipData.intersify);
            }

            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            // The first strengthen loads the effect. Later strengthens replay it by switching it
            // off and on again, which restarts it.
            if (mEquipmentStrenthEffect != null)
            {
                mEquipmentStrenthEffect.SetActive(false);
                mEquipmentStrenthEffect.SetActive(true);
            }
            else
            {
                ResourceTool.CreatObj("Effect/uiEffect/UI_zhuangbeiqianghua01_effect/UI_zhuangbeiqianghua01_effect",
                    (effect) =>
                    {
                        // Drops this instance if the window is gone, or if another load already
                        // set the effect.
                        if (null == this || mEquipmentStrenthEffect != null)
                        {
                            GameObject.Destroy(effect);
                            return;
                        }
                        mEquipmentStrenthEffect = effect;
                        effect.transform.SetParent(mEffect, false);
                        // Deactivates the mEffect container 1.2 seconds after the effect is
                        // attached.
                        UIUtils.DelayRun(() =>
                        {
                            mEffect.gameObject.SetActive(false);
                        }, 1.2f);
                    });
            }
            //刷新显示
            InitView();
            // Redraws the view after the level change, then has the role recompute its equipment
            // properties.
            if (m_RoleData != null)
            {
                m_RoleData.OnUpdateProp(RoleData.PropModelType.Equipment, true);
            }

            List<FloatAttrInfo> vAttrList = new List<FloatAttrInfo>();

            EquipStrengthConfig scfg =
                 ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(m_EquipData.baseData.id);
            // The floating text uses the first attribute pair of the strength config: [0][0] is
            // the name key and [0][1] is the value per step, multiplied by times.
            var att = scfg.Attribute[0][0];

            double attValue = GameUtils.GetValue(scfg.Attribute[0][1]) * times;
            // 去除 64位浮点数精度问题
            int fixValue = (int)attValue;
            // Whole results lose their decimals and others keep one. For example, 2 × 3 = 6 shows
            // "6", while 2.5 × 3 = 7.5 shows "7.5".
            string valueText = (attValue == fixValue) ? fixValue.ToString() : attValue.ToString("f1");

            FloatAttrInfo info = new FloatAttrInfo("", Lang.get(att), Lang.get("SociatyColor_Green", "+" + valueText));
            vAttrList.Add(info);

            PopViewManager.Instance.ShowFloatView_Alone(vAttrList, false);

            // Refreshes the owner window's equipment list.
            mHeroEquipWindow.InitRoleEquip(EquipPart.None);
        }

        //替换
        private void OnBtnReplaceClick() //替换
        {
            // Lists the bag pieces with the same part as the current one and opens the replace
            // panel. RefreshViewAfterReplace redraws this view with the chosen piece.
            EquipConfig tempConfig =
                ConfigManager.Instance.GetConfigFromDic<EquipConfig>(m_EquipData.baseData.id);
            int curEquipType = tempConfig.equipPart;
            List<ItemData> equipment = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;

            List<ItemData> candidates = equipment.FindAll(delegate(ItemData equ)
            {
                // Every non-null bag item is cast to EquipData before its part is compared.
                return equ != null && ((EquipData)equ).GetBaseData<EquipConfig>().equipPart == curEquipType;
            });

            HeroEquipModel.Inst.OpenPanel(candidates, m_RoleData, m_EquipData, (EquipPart)curEquipType, RefreshViewAfterReplace, null);
        }

        //某位置穿装备
        private void PutOnEquip(int part)
        {
            // Filters the equipment bag down to pieces for the given part and opens the wear panel
            // with the role's current piece for that part.
            List<ItemData> equipment = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;

            List<ItemData> candidates = equipment.FindAll(delegate(ItemData equ)
            {
                return equ != null && (equ as EquipData).GetBaseData<EquipConfig>().equipPart == part;
            });

            // Shows the no-equipment tip when the equipment bag is empty.
            if (equipment != null && equipment.Count > 0)
            {
                EquipData curEquipData = m_RoleData.FindEquipmentWithPart((EquipPart)part);
                HeroEquipModel.Inst.OpenPanel(candidates, m_RoleData, curEquipData, (EquipPart)part, (item) => { }, null);
            }
            else
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotAvailabeEquip"));
            }
        }

        #region 关闭界面 Close----------

        /// <summary>
        /// Closes this window through ShowWindowManager, then invokes m_CallBack if it is set.
        /// </summary>
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.EquipmentStrengthWindow);
            if (m_CallBack != null)
            {
                m_CallBack();
            }
        }

        #endregion

        /// <summary>
        /// Removing the subscription made in OnStart stops RoleEquipUpdate from reaching a
        /// destroyed window. Floating texts shown alone by StrengthCallback are cleared as well.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eName.RoleEquipUpdate, RoleEquipUpdate);
            PopViewManager.Instance.ClearAloneShowFloatText();
        }

        /// <summary>
        /// Wraps one attribute row made of old and new name and value texts. Show fills all four
        /// texts, activates the row and hides the hint icon, and Hide deactivates the row.
        /// </summary>
        private class SpecAttrItem
        {
            private GameObject m_objItem;
            private Text m_txtOldAttrName;
            private Text m_txtOldAttrValue;
            private Text m_txtNewAttrName;
            private Text m_txtNewAttrValue;

            private GameObject m_HintIcon;

            public SpecAttrItem(GameObject obj)
            {
                m_objItem = obj;
                m_txtOldAttrName = UIUtils.GetChild<Text>(m_objItem, "Old");
                m_txtOldAttrValue = UIUtils.GetChild<Text>(m_objItem, "Old/Value");
                m_txtNewAttrName = UIUtils.GetChild<Text>(m_objItem, "New");
                m_txtNewAttrValue = UIUtils.GetChild<Text>(m_objItem, "New/Value");
                m_HintIcon = UIUtils.GetChild(m_objItem, "New/HintIcon");
            }

            public void Show(string oldName, string oldValue, string newName, string newValue,
                bool isShowHintIcon = true)
            {
                m_txtOldAttrName.text = oldName;
                m_txtOldAttrValue.text = oldValue;
                m_txtNewAttrName.text = newName;
                m_txtNewAttrValue.text = newValue;
                m_objItem.SetActive(true);

                m_HintIcon.SetActive(false);
            }

            public void Hide()
            {
                m_objItem.SetActive(false);
            }
        }
    }
}
