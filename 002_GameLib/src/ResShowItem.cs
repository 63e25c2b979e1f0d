/*
 * Shows how much of one resource or prop the player holds, with its icon, and opens a matching way
 * to get more when the button is pressed. The serialized fields pick what is shown: a resource
 * type when m_IsRes is set, otherwise the prop sid. OnAwake wires the button and subscribes to the
 * global resource update event, which redraws the amount until OnDestroy unsubscribes. OnStart
 * draws it the first time.
 */
using HonorCore;
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    public class ResShowItem:MonoSwitch
    {
        [SerializeField]
        private long m_PropSid;
        [SerializeField]
        private ResType m_ResType = ResType.Res_Rmb;
        [SerializeField]
        private bool m_IsRes = true;//是否是资源，如果不是就是道具

        private AorRawImage m_Icon;
        private AorText m_Value;
        private AorButton m_BuyBtn;
        private GameObject m_bg;
        private GameObject m_bg_rmb;

        Color32 mBeyondWareHouseStorageLimit = new Color32(250, 78, 78, 255);
        Color32 mBeyondWareHouseProtectLimit = new Color32(255, 181, 108, 255);
        Color32 mNormalColor = new Color32(219, 219, 219, 255);

        public override void OnAwake()
        {
            base.OnAwake();
            m_Icon = transform.Find("icon").GetComponent<AorRawImage>();
            m_Value = transform.Find("value").GetComponent<AorText>();
            m_BuyBtn = transform.Find("Btn").GetComponent<AorButton>();
            m_bg = transform.Find("bg").gameObject;
            m_bg_rmb = transform.Find("bg_rmb").gameObject;

            m_BuyBtn.onClick.AddListener(BuyBtnClickEvent);

            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
        }

        protected override void OnStart()
        {
            base.OnStart();

            RefreshUI();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate,OnResUpdate);
        }


        void RefreshUI()
        {
            // The two backgrounds are exclusive: only the Rmb resource gets bg_rmb, and every
            // other resource or prop gets bg.
            if (m_IsRes == true && m_ResType == ResType.Res_Rmb)
                m_bg.SetActive(false);
            else
                m_bg.SetActive(true);

            if (m_IsRes == true && m_ResType == ResType.Res_Rmb)
                m_bg_rmb.SetActive(true);
            else
                m_bg_rmb.SetActive(false);

            // For resources the config key is the resource type's numeric value, and for props it
            // is m_PropSid. The count comes from the bag by that config's id, and it is formatted
            // and always tinted with the normal color.
            ItemConfig config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>((m_IsRes) ? (int)m_ResType : m_PropSid);
            m_Icon.LoadImage(config.alphaIcon);
            m_Value.text = ColorTools.HandlerTextAddColor(mNormalColor, GameUtils.NumToFormatString(BagManager.Inst.GetItemDataCountBySid(config.id)));

        }

        /// <summary>
        /// Props always open their drop source info. For resources, Rmb opens the VIP recharge tab
        /// when recharge is open. Wood, iron, mineral and forage open the buy-and-use panel, or ask
        /// it to refresh if it already exists. Money does nothing. Any other type, including Rmb
        /// when recharge is closed, falls through to the drop source info for that type's item
        /// config.
        /// </summary>
        void BuyBtnClickEvent()
        {
            if(m_IsRes == false)//如果不是资源
            {
                DropSourceModel.Instance.ShowDropSourceInfo(HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>(m_PropSid));
                return;
            }

            if (m_ResType == ResType.Res_Rmb && Main.Inst.IsOpenRecharge(true))
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView,ELoadType.Default, VipViewTag.Recharge);
            }
            else if (m_ResType == ResType.Res_Wood || m_ResType == ResType.Res_Iron || m_ResType == ResType.Res_Mineral || m_ResType == ResType.Res_Forage)
            {
                if (!ShowWindowManager.Instance.IsWindowExist(Def.eWindowType.ResBuyUseView))
                {
                    CommonModel.Inst.OpenResBuyUsePanel();
                }
                else
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.ResBuyUse_Refresh);
                }
            }
            else if (m_ResType != ResType.Res_Money)
            {
                DropSourceModel.Instance.ShowDropSourceInfo(HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)m_ResType));
            }

        }

        /// <summary>
        /// Redraws on every resource update, whatever the arguments.
        /// </summary>
        void OnResUpdate(object[] args)
        {
            RefreshUI();
        }
    }
}
