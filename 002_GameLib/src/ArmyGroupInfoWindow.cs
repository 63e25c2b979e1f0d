/*
 * Shows a read-only info panel for one army group. OnAwake caches the label, flag and button nodes
 * by their hierarchy paths, and OnStart wires the two buttons before calling Init. Init fills
 * every field from the SociatyData passed as the window's first start argument. The connect button
 * looks up the commander's user record and opens a private chat with that user, and clicking a
 * link in the notice board hands the link to the chat model. Each of these actions closes this
 * window afterwards, as the close button does.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 军团信息界面
    /// </summary>
    public class ArmyGroupInfoWindow : AorWindowBase
    {
        /// <summary>
        /// Holds the AorWindowBase found on this same object; Init reads StartArgs from it.
        /// </summary>
        private AorWindowBase mAorWindowBase;
        private Transform mArmyGroupFlag;
        private Text mArmyGroupName;
        private Text mArmyGroupCommander;
        private Text mArmyGroupRanking;
        private Text mArmyGroupCityCount;
        private Text mArmyGroupMemberCount;
        private Text mArmyGroupLV;
        private AorTextIncSprites mArmyGroupNoticeBoard;
        private Text mArmyGroupApplyCondition;
        private AorButton mCommanderConnect;
        private AorButton mCloseBtn;
        /// <summary>
        /// Set in Init and read again by OnCommanderConnect for the commander's uid.
        /// </summary>
        private SociatyData mSociatyData;

        /// <summary>
        /// Each path is relative to this window's root. If a node is renamed, Find returns null and
        /// the GetComponent call that follows throws.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            mAorWindowBase = transform.GetComponent<AorWindowBase>();
            mArmyGroupFlag = transform.Find("root/InfoRoot/Flag");
            mArmyGroupName = transform.Find("root/InfoRoot/SociatyName/Text").GetComponent<Text>();
            mArmyGroupCommander = transform.Find("root/InfoRoot/PresidentName/Text").GetComponent<Text>();
            mArmyGroupRanking = transform.Find("root/InfoRoot/SociatyRank/Text").GetComponent<Text>();
            mArmyGroupCityCount = transform.Find("root/InfoRoot/SociatyCityCount/Text").GetComponent<Text>();
            mArmyGroupMemberCount = transform.Find("root/InfoRoot/SociatyMemberCount/Text").GetComponent<Text>();
            mArmyGroupLV = transform.Find("root/InfoRoot/SociatyLevel/Text").GetComponent<Text>();
            mArmyGroupNoticeBoard = transform.Find("root/InfoRoot/NoticePanel/Content").GetComponent<AorTextIncSprites>();
            mArmyGroupApplyCondition = transform.Find("root/InfoRoot/Condition/Text").GetComponent<Text>();
            mCommanderConnect = transform.Find("root/BtnConnect").GetComponent<AorButton>();
            mCloseBtn = transform.Find("root/CloseBtn").GetComponent<AorButton>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            mCommanderConnect.onClick.AddListener(OnCommanderConnect);
            mCloseBtn.onClick.AddListener(OnCloseClick);
            // Init runs after the listeners are added. The window must be opened with a
            // SociatyData as its first argument, because the 'as' cast yields null for any other
            // type and Init then dereferences it.
            Init();
        }

        private void Init()
        {
            mSociatyData = mAorWindowBase.StartArgs[0] as SociatyData;
            SociatyData.LoadAndSetFlagWithImage(mArmyGroupFlag, mSociatyData.IconInfoData);
            mArmyGroupName.text = mSociatyData.Name;
            mArmyGroupCommander.text = mSociatyData.masterName;
            mArmyGroupRanking.text = mSociatyData.Rank.ToString();
            mArmyGroupCityCount.text = mSociatyData.cityCount.ToString();
            // Shows current members over the cap for the group's level, for example 12 members at
            // a level capped at 30 gives "12/30".
            mArmyGroupMemberCount.text = mSociatyData.memberCount + "/" + SociatySystemModel.GetMaxMemberCount(mSociatyData.Level);
            mArmyGroupLV.text = mSociatyData.Level.ToString();
            mArmyGroupNoticeBoard.text = GameUtils.DecodeLocationText(mSociatyData.publicNotice);
            // Clearing the listeners first keeps a single OnJumpClick handler even if Init runs
            // more than once.
            mArmyGroupNoticeBoard.onHrefClick.RemoveAllListeners();
            mArmyGroupNoticeBoard.onHrefClick.AddListener(OnJumpClick);
            mArmyGroupApplyCondition.text = mSociatyData.GetJoinLimitDesc();
        }

        /// <summary>
        /// 指挥官聊天
        /// </summary>
        private void OnCommanderConnect()
        {
            // masterUid is a string converted to long for the lookup. The callback runs only after
            // the user data arrives, so the chat opens and the window closes at that point.
            CommonModel.Inst.SendFindUserData(StringUtils.Str2Long(mSociatyData.masterUid),
                userData =>
                {
                    ChatModel.Instance.OpenPanel(ChatChannel.Private, userData);
                    OnCloseClick();
                });
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void OnCloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ArmyGroupInfoWindow);
        }

        /// <summary>
        /// link is the href text clicked in the notice board.
        /// </summary>
        private void OnJumpClick(string link)
        {
            ChatModel.Instance.OnClickSpecFuntion(link);
            OnCloseClick();
        }
    }
}
