/*
 * Drives one row of the drop-source scroll list. DropSourceWindow hands it a DropSourceData, and
 * the row shows a banner chosen by drop type, a label and a go button. For level sources with an
 * ID, elite levels also get a remaining-attempts counter coloured green or red, and LevelModel
 * decides whether the row can jump; other sources ask DropSourceModel. Rows that cannot jump get
 * purple outlined text and a greyed button. Clicking runs the data's Function action when there is
 * one.
 */
using HonorFore.App;
using HonorFore.GUI;
using HonorCore.Config;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore;

namespace GameLib
{
    public class DropSourceItem : MonoSwitch
    {
        private GameObject m_objItem;
        private DropSourceWindow m_parent;
        private Text m_txtContent;
        private AorButton m_btnGo;
        private DropSourceData m_nData;
        private AorRawImage mBanner;
        public override void OnAwake()
        {
            base.OnAwake();
            m_objItem = gameObject;
            m_btnGo = m_objItem.GetComponent<AorButton>();
            m_txtContent = UIUtils.GetChild<Text>(m_objItem, "Tips", true);
            mBanner = UIUtils.GetChild<AorRawImage>(m_objItem, "qualityBG/RawImage", true);
            m_btnGo.onClick.AddListener(OnBtnGoClick);
        }
        protected override void OnStart() { }
        public void UpdateData(DropSourceData data, DropSourceWindow parent)
        {
            m_parent = parent;
            m_nData = data;
            bool isNoGo = false;
            // The banner config is keyed by the drop type's integer value, so each FUNCTION_ID
            // that reaches a row needs a DropSourceBannerConfig entry.
            string path = ConfigManager.Instance.GetConfigFromDic<DropSourceBannerConfig>((int)m_nData.DropType).Path;
            mBanner.LoadImage(path);
            
            if (m_nData != null)
            {
                if (m_nData.DropType == FUNCTION_ID.NormalLevel || m_nData.DropType == FUNCTION_ID.EleteLevel)
                {
                    if (m_nData.DropId != 0)
                    {
                        LevelItemData nLevelItemData = LevelModel.Instance.GetLevelItemData(m_nData.DropId);
                        string str = "";
                        // Remaining attempts are max minus used; e.g. max 3 with 1 used gives
                        // (2/3) in green, while 0 or fewer left turns red.
                        int num = nLevelItemData.config.maxTimes - nLevelItemData.AllFightTimes;
                        str = "(" + num + "/" + nLevelItemData.config.maxTimes + ")";
                        if (num > 0)
                        {
                            str = Lang.get("SociatyColor_Green", str);

                        }
                        else
                        {
                            str = Lang.get("SociatyColor_Red", str);
                        }
                        // Only level types other than NormalLevel append the attempts counter.
                        m_txtContent.text = data.DropName + (m_nData.DropType == FUNCTION_ID.NormalLevel ? "" : str);
                        isNoGo = !LevelModel.Instance.CheckEnableJump(m_nData.DropId);
                    }
                    else
                    {
                        m_txtContent.text = data.DropName;
                        isNoGo = !DropSourceModel.Instance.CheckEnableJump(data);
                    }
                }
                else
                {
                    m_txtContent.text = data.DropName;
                    isNoGo = !DropSourceModel.Instance.CheckEnableJump(data);
                }
            }
            else
            {
                m_txtContent.text = data.DropName;
                isNoGo = !DropSourceModel.Instance.CheckEnableJump(data);
            }

            if (isNoGo)
            {
                // Existing colour tags are removed first so the purple colour applies to the whole
                // label.
                m_txtContent.text = StringUtils.DeleteRichText_Color(m_txtContent.text);
                m_txtContent.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewPurple, m_txtContent.text);
                Outline outline = GameUtils.AddComponent<Outline>(m_txtContent.gameObject);
                outline.effectDistance = new Vector2(1.5f, -1.5f);
            }
            // The grey state is set on every update, so a row bound to new data that can jump
            // regains its normal button.
            UIUtils.SetButtonGray(m_btnGo, isNoGo);
        }
        void OnBtnGoClick()
        {
            // Sources without an action do nothing on click.
            if (m_nData != null && m_nData.Function != null)
                m_nData.Function.Invoke();
        }
    }

}
