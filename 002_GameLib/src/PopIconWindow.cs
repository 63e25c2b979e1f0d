/*
 * Shows a modal confirm or purchase popup, driven by a PopViewInfo passed as the window's first
 * start argument. On start it reads that info and fills in the title, the buttons, the cost line,
 * the item preview, the bottom tip and an optional quantity slider, then sizes the panel to fit
 * the visible parts. Every quantity change from the add, sub and max buttons or the slider goes
 * through UpdateBuyNum, which refreshes the labels, the button states and the total cost. Sure and
 * cancel store a deferred handler in m_nCloseDoFunc and close the window, and OnDestroy runs that
 * handler. A nonzero end time makes a one-second timer cancel the popup once the deadline passes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.events;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    /// <summary>
    /// Every method after OnAwake assumes that the children found there exist, so the lookup paths
    /// are tied to the prefab hierarchy under Confirm.
    /// </summary>
    public class PopIconWindow : AorWindowBase
    {
        #region common
        /// <summary>
        /// Set from the window's start arguments in OnOpen and read by InitData and OnTimer, while
        /// the rest of the class reads m_curInfo, which InitView sets to the same object.
        /// </summary>
        private PopViewInfo m_curShowInfo;              //当前的界面数据
        private GameObject m_objConfirm;             //确定/取消 操作 提示界面
        private AorText m_txtTitle;

        //确定/取消 操作 道具显示
        private GameObject m_objItem;

        //操作获得的道具
        private ItemPref m_kItemPref;
        /// <summary>
        /// The debris marker on the item preview; UpdateItem turns it on only in its childType 7
        /// branches.
        /// </summary>
        private GameObject m_objDebris;
        private Text m_txtItemDesc;

        //确定/取消 操作 按钮
        private AorButton m_btnSure;
        private AorText m_txtSure;

        //确定按钮消耗
        private GameObject m_objSureCost;
        /// <summary>
        /// Parent of both the cost line and the Free label. UpdateBtnState moves it together with
        /// the sure button so the cost stays under that button.
        /// </summary>
        private GameObject m_objCost;
        private AorImage m_imgSureCost;
        private Text m_txtSureCost;
        private Text m_txtSureFree;

        private AorButton m_btnCancel;
        private AorText m_txtCancel;

        //提示
        private Text m_txtTip;

        /// <summary>
        /// UpdateWidgetSize moves this down by 15 when a cost type is set and no quantity controls
        /// are shown.
        /// </summary>
        private RectTransform m_rectOp;

        //数量调整
        private GameObject m_objNumAdjust;
        //数量
        private Text m_txtNum;
        //加按钮
        private AorButton m_btnAdd;
        //减按钮
        private AorButton m_btnSub;
        //最大按钮
        private AorButton m_btnMax;
        //杂货铺滑动选择兑换数量处理
        private GameObject m_objNumSlider;
        /// <summary>
        /// A whole-number slider whose range UpdateNumSlider sets to 0..m_nMaxNum. The add and sub
        /// buttons write their result back into it, which also fires OnSliderValueChange.
        /// </summary>
        private Slider m_sldNum;
        private AorButton m_btnNumAdd;
        private AorButton m_btnNumSub;
        private Text m_txtBuyNum;

        private AorButton m_btnClose;
        /// <summary>
        /// Used only in OnOpen, to read StartArgs.
        /// </summary>
        private AorWindowBase m_kAorWindow;
        private PopViewInfo m_curInfo;
        /// <summary>
        /// The total cost for the current quantity, written by UpdateCost for the normal and shop
        /// buy types.
        /// </summary>
        private int m_nCurCostNum;
        /// <summary>
        /// True when the caller passed -1 as m_nMaxNum. It keeps the add and sub buttons enabled
        /// and skips the upper clamp in OnBtnAddClick.
        /// </summary>
        private bool m_bNumNoLimit;
        /// <summary>
        /// The current quantity. It starts at 1, and OnBtnSureClick passes it to m_buyHandler.
        /// </summary>
        int m_nCurBuyNum = 1;
        #endregion

        public override void OnAwake()
        {
            base.OnAwake();


            // The field is declared further down in the class.
            mTran = base.transform;

            #region common
            // The lookups that take m_objConfirm as their root are made relative to this Confirm
            // child; the rest walk from the window's own object through "Confirm/...".
            m_objConfirm = transform.Find("Confirm").gameObject;

            m_txtTitle = UIUtils.GetChild<AorText>(m_objConfirm, "Lbl_Title", true);

            m_btnSure = UIUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Sure", true);
            m_btnSure.onClick.AddListener(OnBtnSureClick);
            m_txtSure = UIUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Sure/Text", true);

            m_objCost = UIUtils.GetChild(m_objConfirm, "Op/Cost", true);
            //确定按钮资源消耗
            m_objSureCost = UIUtils.GetChild(m_objCost, "Cost", true);
            m_txtSureCost = UIUtils.GetChild<Text>(m_objSureCost, "Text", true);
            // The icon is a child of the cost text, so its localPosition is relative to the text.
            // UpdateBtnState and UpdateCost place it left of the text from the text's
            // preferredWidth.
            m_imgSureCost = UIUtils.GetChild<AorImage>(m_txtSureCost.transform, "Icon", true);
            m_txtSureFree = UIUtils.GetChild<Text>(m_objCost.gameObject, "Free", true);

            m_btnCancel = UIUtils.GetChild<AorButton>(m_objConfirm, "Op/Btn_Cancel/Btn_Cancel", true);
            m_btnCancel.onClick.AddListener(OnBtnCancelClick);
            m_txtCancel = UIUtils.GetChild<AorText>(m_objConfirm, "Op/Btn_Cancel/Btn_Cancel/Text", true);

            m_btnClose = UIUtils.GetChild<AorButton>(m_objConfirm, "btn_close", true);
            // The close button shares the cancel handler, so closing with it also runs
            // m_cancelHandler.
            m_btnClose.onClick.AddListener(OnBtnCancelClick);

            m_kAorWindow = GetComponent<AorWindowBase>();
            #endregion
            #region 操作获得的道具
            //操作获得的道具
            m_objItem = UIUtils.GetChild(gameObject, "Confirm/Grid/Item", true);

            m_objDebris = UIUtils.GetChild(m_objItem, "ItemPref/debris", true);
            m_kItemPref = UIUtils.GetChild<ItemPref>(m_objItem, "ItemPref", true);
            m_txtItemDesc = UIUtils.GetChild<Text>(m_objItem, "Txt_Desc", true);

            #endregion

            //提示
            m_txtTip = UIUtils.GetChild<Text>(gameObject, "Confirm/Lbl_Tip", true);
            m_rectOp = UIUtils.GetChild(gameObject, "Confirm/Op", true).GetComponent<RectTransform>();


            //数量调整-通用每天兑换奖励的次数
            m_objNumAdjust = UIUtils.GetChild(gameObject, "Confirm/Buy", true);

            m_txtNum = UIUtils.GetChild<Text>(m_objNumAdjust, "UseBG/UseNum", true);
            m_btnAdd = UIUtils.GetChild<AorButton>(m_objNumAdjust, "Btn_Add", true);
            m_btnAdd.onClick.AddListener(OnBtnAddClick);
            //调整按钮设置抬起事件
            AorUIEventListener addListener = m_btnAdd.GetComponent<AorUIEventListener>();
            addListener.LongPress = false;
            addListener.Up = true;
            addListener.onEventUp.AddListener((go, data) => { OnAddUp(); });

            m_btnSub = UIUtils.GetChild<AorButton>(m_objNumAdjust, "Btn_Sub", true);
            m_btnSub.onClick.AddListener(OnBtnSubClick);
            AorUIEventListener subListener = m_btnSub.GetComponent<AorUIEventListener>();
            subListener.LongPress = false;
            subListener.Up = true;
            subListener.onEventUp.AddListener((go, data) => { OnSubUp(); });

            m_btnMax = UIUtils.GetChild<AorButton>(m_objNumAdjust, "Btn_Max", true);
            m_btnMax.onClick.AddListener(OnBtnMaxClick);

            //数量调整-滑动条通用摆摊兑换数据,杂货铺......
            m_objNumSlider = UIUtils.GetChild(gameObject, "Confirm/Buy_Sld", true);
            m_txtBuyNum = UIUtils.GetChild<Text>(m_objNumSlider, "Num/Text", true);
            m_sldNum = UIUtils.GetChild<Slider>(m_objNumSlider, "Slider", true);
            // This also fires when code assigns m_sldNum.value, but OnSliderValueChange only calls
            // UpdateBuyNum when the integer quantity changes, so the buttons' write-back does not
            // update twice.
            m_sldNum.onValueChanged.AddListener((value) => { OnSliderValueChange(value); });
            m_btnNumAdd = UIUtils.GetChild<AorButton>(m_objNumSlider, "Btn_Add", true);
            // The slider panel's add and sub buttons share OnBtnAddClick and OnBtnSubClick with
            // the Buy panel's buttons; UpdateBuyNum enables only the buttons whose panel is
            // active.
            m_btnNumAdd.onClick.AddListener(OnBtnAddClick);
            m_btnNumSub = UIUtils.GetChild<AorButton>(m_objNumSlider, "Btn_Sub", true);
            m_btnNumSub.onClick.AddListener(OnBtnSubClick);
            AorUIEventListener numAddListener = m_btnNumAdd.GetComponent<AorUIEventListener>();
            // Unlike the Buy panel's buttons, LongPress is left unchanged on these listeners.
            numAddListener.Up = true;
            numAddListener.onEventUp.AddListener((go, data) => { OnAddUp(); });

            AorUIEventListener numSubListener = m_btnNumSub.GetComponent<AorUIEventListener>();
            numSubListener.Up = true;
            numSubListener.onEventUp.AddListener((go, data) => { OnSubUp(); });
        }
        #region common
        /// <summary>
        /// OnAwake must already have resolved the fields, because OnOpen builds the whole view from
        /// them. The DropSourceView_Close subscription lets other code close this popup.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            AppMain.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
            OnOpen();
        }
        /// <summary>
        /// Runs the handler stored by sure or cancel, then removes this window's timers and the
        /// global event subscription.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
         
            // Stays null when the window is closed through DropSourceView_Close, so no ok, buy or
            // cancel handler runs in that case.
            if (m_nCloseDoFunc != null)
            {
                m_nCloseDoFunc();
            }

            HonorCore.Time.TimerManager.RemoveTimer(OnTimer);
            HonorCore.Time.TimerManager.RemoveTimer(OnSubPressing);
            HonorCore.Time.TimerManager.RemoveTimer(OnAddPressing);

            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
        }
        /// <summary>
        /// Closes without setting m_nCloseDoFunc, so none of the caller's handlers run.
        /// </summary>
        void OnReceieveCloseView(params object[] args)
        {
            CloseView();
        }
        private void OnOpen()
        {
            // The first start argument must be a PopViewInfo; any other type gives null here, and
            // InitData then throws on m_Type.
            m_curShowInfo = m_kAorWindow.StartArgs[0] as PopViewInfo;
            InitData();
        }
        private void InitData()
        {
            // Sure and Confirm both build the view, and UpdateBtnState tells them apart by button
            // layout. For any other type InitView is skipped and m_curInfo is left unset.
            switch (m_curShowInfo.m_Type)
            {
                case PopView_Type.Sure:
                    {
                        InitView(m_curShowInfo);
                        break;
                    }
                case PopView_Type.Confirm:
                    {
                        InitView(m_curShowInfo);
                        break;
                    }
            }
            //有结束时间自定关闭面板
            if (m_curShowInfo.m_nEndTime != 0)
                HonorCore.Time.TimerManager.AddTimer(1.0f, OnTimer);
        }
        void OnTimer()
        {
            // m_nEndTime is an absolute Unix time in seconds. Once it is reached, the popup takes
            // the cancel path, so the cancel handler runs just as if the user had pressed cancel.
            if (HonorCore.Time.TimeKit.GetNowUnixTime() >= m_curShowInfo.m_nEndTime)
            {
                OnBtnCancelClick();
            }
        }
        private Transform mTran;
        #endregion
        //初始化确定窗口
        public void InitView(PopViewInfo info)
        {
            // Stored first, because every helper called below reads m_curInfo rather than the
            // parameter.
            m_curInfo = info;
            m_objConfirm.SetActive(true);

            m_txtTitle.text = info.m_strTitle;
            m_txtTitle.Spacing = GetSpacingByContent(m_txtTitle.text);

            m_btnClose.gameObject.SetActive(info.m_bShowExitBtn);
            // The tip is shown only for a non-null, non-empty string.
            m_txtTip.gameObject.SetActive(!string.IsNullOrEmpty(info.m_strBottomTip));
            if (!string.IsNullOrEmpty(info.m_strBottomTip))
            {
                m_txtTip.text = info.m_strBottomTip;
            }
            // The order matters. UpdateBtnState sets the cost text from the unit cost and grays
            // the sure button when the player cannot afford it. When the quantity controls are
            // shown, UpdateNumSlider then calls UpdateBuyNum, which rewrites the cost text with
            // the total and resets the gray state only from whether the quantity is zero.
            UpdateBtnState();
            UpdateItem();
            #region 数值调整模块

            UpdateNumSlider();

            #endregion

            // Runs last so the panel height matches the parts turned on above.
            UpdateWidgetSize();
        }
        /// <summary>
        /// Picks the preview and the description text by the runtime type of m_ItemData:
        /// ShopGoodsConfig, ItemData or ItemConfig. A null m_ItemData just hides the preview.
        /// </summary>
        void UpdateItem()
        {
            m_kItemPref.gameObject.SetActive(m_curInfo.m_ItemData != null);
            if (m_curInfo.m_ItemData != null)
            {
                m_kItemPref.SetData(m_curInfo.m_ItemData);
                m_kItemPref.ShowCount(true);
                m_kItemPref.ShowName(true);

                if (m_curInfo.m_ItemData is ShopGoodsConfig)
                {
                    ShopGoodsConfig Data = m_curInfo.m_ItemData as ShopGoodsConfig;
                    ItemData data = ItemData.GetNewItemData(Data.goodsId);
                    // For childType 7 the description combines bag counts with the compound recipe
                    // looked up by the item's roleId.
                    if (data.baseData.childType == 7)
                    {
                        int curUseCount = Data.count;
                        int haveCount = BagManager.Inst.GetItemDataCountBySid(data.baseData.id);
                        // The count after buying. For example, buying 5 with 12 already in the bag
                        // shows 17.
                        int windowHaveCount = curUseCount + haveCount;
                        CompoundConfig compounConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(data.baseData.roleId);
                        // The amount needed is the second value in the first row of CostPropArray.
                        long needCount = compounConfig.CostPropArray[0][1];
                        // The role is looked up by the compound config's id, and its quality
                        // colors its name in the text.
                        RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(compounConfig.id);

                        string roleName = ColorTools.HandlerTextAddColorForquality(roleConfig.quality, roleConfig.name);
                        m_txtItemDesc.text = Lang.get("Shop_BuySense_ItemShow", curUseCount, roleName, windowHaveCount, needCount, m_curInfo.m_nCostNum, haveCount, GameUtils.GetResChineseNameByType(m_curInfo.m_nCostType));
                        m_objDebris.SetActive(true);
                        m_kItemPref.SetClick((obj) =>
                        {
                        });
                    }
                    else if (data.baseData.bagType == 4)
                    {
                        RoleConfig roleConfig = data.GetBaseData<RoleConfig>();
                        // Only the Rmb and SociatyCoin cost types set a description here; with any
                        // other cost type, m_txtItemDesc keeps whatever text it had.
                        if (m_curInfo.m_nCostType == ResType.Res_Rmb)
                        {
                            m_txtItemDesc.text = Lang.get("Common_BuyHeroTip2");
                        }
                        else if (m_curInfo.m_nCostType == ResType.Res_SociatyCoin)
                        {
                            m_txtItemDesc.text = Lang.get("Common_BuyHeroTip3");
                        }
                        m_kItemPref.SetClick((obj) =>
                        {
                        });
                    }
                    else
                    {
                        m_txtItemDesc.text = data.baseData.desc;
                    }
                    // The count badge is hidden when the quantity is adjustable, since the slider
                    // label shows the amount then.
                    m_kItemPref.ShowCount(!m_curInfo.m_bShowNumAdjust);
                    // The badge shows the shop goods' own count, right-aligned.
                    m_kItemPref.SetCount(Data.count.ToString(), TextAnchor.MiddleRight);

                }
                else if (m_curInfo.m_ItemData is ItemData)
                {
                    ItemData itemData = m_curInfo.m_ItemData as ItemData;
                    // This branch tests bagType 4 before childType 7, the reverse of the shop
                    // goods branch, so an item matching both takes the bagType 4 path here.
                    if (itemData.baseData.bagType == 4)
                    {
                        RoleConfig roleConfig = itemData.GetBaseData<RoleConfig>();
                        if (m_curInfo.m_nCostType == ResType.Res_Rmb)
                        {
                            m_txtItemDesc.text = Lang.get("Common_BuyHeroTip2");
                        }
                        m_kItemPref.SetClick((obj) =>
                        {
                        });
                    }
                    else if (itemData.baseData.childType == 7)
                    {
                        CompoundConfig compounConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(itemData.baseData.roleId);
                        RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(compounConfig.id);
                        m_kItemPref.SetClick((obj) =>
                        {
                        });
                        // The normal buy type shows the plain description and returns from
                        // UpdateItem, which skips the debris marker.
                        if (m_curInfo.m_BuyType == BuyPopType.Normal)
                        {
                            m_txtItemDesc.text = itemData.baseData.desc;
                            return;
                        }
                        int curUseCount = itemData.count;
                        int haveCount = BagManager.Inst.GetItemDataCountBySid(itemData.baseData.id);
                        int windowHaveCount = curUseCount + haveCount;
                        long needCount = compounConfig.CostPropArray[0][1];

                        string roleName = ColorTools.HandlerTextAddColorForquality(roleConfig.quality, roleConfig.name);
                        m_txtItemDesc.text = Lang.get("Shop_BuySense_ItemShow", curUseCount, roleName, windowHaveCount, needCount, m_curInfo.m_nCostNum, haveCount, GameUtils.GetResChineseNameByType(m_curInfo.m_nCostType));
                        m_objDebris.SetActive(true);
                        m_kItemPref.SetClick((obj) =>
                        {
                        });
                    }
                    else
                    {
                        m_txtItemDesc.text = itemData.baseData.desc;
                    }
                }
                else if(m_curInfo.m_ItemData is ItemConfig)
                {
                    // The compound and role configs are looked up before the buy type is checked,
                    // so they are fetched even when the normal branch returns early.
                    ItemConfig itemData = m_curInfo.m_ItemData as ItemConfig;
                    CompoundConfig compounConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(itemData.roleId);
                    RoleConfig roleConfig = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(compounConfig.id);
                    if (m_curInfo.m_BuyType == BuyPopType.Normal)
                    {
                        m_txtItemDesc.text = itemData.desc;
                        return;
                    }
                    // ItemConfig carries no count, so one unit is assumed; with 4 in the bag, the
                    // text shows 5.
                    int curUseCount = 1;
                    int haveCount = BagManager.Inst.GetItemDataCountBySid(itemData.id);
                    int windowHaveCount = curUseCount + haveCount;
                    long needCount = compounConfig.CostPropArray[0][1];

                    string roleName = ColorTools.HandlerTextAddColorForquality(roleConfig.quality, roleConfig.name);
                    m_txtItemDesc.text = Lang.get("Shop_BuySense_ItemShow", curUseCount, roleName, windowHaveCount, needCount, m_curInfo.m_nCostNum, haveCount, GameUtils.GetResChineseNameByType(m_curInfo.m_nCostType));
                    m_objDebris.SetActive(true);
                    m_kItemPref.SetClick((obj) =>
                    {
                    });
                } 
            }
        }

        void UpdateBtnState()
        {
            // Confirm shows both buttons, with cancel at x -120 and sure at x 120, and the cost
            // follows the sure button. Sure hides cancel and centers both the sure button and the
            // cost.
            if (m_curInfo.m_Type == PopView_Type.Confirm)
            {
                m_btnCancel.gameObject.SetActive(true);
                m_btnSure.gameObject.SetActive(true);

                m_objCost.transform.localPosition = new Vector3(120, 0, 0);
                m_btnCancel.transform.localPosition = new Vector3(-120, 0, 0);
                m_btnSure.transform.localPosition = new Vector3(120, 0, 0);
            }
            else if (m_curInfo.m_Type == PopView_Type.Sure)
            {
                m_btnCancel.gameObject.SetActive(false);
                m_btnSure.gameObject.SetActive(true);
                m_btnSure.transform.localPosition = Vector3.zero;

                m_objCost.transform.localPosition = Vector3.zero;
            }

            #region 文本
            // A null or empty custom text falls back to the localized default.
            if (m_curInfo.m_strCancelText != null && !m_curInfo.m_strCancelText.Equals(string.Empty))
            {
                m_txtCancel.text = m_curInfo.m_strCancelText;
            }
            else
            {
                m_txtCancel.text = Lang.get("Common_Cancel");
            }
            m_txtCancel.Spacing = GetSpacingByContent(m_txtCancel.text);
            if (m_curInfo.m_strSureText != null && !m_curInfo.m_strSureText.Equals(string.Empty))
            {
                m_txtSure.text = m_curInfo.m_strSureText;
            }
            else
            {
                m_txtSure.text = Lang.get("Common_Sure");
            }
            m_txtSure.Spacing = GetSpacingByContent(m_txtSure.text);
            #endregion


            // There are three cases: a positive cost shows the icon and the amount, a cost type
            // with zero cost shows the Free label, and no cost type hides both.
            if (m_curInfo.m_nCostType != ResType.Null && m_curInfo.m_nCostNum > 0)
            {
                m_txtSureFree.gameObject.SetActive(false);
                m_objSureCost.SetActive(true);
                m_imgSureCost.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(m_curInfo.m_nCostType));
                //兼容自定义消耗显示
                if (m_curInfo.m_strSureBtnTip.Equals(string.Empty))
                {
                    m_txtSureCost.text = m_curInfo.m_nCostNum.ToString();
                }
                else
                {
                    m_txtSureCost.text = m_curInfo.m_strSureBtnTip;
                }
                // For example, text 40 wide gives x = 10 - 20 - 22 = -32, which puts the icon left
                // of the text's center. UpdateCost uses 17 instead of 22.
                m_imgSureCost.transform.localPosition = new Vector3(10 - m_txtSureCost.preferredWidth * 0.5f - 22, 2f);

                // This compares the balance with the unit cost m_nCostNum. UpdateCost later
                // compares it with the total for the chosen quantity.
                long couldCost = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
                if (couldCost >= m_curInfo.m_nCostNum)
                {
                    UIUtils.SetButtonGray(m_btnSure, false, true);
                    m_txtSureCost.color = ColorTools.Color_NewPurple;
                }
                else
                {
                    UIUtils.SetButtonGray(m_btnSure, true);
                    m_txtSureCost.color = ColorTools.Color_NewRed;
                }
            }
            else if (m_curInfo.m_nCostType != ResType.Null && m_curInfo.m_nCostNum == 0)
            {
                m_txtSureFree.gameObject.SetActive(true);
                m_objSureCost.SetActive(false);
            }
            else
            {
                m_txtSureFree.gameObject.SetActive(false);
                m_objSureCost.SetActive(false);
            }
        }

        //数量调整模块
        private void UpdateNumAdjust()
        {
            //数量不可调整
            m_objNumAdjust.SetActive(m_curInfo.m_bShowNumAdjust);
            #region 数量调整数据处理
            if (m_curInfo.m_bShowNumAdjust)
            {
                m_bNumNoLimit = (m_curInfo.m_nMaxNum == -1 ? true : false);
                if (m_bNumNoLimit)
                {
                    //计算最大购买值
                    long totalRes = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
                    // Same derivation as the slider path: the cap is how many whole units the
                    // current balance buys, and a zero cost leaves it at int.MaxValue.
                    m_curInfo.m_nMaxNum = m_curInfo.m_nCostNum != 0 ? (int)(totalRes / m_curInfo.m_nCostNum) : int.MaxValue;
                    m_sldNum.maxValue = m_curInfo.m_nMaxNum;
                }
                else
                {
                    m_sldNum.maxValue = m_curInfo.m_nMaxNum;
                }
                if (m_bNumNoLimit || m_curInfo.m_nMaxNum > 0)
                {
                    UpdateBuyNum(1);
                }
                else
                {
                    UpdateBuyNum(0);
                }
            }
            #endregion
        }
        //数量调整665滑动条模块
        private void UpdateNumSlider()
        {
            //数量不可调整
            m_objNumSlider.SetActive(m_curInfo.m_bShowNumAdjust);
            #region 数量调整数据处理
            if (m_curInfo.m_bShowNumAdjust)
            {
                // -1 marks unlimited mode. m_nMaxNum is then overwritten with the computed cap, so
                // m_bNumNoLimit is what keeps track of the mode afterwards.
                m_bNumNoLimit = (m_curInfo.m_nMaxNum == -1 ? true : false);
                if (m_bNumNoLimit)
                {
                    //计算最大购买值
                    long totalRes = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
                    // Unlimited mode derives the cap from the balance: 1000 coins at cost 30 gives
                    // 33. A cost of zero leaves the cap at int.MaxValue, and a balance beyond
                    // int range wraps on the cast.
                    m_curInfo.m_nMaxNum = m_curInfo.m_nCostNum != 0 ? (int)(totalRes / m_curInfo.m_nCostNum) : int.MaxValue;
                }
                // The range is 0..cap in whole steps, but OnSliderValueChange lifts any value
                // below 1 back to 1.
                m_sldNum.minValue = 0;
                m_sldNum.maxValue = m_curInfo.m_nMaxNum;
                m_sldNum.wholeNumbers = true;
                if (m_bNumNoLimit)
                {
                    m_sldNum.value = m_curInfo.m_nInitNum;
                    UpdateBuyNum(m_curInfo.m_nInitNum);
                }
                else if (m_curInfo.m_nMaxNum > 0)
                {
                    // In limited mode the initial quantity is clamped to the cap; for example, an
                    // init of 5 with a cap of 3 starts at 3.
                    if (m_curInfo.m_nInitNum <= m_curInfo.m_nMaxNum)
                    {
                        m_sldNum.value = m_curInfo.m_nInitNum;
                        UpdateBuyNum(m_curInfo.m_nInitNum);
                    }
                    else
                    {
                        m_sldNum.value = m_curInfo.m_nMaxNum;
                        UpdateBuyNum(m_curInfo.m_nMaxNum);
                    }
                    // A cap of 1 locks the slider, and UpdateBuyNum disables the add and sub
                    // buttons as well.
                    if (m_curInfo.m_nMaxNum == 1)
                    {
                        m_sldNum.interactable = false;
                    }
                }
                else
                {
                    // With no purchasable units, UpdateBuyNum(0) runs after the slider assignment,
                    // so the quantity ends at 0 and the sure button is grayed even if
                    // OnSliderValueChange fired in between.
                    m_sldNum.value = 0;
                    UpdateBuyNum(0);
                }
            }
            #endregion
        }
        private void UpdateWidgetSize()
        {
            // The height starts at 360 and grows by 30 for a cost type, 30 for a tip and 50 for
            // the quantity controls. A cost with quantity controls and no tip gives 440, at a
            // fixed width of 550.
            int widgetHeight = 360;

            bool showCostRes = false;
            bool showTip = false;
            bool showNumAdjust = false;
            if (m_curInfo.m_nCostType != ResType.Null)
            {
                widgetHeight += 30;
                showCostRes = true;
            }
            if (m_curInfo.m_strBottomTip != string.Empty)
            {
                widgetHeight += 30;
                showTip = true;
            }
            if (m_curInfo.m_bShowNumAdjust)
            {
                widgetHeight += 50;
                showNumAdjust = true;
            }

            // The quantity controls take precedence; when they are shown, m_rectOp is not moved.
            if (showNumAdjust)
            {
                m_objNumAdjust.transform.localPosition = new Vector3(0, -66, 0);
                m_objNumSlider.transform.localPosition = new Vector3(9, -66, 0);
            }
            else if (showCostRes)
            {
                m_rectOp.localPosition = new Vector2(m_rectOp.localPosition.x, m_rectOp.localPosition.y - 15);
            }

            m_objConfirm.GetComponent<RectTransform>().sizeDelta = new Vector2(550, widgetHeight);
        }
        #region 数量调整
        //更新数量调整的相关数据
        private void UpdateBuyNum(int num)
        {
            // This is the single refresh point for a quantity change. It stores the quantity,
            // updates both labels and the button states, recomputes the cost and sets the sure
            // button's gray state.
            m_nCurBuyNum = num;
            m_txtNum.text = num.ToString();

            if (!m_bNumNoLimit)
            {
                // Limited mode shows "n/cap" with the cap in green, for example 2/5, while
                // unlimited mode shows just n.
                m_txtBuyNum.text = string.Format("{0}/{1}", num, ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, m_curInfo.m_nMaxNum.ToString()));
            }
            else
            {
                m_txtBuyNum.text = num.ToString();
            }

            // With a cap of 1, both step buttons are disabled on whichever panel is active.
            if (m_curInfo.m_nMaxNum == 1)
            {
                if (m_objNumAdjust.activeSelf)
                {
                    SetBtnEnableClick(m_btnAdd, false);
                    SetBtnEnableClick(m_btnSub, false);
                }
                if (m_objNumSlider.activeSelf)
                {
                    SetBtnEnableClick(m_btnNumAdd, false);
                    SetBtnEnableClick(m_btnNumSub, false);
                }
            }
            else
            {
                if (m_objNumAdjust.activeSelf)
                {
                    // Add is disabled at the cap and sub below 2, so the step buttons cannot take
                    // the quantity below 1. With a cap of 5 and a quantity of 5, add is off and
                    // sub is on. Unlimited mode keeps both on.
                    SetBtnEnableClick(m_btnAdd, m_bNumNoLimit || !(num == m_curInfo.m_nMaxNum));
                    SetBtnEnableClick(m_btnSub, m_bNumNoLimit || !(num < 2));
                }
                if (m_objNumSlider.activeSelf)
                {
                    SetBtnEnableClick(m_btnNumAdd, m_bNumNoLimit || !(num == m_curInfo.m_nMaxNum));
                    SetBtnEnableClick(m_btnNumSub, m_bNumNoLimit || !(num < 2));
                }
            }

            //更新消耗资源
            UpdateCost();


            // A zero quantity grays the sure button, and any other quantity ungrays it, whatever
            // the player can afford.
            if (m_nCurBuyNum == 0)
            {
                UIUtils.SetButtonGray(m_btnSure, true);
            }
            else
            {
                UIUtils.SetButtonGray(m_btnSure, false, true);
            }
        }
        //更新消耗的相关数据
        void UpdateCost()
        {
            // Without a cost type, m_nCurCostNum and the cost text are left unchanged.
            if (m_curInfo.m_nCostType == ResType.Null)
                return;

            if (m_curInfo.m_BuyType == BuyPopType.Normal)
            {
                // The normal type multiplies quantity by unit cost, so 3 units at 20 cost 60. The
                // shop types ask the matching shop's OnNeedToCost instead, which needs m_ItemData
                // to be a ShopGoodsConfig. Any other buy type keeps the previous m_nCurCostNum.
                m_nCurCostNum = m_nCurBuyNum * (int)m_curInfo.m_nCostNum;
            }
            else if (m_curInfo.m_BuyType == BuyPopType.Mall)
            {
                m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.Mall].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum);
            }
            else if (m_curInfo.m_BuyType == BuyPopType.ArmyGroup)
            {
                m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.ArmyGroup].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum);
            }
            else if (m_curInfo.m_BuyType == BuyPopType.TownSpecialty)
            {
                m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.TownSpecialty].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum);
            }
            else if (m_curInfo.m_BuyType == BuyPopType.MagicDragon)
            {
                m_nCurCostNum = ShopModel.Instance.ShopDic[Def.ShopType.MagicDragonHole].OnNeedToCost((m_curInfo.m_ItemData as ShopGoodsConfig).id, true, m_nCurBuyNum);
            }

            // The total turns purple when the balance covers it and red when it does not; the sure
            // button itself is not grayed here.
            long couldCost = PlayerModel.Inst.GetCoinCount(m_curInfo.m_nCostType);
            if (couldCost >= m_nCurCostNum)
            {
                m_txtSureCost.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, m_nCurCostNum.ToString());
            }
            else
            {
                m_txtSureCost.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewRed, m_nCurCostNum.ToString());
            }
            m_imgSureCost.transform.localPosition = new Vector3(10 - m_txtSureCost.preferredWidth * 0.5f - 17, 2f);
        }
        private void OnBtnAddClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113, false);

            // In limited mode the result is clamped to 0..cap; for example, with a cap of 3, a
            // quantity of 3 goes to 4 and is clamped back to 3.
            m_nCurBuyNum++;
            if (!m_bNumNoLimit)
            {
                //限制在(0,最大可兑换次数)之间
                m_nCurBuyNum = Mathf.Max(0, Mathf.Min(m_nCurBuyNum, m_curInfo.m_nMaxNum));
            }
            UpdateBuyNum(m_nCurBuyNum);
            // Writing the slider fires OnSliderValueChange, which sees the same integer and does
            // not update again.
            m_sldNum.value = m_nCurBuyNum;
        }
        float m_nPressTime;
        private void OnBtnAddPress()
        {
            m_nPressTime = Time.realtimeSinceStartup;
            HonorCore.Time.TimerManager.AddTimer(0.2f, OnAddPressing);
        }
        void OnAddPressing()
        {
            float pressTime = (Time.realtimeSinceStartup - m_nPressTime);
            if (pressTime < 3)
            {
                m_nCurBuyNum++;
                if (!m_bNumNoLimit)
                {
                    m_nCurBuyNum = Mathf.Max(0, Mathf.Min(m_nCurBuyNum, m_curInfo.m_nMaxNum));
                }
            }
            else
            {
                //每次只增加剩余值的十分之一
                if (!m_bNumNoLimit)
                {
                    m_nCurBuyNum = m_nCurBuyNum + (m_curInfo.m_nMaxNum - m_nCurBuyNum) / 10;
                    m_nCurBuyNum = Mathf.Max(0, Mathf.Min(m_nCurBuyNum, m_curInfo.m_nMaxNum));
                }
                else
                {
                    m_nCurBuyNum = m_nCurBuyNum + (int)Mathf.Pow(10, ((int)pressTime - 3) / 3);
                }
               
            }
            UpdateBuyNum(m_nCurBuyNum);
            m_sldNum.value = m_nCurBuyNum;
        }
        /// <summary>
        /// Called when the pointer is released; it removes the OnAddPressing timer if one is
        /// pending.
        /// </summary>
        private void OnAddUp()
        {
            HonorCore.Time.TimerManager.RemoveTimer(OnAddPressing);
        }
        private void OnBtnSubClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113, false);

            // In unlimited mode the sub button stays enabled at 1. Going to 0 makes the slider
            // write-back trigger OnSliderValueChange, which lifts both the slider and the quantity
            // back to 1.
            m_nCurBuyNum--;
            //不小于0
            m_nCurBuyNum = Mathf.Max(0, m_nCurBuyNum);
            UpdateBuyNum(m_nCurBuyNum);
            m_sldNum.value = m_nCurBuyNum;
        }
        private void OnBtnSubPress()
        {
            m_nPressTime = Time.realtimeSinceStartup;
            HonorCore.Time.TimerManager.AddTimer(0.2f, OnSubPressing);
        }
        void OnSubPressing()
        {
            float pressTime = (Time.realtimeSinceStartup - m_nPressTime);
            if (pressTime < 6)
            {
                m_nCurBuyNum--;
                m_nCurBuyNum = Mathf.Max(0, m_nCurBuyNum);
            }
            else
            {
                m_nCurBuyNum -= Mathf.CeilToInt(m_nCurBuyNum / 10.0f);
                m_nCurBuyNum = Mathf.Max(0, m_nCurBuyNum);
            }
            UpdateBuyNum(m_nCurBuyNum);
            m_sldNum.value = m_nCurBuyNum;
        }
        /// <summary>
        /// Called when the pointer is released; it removes the OnSubPressing timer if one is
        /// pending.
        /// </summary>
        private void OnSubUp()
        {
            HonorCore.Time.TimerManager.RemoveTimer(OnSubPressing);
        }
        private void OnBtnMaxClick()
        {
            // Negative caps floor at 0. In unlimited mode m_nMaxNum already holds the computed
            // cap, so this jumps to the affordable count, for example 33 for 1000 coins at a cost
            // of 30.
            m_nCurBuyNum = Mathf.Max(0, m_curInfo.m_nMaxNum);
            UpdateBuyNum(m_nCurBuyNum);
            m_sldNum.value = m_nCurBuyNum;
        }
        private void OnSliderValueChange(float value)
        {
            // The slider's minimum is 0, but the quantity never drops below 1 through the slider;
            // dragging to 0 snaps back to 1.
            if (value < 1)
            {
                value = 1;
                m_sldNum.value = 1;
            }
            int nNowBuyNum = Mathf.FloorToInt(value);
            // This comparison stops the loop that would otherwise run when a button handler writes
            // m_sldNum.value after calling UpdateBuyNum itself.
            if (m_nCurBuyNum != nNowBuyNum)
            {
                m_nCurBuyNum = nNowBuyNum;
                UpdateBuyNum(m_nCurBuyNum);
            }

        }
        #endregion
        private void OnBtnSureClick()
        {
            // The panel is hidden at once, while the caller's handler is deferred to OnDestroy
            // through m_nCloseDoFunc.
            m_objConfirm.SetActive(false);
            m_nCloseDoFunc = () =>
            {
                // m_okHandler takes precedence, so only one of the two handlers runs. The lambda
                // reads m_nCurBuyNum when it runs, not when the button was clicked.
                if (m_curInfo.m_okHandler != null)
                {
                    m_curInfo.m_okHandler(m_curInfo.m_opArgs);
                }
                //自定义购买方法
                else if (m_curInfo.m_buyHandler != null)
                {
                    m_curInfo.m_buyHandler(m_nCurBuyNum, m_curInfo.m_opArgs);
                }


            };
            CloseView();
        }
        private void OnBtnCancelClick()
        {
            // Also reached from the close button and from the end-time timer, so each of those
            // runs m_cancelHandler with m_cancelArgs.
            m_objConfirm.SetActive(false);
            m_nCloseDoFunc = () =>
            {
                if (m_curInfo.m_cancelHandler != null)
                {
                    m_curInfo.m_cancelHandler(m_curInfo.m_cancelArgs);
                }
            };
            CloseView();
        }
        int GetSpacingByContent(string content)
        {
            // Labels of up to two characters get a spacing of 40, which spreads them out; a
            // three-character label gets 0. The content must be non-null.
            if (content.Length <= 2)
                return 40;
            return 0;
        }
        /// <summary>
        /// Set only by the sure and cancel paths and invoked from OnDestroy.
        /// </summary>
        CallBack m_nCloseDoFunc;
        /// <summary>
        /// Closes this popup through ShowWindowManager and forwards back; every call in this class
        /// passes none.
        /// </summary>
        void CloseView(CallBack back = null)
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.PopIconWindow, back);
        }
        void SetBtnEnableClick(AorButton btn, bool bEnable)
        {
            // Turning off raycastTarget on the background Image stops it from catching clicks
            // while the button is disabled; it is then made non-interactable and grayed to match.
            Image imgBg = btn.GetComponent<Image>();
            if (imgBg != null)
            {
                imgBg.raycastTarget = bEnable;
            }
            btn.interactable = bEnable;
            UIUtils.SetButtonGray(btn, !bEnable);
        }
    }
}
