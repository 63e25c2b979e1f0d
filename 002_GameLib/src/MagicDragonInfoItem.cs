/*
 * Shows a dragon's details: level, name, stars, anger value, anger recovery, fight power and,
 * optionally, a 3D model rendered into a RenderTXView. Setting Data refreshes all labels. The
 * model is rebuilt only when the new data's mSid differs from the previous one; the setter records
 * that in m_IsRefreshModel before InitRoleModelPrefab reads it. The model prefab is created once,
 * asynchronously, reused on later changes and destroyed in OnDestroy.
 */
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.GUI.AorUI.Components;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    public class MagicDragonInfoItem : MonoSwitch
    {
        RenderTXView m_DragonImage;

        GameObject m_StarPanel;
        List<Image> m_Starbg;
        List<Image> m_Star;

        AorText m_NameLabel;
        AorText m_PowerLabel;

        AorImage m_TypeIcon;
        AorText m_SkillDevelop;
        AorText m_MagicValue;
        AorText m_MagicRecovery;
        AorText m_LvLabel;

        RoleModelRenderView m_RenderView;

        MagicDragonData m_Data;
        public MagicDragonData Data
        {
            get
            {
                return m_Data;
            }
            set
            {
                // On the first assignment m_Data is null, so the model is always refreshed.
                if (m_Data != null && m_Data.mSid == value.mSid)
                {
                    //同一个龙,只改变数据
                    m_IsRefreshModel = false;
                }
                else
                {
                    m_IsRefreshModel = true;
                }
                m_Data = value;
                RefreshUI();
            }
        }

        /// <summary>
        /// When false, RefreshUI skips the model, and SetStar shows only as many star slots as the
        /// current star count.
        /// </summary>
        public bool IsShowDragon = true;//是否显示模型

        public override void OnAwake()
        {
            base.OnAwake();

            m_DragonImage = transform.Find("viewRoot/Image").GetComponent<RenderTXView>();

            m_StarPanel = transform.Find("starpanel").gameObject;
            // SetStar indexes m_Starbg with m_Star's indices, so StarBg needs at least as many
            // Image children as Star.
            m_Starbg = transform.Find("starpanel/StarBg").FindAllComponentsInChildrenInOrder<Image>();
            m_Star = transform.Find("starpanel/Star").FindAllComponentsInChildrenInOrder<Image>();

            m_NameLabel = transform.Find("NamePanel/Text").GetComponent<AorText>();
            m_PowerLabel = transform.Find("power/Text").GetComponent<AorText>();

            m_MagicValue = transform.Find("magicInfoPanel/magicValue/value").GetComponent<AorText>();
            m_MagicRecovery = transform.Find("magicInfoPanel/magicRecovery/value").GetComponent<AorText>();
            m_LvLabel = transform.Find("NamePanel/nameBg/lv").GetComponent<AorText>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_RenderView != null)
            {
                GameObject.Destroy(m_RenderView.gameObject);
            }
        }

        private void RefreshUI()
        {
            m_LvLabel.text = Lang.get("MagicDragon_Tab_10" , m_Data.lv);
            m_NameLabel.text = m_Data.mBaseConfig.name;

            // With the model shown, slots up to MaxStar are visible and filled up to star; for
            // example, MaxStar 5 and star 3 shows five slots with three filled. Without the model,
            // only star slots show, and all of them are filled.
            SetStar(IsShowDragon ? m_Data.StarCongfig.MaxStar : Data.star, m_Data.star);

            // The attributes for the current level supply the anger and recovery texts, each
            // wrapped in the green quality color.
            AttributeClass magicObj = m_Data.GetMagicDragonSelfAttributeByLv(m_Data.lv);

            m_MagicValue.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Green,magicObj.GetShowAttributeByType(PropType.MDAnger).ToString());
            m_MagicRecovery.text = ColorTools.HandlerTextAddColor(ColorTools.Qulity_Green, magicObj.GetShowAttributeByType(PropType.MDRageRecoveryRate).ToString());
            m_PowerLabel.text = m_Data.Fight.ToString();

            if (IsShowDragon)
            {
               InitRoleModelPrefab(m_Data.mBaseConfig, m_DragonImage, null);
            }
        }

        private void SetStar(int maxStar, int StarLv)
        {
            for (int i = 0; i < m_Star.Count; i++)
            {
                // Slots at or past maxStar hide both the star and its background. The star image
                // is enabled only below StarLv, which leaves the background visible for unfilled
                // slots.
                if (i >= maxStar)
                {
                    m_Star[i].gameObject.SetActive(false);
                    m_Starbg[i].gameObject.SetActive(false);
                }
                else
                {
                    m_Star[i].gameObject.SetActive(true);
                    m_Starbg[i].gameObject.SetActive(true);
                }

                m_Star[i].enabled = (i < StarLv);
            }
        }

        bool m_IsRefreshModel = true;
        public void InitRoleModelPrefab(MagicDragonConfig config, RenderTXView image, CallBack<GameObject> callBack)
        {
            if (!m_IsRefreshModel)
            {
                // 如果不是换召唤兽就不刷新模型
                return;
            }

            // size_x_y_z holds the scale at index 0 and the position at indices 1 to 3, so it
            // needs at least four entries.
            Vector3 modelPose = new Vector3(config.size_x_y_z[1], config.size_x_y_z[2], config.size_x_y_z[3]);
            Vector3 scale = Vector3.one * config.size_x_y_z[0];
            // Inside MagicDragonInfoShowWindow the scale is cut to 60%; for example, 2 becomes
            // 1.2.
            if(ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.MagicDragonInfoShowWindow)
            {
                // 龙图鉴中用比较小的模型
                scale = scale * 0.6f;
            }

            if (m_RenderView == null)
            {
                HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // If the target image is gone when the load finishes, the loaded object is
                    // discarded.
                    if (image == null)
                    {
                        GameObject.Destroy(obj);
                        return;
                    }
                    // 将召唤兽模型显示在看不见范围
                    obj.transform.position = new Vector3(0f, 3000f, 0f);
                    // The prefab root keeps unit scale; the config-derived scale is passed to
                    // InitMagicDragonRenderView instead.
                    obj.transform.localScale = Vector3.one;

                    m_RenderView = obj.GetComponent<RoleModelRenderView>();
                    m_RenderView.InitMagicDragonRenderView(config, image, modelPose, scale, new Vector3(0, -45, 0), callBack, ELoadType.Default);

                    m_RenderView.SetCameraRolOrthographicSize(5f);
                });
            }
            else
            {
                // Reuse path: the same setup runs on the existing render view, with the same
                // camera size of 5 as on creation.
                m_RenderView.InitMagicDragonRenderView(config, image, modelPose, scale, new Vector3(0, -45, 0), callBack, ELoadType.Default);
                m_RenderView.SetCameraRolOrthographicSize(5f);
            }
        }
    }
}
