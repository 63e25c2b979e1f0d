/*
 * Shows another player's profile in a popup and offers actions on that player. OnStart reads a
 * UserData and up to four optional visibility flags from the window's start arguments. It then
 * looks up child widgets by fixed paths, wires every button, and calls UpdateView, which fills the
 * texts, flags and icon and ends with UpdateBtnState. UpdateBtnState runs again after a block or
 * unblock request succeeds, so the shield and cancel-shield buttons swap in place. Server-backed
 * actions (block, unblock, invite, open union) change state only in their reply callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.GUI.AorUI.layout;
using DG.Tweening;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class OtherUserInfoView : AorWindowBase
    {
        // 需要显示item的节点
        private Transform m_ItemRoot;
        private Text m_txtName_Other;
        private Text m_txtLv;
        private Text m_txtFightValue;
        private Text m_txtFightValueTitle;
        private Text m_txtOffice;
        private Text m_txtUnion;
        private Text m_NoUnion;
        private Text m_txtVip;
        private AorText m_txtSociatyNameSX;
        
        private Transform m_imgUnion;
        
        private AorButton m_btnUnion;

        private AorImage m_CountryFlag;

        private AorButton m_btnContact;
        private AorButton m_btnShield;
        private AorButton m_btnCancelShield;
        private AorButton m_btnInvite;
        private AorButton m_btnReport;
        private AorButton m_btnClose;
        private AorWindowBase m_kAorWindow;

        /// <summary>
        /// The profile being shown, taken from StartArgs[0] with an as-cast. An argument of another
        /// type gives null, and the field reads in UpdateView then throw.
        /// </summary>
        private UserData m_nData;

        /// <summary>
        /// Visibility flags fed by StartArgs[1] to [4]. Each keeps its default when the argument
        /// list is shorter; only contact defaults to shown.
        /// </summary>
        private bool m_bShowShieldBtn;
        private bool m_bShowInviteBtn;
        private bool m_bShowContactBtn = true;
        private bool m_bShowReportBtn;

        ItemPrefBase m_IconItem = null;
        protected override void OnStart()
        {
            base.OnStart();
            m_kAorWindow = GetComponent<AorWindowBase>();

            m_nData = m_kAorWindow.StartArgs[0] as UserData;
            // Flags are read by position: 1 shield, 2 invite, 3 contact, 4 report. Each is an
            // unboxing cast, so a non-bool argument throws. A caller passing two arguments, as the
            // search window does, sets only the shield flag.
            if (m_kAorWindow.StartArgs.Length > 1)
            {
                m_bShowShieldBtn = (bool)m_kAorWindow.StartArgs[1];
            }
            if (m_kAorWindow.StartArgs.Length > 2)
            {
                m_bShowInviteBtn = (bool)m_kAorWindow.StartArgs[2];
            }
            if (m_kAorWindow.StartArgs.Length > 3)
            {
                m_bShowContactBtn = (bool)m_kAorWindow.StartArgs[3];
            }
            if (m_kAorWindow.StartArgs.Length > 4)
            {
                m_bShowReportBtn = (bool)m_kAorWindow.StartArgs[4];
            }

            m_ItemRoot = transform.Find("Info/root/ItemRoot");
            m_txtName_Other = UIUtils.GetChild<Text>(gameObject, "Info/root/Panel/Txt_Name_Other",true);
            m_txtLv = UIUtils.GetChild<Text>(gameObject, "Info/root/Panel/Txt_Lv",true);
            m_txtFightValue = UIUtils.GetChild<Text>(gameObject, "Info/root/FightValuePanel/Panel/Txt_FightValue",true);
            m_txtFightValueTitle = UIUtils.GetChild<Text>(gameObject, "Info/root/FightValuePanel/Panel/Title",true);
            m_txtOffice = UIUtils.GetChild<Text>(gameObject, "Info/root/officePanel/Panel/Txt_Office",true);
            m_txtVip = UIUtils.GetChild<Text>(gameObject, "Info/root/Vip_Bg/Txt_Vip",true);
            m_txtUnion = UIUtils.GetChild<Text>(gameObject, "Info/root/unionPanel/Panel/Txt_UnionValue",true);
            m_NoUnion = UIUtils.GetChild<Text>(gameObject, "Info/root/unionPanel/Panel/Txt_No_UnionValue",true);
            m_imgUnion = UIUtils.GetChild(gameObject.transform, "Info/root/unionPanel/Flagroot",true);
            m_CountryFlag = UIUtils.GetChild<AorImage>(gameObject.transform, "Info/root/countryPanel/Panel/countryFlag",true);
            m_txtSociatyNameSX = UIUtils.GetChild<AorText>(gameObject.transform, "Info/root/unionPanel/SX",true);

            // This is the same Flagroot object as m_imgUnion, seen as a button. Clicking the union
            // flag opens that union's info.
            m_btnUnion = UIUtils.GetChild<AorButton>(gameObject, "Info/root/unionPanel/Flagroot",true);
            m_btnUnion.onClick.AddListener(OnBtnUnionClick);
      
            m_btnClose = UIUtils.GetChild<AorButton>(gameObject, "Info/btn_close",true);
            m_btnClose.onClick.AddListener(CloseView);

            m_btnInvite = UIUtils.GetChild<AorButton>(gameObject, "Info/root/unionPanel/Btn_Invite",true);
            m_btnInvite.onClick.AddListener(OnBtnInviteClick);

            m_btnCancelShield = UIUtils.GetChild<AorButton>(gameObject, "Info/Op/Btn_CancelShield",true);
            m_btnCancelShield.onClick.AddListener(OnBtnCancelShieldClick);

            m_btnShield = UIUtils.GetChild<AorButton>(gameObject, "Info/Op/Btn_Shield",true);
            m_btnShield.onClick.AddListener(OnBtnShieldClick);
            
            m_btnContact = UIUtils.GetChild<AorButton>(gameObject, "Info/Op/Btn_Contact",true);
            m_btnContact.onClick.AddListener(OnBtnContactClick);

            m_btnReport = UIUtils.GetChild<AorButton>(gameObject, "Info/root/officePanel/Btn_Report", true);
            m_btnReport.onClick.AddListener(OnBtnReportClick);

            UpdateView();
        }

        /// <summary>
        /// Fills every label from m_nData. It runs once from OnStart; afterwards only
        /// UpdateBtnState is repeated.
        /// </summary>
        private void UpdateView()
        {
            SetIcon();
            m_btnReport.gameObject.SetActive(m_bShowReportBtn);
            m_txtName_Other.text = m_nData.Name;
            m_txtSociatyNameSX.text = m_nData.UnionNameSX;
            bool bHasUnion = !string.IsNullOrEmpty(m_nData.UnionName);
            // The union name text stays hidden. A union is shown by its flag and the SX text, or
            // by the no-union text when UnionName is null or empty.
            m_txtUnion.gameObject.SetActive(false);
            m_imgUnion.gameObject.SetActive(bHasUnion);
            m_NoUnion.gameObject.SetActive(!bHasUnion);
            // m_btnUnion and m_imgUnion are the same GameObject, so this call overrides the one
            // two lines above. UpdateBtnState then sets it once more from HasUnion(), and that
            // last call decides visibility.
            m_btnUnion.gameObject.SetActive(!bHasUnion);
            m_txtSociatyNameSX.gameObject.SetActive(bHasUnion);
            if (bHasUnion)
            {
                SociatyData.LoadAndSetFlagWithImage(m_imgUnion, m_nData.UnionFlag);
            }
            m_txtLv.text = Lang.get("Common_Level", m_nData.Lv);
            m_txtFightValueTitle.text = Lang.get("OtherUserInfoView_4");
            m_txtFightValue.text = m_nData.FightValue.ToString();
            m_txtOffice.text = m_nData.OfficialName;
            // The VIP badge is the text's parent. When the badge is hidden, the text itself is
            // left unchanged.
            m_txtVip.transform.parent.gameObject.SetActive(m_nData.IsShowVIP);
            CountryModel.Inst.LoadCountry(m_CountryFlag, m_nData.CountryFlag);
            if (m_nData.IsShowVIP)
            {
                m_txtVip.text = string.Format("VIP{0}", m_nData.Vip);
            }
            UpdateBtnState();
        }

        /// <summary>
        /// Creates the item icon on first use and reuses it afterwards. The prefab loads through a
        /// callback, so m_IconItem stays null, and no icon shows, until that callback fires.
        /// </summary>
        private void SetIcon()
        {
            if (m_IconItem == null)
            {
                HonorFore.Asset.ResourceTool.CreatObj("CommRes/Common/Items/ItemPref", (obj) =>
                {
                    if (obj == null)
                    {
                        return;
                    }
                    // `this == null` uses Unity's destroyed-object check. If the window closed
                    // while the prefab was loading, the new instance is destroyed instead of being
                    // parented to a dead window.
                    if (this == null || gameObject == null)
                    {
                        Destroy(obj);
                        return;
                    }
                    // Passing false for worldPositionStays keeps the prefab's local layout under
                    // ItemRoot.
                    obj.transform.SetParent(m_ItemRoot, false);
                    m_IconItem = obj.GetComponent<ItemPrefBase>();
                    m_IconItem.SetData(2, UserIconModel.Inst.GetIcon(m_nData.Style));
                });

            }
            else
            {
                m_IconItem.SetData(2, UserIconModel.Inst.GetIcon(m_nData.Style));
            }
        }

        /// <summary>
        /// Decides which action buttons show. For the player's own profile, the shield,
        /// cancel-shield, contact and invite buttons are hidden. For anyone else, each button
        /// follows its start flag plus live state from the chat and union models. The union button
        /// is set last in both branches from HasUnion(), so the own-profile hide at the top does
        /// not stick for it.
        /// </summary>
        private void UpdateBtnState()
        {
            if(m_nData.Uid == PlayerModel.Inst.Uid)
            {
                m_btnCancelShield.gameObject.SetActive(false);
                m_btnShield.gameObject.SetActive(false);
                m_btnUnion.gameObject.SetActive(false);
                m_btnContact.gameObject.SetActive(false);
                m_btnInvite.gameObject.SetActive(false);
            }
            else
            {
                m_btnContact.gameObject.SetActive(m_bShowContactBtn);
                if (m_bShowShieldBtn)
                {
                    // Exactly one of shield and cancel-shield shows, chosen by whether the uid is
                    // already on the blacklist.
                    if (ChatModel.Instance.CheckIsInBlackList(m_nData.Uid))
                    {
                        m_btnCancelShield.gameObject.SetActive(true);
                        m_btnShield.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_btnCancelShield.gameObject.SetActive(false);
                        m_btnShield.gameObject.SetActive(true);
                    }
                }
                else
                {
                    m_btnCancelShield.gameObject.SetActive(false);
                    m_btnShield.gameObject.SetActive(false);
                }
                // Invite needs all three conditions: the caller allowed it, the local player
                // belongs to a union, and the viewed player has none.
                if(m_bShowInviteBtn && SociatySystemModel.Inst.HasSociaty() && !m_nData.HasUnion())
                {
                    m_btnInvite.gameObject.SetActive(true);
                }
                else
                {
                    m_btnInvite.gameObject.SetActive(false);
                }
            }
            if (m_nData.HasUnion())
            {
                m_btnUnion.gameObject.SetActive(true);
            }
            else
            {
                m_btnUnion.gameObject.SetActive(false);
            }
        }

        // 点击屏蔽好友
        void OnBtnShieldClick()
        {
            // Blocks oneself are refused here as well, even though UpdateBtnState already hides
            // this button on the own profile.
            if (m_nData.Uid == PlayerModel.Inst.Uid)
            {
                return;
            }
            // Checked locally before any request. With, say, a maximum of 50 and 50 entries
            // already listed, only the tip is shown and nothing is sent.
            if (ChatModel.Instance.BlackList.Count >= ChatModel.Instance.BLACKLIST_MAX_COUNT)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_Tips_01"));
                return;
            }
            // Buttons change only after the server confirms. Re-running UpdateBtnState switches to
            // cancel-shield once the chat model reports the uid as blacklisted.
            ChatModel.Instance.SendBlackListAdd(m_nData.Uid, () =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_ShieldSucceed"));
                UpdateBtnState();
            });
        }

        // 点击取消屏蔽好友
        void OnBtnCancelShieldClick()
        {
            if (m_nData.Uid == PlayerModel.Inst.Uid)
            {
                return;
            }
            ChatModel.Instance.SendBlackListRemove(m_nData.Uid, () =>
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Chat_BlackListRemoveSucceed"));
                UpdateBtnState();
            });
        }
        // 点击邀请加入
        void OnBtnInviteClick()
        {
            // Full-union check. For example, 30 members with a maximum of 30 stops here with a
            // tip, and no invite request is sent.
            if(SociatySystemModel.Inst.MySociatyData.memberCount >=SociatySystemModel.Inst.MySociatyData.MaxMemberCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_14"));
                return;
            }
            GameNetBase.getNet<SociatySystemNet>().Invite(m_nData.Uid, (ErlArray erlArray) =>
            {
                // After a successful invite, the player is removed from the union's recommended
                // invitation list. Find returns the first entry with that uid, so only that entry
                // is removed.
                SociatyMemberData recomendData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find((SociatyMemberData v)=>v.Uid == m_nData.Uid);
                if (recomendData != null)
                {
                    SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(recomendData);
                }
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInvite_Tip1"));
                
            });
        }

        // 点击私聊
        void OnBtnContactClick()
        {
            if (m_nData.Uid == PlayerModel.Inst.Uid)
            {
                return;
            }
            // Hands the profile to the chat model to start a private chat, then closes this popup.
            ChatModel.Instance.SelectUserToChat(m_nData);
            CloseView();
        }

        void OnBtnUnionClick()
        {
            // Fetches the other union by its id, sent as a string. The info window opens, and this
            // view closes, only inside the reply callback.
            GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(m_nData.UnionUid.ToString(), (ErlArray erlArray) =>
            {
                // The reply is parsed into a new SociatyData, which becomes the start argument of
                // the union info window.
                SociatyData data = new SociatyData(true);
                data.ParseOtherData(erlArray);
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ArmyGroupInfoWindow, ELoadType.Async, data);
                CloseView();
            });
        }

        void OnBtnReportClick()
        {
            // Only shows a localized float message; nothing is sent from here.
            PopViewManager.Instance.ShowFloatView(Lang.get("ShopModel_5"));
        }

        private void CloseView()
        {
            // Closes by window type through ShowWindowManager. The contact and union actions also
            // end by calling this.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.OtherUserInfoView, null);
        }
    }
}
