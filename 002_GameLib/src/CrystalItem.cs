/*
 * Shows one crystal slot, with an item icon under iconPoint and a lock overlay, and reports the
 * slot's CrystalInfo when clicked. Setting Data refreshes both the icon and the lock, so OnAwake
 * must have run first to find the children. The icon prefab is created once, asynchronously, and
 * filled from whatever Data holds when creation finishes.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class CrystalItem : MonoSwitch
{
    private Transform m_IconPoint;
    private GameObject m_Lock;
    private AorButton m_Btn;



    private ItemPrefBase m_Item;
    private CrystalInfo m_Data;
    public CrystalInfo Data
    {
        get
        {
            return m_Data;
        }
        set
        {
            m_Data = value;
            RefreshUI();
        }
    }
    private CallBack<CrystalInfo> m_BtnCall;

    public override void OnAwake()
    {
        base.OnAwake();
        m_IconPoint = transform.Find("iconPoint");
        m_Lock = transform.Find("Lock").gameObject;
        m_Btn = GetComponent<AorButton>();

        m_Btn.onClick.AddListener(BtnClivk);
    }

    private void RefreshUI()
    {
        InitItem();
        // The lock shows only for non-null data with time left to hatch.
        m_Lock.SetActive((m_Data != null)&&(m_Data.GetCountdown() > 0));
    }

    private void InitItem()
    {
        if (m_Item == null)
        {
            // Creation is asynchronous. The callback destroys the new object if this component has
            // been destroyed; otherwise it reads m_Data at that moment, so data set while the
            // prefab was loading is still shown.
            ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (obj) =>
            {
                if (obj != null)
                {
                    if (this == null || gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_IconPoint, false);
                    m_Item = obj.GetComponent<ItemPrefBase>();
                    if (m_Data != null)
                    {
                        // With data the item's own quality and icon are shown; without data the
                        // slot falls back to quality 0 and the empty-slot background.
                        m_Item.SetData((int)m_Data.ItemC.quality, m_Data.ItemC.icon, null);
                    }
                    else
                    {
                        m_Item.SetData(0, "Texture/ItemIcon/NoItembg", null);
                    }
                }
            });
        }
        else
        {
            if (m_Data != null)
            {
                m_Item.SetData((int)m_Data.ItemC.quality, m_Data.ItemC.icon, null);
            }
            else
            {
                m_Item.SetData(0, "Texture/ItemIcon/NoItembg", null);
            }
        }
    }

    public void SetBtnClick(CallBack<CrystalInfo> call)
    {
        m_BtnCall = call;
    }

    private void BtnClivk()
    {
        // Clicks on an empty slot are ignored, and nothing is reported until SetBtnClick has
        // supplied a callback.
        if (m_Data==null)
        {
            return;
        }
        if (m_BtnCall!=null)
        {
            m_BtnCall(m_Data);
        }
    }
}
