/*
 * Builds one row of the resource overview tab. The constructor binds the row's labels, icon and
 * boost marker by prefab path. UpdateData fills them for one resource type from item config,
 * building output, player coin counts and the warehouse protection limit, and ShowSpeedUp toggles
 * the boost marker. The outer view creates one row per shown resource type and calls these from
 * its own refresh and boost checks.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorFore.App;
using HonorFore;

namespace GameLib
{
    public partial class ResBuyUseView : AorWindowBase
    {
        private class ResAllItem
        {
            GameObject m_objItem;
            ItemPrefBase m_kItem;
            Text m_txtName;
            Text m_txtSpeed;
            Text m_txtSumCount;
            Text m_txtSafeCount;
            Text m_txtUnsafeCount;
            Text m_txtWarehouseCount;

            GameObject m_objSpeedUp;

            public ResAllItem(GameObject obj)
            {
                m_objItem = obj;
                Transform trans = obj.transform;
                // The Text fields receive AorText components, so every path below must exist in
                // the row prefab; otherwise Find returns null and the call fails.
                m_kItem = trans.Find("root/ItemPref/ItemPref").GetComponent<ItemPrefBase>();
                m_txtName = trans.Find("root/Panel/titlePanel/Txt_Name").GetComponent<AorText>();
                m_txtSpeed = trans.Find("root/Panel/titlePanel/Panel/Txt_Count").GetComponent<AorText>();
                m_txtSumCount = trans.Find("root/Txt_Num_All/value").GetComponent<AorText>();
                m_txtSafeCount = trans.Find("root/Txt_Num_Safe/value").GetComponent<AorText>();
                m_txtUnsafeCount = trans.Find("root/Txt_Num_Unsafe/value").GetComponent<AorText>();
                m_txtWarehouseCount = trans.Find("root/Txt_Num_WareHorse/value").GetComponent<AorText>();
                m_objSpeedUp = trans.Find("root/Panel/Img_SpeedUp").gameObject;
            }

            public void UpdateData(ResType type)
            {
                // Only these four types get a name; any other type leaves the name label as it
                // was.
                if (type == ResType.Res_Wood)
                {
                    m_txtName.text = Lang.get("ResBuyUseView_1");
                }else if (type == ResType.Res_Forage)
                {
                    m_txtName.text = Lang.get("ResBuyUseView_4");
                }else if (type == ResType.Res_Mineral)
                {
                    m_txtName.text = Lang.get("ResBuyUseView_5");
                }else if (type == ResType.Res_Iron)
                {
                    m_txtName.text = Lang.get("ResBuyUseView_6");
                }

                // The resource type value itself is used as the item config key for the icon and
                // its quality.
                ItemConfig data = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>((long)type);
                m_kItem.SetData(data.quality, data.icon);
                // Safe counts come from a separate resource type paired with this one, so the
                // unsafe amount is the total minus that separate safe balance.
                ResType safeType = GameUtils.GetSafeResType(type);
                m_txtSpeed.text = Lang.get("ResBuyUseView_12", BuildingManager.Inst.GetTotalOutputRate(type, true));
                long sumValue = PlayerModel.Inst.GetCoinCount(type);
                long safeValue = PlayerModel.Inst.GetCoinCount(safeType);

                // For example, a total of 1000 with 300 safe shows 700 unsafe.
                long unsafeValue = sumValue - safeValue;


                m_txtSumCount.text = sumValue.ToString();
                m_txtSafeCount.text = safeValue.ToString();
                m_txtUnsafeCount.text = unsafeValue.ToString();

                long warehouseLimit = WarehouseModel.Inst.GetNowLvProtectedLimit(type);
                // Shows the smaller of the unsafe amount and the warehouse's protection limit at
                // its current level: with 700 unsafe, a limit of 500 shows 500 and a limit of 800
                // shows 700.
                var canTransUnsafeCount = unsafeValue > warehouseLimit ? warehouseLimit : unsafeValue;
                m_txtWarehouseCount.text = Lang.get("ResBuyUseView_14", canTransUnsafeCount);

            }

            /// <summary>
            /// The outer view calls this with the boost state of the matching resource type.
            /// </summary>
            public void ShowSpeedUp(bool bShow)
            {
                m_objSpeedUp.SetActive(bShow);
            }


        }


    }
}
