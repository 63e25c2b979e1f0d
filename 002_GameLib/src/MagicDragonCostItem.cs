/*
 * Displays one upgrade cost: an item icon, a fill bar of owned versus needed count, and a button
 * that opens the item's drop-source info. CostInfo parses a "sid,count" style string, reads the
 * bag count for that sid and builds the ItemData from it. GetCostInfoList maps an array of such
 * strings to CostInfo objects. Setting Cost on the view calls RefreshUI, which creates the
 * bag-item prefab asynchronously the first time and reuses it afterwards.
 */
using DG.Tweening;
using HonorCore;
using HonorFore.App;
using HonorFore.Asset;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameLib
{
    public class MagicDragonCostItem : MonoSwitch
    {
        private Transform m_GoodsPoint;
        private Slider m_Slider;
        private AorText m_SliderValue;
        private AorButton m_BuyBtn;

        private ItemPref m_ItemPref;

        CostInfo m_CostInfo;
        public CostInfo Cost
        {
            get
            {
                return m_CostInfo;
            }
            set
            {
                m_CostInfo = value;
                RefreshUI();
            }
        }

        public override void OnAwake()
        {
            base.OnAwake();

            m_GoodsPoint = transform.Find("goods");
            m_Slider = this.transform.Find("Bar/slider").GetComponent<Slider>();
            m_SliderValue = transform.Find("Bar/Lbl_Exp").GetComponent<AorText>();

            m_BuyBtn = transform.Find("buyBtn").GetComponent<AorButton>();

            m_BuyBtn.gameObject.SetActive(true);
            // The listener reads m_CostInfo at click time, so it uses whichever cost was assigned
            // last.
            m_BuyBtn.onClick.AddListener(() =>
            {
                DropSourceModel.Instance.ShowDropSourceInfo(m_CostInfo.ItemInfo);
            });
        }

        private void RefreshUI()
        {
            // On the first refresh the item prefab only starts loading. The slider and label below
            // are set right away, before the load callback runs.
            if (m_ItemPref == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Items/BagItem", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // If this component was destroyed while loading, the loaded object is
                    // destroyed instead of being parented.
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }

                    obj.transform.SetParent(m_GoodsPoint);
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    m_ItemPref = obj.GetComponent<ItemPref>();

                    m_ItemPref.SetData(m_CostInfo.ItemInfo.baseData, false, false);


                    m_ItemPref.HideName();
                });
            }
            else
            {
                m_ItemPref.SetData(m_CostInfo.ItemInfo.baseData, false, false);

                // The click handler on the item prefab is set only on this reuse path; the
                // first-load path does not call SetClick.
                m_ItemPref.SetClick((btn) =>
                {
                    DropSourceModel.Instance.ShowDropSourceInfo(m_CostInfo.ItemInfo);
                }, true);


                m_ItemPref.HideName();
            }

            // The fill is owned over needed as floats. For example, 3 owned of 5 needed gives 0.6
            // and the label "3/5".
            m_Slider.value = (float)(m_CostInfo.ItemInfo.count) / (float)(m_CostInfo.NeedCount);
            m_SliderValue.text = "" + m_CostInfo.ItemInfo.count + "/" + m_CostInfo.NeedCount;
        }
    }

    public class CostInfo
    {
        public ItemData ItemInfo;
        public int NeedCount;

        /// <summary>
        /// Field 0 is the item sid and field 1 the needed count. With fewer than two fields,
        /// strs[1] throws IndexOutOfRangeException.
        /// </summary>
        public CostInfo(string str, char cha = ',')
        {
            string[] strs = str.Split(cha);

            long sid = StringUtils.Str2Long( strs[0]);

            ItemInfo = ItemData.GetNewItemData(sid, "", BagManager.Inst.GetItemDataCountBySid(sid));
            NeedCount = StringUtils.Str2Int(strs[1]);
        }

        /// <summary>
        /// NeedCount is left at its default of 0; only the item and its owned count are filled.
        /// </summary>
        public CostInfo(long sid)
        {
            ItemInfo = ItemData.GetNewItemData(sid, "", BagManager.Inst.GetItemDataCountBySid(sid));
        }

        /// <summary>
        /// Each string is parsed with the default ',' separator, one CostInfo per entry in order.
        /// </summary>
        public static List<CostInfo> GetCostInfoList(string[] strs)
        {
            List<CostInfo> list = new List<CostInfo>();

            for (int i = 0; i < strs.Length; i++)
            {
                list.Add(new CostInfo(strs[i]));
            }

            return list;
        }
    }
}
