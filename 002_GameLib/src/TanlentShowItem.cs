/*
 * One row of the talent list: a talent slot with the effect description beside it. Init stores the
 * dragon and the talent. The slot prefab is loaded once under itemPoint and reused on later
 * refreshes.
 */
using HonorCore;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TanlentShowItem:MonoSwitch
    {
        private Transform m_ItemPoint;
        private AorText m_Describe;
        //==========data==========
        private MagicDragonData m_Data;
        private MagicDragonTalentEffectConfig m_TalentConfig;

        //================
        private MagicDragonTalentItem m_Item;

        public override void OnAwake()
        {
            base.OnAwake();
            m_ItemPoint = transform.Find("Panel/itemPoint");
            m_Describe = transform.Find("Panel/describePanel/Text").GetComponent<AorText>();
        }

        public void Init(MagicDragonData data,MagicDragonTalentEffectConfig talent)
        {
            m_Data = data;
            m_TalentConfig = talent;
            RefreshUI();
        }

        public void RefreshUI()
        {
            SetTalent();
            m_Describe.text = m_TalentConfig.effectDes;
        }
        private void SetTalent()
        {
           

            if (m_Item == null)
            {
                // The callback reads the fields when loading finishes, so if Init is called again
                // before then, the later values are drawn.
                ResourceTool.CreatObj("TSUprefabs/MagicDragonInfoShowWindow/talentItem", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    if (this == null || this.gameObject == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    m_Item = obj.GetComponent<MagicDragonTalentItem>();
                    obj.transform.SetParent(m_ItemPoint, false);
                    m_Item.Init(m_Data,m_TalentConfig);
                    // Calling ShowStar after Init keeps the star requirement visible even for a
                    // locked talent, which the slot would otherwise hide.
                    m_Item.ShowStar();
                });
            }
            else
            {
                m_Item.Init(m_Data, m_TalentConfig);
                m_Item.ShowStar();
            }
        }

    }
}
