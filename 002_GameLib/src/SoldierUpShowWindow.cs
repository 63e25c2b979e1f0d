/*
 * Confirmation window for exchanging a hero's soldier for another one, showing both soldiers with
 * their descriptions, an attribute comparison and the exchange cost. OnStart subscribes to
 * resource updates and reads three start arguments, then OnRefresh redraws the items, the
 * attributes and the cost, and runs again on each resource update so the cost color follows the
 * balance. The OK button sends the change request. On success it updates the hero's soldier,
 * closes this window and opens SoldierSuccessShowWindow with the conversion type code. OnDestroy
 * removes the subscription made in OnStart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class SoldierUpShowWindow : HonorFore.GUI.AorUI.layout.AorWindowBase
    {
        private Transform m_LeftItemPoint;
        private Transform m_RightItemPoint;
        private Transform m_AttributeContent;

        private AorButton m_OkBtn;
        private AorButton m_CloseBtn;
        private AorRawImage m_CostIcon;
        private AorText m_CostNum;


        private SoldierItem m_LeftItem;
        private SoldierItem m_RightItem;
        private SoldierData m_LeftData;
        private SoldierData m_RightData;
        private RoleData m_Role;

        public override void OnAwake()
        {
            base.OnAwake();

            m_LeftItemPoint = this.transform.Find("Army/content/upContent/LeftitemPoint");
            m_RightItemPoint = this.transform.Find("Army/content/upContent/RightitemPoint");
            m_AttributeContent = this.transform.Find("Army/content/AttributeContent");

            m_OkBtn = this.transform.Find("Btn_Ok/Btn_Ok").GetComponent<AorButton>();
            m_CloseBtn = this.transform.Find("closeBtn/close").GetComponent<AorButton>();
            m_CostNum = this.transform.Find("Btn_Ok/cost").GetComponent<AorText>();
            m_CostIcon = m_CostNum.transform.Find("icon").GetComponent<AorRawImage>();

            m_CloseBtn.onClick.AddListener(CloseWindow);
            m_OkBtn.onClick.AddListener(OnExchangeBtn);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Paired with the RemoveEvent call in OnDestroy, so the handler stops running once the
            // window is gone.
            HonorFore.App.AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnResUpdate);
            // Arguments are [0] the current soldier, [1] the target soldier and [2] the role;
            // unlike the success window, no type code is passed.
            object[] agrs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SoldierUpShowWindow);
            m_LeftData = agrs[0] as SoldierData;
            m_RightData = agrs[1] as SoldierData;
            m_Role = agrs[2] as RoleData;
            OnRefresh();
        }


        private void OnResUpdate(object[] args)
        {
            OnRefresh();
        }

        public void OnRefresh()
        {
            ShowItem();

            List<AttributeEntity> leftAttribute = m_Role.GetSoldierShowAttr(m_LeftData.config, m_LeftData.StarLv);
            List<AttributeEntity> rightAttribute =  m_Role.GetSoldierShowAttr(m_RightData.config, m_RightData.StarLv);


            ShowAttribute(leftAttribute, rightAttribute);

            //显示金币兑换值

            ItemData data = ItemData.GetNewItemData(90101,count: 1);
            m_CostIcon.LoadImage(data.baseData.alphaIcon);
            // The cost is the current soldier's ExchengeCost compared with the Res_Rmb balance.
            // For example, a cost of 500 against a balance of 300 shows in red, while an equal
            // balance shows in white.
            long vGold = PlayerModel.Inst.GetCoinCount(ResType.Res_Rmb);
            int cost = m_LeftData.config.ExchengeCost;
            m_CostNum.text = ColorTools.HandlerTextAddColor(cost > vGold ? ColorTools.red : Color.white, cost.ToString());
        }

        private GameObject mAttributeItemObj;
        private void ShowAttribute(List<AttributeEntity> attribute, List<AttributeEntity> newAttr)
        {
            //清空
            if (attribute == null || attribute.Count == 0)
                return;
            // Old rows are cleared before the template loads, so each refresh replaces them.
            UIUtils.ClearChildren(m_AttributeContent);

            //加载AttributeItem
            AorLoadObj("TSUprefabs/SoldierUpShowWindow/AttributeItem", (obj) =>
            {
                if (gameObject == null || obj == null)
                {
                    return;
                }
                mAttributeItemObj = obj as GameObject;
                //生成AttributeItem
                InitAttributeItem(attribute, newAttr);
            
            });
           
        }
       
        private void InitAttributeItem(List<AttributeEntity> attribute, List<AttributeEntity> newAttr)
        {
            var attributeItem = UIUtils.AddChild(mAttributeItemObj, null, true).GetComponent<AttributeItem>();
            attributeItem.transform.SetParent(m_AttributeContent, false);
            // Passes false as the last Init flag, where the success window passes true.
            attributeItem.Init(attribute[0], GetAttributeByType(newAttr, attribute[0].AttributeType),false);
            for (int i = 1; i < attribute.Count; i++)
            {
                attributeItem = UIUtils.AddChild(mAttributeItemObj, null, true ).GetComponent<AttributeItem>();
                attributeItem.transform.SetParent(m_AttributeContent , false);
                attributeItem.Init(attribute[i], GetAttributeByType(newAttr, attribute[i].AttributeType),false);
            }
        }

        private AttributeEntity GetAttributeByType(List<AttributeEntity> attr, string type)
        {
            for (int i = 0; i < attr.Count; i++)
            {
                if (attr[i].AttributeType == type)
                    return attr[i];
            }
            return new AttributeEntity(type, 0);
        }

        private void ShowItem()
        {
            // Each item is created once per side, and later refreshes only update its data.
            if (m_LeftItem == null)
            {
                HonorFore.Asset.ResourceTool.CreatObj("TSUprefabs/SoldierUpShowWindow/SoldierItem",
            delegate (GameObject obj) 
            {
                if (obj == null)
                    return;
                if (this == null || gameObject == null)
                {
                    Destroy(obj);
                    return;
                }
                        obj.transform.SetParent(m_LeftItemPoint, false);
                // The description is set on a child of the anchor point, not on the loaded item.
                m_LeftItemPoint.Find("descBg/ViewPort/SoldierDesc").GetComponent<AorText>().text = m_LeftData.config.desc;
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

                        HonorFore.Asset.ResourceTool.CreatObj("TSUprefabs/SoldierUpShowWindow/SoldierItem",
                delegate (GameObject obj)
                {
                    if (obj == null)
                        return;
                    if (this == null || gameObject == null)
                    {
                        Destroy(obj);
                        return;
                    }
                            obj.transform.SetParent(m_RightItemPoint, false);
                m_RightItemPoint.Find("descBg/ViewPort/SoldierDesc").GetComponent<AorText>().text = m_RightData.config.desc;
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

        private void OnExchangeBtn()
        {
            // Stops without sending a request when ChangeRMBIsEnough(true) returns false.
            if (m_LeftData.ChangeRMBIsEnough(true) == false)
                return;
            GameNetBase.getNet<SoldierNet>().SendSoldierChange(
                m_LeftData.HeroUID,
                1,
                delegate (int sid)
                {
                    GameAudioManager.Inst.PlayAudioByID(100026);
                    // Records the soldier as it is before the role update, so the success window
                    // can show it as the old side.
                    var oldData = new SoldierData((int)m_LeftData.config.id, m_LeftData.StarLv, m_LeftData.HeroSid, m_LeftData.HeroUID);
                    var role = BagManager.Inst.GetRoleDataByUid(m_LeftData.HeroUID);
                    // The role is looked up from the bag by hero uid and receives the soldier id
                    // returned by the server.
                    role.SetSoldierSid(sid);
                    // Closes this window before opening the success window. m_RightData and m_Role
                    // are still read from this object's fields after that.
                    CloseWindow();
                    HeroWindowSoldier.View.Data = m_RightData;
                    role.OnUpdateProp(RoleData.PropModelType.Soldier, true);

                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SoldierSuccessShowWindow, ELoadType.Default, new object[] { oldData, m_RightData, m_Role, SoldierSuccessShowWindow.ZHUANHUANCHENGGONG});
                });
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierUpShowWindow);
        }

        private void OnInvokeCloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierUpShowWindow);
        }

        protected override void OnDestroy()
        {
            // Unsubscribes before the base teardown, removing the handler added in OnStart.
            HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnResUpdate);
            base.OnDestroy();
        }
    }
}
