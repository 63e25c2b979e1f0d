/*
 * Shows the details of one selected item: an icon slot with owned count and type, then an info
 * area holding either the equipment sub-panel or a plain description, plus a sell price when the
 * item can be sold. RefreshPanel is the entry point and calls RefreshLeftPanelInfo itself, so one
 * call updates both the icon side and the info area. OnAwake must run first, because every method
 * reads the child references it caches. A null item hides the info area and the icon slot and
 * clears both labels.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorCore.Enent;
using HonorFore.Asset;

namespace GameLib
{
    public class ItemInfoPanel : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Last item passed to RefreshLeftPanelInfo that was not null; a null call leaves it
        /// unchanged.
        /// </summary>
        private ItemData data;
        private Transform goodsInfo;
        private Transform sellValue;

        private Text itemCount;
        private Text itemType;
        private ItemPref itemPref;

        BagEquipInfoPanel equipInfoPanel;

        //limitInfo
        private Transform info;

        public override void OnAwake()
        {
            base.OnAwake();
            itemPref = transform.Find("itemPos").GetComponent<ItemPref>();
            itemCount = itemPref.transform.Find("Count/Text").GetComponent<Text>();
            itemType = itemPref.transform.Find("type/Text").GetComponent<Text>();
            info = transform.Find("Info");
            goodsInfo = UIUtils.GetChild(info, "goodsInfo");
            equipInfoPanel= UIUtils.GetChild<BagEquipInfoPanel>(info, "EquipInfo");
            sellValue = UIUtils.GetChild(info, "sellValue");  
        }

        /// <summary>
        /// 刷新面板信息
        /// </summary>
        public void RefreshPanel(ItemData _data)
        {
            // Runs before the null check, so the icon slot receives a null item too before it is
            // hidden below.
            itemPref.SetData(_data, false, false);
            itemPref.ShowName(true);
            RefreshLeftPanelInfo(_data);
            if (_data == null)
            {
                itemCount.text = "";
                itemType.text = "";
                equipInfoPanel.gameObject.SetActive(false);
                itemPref.gameObject.SetActive(false);
                return;
            }
            string txtType = _data.GetTypeName();
            itemType.text = Lang.get("Bag_Window_Type_Desc", txtType);
            //拥有数
            string numStr = BagManager.Inst.GetItemDataCountBySid(_data.sid).ToString();
            // The owned count comes from the bag by sid and is colored before it is placed into
            // the localized Bag_HasCount text.
            string count = Lang.get("Bag_HasCount", ColorTools.HandlerTextAddColor(new Color32(127, 176, 94, 255), numStr));
            //是碎片显示所需数
            if (_data.IsPart)
            {
                // Fragments append the required amount from the first cost entry. For example, 3
                // owned and a cost entry whose second value is 10 end the label with "/10" after
                // the colored 3.
                count += "/" + _data.CompoundConfig.CostPropArray[0][1];
            }
            itemCount.text = count;
            // Resizes the info area's content after the texts have changed length.
            GameUtils.UpdateChildContentSize(info);
        }

        /// <summary>
        /// 刷新左边信息
        /// </summary>
        public void RefreshLeftPanelInfo(ItemData _data)
        {
            // Clears any click handler on the icon slot on every refresh, including the null case.
            itemPref.SetClick(null, false);
            if (_data == null)//数据传入为空直接取消信息显示
            {
                info.gameObject.SetActive(false);

                return;
            }
            info.gameObject.SetActive(true);
            if (_data is EquipData)
            {
                equipInfoPanel.gameObject.SetActive(true);
                goodsInfo.gameObject.SetActive(false);
                equipInfoPanel.Init((EquipData)_data);
                // Rebuilds the equipment layout at once, so its RectTransform sizes are current in
                // this frame before the info area is resized at the end.
                LayoutRebuilder.ForceRebuildLayoutImmediate(equipInfoPanel.transform as RectTransform);
            }
            else
            {
                equipInfoPanel.gameObject.SetActive(false);
                goodsInfo.gameObject.SetActive(true);
                goodsInfo.GetComponent<UnityEngine.UI.Text>().text = _data.baseData.desc;
            }
            itemPref.gameObject.SetActive(true);
            // The sell row is visible only for sellable items. Its text is the money icon markup
            // followed by the first propValue entry, colored.
            sellValue.gameObject.SetActive(_data.CanSell);
            if (_data.CanSell)
            {
                string resIcon = BriefTextPicHandler.GetPicString(ResType.Res_Money);
                string value = ColorTools.HandlerTextAddColor(new Color32(255, 227, 117, 99), _data.baseData.propValue[0][0]);
                Text txt = sellValue.Find("Text").GetComponent<Text>();
                txt.text = Lang.get("Bag_SellValue", resIcon + value);
                BriefTextPicHandler.ShowLabel(txt, 1f);
            }
            data = _data;
            GameUtils.UpdateChildContentSize(info);

        }
    }
}
