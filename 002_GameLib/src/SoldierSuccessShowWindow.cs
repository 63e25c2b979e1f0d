/*
 * Result popup shown after a soldier operation, comparing the soldier before and after with two
 * item views and a list of attribute rows. OnStart reads four start arguments and loads a title
 * effect whose text depends on the window type code, then builds the items and attributes. The
 * effect, the items and the attribute template all load asynchronously, and each callback checks
 * that the window still exists. Tapping the mask closes the window through ShowWindowManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SoldierSuccessShowWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        /// <summary>
        /// Window type codes passed as the fourth start argument, used to pick the title text.
        /// </summary>
        public const int QIANGHUACHENGONG = 1;
        public const int JUEXINGCHENGGONG = 2;
        public const int ZHUANHUANCHENGGONG = 3;
        private Transform m_LeftPoint;
        private Transform m_RightPoint;
        private Transform m_AttributeContent;

        private AorButton m_CloseBtn;
        private Transform m_EffectRoot;


        private SoldierData m_LeftData;
        private SoldierData m_RightData;
        private RoleData m_Role;
        private SoldierItem m_LeftItem;
        private SoldierItem m_RightItem;
        private int m_WindowType = QIANGHUACHENGONG;

        public override void OnAwake()
        {
            base.OnAwake();

            m_LeftPoint = this.transform.Find("Army/content/iconContent/leftItem");
            m_RightPoint = this.transform.Find("Army/content/iconContent/rightItem");
            m_AttributeContent = this.transform.Find("Army/content/attributeContent/AttributePanel/ScrollList/Viewport/Content");

            // The background mask acts as the close button.
            m_CloseBtn = this.transform.Find("mask").GetComponent<AorButton>();
            m_CloseBtn.onClick.AddListener(CloseWindow);

            m_EffectRoot = this.transform.Find("Army/chibang");

        }

        protected override void OnStart()
        {
            base.OnStart();
            // Arguments are in this order: [0] the old soldier, [1] the new soldier, [2] the role,
            // and [3] the boxed int type code. The 'as' casts give null for a wrong type, while
            // the int unboxing throws.
            object[] agrs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SoldierSuccessShowWindow);
            m_LeftData = agrs[0] as SoldierData;
            m_RightData = agrs[1] as SoldierData;
            m_Role = agrs[2] as RoleData;
            m_WindowType = (int)agrs[3];
            InitLoadHeroUpStageSuccessShowWindow();
            RefreshUI();
        }

        private void InitLoadHeroUpStageSuccessShowWindow()
        {
            HonorFore.Asset.ResourceTool.CreatObj("Effect/uiEffect/UI_shengjichenggong_effect/HeroUpStageSuccessShowWindow", delegate (GameObject effect)
            {
                // The load can finish after the window is destroyed. Unity's overloaded equality
                // makes a destroyed 'this' compare equal to null, and the orphaned effect is then
                // destroyed.
                if (this == null || effect == null)
                {
                    if (effect != null)
                        Destroy(effect);
                    return;
                }
                effect.transform.SetParent(m_EffectRoot, false);
                string title = Lang.get("Soldier_05");
                // For example, type 3 shows Soldier_07, and every code other than 2 and 3 keeps
                // Soldier_05.
                if(m_WindowType == JUEXINGCHENGGONG)
                {
                    title = Lang.get("Soldier_06");
                }
                else if(m_WindowType == ZHUANHUANCHENGGONG)
                {
                    title = Lang.get("Soldier_07");
                }
                effect.transform.Find("Army/title/value").GetComponent<AorText>().text = title;
            });
        }

        private void RefreshUI()
        {
            ShowItem();

           
            // Both lists come from the same role, using each soldier's config and star level.
            List<AttributeEntity> leftAttribute = m_Role.GetSoldierShowAttr(m_LeftData.config, m_LeftData.StarLv);
            List<AttributeEntity> rightAttribute = m_Role.GetSoldierShowAttr(m_RightData.config, m_RightData.StarLv);

            ShowAttribute(leftAttribute, rightAttribute, m_AttributeContent);
        }

        private void ShowItem()
        {
            // The item is created once and refreshed in place afterwards. Until the load callback
            // runs, m_LeftItem remains null.
            if (m_LeftItem == null)
            {
                HonorFore.Asset.ResourceTool.CreatObj("TSUprefabs/HeroView/Item/SoldierItem",
            delegate (GameObject obj) 
            {
                if (obj == null)
                    return;
                if (this == null || gameObject == null)
                {
                   Destroy(obj);
                    return;
                }
                        obj.transform.SetParent(m_LeftPoint, false);
                        m_LeftItem = obj.GetComponent<SoldierItem>();
                        m_LeftItem.Data = m_LeftData;
                        m_LeftItem.ShowName();
                        m_LeftItem.ShowStar();
            });
            }
            else
            {
                m_LeftItem.Data = m_LeftData;
                m_LeftItem.ShowName();
                m_LeftItem.ShowStar();
            }

            if (m_RightItem == null)
            {

                        HonorFore.Asset.ResourceTool.CreatObj("TSUprefabs/HeroView/Item/SoldierItem",
                delegate (GameObject obj)
                {
                    if (obj == null)
                        return;
                    if (this == null || gameObject == null)
                    {
                      Destroy(obj);
                        return;
                    }
                            obj.transform.SetParent(m_RightPoint, false);
                            m_RightItem = obj.GetComponent<SoldierItem>();
                            m_RightItem.Data = m_RightData;
                            m_RightItem.ShowName();
                            m_RightItem.ShowStar();
                });

            }
            else
            {
                m_RightItem.Data = m_RightData;
                   m_RightItem.ShowName();
                m_RightItem.ShowStar();
            }
        }


        private GameObject mAttributeItemObj;
        private void ShowAttribute(List<AttributeEntity> attribute, List<AttributeEntity> newAttr, Transform point)
        {
            
            // Rows are driven by the old soldier's list, so nothing is drawn when that list is
            // empty. Attribute types that appear only in the new list are not shown.
            if (attribute == null || attribute.Count == 0)
                return;
            UIUtils.ClearChildren(point);

            //加载AttributeItem
            AorLoadObj("TSUprefabs/SoldierSuccessShowWindow/AttributeItem", (obj) =>
             {
                 if (obj == null || gameObject == null)
                 {
                     return;
                 }
                 // The loaded object is kept as a template that every row is cloned from.
                 mAttributeItemObj = obj as GameObject;
                //生成AttributeItem
                InitAttributeItem(attribute, newAttr, point);

             });
            
        }

        private void InitAttributeItem(List<AttributeEntity> attribute, List<AttributeEntity> newAttr, Transform point)
        {
            var attributeItem = UIUtils.AddChild(mAttributeItemObj, null, true).GetComponent<AttributeItem>();
            attributeItem.transform.SetParent(point, false);
            // The first row is built before the loop. The earlier non-empty check guarantees that
            // attribute[0] exists.
            attributeItem.Init(attribute[0], GetAttributeByType(newAttr, attribute[0].AttributeType),true);
            for (int i = 1; i < attribute.Count; i++)
            {
                attributeItem = UIUtils.AddChild(mAttributeItemObj, null, true).GetComponent<AttributeItem>();
                attributeItem.transform.SetParent(point, false);
                attributeItem.Init(attribute[i], GetAttributeByType(newAttr, attribute[i].AttributeType), true);
            }
        }

        private AttributeEntity GetAttributeByType(List<AttributeEntity> attr, string type)
        {
            for (int i = 0; i < attr.Count; i++)
            {
                if (attr[i].AttributeType == type)
                    return attr[i];
            }
            // A type missing from the new list is compared against a zero value. For example, an
            // "atk" entry on the left with no "atk" on the right pairs with ("atk", 0).
            return new AttributeEntity(type, 0);
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierSuccessShowWindow);
        }
    }
}
