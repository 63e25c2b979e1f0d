/*
 * A popup that lists every talent of a dragon. Setting Data rebuilds the list: the title is
 * localized, the talent base config is found through the dragon's star config, and one
 * TanlentShowItem is cloned from the hidden template for each talent effect id. Enabling the panel
 * plays a vertical scale-in. Both close buttons only deactivate it, so it can reopen with the same
 * list.
 */
using HonorCore;
using HonorCore.Config;
using HonorFore.App;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TalentShowPanel : MonoSwitch
    {
        private AorText m_Title;
        private Transform m_Content;
        private GameObject m_ItemPrefab;
        private AorButton m_CloseBtn;
        private AorButton m_BackBtn;

        //=================
        public MagicDragonData Data
        {
            get { return m_Data; }
            set { m_Data = value; RefreshUI(); }
        }
        private MagicDragonData m_Data;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Title = transform.Find("content/titlePanel/text").GetComponent<AorText>();
            m_Content = transform.Find("content/ScrollPanel/ScrollList/Viewport/Content");
            m_ItemPrefab = transform.Find("TalentShowItem").gameObject;
            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();
            // The mask close button is optional, and the back button below is required.
            if(m_CloseBtn != null)
            {
                m_CloseBtn.onClick.AddListener(CloseBtnEvent);
            }
            m_BackBtn = transform.Find("content/backBtn").GetComponent<AorButton>();
            m_BackBtn.onClick.AddListener(CloseBtnEvent);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The panel starts flattened to a tenth of its height and tweens to full height in 0.2
            // seconds each time it is enabled.
            transform.localScale = new Vector3(1, 0.1f, 1);
            transform.DOScaleY(1,0.2f);
        }

        private void RefreshUI()
        {
            // Read but not used; the list below comes from the star config's talent group, not the
            // current star.
            MagicDragonTalentEffectConfig curConfig = m_Data.GetTalent(m_Data.star);
            m_Title.text = Lang.get("MagicDragon_Tab_57");
            MagicDragonTalentBaseConfig baseConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentBaseConfig>(m_Data.StarCongfig.TalentSid);
            long[] ids = baseConfig.talenEffectIDs;
            // Clearing first means that setting Data again replaces the list instead of adding to
            // it.
            UIUtils.ClearChildren(m_Content);
            for (int i = 0; i < ids.Length; i++)
            {
                // The template is inactive, so each clone is activated and then parented without
                // keeping its world position, which gives it the content's layout.
                TanlentShowItem item = UIUtils.AddChild(m_ItemPrefab).GetComponent<TanlentShowItem>();
                item.gameObject.SetActive(true);
                item.transform.SetParent(m_Content, false);
                item.Init(m_Data, ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentEffectConfig>(ids[i]));
            }
        }

        private void CloseBtnEvent()
        {
            this.gameObject.SetActive(false);
        }
    }
}
