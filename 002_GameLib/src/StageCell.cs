/*
 * Drives one cell view: the constructor caches the cell's child objects by path, and the other
 * methods toggle those objects and attach effect prefabs under them. State comes from two setters.
 * SetStageCellSid picks which cell this view stands for, and ShowRedPoint stores the RoleData.
 * RefreshStageCell needs both before it changes anything. Each effect is requested only while its
 * holder object has no children, so repeated calls reuse the effect already attached. The effect
 * from RoleStageCellUpdate is the exception: it is destroyed after 1.5 seconds so it can play
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.GUI.AorUI.events;
using HonorFore.Asset;
using System;
using HonorFore.App;

namespace GameLib
{
    internal class StageCell
    {
        /// <summary>
        /// Id of the cell this view stands for; RefreshStageCell and RoleStageCellUpdate compare
        /// against it, and it stays 0 until SetStageCellSid is called.
        /// </summary>
        private long m_stageCellSid;
        /// <summary>
        /// Set only by ShowRedPoint; while it is null, RefreshStageCell does nothing.
        /// </summary>
        private RoleData m_roleData;

        // 角色觉醒组件
        private GameObject m_obj;
        private AorRawImage m_icon;
        private Text m_name;
        private Text m_desc;
        private RedPointPref m_redPoint;
        // 可以升阶特效
        private GameObject m_CanRiseStage;
        private GameObject m_CanRiseStageEffect;
        // 扩展栏位
        private GameObject m_CanActive;
        private GameObject m_CanActiveEffect;
        private GameObject m_CanAdd;
        private GameObject m_ShowActiveEffect;
        private GameObject m_Actived;

        /// <summary>
        /// Every path except RedPointPref must exist under obj. Transform.Find returns null for a
        /// missing path, so the following .gameObject or GetComponent call would throw. A missing
        /// RedPointPref just leaves m_redPoint null.
        /// </summary>
        public StageCell(GameObject obj)
        {
            m_obj = obj;
            m_icon = m_obj.transform.Find("icon").GetComponent<AorRawImage>();
            m_name = m_obj.transform.Find("root/name").GetComponent<Text>();
            m_desc = m_obj.transform.Find("root/desc").GetComponent<Text>();
            var redPoint = m_obj.transform.Find("RedPointPref");
            if (null != redPoint)
            {
                m_redPoint = redPoint.GetComponent<RedPointPref>();
            }
            m_CanRiseStage = m_obj.transform.Find("CanRiseStage").gameObject;
            m_CanRiseStageEffect = m_obj.transform.Find("CanRiseStage/CanRiseStageEffect").gameObject;
            m_CanActive = m_obj.transform.Find("CanActive").gameObject;
            m_CanActiveEffect = m_obj.transform.Find("CanActive/CanActiveEffect").gameObject;
            m_CanAdd = m_obj.transform.Find("CanAdd").gameObject;
            m_ShowActiveEffect = m_obj.transform.Find("ShowActive/ShowActiveEffect").gameObject;
            m_Actived = m_obj.transform.Find("Actived").gameObject;
        }

        public void Close()
        {
            
        }

        public void SetStageCellSid(long sid)
        {
            m_stageCellSid = sid;
        }

        public void SetIconGray(bool isGray)
        {
            m_icon.SetGray(!isGray);
        }

        /// <summary>
        /// Switches the cell to its rise-stage look. It hides root and blanks name and desc. When
        /// canRiseStage is true it shows CanAdd and CanRiseStage; when false both are hidden and
        /// the icon is grayed.
        /// </summary>
        public void CanRiseStage(bool canRiseStage)
        {
            m_obj.transform.Find("root").gameObject.SetActive(false);
            m_CanAdd.SetActive(canRiseStage);
            m_CanRiseStage.SetActive(canRiseStage);
            m_icon.SetGray(!canRiseStage);
            if (canRiseStage)
            {
                // Opaque white clears any tint or transparency left on the icon from an earlier
                // state.
                m_icon.color = new Color(1f, 1f, 1f, 1f);
            }
            m_name.text = "";
            m_desc.text = "";
            if (canRiseStage)
            {
                // 增加可以升阶的特效
                if (m_CanRiseStageEffect.transform.childCount.Equals(0))
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_shengjie_xuanwo01_effect/UI_shengjie_xuanwo01_effect", (GameObject obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        // The holder may be gone by the time the prefab arrives, so the new
                        // instance is destroyed instead of left unparented.
                        if (this == null || m_CanRiseStageEffect == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(m_CanRiseStageEffect.transform);
                        // With SetParent's default of keeping world position, local position and
                        // scale are reset explicitly so the effect sits at the holder's center.
                        obj.transform.localPosition = new Vector3(0f, 0f, -10.0f);
                        obj.transform.localScale = Vector3.one;

                    });
                }
            }
        }

        /// <summary>
        /// Fills the cell with an icon, a name and a description.
        /// </summary>
        public void InitView(
            string icon,
            string name,
            string desc,
            string[][] Attribute,
            bool canActive = false,
            bool actived = false
        )
        {
            m_icon.LoadImage(icon, (img) =>
            {
                // The gray state is set inside the load callback rather than right away, and it is
                // grayed from !actived.
                m_icon.SetGray(!actived);
            });
            m_name.text = name;
            m_desc.text = desc;
            // CanAdd and CanActive always follow the same canActive flag.
            m_CanAdd.SetActive(canActive);
            m_CanActive.SetActive(canActive);
            if (canActive)
            {
                // 增加可扩展的特效
                if (m_CanActiveEffect.transform.childCount.Equals(0))
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_shengjie_huxikuang01_effect/UI_shengjie_huxikuang01_effect", (GameObject obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        if (this == null || m_CanActiveEffect == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        // Passing false keeps the prefab's local values, so only the scale needs
                        // resetting.
                        obj.transform.SetParent(m_CanActiveEffect.transform, false);
                        obj.transform.localScale = Vector3.one;

                    });
                }
            }
        }

        // 设置道具背景
        public void SetBack(int quality)
        {
            // The background is looked up by path on each call and gets its sprite name from the
            // quality, drawn from one fixed atlas.
            AorImage back = m_obj.transform.Find("qualityBG").GetComponent<AorImage>();
            string bg = "";
            bg = ItemPrefBase.GetRoleItemBgName(quality);
            back.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", bg);
        }

        public void ShowRedPoint(RoleData data, long sid)
        {
            // The role is stored even when there is no red point, because RefreshStageCell reads
            // it later.
            m_roleData = data;
            if (m_redPoint != null)
            {
                m_redPoint.InitHeroRiseStage_StageCell(data, sid);
            }
        }
     
        // 刷新
        public void RefreshStageCell()
        {
            // Re-reads from the stored role whether this cell can be activated or is already
            // active, then updates the same objects InitView and ShowActived use.
            if (m_roleData != null)
            {
                bool canActive = m_roleData.CanActiveStageCell(m_stageCellSid);
                bool actived = m_roleData.IsStageCellActived(m_stageCellSid);
                m_CanAdd.SetActive(canActive);
                m_CanActive.SetActive(canActive);
                if (canActive == true)
                {
                    // 增加可扩展的特效
                    if (m_CanActiveEffect.transform.childCount.Equals(0))
                    {
                        ResourceTool.CreatObj("Effect/Ui_effect/wujiang_effect/wujiang_xingge_effect", (GameObject obj) =>
                        {
                            if (null == obj)
                            {
                                return;
                            }
                            if (this == null || m_CanActiveEffect == null)
                            {
                                GameObject.Destroy(obj);
                                return;
                            }
                            obj.transform.SetParent(m_CanActiveEffect.transform);
                            obj.transform.localPosition = new Vector3(0f, 0f, -10.0f);
                            obj.transform.localScale = Vector3.one;
                        });
                    }
                }
                ShowActived(actived);
            }
        }

        // 数据更新
        public void RoleStageCellUpdate(params object[] args)
        {

            // Expects args[0] to hold a List<long> of cell ids. For example, with ids {3, 7}, the
            // cell whose sid is 7 shows its activation effect and all others hide it.
            if (args == null)
            {
                return;
            }
            List<long> stageCells = args[0] as List<long>;
            bool show = stageCells.Contains(m_stageCellSid);
            if (this == null || null == m_ShowActiveEffect)
            {
                return;
            }
            m_ShowActiveEffect.SetActive(show);
            // 增加激活时候的特效
            if (show == true)
            {
                if (m_ShowActiveEffect.transform.childCount.Equals(0))
                {
                    ResourceTool.CreatObj("Effect/Ui_effect/wujiang_effect/wujiangjihuobao_effect", (GameObject obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        if (this == null || m_ShowActiveEffect == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(m_ShowActiveEffect.transform);
                        obj.transform.localPosition = new Vector3(0f, 0f, -10.0f);
                        obj.transform.localScale = Vector3.one;
                        // Destroying the effect after 1.5 seconds empties the holder again, so the
                        // child-count check lets the next update load and play it anew.
                        TimerManager.AddTimer(1.5f,
                        () =>
                        {
                            if (this != null && null != obj)
                            {
                                GameObject.Destroy(obj);
                            }
                        });
                    });
                }
            }
        }

        // 展示激活时品质的外框
        public void ShowActived(bool actived)
        {
            // Shows or hides the activated frame; its effect is attached once and reused while the
            // frame object keeps it as a child.
            m_Actived.SetActive(actived);
            // 增加已激活的外框的特效
            if (actived == true)
            {
                if (m_Actived.transform.childCount.Equals(0))
                {
                    ResourceTool.CreatObj("Effect/uiEffect/UI_shengjie_kuangliuguang01_effect/UI_shengjie_kuangliuguang01_effect", (GameObject obj) =>
                    {
                        if (null == obj)
                        {
                            return;
                        }
                        if (this == null || m_Actived == null)
                        {
                            GameObject.Destroy(obj);
                            return;
                        }
                        obj.transform.SetParent(m_Actived.transform, false);
                        obj.transform.localPosition = new Vector3(0f, 0f, 0f);
                        obj.transform.localScale = Vector3.one;

                    });
                }
            }
        }

        public void ShowRoot(bool value)
        {
            // Looks root up by path on each call, as CanRiseStage does.
            m_obj.transform.Find("root").gameObject.SetActive(value);
        }

        public void SetClick(CallBack<GameObject> callBack)
        {
            // Requires an AorUIEventListener on the cell object and turns its click handling on.
            AorUIEventListener listener = m_obj.GetComponent<AorUIEventListener>();
            listener.Click = true;
            listener.onEventClick.RemoveAllListeners();
            // The old listeners are cleared and the event object is replaced, so only the most
            // recent callback fires. A null callback leaves clicks doing nothing.
            listener.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();
            listener.onEventClick.AddListener((o, p) =>
            {
                if (callBack != null)
                {
                    callBack(o);
                }
            });
        }
    }
}
