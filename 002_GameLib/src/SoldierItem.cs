/*
 * Reusable soldier card with an item icon, name, type image, star row, selection highlight and a
 * button. Setting Data redraws everything through OnSetDataRefresh, while setting IsSelect only
 * toggles the highlight. The item icon prefab is loaded asynchronously the first time and updated
 * in place later. A click callback set through SetBtnClickEvent receives this card.
 */
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class SoldierItem : MonoSwitch
    {
        private Transform m_ItemPoint;
        private GameObject m_Select;
        private GameObject m_StarPanel;
        private List < Image > m_Starbg;
        private List < Image > m_Star;
        private AorText m_Name;
        private AorImage mTypeImage;
        private AorButton m_Btn;
        private ItemPrefBase m_ItemPrefBase;

        /// <summary>
        /// Kept so BtnClickEvent can pass this card to the current handler; replaced on each
        /// SetBtnClickEvent call.
        /// </summary>
        CallBack<SoldierItem> m_OnClickEvent;

        private bool m_IsSelect;
        private SoldierData m_SoliderData;

        public override void OnAwake()
        {
            base.OnAwake();
            m_ItemPoint = transform.Find("itemPoint").transform;

            m_StarPanel =transform.Find("starpanel").gameObject;
            // Both star lists are collected in child order, so index i in each names the same star
            // slot; SetStar indexes m_Starbg by m_Star's count.
            m_Starbg = TransformExtends.FindAllComponentsInChildrenInOrder<Image>(transform.Find("starpanel/StarBg"));
            m_Star = TransformExtends.FindAllComponentsInChildrenInOrder<Image>(transform.Find("starpanel/Star"));
            m_Name = transform.Find("nameBG/NameText").GetComponent<AorText>();
            // The type image is optional, so a prefab without TypeImg leaves this null and the
            // load is skipped.
            mTypeImage = transform.Find("nameBG/TypeImg")?.GetComponent<AorImage>();
            m_Select = transform.Find("select").gameObject;
            m_Btn = transform.Find("Btn").GetComponent<AorButton>();
        }
        void InitItem()
        {
            if (m_ItemPrefBase == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (obj) =>
                {
                    if (obj==null)
                    {
                        return;
                    }
                    if (this == null || gameObject == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    obj.transform.SetParent(m_ItemPoint,false);
                    m_ItemPrefBase = obj.GetComponent<ItemPrefBase>();
                    // Data is read when the load completes, so if Data changed while loading, the
                    // latest soldier is shown.
                    m_ItemPrefBase.SetData(Data.config.SoldierAwakenLv, Data.Icon);
                });
            }
            else
            {
                m_ItemPrefBase.SetData(Data.config.SoldierAwakenLv, Data.Icon);
            }
            
        }
        public void OnSetDataRefresh()
        {
            InitItem();
           
            m_Name.text = Data.config.SoldierName;
            if (mTypeImage != null)
                mTypeImage.LoadImage("Atlas/FormationView/RGBA/FormationAtlas_RGBA", GameUtils.GetSoldierSpriteNameByType(Data.config.SoldierType),
                    image => image.SetNativeSize());

            SetStar();

            // The selection highlight is reapplied too, so a card reused for another soldier keeps
            // its IsSelect state.
            OnSetSelectRefresh();
        }
        private void OnSetSelectRefresh()
        {
            m_Select.SetActive(m_IsSelect);
        }
        void SetStar()
        {
            for (int i = 0; i < m_Star.Count; i++)
            {
                // Slots past MaxStar are hidden. Example with 6 slots, MaxStar 5, StarLv 3: slots
                // 0–4 are visible, slot 5 is hidden, and images 0–2 are enabled while 3–4 show
                // only the background.
                if (i>= m_SoliderData.config.MaxStar)
                {
                    m_Star[i].gameObject.SetActive(false);
                    m_Starbg[i].gameObject.SetActive(false);
                }
                else
                {
                    m_Star[i].gameObject.SetActive(true);
                    m_Starbg[i].gameObject.SetActive(true);
                }
                // Disabling the Image rather than its object keeps the background slot visible for
                // stars not yet earned.
                m_Star[i].enabled = i < m_SoliderData.StarLv;
            }
            // Ending with ShowStar means a card that had HideStar called shows its stars again
            // whenever Data is set.
            ShowStar();
        }
        public void HideStar()
        {
            m_StarPanel.SetActive(false);
        }
        public void ShowStar()
        {
            m_StarPanel.SetActive(true);
        }
        public void HideName()
        {
            // Hides the parent name background, which also hides the type image beside the name.
            m_Name.transform.parent.gameObject.SetActive(false);
        }
        public void ShowName()
        {
            m_Name.transform.parent.gameObject.SetActive(true);
        }
        public void SetBtnClickEvent(CallBack<SoldierItem> BtnEvent)
        {
            m_OnClickEvent = BtnEvent;
            // Old listeners are always removed; passing null leaves the button with no click
            // handling.
            m_Btn.onClick.RemoveAllListeners();
            if (BtnEvent!=null)
            {
                m_Btn.onClick.AddListener(BtnClickEvent);
            }
        }
        void BtnClickEvent()
        {
            if (m_OnClickEvent!=null)
            {
                m_OnClickEvent(this);
            }
        }
        
        
        #region Property
        public bool IsSelect
        {
            get
            {
                return m_IsSelect;
            }
            set
            {
                m_IsSelect = value;
                OnSetSelectRefresh();
            }
        }
        /// <summary>
        /// The setter redraws at once and reads config, so the value must be a SoldierData with its
        /// config set.
        /// </summary>
        public SoldierData Data
        {
            get
            {
                return m_SoliderData;
            }
            set
            {
                m_SoliderData = value;
                OnSetDataRefresh();
            }
        }
        #endregion
    }
}
