/*
 * Controls a shared item slot prefab that shows an icon over a quality background, used both for
 * props and for roles (partners). OnAwake resolves the child nodes; SetData resolves them again if
 * the icon is still missing, then loads the icon and sets the quality frame. Itemtype selects
 * which quality-to-sprite table SetQuality uses. LoadPref creates the prefab asynchronously,
 * parents it, makes sure the component exists and stamps the type before handing it to the caller.
 * Other methods gray the slot, swap or hide the background and attach one click callback.
 */
using HonorCore;
using HonorCore.Misc;
using HonorFore;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using System;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    public class ItemPrefBase : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Child named "qualityBG"; may be absent, so every use is null-checked.
        /// </summary>
        private Transform qualityBg;//品质框
        public AorRawImage m_icon;//中间 显示图标
        /// <summary>
        /// Placeholder shown for empty gray props; may stay null depending on which children the
        /// prefab has.
        /// </summary>
        private Transform nullicon;//默认没有图标
        /// <summary>
        /// Set by LoadPref before the caller's action runs; decides the sprite table in SetQuality.
        /// </summary>
        public ItemBaseType Itemtype = ItemBaseType.prop;
        private AorImage mQualityBgImage;
        HonorFore.GUI.AorUI.events.AorUIEventListener eventListener;

        public override void OnAwake()
        {
            qualityBg = transform.Find("qualityBG");
            if (qualityBg != null)
                mQualityBgImage = qualityBg.GetComponent<AorImage>();
            Transform tempicon = transform.Find("icon");
            // Three layouts: no "icon" child uses "rowIcon" with no placeholder; an "icon" child
            // without an AorRawImage becomes the placeholder while "rowIcon" shows the image; an
            // "icon" with an AorRawImage uses "nullIcon" as the placeholder.
            if (null == tempicon)
            {
                m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                nullicon = null;
            }
            else
            {
                m_icon = tempicon.GetComponent<AorRawImage>();
                if (m_icon == null)
                {
                    m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                    nullicon = tempicon;
                }   
                else
                {
                    nullicon = transform.Find("nullIcon");//默认没有图片时候显示的图片
                }
            }
        }


        /// <param name="quality">品质</param>
        /// <param name="showIconPath">物品图片路径</param>
        /// <param name="_CallBack">图片加载完成回调</param>
        public void SetData(int quality, string showIconPath = null, CallBack _CallBack = null)
        {
            SetQuality(quality);

            // Repeats the OnAwake lookup so SetData still works if it runs before OnAwake.
            if (m_icon == null)
            {
                Transform tempicon = transform.Find("icon");
                if (null == tempicon)
                {
                    m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                    nullicon = null;
                }
                else
                {
                    m_icon = tempicon.GetComponent<AorRawImage>();
                    if (m_icon == null)
                    {
                        m_icon = transform.Find("rowIcon").GetComponent<AorRawImage>();
                        nullicon = tempicon;
                    }
                    else
                    {
                        nullicon = transform.Find("nullIcon");//默认没有图片时候显示的图片
                    }
                }
            }
            // The callback fires after the image load completes, not when SetData returns.
            m_icon.LoadImage(showIconPath, (_Image) =>
            {
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
            //装备icon有单独图标，icon放大一点时需特别做调整
            if (Itemtype == ItemBaseType.prop && nullicon != null)
            {
                // The placeholder shows only for a gray-quality prop with no icon path, and it is
                // moved to a fixed local offset each call.
                nullicon.gameObject.SetActive(quality == (int)ItemQuality.gray && string.IsNullOrEmpty(showIconPath));
                nullicon.transform.localPosition = new Vector3(-0.25f, 0.5f, 0);
            }
        }

        /// <summary>
        /// 设置物品置灰
        /// </summary>
        public void SetItemGray(bool gray)
        {
            // Needs m_icon set by OnAwake or SetData.
            m_icon.SetGray(gray);
            // Skips the quality background when the prefab has none, like SetQuality.
            if (mQualityBgImage != null)
                mQualityBgImage.SetGray(gray);
        }

        /// <summary>
        /// 设置品质 背景
        /// </summary>
        public void SetQuality(int quality)
        {
            // Prefabs without a quality background skip this entirely.
            if (mQualityBgImage!=null)
            {
                string targetNamequlity = "";
                switch(Itemtype)
                {
                    case ItemBaseType.prop:
                        targetNamequlity = GetPropItemBgNameByQuality(quality);
                        mQualityBgImage.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", targetNamequlity);
                        break;
                    case ItemBaseType.role:
                        targetNamequlity = GetRoleItemBgName(quality);
                        mQualityBgImage.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", targetNamequlity);
                        break;
                }
                
            }
        }

        public static void LoadPref(ItemBaseType type, Transform parent, Action<GameObject> action)
        {
            string path = GetItemBasePath(type);
            ResourceTool.CreatObj(path, (go) =>
            {
                // Unity's null check also treats a destroyed parent as null, so the created object
                // is thrown away if its parent went away during the load and the action is not
                // called.
                if (parent == null)
                {
                    GameObject.Destroy(go);
                    return;
                }
                go.transform.SetParent(parent);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                ItemPrefBase itemBase = go.GetComponent<ItemPrefBase>();
                if (itemBase == null)
                {
                    // Adds the component when the prefab lacks it, so the caller always gets an
                    // object with an ItemPrefBase.
                    itemBase = go.AddComponent<ItemPrefBase>();
                }
                // Set before action so the caller's later SetData or SetQuality picks the right
                // sprite table.
                itemBase.Itemtype = type;
                action(go);
            });
        }

        public static string GetItemBasePath(ItemBaseType type)
        {
            // Returns the same prop prefab path for both types.
            string path = string.Format("CommRes/Common/Items/PropItemBase");
            return path;
        }

        /// <summary>
        /// 设置物品的展示 是道具
        /// </summary>
        public static string GetPropItemBgNameByQuality(int quality)
        {
            string pn = "ItemPref_";
            switch (quality)
            {
                case (int)ItemQuality.gray:
                    return pn+"Gray";
                case (int)ItemQuality.green:
                    return pn+"Green";
                case (int)ItemQuality.blue:
                    return pn+"Blue";
                case (int)ItemQuality.purple:
                    return pn+"Purple";
                case (int)ItemQuality.orange:
                    return pn+"Orange";
                case (int)ItemQuality.red:
                    return pn+"Red";
                // An unknown quality is logged and shown with the gray frame.
                default:
                    Log.Error("未定义的物品质等级:" + quality);
                    return pn + "Gray";
            }
        }

        /// <summary>
        /// 设置物品的展示 是 伙伴
        /// </summary>
        /// <param name="quality"></param>
        /// <returns></returns>
        public static string GetRoleItemBgName(int quality)
        {
            string pn = "ItemPref_";
            switch (quality)
            {
                // Many role grades share one frame colour, e.g. three green grades all map to
                // "ItemPref_Green".
                case (int)RoleQuality.GRAY:
                case (int)RoleQuality.WIRSTGREEN:
                    pn += "Gray";
                    break;
                case (int)RoleQuality.FRISTGREEN:
                case (int)RoleQuality.SCENDGREEN:
                case (int)RoleQuality.THIRDGREEN:
                    pn += "Green";
                    break;
                case (int)RoleQuality.FRISTBLUE:
                case (int)RoleQuality.SCENDBLUE:
                case (int)RoleQuality.THIRDBLUE:
                case (int)RoleQuality.FOURTHBLUE:
                    pn += "Blue";
                    break;
                case (int)RoleQuality.FRISTPURPLE:
                case (int)RoleQuality.SCENDPURPLE:
                case (int)RoleQuality.THIRDPURPLE:
                case (int)RoleQuality.FOURTHPURPLE:
                case (int)RoleQuality.FIRTCHAMPIONS:
                case (int)RoleQuality.SCENDCHAMPIONS:
                    pn += "Purple";
                    break;
                case (int)RoleQuality.FRISTORANGE:
                case (int)RoleQuality.SCENDORANGE:
                case (int)RoleQuality.THIRDORANGE:
                case (int)RoleQuality.FOURTHORANGE:
                case (int)RoleQuality.FRISTGOD:
                case (int)RoleQuality.SCENDGOD:
                case (int)RoleQuality.THIRDGOD:
                    pn += "Orange";
                    // A quality matching no case returns just "ItemPref_" with no colour suffix.
                    break;
            }
            return pn;
        }

        public enum ItemBaseType
        {
            prop,
            role
        }

        //重置 技能图标背景
        public void SetSkillBg()
        {
            if (mQualityBgImage!=null)
            {
                // Uses a different atlas, sprite and material from the quality frames; SetQuality
                // loads a quality sprite again afterwards.
                mQualityBgImage.LoadImage("Atlas/Common/RGBA/Common_RGBA", "case_skill_01", null, "Atlas/Common/RGBA/CommonRGBAMat");
            }
        }
        //隐藏品质框
        public void HideQualityBg()
        {
            if (qualityBg!=null)
            {
                qualityBg.gameObject.SetActive(false);
            }
        }
		//显示品质框
        public void ShowQualityBg()
        {
            if (qualityBg!=null)
            {
                qualityBg.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 设置item是否响应点击事件
        /// </summary>
        public void SetClick(Action<GameObject> callback, bool isclick=true)
        {
            // Reuses a listener already on the object, and adds one only when none exists.
            if (null== eventListener)
            {
                eventListener = gameObject.GetComponent<HonorFore.GUI.AorUI.events.AorUIEventListener>();
            }
            if (null==eventListener)
            {
                eventListener = gameObject.AddComponent<HonorFore.GUI.AorUI.events.AorUIEventListener>();
            }

            eventListener.Click = isclick;
            if (eventListener.onEventClick==null)
            {
                eventListener.onEventClick = new HonorFore.GUI.AorUI.events.AorUIEventListener.AorUIEventListenerEvent();
            }
            else
            {
                // Clearing old listeners means only the latest callback responds to clicks.
                eventListener.onEventClick.RemoveAllListeners();
            }

            eventListener.onEventClick.AddListener((o,p)=> 
            {
                // A null callback is accepted; the click is then swallowed.
                if (callback!=null)
                {
                    callback(o);
                }
            });
        }
    }
}
