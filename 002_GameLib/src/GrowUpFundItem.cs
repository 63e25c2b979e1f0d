/*
 * Shows one reward row of the growth fund list and handles its claim button. OnAwake caches the
 * child widgets and wires the two claim buttons. InitView fills the row from a GrowUpFundData:
 * type 0 shows the personal growth fund panel, and any other type shows the server-wide fund panel
 * with a buyer-progress line. A claimed row hides its panel and shows Tip_Get; otherwise
 * CanGetAward picks between the Get and Unable buttons. A claim calls GrowUpFundsModel.GetAward
 * with the config id, marks the row as claimed in the callback, and asks the parent view to
 * rebuild.
 */
using HonorFore.App;
using HonorCore.Config;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 成长基金item
    /// </summary>
    public class GrowUpFundItem : MonoSwitch
    {
        private ItemPref m_kItem = null;                    //道具框
        private Text m_txtTitle = null;                     //标题
        private Text m_txtContent = null;                   //文本描述

        private GameObject m_objGrowFund = null;            //成长基金
        private AorButton m_btnGrowFund_Get = null;         //获取奖励按钮
        private AorButton m_btnGrowFund_UnableGet = null;   //不能领取

        private GameObject m_objServerFund = null;          //全服基金
        private AorButton m_btnServerFund_Get = null;       //获取奖励按钮
        private AorButton m_btnServerFund_UnableGet = null; //不能领取
        private Text m_txtServerFund_Progress = null;       //进度文本

        private GameObject m_objTipGet = null;              //已经领取奖励

        /// <summary>
        /// The parent list view, set by InitView and rebuilt after a successful claim.
        /// </summary>
        private GrowUpFundsView m_GrowUpFundsView = null;

        public GrowUpFundData CurrentGrowUpFundData;

        public override void OnAwake()
        {
            base.OnAwake();

            m_kItem = UIUtils.GetChild<ItemPref>(gameObject, "Root/Item");  //道具框
            m_txtTitle = UIUtils.GetChild<Text>(gameObject, "Root/tittle"); //标题
            m_txtContent = UIUtils.GetChild<Text>(gameObject, "Root/content");  //文本描述

            m_objTipGet = UIUtils.GetChild(gameObject, "Root/Tip_Get");        //已领取

            m_objGrowFund = UIUtils.GetChild(gameObject, "Root/GrowUpFund");    //成长基金
            // Both panels have their own "btn" and "btnUnable" children, looked up relative to
            // each panel.
            m_btnGrowFund_Get = UIUtils.GetChild<AorButton>(m_objGrowFund, "btn");  //可领取
            m_btnGrowFund_Get.onClick.AddListener(OnBtnGrowFundGetClick);
            m_btnGrowFund_UnableGet = UIUtils.GetChild<AorButton>(m_objGrowFund, "btnUnable");  //不能领取

            m_objServerFund = UIUtils.GetChild(gameObject, "Root/ServerFund");  //全服基金
            m_btnServerFund_Get = UIUtils.GetChild<AorButton>(m_objServerFund, "btn");          //可领取
            m_btnServerFund_UnableGet = UIUtils.GetChild<AorButton>(m_objServerFund, "btnUnable");  //不能领取
            m_txtServerFund_Progress = UIUtils.GetChild<Text>(m_objServerFund, "content");      //进度文本
            m_btnServerFund_Get.onClick.AddListener(OnBtnServerFundGetClick);
        }

        public void InitView(GrowUpFundData data, GrowUpFundsView view,int type)
        {
            CurrentGrowUpFundData = data;
            m_GrowUpFundsView = view;

            // Only type 0 is the personal fund; every other value shows the server fund layout.
            bool isGrrownUpFundsType = (type == 0);

            // The icon comes from the ItemConfig for propSid, and the reward count is drawn
            // right-aligned.
            ItemConfig itemconfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(data.mGrowUpFundsConfig.propSid);

            m_kItem.SetData(itemconfig);
            m_kItem.SetCount(data.mGrowUpFundsConfig.count.ToString(), TextAnchor.MiddleRight);

            m_txtTitle.text = data.mGrowUpFundsConfig.DescExtra;    //标题
            m_txtContent.text = data.mGrowUpFundsConfig.desc;   //文本描述
            
            if (isGrrownUpFundsType)
            {
                m_objGrowFund.SetActive(true);
                m_objServerFund.SetActive(false);
                if (data.Got)                           //领取没 true领取了 不显示按钮
                {
                    // A claimed row hides the whole panel, so only the claimed tip stays visible.
                    m_objGrowFund.SetActive(false);
                    m_objTipGet.SetActive(true);
                }
                else
                {
                    m_objTipGet.SetActive(false);

                    if (data.CanGetAward)                                //可领取 可领取状态  显示可领取
                    {
                        m_btnGrowFund_Get.gameObject.SetActive(true);
                        m_btnGrowFund_UnableGet.gameObject.SetActive(false);
                    }
                    else                                                //不可领取 不可领取状态 显示不可领取
                    {
                        m_btnGrowFund_Get.gameObject.SetActive(false);
                        m_btnGrowFund_UnableGet.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                m_objGrowFund.SetActive(false);
                m_objServerFund.SetActive(true);

                // Fills the localized pattern with the server-wide buy count and this row's
                // Condition, e.g. 37 buyers against a condition of 50.
                m_txtServerFund_Progress.text = Lang.get("GrowUpFundsView_14", GrowUpFundsModel.Instance.ServerBuyCount, data.mGrowUpFundsConfig.Condition);
                if (data.Got)
                {
                    m_objTipGet.SetActive(true);
                    // Claimed rows follow the same rule as the personal fund: panel hidden, tip
                    // shown.
                    m_objServerFund.SetActive(false);
                }
                else
                {
                    m_objTipGet.SetActive(false);

                    if (data.CanGetAward)
                    {
                        m_btnServerFund_Get.gameObject.SetActive(true);
                        m_btnServerFund_UnableGet.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_btnServerFund_Get.gameObject.SetActive(false);
                        m_btnServerFund_UnableGet.gameObject.SetActive(true);
                    }
                }
            }
        }


        private void OnBtnGrowFundGetClick()
        {
            // The personal claim checks only that the fund was bought; whether the row is
            // claimable comes from which button InitView showed.
            if (GrowUpFundsModel.Instance.Bought)
            {
                GrowUpFundsModel.Instance.GetAward((int)CurrentGrowUpFundData.mGrowUpFundsConfig.id, () =>
                {
                    m_objGrowFund.SetActive(false);
                    m_objTipGet.SetActive(true);                    
                    // The row updates itself first, then the parent rebuilds its panels from the
                    // model.
                    m_GrowUpFundsView.InitPanelView();
                });
            }
        }

        private void OnBtnServerFundGetClick()
        {
            // The server fund claim checks the row's own CanGetAward instead of a purchase flag.
            if (CurrentGrowUpFundData.CanGetAward)
            {
                GrowUpFundsModel.Instance.GetAward((int)CurrentGrowUpFundData.mGrowUpFundsConfig.id, () =>
                {
                    m_objServerFund.SetActive(false);
                    m_objTipGet.SetActive(true);
                    m_GrowUpFundsView.InitPanelView();
                });
            }

        }
    }
}
