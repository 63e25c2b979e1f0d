/*
 * Draws one cost row with an icon, a quantity and a buy button for the item whose config is found
 * by sid. Init picks the icon style from whether the sid belongs to ResType, formats the quantity
 * by the IsHave and IsCompare flags, and wires the button to show where the item drops.
 */
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class SoldierCostItem : MonoSwitch
    {
        private Transform m_GoodsPoint;
        private AorText m_Num;
        private AorButton m_BuyBtn;
        private AorRawImage m_Icon;
        private AorImage m_IconBg;
        private AorImage m_Bg;
        /// <summary>
        /// Channels are given as 0–255 values divided by 255 to fit Unity's 0–1 Color range.
        /// </summary>
        public static Color NORMAL = new Color(180f / 255f, 184f / 255f, 218f / 255f);
        public static Color NOT_ENOUGH = new Color(215f / 255f, 150f / 255 , 74f / 255f);
        private ItemConfig m_ItemConfig;
        private int m_NeetNum;
        public override void OnAwake()
        {
            base.OnAwake();
            m_Icon = transform.Find("icon").GetComponent<AorRawImage>();
            m_IconBg = transform.Find("iconBg").GetComponent<AorImage>();
            m_GoodsPoint = transform.Find("goods");
            m_Num = transform.Find("valuePanel/value").GetComponent<AorText>();
            m_BuyBtn =transform.Find("buyBtn").GetComponent<AorButton>();
            m_Bg= transform.Find("valuePanel/bg").GetComponent<AorImage>();
        }

        public void Init(int sid,int num,bool IsHave = true,bool IsCompare = false)
        {
            m_ItemConfig = ConfigManager.Instance.GetConfigFromDic<ItemConfig>(sid);
            m_NeetNum = num;
            // Sids that belong to ResType use the alpha icon and hide the quality background; all
            // others get a background picked by the item's quality.
            if (!GameUtils.IdInEnum<ResType>(sid))
            {
                m_IconBg.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", ItemPrefBase.GetPropItemBgNameByQuality(m_ItemConfig.quality));
                m_Icon.LoadImage(m_ItemConfig.icon);
            }
            else
            {
                m_Icon.LoadImage(m_ItemConfig.alphaIcon);
                m_IconBg.gameObject.SetActive(false);
            }

            // With IsHave true the plain needed amount is shown and the bag is not read.
            if (IsHave == true)
            {
                m_Num.text = m_NeetNum.ToString();
            }
            else
            {
                int ownedCount = BagManager.Inst.GetItemDataCountBySid(sid);
                if (IsCompare == true)
                {
                    // Example: need 5, own 3 gives "5" in ColorTools.Color_NewRed followed by "/3"
                    // in NORMAL; need 2, own 3 colours both parts NORMAL.
                    m_Num.text = ColorTools.HandlerTextAddColor(m_NeetNum > ownedCount ? ColorTools.Color_NewRed : NORMAL, m_NeetNum.ToString()) + ColorTools.HandlerTextAddColor(NORMAL, "/" + ownedCount);
                }
                else
                {
                    m_Num.text = ColorTools.HandlerTextAddColor(m_NeetNum > ownedCount ? ColorTools.Color_NewRed : NORMAL, m_NeetNum.ToString());
                }
                
            }
            // The buy button is hidden for the two sids listed here and shown for every other sid.
            m_BuyBtn.gameObject.SetActive(sid!= 90005 && sid != 90101);
            // Old listeners are removed first so calling Init again on a reused row leaves one
            // handler.
            m_BuyBtn.onClick.RemoveAllListeners();
            m_BuyBtn.onClick.AddListener(() => 
            {
                DropSourceModel.Instance.ShowDropSourceInfo(m_ItemConfig);
            });
        }
        public void SetBG(bool IsActive)
        {
            m_Bg.gameObject.SetActive(IsActive);
        }
    
    }
}
