/*
 * Builds one row of the guild member list and its expandable action panel. SociatySystemView calls
 * InitView with the member, itself, the row index and the full member list. InitView fills the
 * labels and position icon, resets the row to collapsed, and works out which actions the local
 * player (SociatySystemModel.Inst.MySelf) may see, based on rank and StatusCheck permissions. The
 * toggle button flips the member's ShowSetPositionRoot, asks the view to rearrange the rows and
 * resizes the background. Transfer and kick-out go through SociatySystemNet and change the model
 * only in their success callbacks.
 */
using HonorCore;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.Asset;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace GameLib
{
    public class SociatyMemberItem : MonoSwitch
    {
        /// <summary>
        /// 玩家职位
        /// </summary>
        private AorImage m_position;
        /// <summary>
        /// 玩家名字
        /// </summary>
        private AorText m_name;
        /// <summary>
        /// 玩家等级
        /// </summary>
        private AorText m_level;
        /// <summary>
        /// 玩家贡献
        /// </summary>
        private AorText m_contribution;
        /// <summary>
        /// 玩家所在位置
        /// </summary>
        private AorText m_location;
        /// <summary>
        /// 玩家最近一次登录时间
        /// </summary>
        private AorText m_lastLoginTime;
        /// <summary>
        /// 设置职位按钮
        /// </summary>
        private AorButton m_BtnSetPosition;
        /// <summary>
        /// 地点按钮
        /// </summary>
        private AorButton m_PosBtn;
        /// <summary>
        /// 玩家信息
        /// </summary>
        public SociatyMemberData CurrentData { get; private set; }

        private RectTransform mBG;

        private SociatySystemView m_SociatyInfoWindow;

        private Transform m_Transform;//自身

        private Transform m_parent;

        public Transform m_BtnRoot;

        private int m_index;

        private List<SociatyMemberData> m_dataList;

        /// <summary>
        /// Extra grid height added for each expanded row when CaculateGridSizeDelta sizes the grid.
        /// </summary>
        private readonly float m_offset = 57f;

        private GridLayoutGroup m_grid;

        /// <summary>
        /// 初始化显示
        /// </summary>
        /// <param name="data"></param>
        public void InitView(SociatyMemberData data, SociatySystemView window, int index, List<SociatyMemberData> dataList)
        {
            CurrentData = data;
            // Every InitView starts the row collapsed, whatever state the data held before.
            CurrentData.ShowSetPositionRoot = false;

            m_Transform = transform;

            m_parent = m_Transform.parent;
            m_index = index;
            m_dataList = dataList;

            m_SociatyInfoWindow = window;
            m_grid = m_Transform.parent.GetComponent<GridLayoutGroup>();

            mBG = m_Transform.Find("BG") as RectTransform;
            m_position = m_Transform.Find("position").GetComponent<AorImage>();
            m_name = m_Transform.Find("name").GetComponent<AorText>();
            m_level = m_Transform.Find("level").GetComponent<AorText>();
            m_contribution = m_Transform.Find("contribution").GetComponent<AorText>();
            m_location = m_Transform.Find("PosBtn/Text").GetComponent<AorText>();
            m_lastLoginTime = m_Transform.Find("lastLoginTime").GetComponent<AorText>();
            m_BtnSetPosition = m_Transform.Find("BtnSetPosition").GetComponent<AorButton>();

            m_BtnSetPosition.transform.localRotation = Quaternion.Euler(0, 0, 0);


            // The position enum's name is used as the sprite name inside the atlas.
            m_position.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", CurrentData.Position.ToString(), (image) =>
            {
                image.SetNativeSize();
            });
            m_name.text = CurrentData.name;
            m_level.text = "Lv." + CurrentData.Level;
            m_contribution.text = CurrentData.Contribution.ToString();
            m_location.text = CurrentData.LocationName;
            m_lastLoginTime.text = CurrentData.GetLastLoginTime();
            m_PosBtn = m_Transform.Find("PosBtn").GetComponent<AorButton>();
            UIUtils.JustAddOneButtonEvent(m_PosBtn, () => { OnJumpClick(m_location.text); });

            // Listeners are removed before new ones are added, so calling InitView again on the
            // same row does not stack handlers.
            m_BtnSetPosition.onClick.RemoveAllListeners();
            // The toggle is hidden on the local player's own row. Since InitView also resets the
            // flag to false, that row never expands.
            m_BtnSetPosition.gameObject.SetActive(SociatySystemModel.Inst.MySelf != CurrentData);


            m_BtnRoot = m_Transform.Find("BtnRoot") as Transform;

            SetBtnUpDown(CurrentData.ShowSetPositionRoot);
            m_BtnRoot.gameObject.SetActive(CurrentData.ShowSetPositionRoot);
            // Collapsed rows are 56 tall and expanded rows 105, and the width is kept.
            // BtnSetPosition applies the same rule.
            mBG.sizeDelta = CurrentData.ShowSetPositionRoot ? new Vector2(mBG.sizeDelta.x, 105) : new Vector2(mBG.sizeDelta.x, 56);
            m_BtnSetPosition.onClick.AddListener(BtnSetPosition);

            AorButton btnChangeMaster = m_BtnRoot.Find("0").GetComponent<AorButton>();
            AorButton btnSetPosition = m_BtnRoot.Find("1").GetComponent<AorButton>();
            AorButton btnKickOut = m_BtnRoot.Find("2").GetComponent<AorButton>();
            AorButton btnOpenChat = m_BtnRoot.Find("3").GetComponent<AorButton>();
            AorButton btnOpenMail = m_BtnRoot.Find("4").GetComponent<AorButton>();
            btnChangeMaster.onClick.RemoveAllListeners();
            btnSetPosition.onClick.RemoveAllListeners();
            btnKickOut.onClick.RemoveAllListeners();
            btnOpenChat.onClick.RemoveAllListeners();
            btnOpenMail.onClick.RemoveAllListeners();

            // jieKouRen says whether the local player may manage this member. The comparisons
            // treat President as the smallest value, Vice_President1 to Vice_President7 as the
            // next range, and every lower rank as greater than Vice_President7. For example, a
            // Vice_President3 looking at a Vice_President5 gets false, but looking at a member
            // ranked past Vice_President7 gets true.
            bool jieKouRen = false;
            if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
            {
                jieKouRen = true;//会长可以操作所有人
            }
            else if (SociatySystemModel.Inst.MySelf.Position > SociatyPositionType.President
                && SociatySystemModel.Inst.MySelf.Position <= SociatyPositionType.Vice_President7
                && CurrentData.Position > SociatyPositionType.Vice_President7)
            {
                jieKouRen = true;// 接口人（副会长） 可以操作 接口人之下的所有成员
            }

            btnChangeMaster.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President && data.Position >= SociatyPositionType.Vice_President1 && data.Position <= SociatyPositionType.Vice_President7);//会长转让
            // Visibility needs both the StatusCheck permission and jieKouRen. The handlers below
            // are bound on permission alone, so a hidden button may still carry a listener but
            // cannot be clicked.
            btnSetPosition.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SetPos) && jieKouRen);//设置职位按钮
            btnKickOut.gameObject.SetActive(SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.OutMember) && jieKouRen);//踢出公会
            // The mail button is always hidden and never gets a listener.
            btnOpenMail.gameObject.SetActive(false);

            if (SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
            {
                // The player confirms first, then the transfer request is sent. Only on success
                // does the local model change: the player drops to Normal, this member becomes
                // President, the guild's master name is updated and the view is refreshed with
                // true.
                btnChangeMaster.onClick.AddListener(() =>
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyMemberItem_7"),"","",(args) =>
                    {
                        GameNetBase.getNet<SociatySystemNet>().TranPosition(CurrentData.Uid, () =>
                        {
                            SociatySystemModel.Inst.MySelf.Position = SociatyPositionType.Normal;
                            CurrentData.Position = SociatyPositionType.President;
                            SociatySystemModel.Inst.MySociatyData.masterName = CurrentData.name;
                            m_SociatyInfoWindow.RefreshView(true);
                        });
                    }); 
                });
            }

            if (SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.SetPos))
            {
                btnSetPosition.onClick.AddListener(() =>
                {
                    // Loads the position-setting panel asynchronously, parents it to the view
                    // while keeping its local layout, and hands it this member.
                    ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyPosition", (view) =>
                    {
                        view.transform.SetParent(m_SociatyInfoWindow.transform, false);
                        SociatyPositionWidgets swindow = view.GetComponent<SociatyPositionWidgets>();
                        swindow.InitMemberData(CurrentData);
                    });
                });
            }

            if (SociatySystemModel.Inst.MySociatyData.StatusCheck(SociatySystemModel.Inst.MySelf.Position, SociatyPermissionsType.OutMember))
            {
                btnKickOut.onClick.AddListener(() =>
                {
                    PopViewManager.Instance.ShowConfirmView(Lang.get("SociatyMemberItem_8"), "", "", (args) =>
                    {
                        // On success the member is removed from the model's list and
                        // SociatyMemberKickOut is dispatched with the Uid. This row does not
                        // update itself, so listeners to that event must.
                        GameNetBase.getNet<SociatySystemNet>().KickOut(CurrentData.Uid, () =>
                        {
                            SociatySystemModel.Inst.MySociatyData.MemberList.Remove(CurrentData);
                            AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberKickOut, CurrentData.Uid);
                        });
                    });
                });
            }
            btnOpenChat.onClick.AddListener(() =>
            {
                // Uid is stored as a string here, and long.Parse throws FormatException if it is
                // not a whole number.
                ChatModel.Instance.SelectUserToChat(long.Parse(CurrentData.Uid));
            });
        }

        private void OnJumpClick(string link)
        {
            // The location label text is passed to ChatModel as a link, then the guild view is
            // closed.
            ChatModel.Instance.OnClickSpecFuntion(link);
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySystemView);
        }

        private void BtnSetPosition()
        {
            // The stored flag flips first, so ModifyMemberItemPosition sees the new state. Its
            // argument tells the view whether this member is the final element of m_dataList.
            CurrentData.ShowSetPositionRoot = !CurrentData.ShowSetPositionRoot;

            m_SociatyInfoWindow.ModifyMemberItemPosition(m_dataList[m_dataList.Count - 1] == CurrentData);

            m_BtnRoot.gameObject.SetActive(CurrentData.ShowSetPositionRoot);
            SetBtnUpDown(CurrentData.ShowSetPositionRoot);
            mBG.sizeDelta = CurrentData.ShowSetPositionRoot ? new Vector2(mBG.sizeDelta.x, 105) : new Vector2(mBG.sizeDelta.x, 56);

        }


        /// <summary>
        /// Sets rotation to 0° when collapsed and 180° when expanded, so the toggle icon flips
        /// along with the panel.
        /// </summary>
        void SetBtnUpDown(bool show)
        {
            if (show)
            {
                m_BtnSetPosition.transform.localRotation = Quaternion.Euler(0, 0, 180);
            }
            else
            {
                m_BtnSetPosition.transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }

        /// <summary>
        /// Sets the grid height to cell height times member count, plus m_offset for each expanded
        /// row. For example, 10 members with cellSize.y 60 and 2 expanded rows give 600 + 114 =
        /// 714. The width is left as it is.
        /// </summary>
        void CaculateGridSizeDelta()
        {
            float showNum = 0f;

            for (int i = 0; i < m_dataList.Count; i++)
            {
                if (m_dataList[i].ShowSetPositionRoot)
                {
                    showNum += 1;
                }
            }

            Vector2 temp = (m_grid.transform as RectTransform).sizeDelta;
            temp.y = m_grid.cellSize.y * m_dataList.Count + showNum * m_offset;

            (m_grid.transform as RectTransform).sizeDelta = temp;
        }
    }
}
