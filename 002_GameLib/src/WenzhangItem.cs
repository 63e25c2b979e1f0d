/*
 * Shows one crest slot on the dragon: an empty locked slot when Data is null, otherwise the crest
 * icon, quality color and quality background. Setting Data redraws at once. By default the button
 * opens an attribute preview, until SetLookClick replaces it. PalyEffect plays a one-shot
 * appearance effect in the effect child.
 */
using HonorCore;
using HonorCore.Config;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    public class WenzhangItem:MonoSwitch
    {
        private AorRawImage m_Icon;
        private AorRawImage mBgBottom;
        private AorImage m_Quality;
        private AorImage m_Type;//小勾勾
        private GameObject m_Lock;
        private AorButton m_Btn;
        private Transform mEffect;

        //=======data
        public MagicDragonCrestData Data
        {
            get { return m_Data; }
            set { m_Data = value; RefreshUI(); }
        }
        private MagicDragonCrestData m_Data;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Icon = transform.Find("root/icon").GetComponent<AorRawImage>();
            m_Quality = transform.Find("root/bg").GetComponent<AorImage>();
            mBgBottom = transform.Find("root/bgBottom").GetComponent<AorRawImage>();
            m_Type = transform.Find("root/type").GetComponent <AorImage>();
            m_Lock = transform.Find("root/Lock").gameObject;
            mEffect = transform.Find("root/effect");

            m_Btn = transform.GetComponent<AorButton>();
            m_Btn.onClick.AddListener(LookClick);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefreshUI()
        {
            if (m_Data == null)//没有装备的时候
            {
                m_Icon.gameObject.SetActive(false);
                m_Type.gameObject.SetActive(false);
                m_Lock.SetActive(true);

                m_Quality.color = ColorTools.HeadQulity_White;
                // An empty slot uses the white quality color and the quality 1 background.
                mBgBottom.LoadImage("Texture/MagicDragon/Gad/Crest_1");
            }
            else
            {
                m_Icon.gameObject.SetActive(true);
                // The check mark shows only when isDragonAttOrGlobalAtt is true.
                m_Type.gameObject.SetActive(m_Data.isDragonAttOrGlobalAtt);
                m_Lock.SetActive(false);

                m_Quality.color = m_Data.GetQualityBgName();
                m_Icon.LoadImage(m_Data.mConfig.icon);
                // The background path ends with the quality number, so quality 3 loads Crest_3.
                mBgBottom.LoadImage("Texture/MagicDragon/Gad/Crest_" + m_Data.quality);

            }
        }

        public void SetLookClick(UnityEngine.Events.UnityAction call)
        {
            // Every listener is cleared, including the default LookClick, so only the given call
            // runs.
            m_Btn.onClick.RemoveAllListeners();
            m_Btn.onClick.AddListener(call);
        }

        public void PalyEffect()
        {
            // The first call loads the effect as a child. Later calls toggle the existing effect
            // off and on to restart it.
            if(mEffect.childCount == 0)
            {
                HonorFore.Asset.ResourceTool.CreatObj("Effect/uiEffect/Molong_wenzhang/wenzhan_chuxian", (obj) =>
                {
                    obj.transform.SetParent(mEffect, false);
                });
            }
            else
            {
                mEffect.gameObject.SetActive(false);
                mEffect.gameObject.SetActive(true);
            }


            // Each call also schedules the effect object to be hidden by a timer created with the
            // value 1.
            HonorCore.Time.TimerManager.AddTimer(1,()=> 
            {
                mEffect.gameObject.SetActive(false);
            }, true, false);

        }

         void LookClick()
        {
            if (Data == null)
                return;
            // Builds one line per attribute from the localized name, a plus sign and the value
            // text, then drops the trailing newline: two attributes give "A+10\nB+5". With no
            // attributes the text stays empty and the preview still opens.
            string attrText = "";
            for(int i = 0; i < Data.attribute.Count; i++)
            {
                AttributeEntity entity = Data.attribute[i];
                attrText += Lang.get(entity.AttributeType) + "+" + entity.GetValueDes() + "\n";
            }
            if (attrText.Length > 0)
                attrText = attrText.Substring(0, attrText .Length - 1);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.AttributePreview,ELoadType.Default,attrText,Data);
        }
    }
}
