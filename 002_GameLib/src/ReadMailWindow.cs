/*
 * Shows a single mail that is passed in as StartArgs[0]. The window displays its title, send time,
 * sender line and body, and wires body links, delete and, for mails with attachments, the reward
 * icons and the claim button. OnStart caches the sender widgets and hands all filling to InitView.
 * Delete and claim both wait for a success callback before closing, and then dispatch DeletMail or
 * GetAttachment so that open lists such as MailView can update. Mail with a non-zero
 * AttachmentState gets the attachment panel, where 1 means claimable and 2 means already claimed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using HonorFore.GUI.AorUI.layout;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using System;
using HonorFore.App;

namespace GameLib
{
    public class ReadMailWindow : AorWindowBase
    {
        private AorWindowBase m_kAorWindow;
        private AorButton m_BtnDelet;
        private Text m_tittleName;
        private MailData m_currentMailData;
        private Transform m_Transform;
        private Transform m_RectTsf;
        private string MyAttackItemPath = "TSUprefabs/MailView/MyAttackItem";
        private string SociatyAttackItemPath = "TSUprefabs/MailView/SociatyAttackItem";
        private string darkSoulRankItemPath = "TSUprefabs/MailView/DarkSoulRankItem";
        private GridLayoutGroup myRankGrid;

        private AorRawImage mSociatyIcon;
        private AorText mSociatyName;
        private AorText mSociatyLv;

        private AorRawImage mSenderPosIcon;
        private AorText mSenderName;
        private AorText mSenderPos;

        private Transform mSenderContent;

        private List<string> m_MyAttackStrList=new List<string>();

        protected override void OnStart()
        {

            base.OnStart();

            m_Transform = transform;

            m_tittleName = m_Transform.Find("Window#/title/Tittle/Text").GetComponent<Text>();

            AorButton closeBtnAB = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
            
            mSenderContent = UIUtils.GetChild(this.transform, "Window#/SenderContent", true);

            mSociatyIcon = UIUtils.GetChild<AorRawImage>(this.transform,"Window#/SenderContent/sociatyIcon",true);
            mSociatyName = UIUtils.GetChild<AorText>(this.transform, "Window#/SenderContent/sociatyName", true);
            mSociatyLv = UIUtils.GetChild<AorText>(this.transform, "Window#/SenderContent/sociatyName/sociatylevel", true);

            mSenderPosIcon = UIUtils.GetChild<AorRawImage>(this.transform, "Window#/SenderContent/senderPosIcon", true);
            mSenderName = UIUtils.GetChild<AorText>(this.transform, "Window#/SenderContent/SenderPos/SenderName", true);
            mSenderPos = UIUtils.GetChild<AorText>(this.transform, "Window#/SenderContent/SenderPos", true);

            closeBtnAB.onClick.AddListener(Close);
            m_kAorWindow = GetComponent<AorWindowBase>();
            // InitView reads this value with no null check, so the window must be opened with a
            // MailData as its first start argument.
            m_currentMailData = m_kAorWindow.StartArgs[0] as MailData;
            

            InitView();

        }

        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ReadMailWindow, null);
        }

        private void InitView()
        {
            m_BtnDelet = m_Transform.Find("Window#/UpTitle/BtnDelet").GetComponent<AorButton>();

            // The attachment panel starts hidden and is shown further down only for mails with a
            // non-zero AttachmentState.
            GameObject attackReport = m_Transform.Find("Window#/content/Scroll View/Viewport/Content/Panel").gameObject;
            attackReport.SetActive(false);

            m_RectTsf =m_Transform.Find("Window#/content");
            m_RectTsf.gameObject.SetActive(true);
            Text m_Theme = m_Transform.Find("Window#/UpTitle/Theme").GetComponent<Text>();
            Text m_SendTime = m_Transform.Find("Window#/UpTitle/SendTime").GetComponent<Text>();
            Text m_SenderName = m_Transform.Find("Window#/UpTitle/SenderNameBack/SenderName").GetComponent<Text>();
            AorTextIncSprites m_Content = m_Transform.Find("Window#/content/Scroll View/Viewport/Content/Content").GetComponent<AorTextIncSprites>();

            
            // This sets the default title by source type. Mails that carry a sociaty name get a
            // different title in the branch below.
            m_tittleName.text = m_currentMailData.SourceType == MailSourceType.Sociaty ? Lang.get("ReadMailWindow_1") : Lang.get("ReadMailWindow_2");
            m_SendTime.text = TimeUtils.GetTimeDescExtra(m_currentMailData.StartTime);

            

            // For mails carrying a sociaty name, the sender line becomes "[sociaty]sender", for
            // example "[A]B" for sociaty "A" and sender "B". The sociaty widgets are also filled,
            // although the sender block is hidden in both branches.
            if (!string.IsNullOrEmpty(m_currentMailData.SociatyName))
            {
                m_tittleName.text = Lang.get("ReadMailWindow_8");
                mSenderContent.gameObject.SetActive(false);
                m_SenderName.text = "";
                mSociatyLv.text = Lang.get("MagicDragon_Tab_10", m_currentMailData.SociatyLv);
                mSociatyName.text = m_currentMailData.SociatyName;
                mSenderName.text = m_currentMailData.SenderName;
                mSenderPos.text = m_currentMailData.SenderPos;
                m_SenderName.text = "[" + m_currentMailData.SociatyName + "]" + m_currentMailData.SenderName;
            }
            else
            {
                mSenderContent.gameObject.SetActive(false);
                //发件人  如果是系统邮件 显示系统 
                string sendderName =
                    string.IsNullOrEmpty(m_currentMailData.SenderName) ?
                    ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Red, Lang.get("System")) :
                    m_currentMailData.SenderName;
                if (!string.IsNullOrEmpty(m_currentMailData.SenderPos))
                {
                    sendderName += "(" + m_currentMailData.SenderPos + ")";
                }
                m_SenderName.text = m_currentMailData.SourceType == MailSourceType.Sociaty ? sendderName :
                    ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Red, Lang.get("System"));

            }
            //内容
            if (m_currentMailData.SourceType == MailSourceType.GM_One)
            {
                m_Content.text = m_currentMailData.Content.ToString();
            }
            else
            {
                m_Content.text = GameUtils.DecodeLocationText(m_currentMailData.GetMailTitle(true));
            }

            // Clearing the listeners before adding keeps a single handler on the body links and on
            // the delete button if InitView runs again.
            m_Content.onHrefClick.RemoveAllListeners();
            m_Content.onHrefClick.AddListener(OnJumpClick);


            m_BtnDelet.onClick.RemoveAllListeners();
            //删除
            m_BtnDelet.onClick.AddListener(delegate()
            {
                // Deletion is refused while an attachment is still claimable (state 1). On
                // success, a one-item list is dispatched with DeletMail so that lists drop the
                // mail, and then the window closes.
                if (m_currentMailData.AttachmentState.Equals(1))
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("MailItem_1"));
                    return;
                }
                List<MailData> list = new List<MailData>();
                list.Add(m_currentMailData);

                MailModel.Instance.Delet(list, delegate()
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.DeletMail, list);
                    Close();
                });
            });
            //领取
            if (!m_currentMailData.AttachmentState.Equals(0))
            {
                attackReport.gameObject.SetActive(true);
                    
                Transform trans = attackReport.transform.Find("ScrollView/Scroll/Grid");
                // The grid is cleared first so that icons from an earlier fill do not pile up.
                UIUtils.ClearChildren(trans);
                // The attachment must be an ErlArray, which is parsed into award entries.
                ErlArray attachment = m_currentMailData.Attachment as ErlArray;
                List<AwardData> awaerdlist = PlayerModel.Inst.ParseAward(attachment, 1);
                List<ItemData> awardItems = new List<ItemData>();
                for (int i = 0; i < awaerdlist.Count; i++)
                {
                    // Each icon loads asynchronously. A closure over the for-loop variable would
                    // see its final value, so each iteration copies it into _index for its own
                    // callback.
                    int _index = i;
                    ItemPref.LoadPref(delegate(GameObject go)
                    {
                        ItemPref itemPref = go.GetComponent<ItemPref>();
                        itemPref.ShowDebris(false);
                        itemPref.ShowFavor(false);
                        itemPref.SetData(awaerdlist[_index],true,false);
                        itemPref.ShowCount(true);
                        itemPref.SetCount(awaerdlist[_index].num.ToString(), TextAnchor.MiddleRight);
                        itemPref.SetSelect(false, false);
                    }
                        , trans, ItemPref.ItemPrefType.prop);
                    // Month-card awards are shown but left out of awardItems, so they do not count
                    // toward the bag-space check.
                    if (GameUtils.GetTypeWithAwardType(awaerdlist[i].type) != ObjectType.Month_card)
                        awardItems.Add(awaerdlist[i].GetItemData);
                }




                // The claim button's behaviour and gray state depend on AttachmentState.
                // JustAddOneButtonEvent is used for each handler.
                AorButton btnGet =  m_RectTsf.Find("Scroll View/Viewport/Content/Panel/btnPanel/BtnGet").GetComponent<AorButton>();

                if (m_currentMailData.AttachmentState.Equals(0))//未收取
                {
                    btnGet.SetGray(true);
                    UIUtils.JustAddOneButtonEvent(btnGet, delegate()
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("ReadMailWindow_3"));
                    });
                    
                }
                else if (m_currentMailData.AttachmentState.Equals(1))//可领取
                {
                    btnGet.SetGray(false);
                    UIUtils.JustAddOneButtonEvent(btnGet, delegate()
                    {
                        // Before asking the server, the handler checks whether the bag can hold
                        // every award in awardItems, and shows a bag-full message instead of
                        // claiming if it cannot.
                        bool isFull = ! BagManager.Inst.CanBagAddItems(awardItems);

                        if (!isFull)
                        {
                            GameNetBase.getNet<MailNet>().TakeMailAttachment(m_currentMailData.Uid.ToString(), delegate(ErlArray erlArray)
                            {
                                // Marks this same MailData object as claimed locally, so any view
                                // holding it sees state 2 without refetching. Unread and unclaimed
                                // counts are then recomputed.
                                m_currentMailData.State = 2;
                                m_currentMailData.AttachmentState = 2;

                                MailModel.Instance.GetAllUnreadOrUnattachCount();

                                // The first element of the reply is parsed as the awards actually
                                // received and shown in a window that closes itself.
                                ErlArray awardArray = erlArray.Value[0] as ErlArray;

                                GetAwardManager.Instance.ShowGetAwardWindow(PlayerModel.Inst.ParseAward(awardArray, 2), AwardCloseType.AutoClose);
                                Close();
                                Main.Inst.GlobalEvent.DispatchEvent(eName.GetAttachment, m_currentMailData);
                            });
                        }
                        else
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("ReadMailWindow_4"));
                        }


                    });
                }
                else if (m_currentMailData.AttachmentState.Equals(2))//已领取
                {
                    // An already claimed attachment leaves the button gray, and tapping it only
                    // shows a message.
                    btnGet.SetGray(true);
                    UIUtils.JustAddOneButtonEvent(btnGet, delegate()
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("ReadMailWindow_5"));
                    });
                }
                AorButton btnCheck =m_RectTsf.Find("Scroll View/Viewport/Content/Panel/btnPanel/BtnCheck").GetComponent<AorButton>();
                // The check button starts hidden.
                btnCheck.gameObject.SetActive(false);
                if (m_currentMailData.SourceType == MailSourceType.Activity)
                {
                    btnCheck.onClick.RemoveAllListeners();
                    btnCheck.onClick.AddListener(delegate() 
                    {  
                    
                    });
                }
                
            }


        }
        /// <summary>
        /// Passes a tapped link in the mail body to ChatModel's special-function handler, then
        /// closes this window.
        /// </summary>
        private void OnJumpClick(string link)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
            Close();
        }
    }


}
