/*
 * Shows the members of one guild team in a sorted grid, and lets the president dismiss the team
 * while the president or the team's leader can open the add-member widget. SetInfo receives the
 * team and the parent view, resolves member UIDs into memberDatas and sorts them. OnStart then
 * builds the rows with InitItem. Clicking the position header flips the sort direction and
 * rebuilds the rows, and the SociatyTeamMemberUpdate event reloads the team from the model and
 * rebuilds them. Closing or dismissing dispatches OnSociatyPositionChange and destroys the widget.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using HonorFore.App;
using HonorFore.Asset;
using System.Linq;
using HonorCore;
using HonorCore.Net;

namespace GameLib
{
    public class SociatyTeamMemberInfoWidget : MonoSwitch
    {
        private AorText mTittle;
        private AorButton mClose;
        private AorButton position;
        private Transform panel;
        private AorButton mSure;
        private RectTransform mRectTransform;
        private AorButton mAddBtn;
        /// <summary>
        /// Key that SelectUpToDown and SelectDownToUp sort by; within this widget only the position
        /// header sets it.
        /// </summary>
        private SociatySystemView.SortEnum mSortEnum;
        private SociatyTeamCreatWindow mCreatWindow;
        private Transform mPanel;
        private AorText mRoleNumber;
        private GridLayoutGroup mGroup;
        private AorRawImage mBG;
        /// <summary>
        /// Members resolved from the team's UID list. Each sort replaces it with a new sorted list,
        /// and it drives both the row count and the panel height.
        /// </summary>
        private List<SociatyMemberData> memberDatas = new List<SociatyMemberData>();
        /// <summary>
        /// Prefab for one row, loaded once per member by InitItem.
        /// </summary>
        private string itemPath = "TSUprefabs/SociatySystemView/Item/SociatyTeamMemberInfoItem";
        /// <summary>
        /// Parent view stored by SetInfo; the add-member widget is attached under its transform.
        /// </summary>
        private SociatySystemView mInfoWindow;
        public SociatyTeamData mTeamData;


        /// <summary>
        /// Caches the window's children and wires the buttons. The dismiss button is hidden here
        /// for anyone who is not president, judged by the model's state at wake time.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            panel = UIUtils.GetChild(transform, "Window", true);
            mTittle = panel.Find("Background/Txt_Title").GetComponent<AorText>();
            position = panel.Find("root/position").GetComponent<AorButton>();
            mRoleNumber = UIUtils.GetChild<AorText>(panel, "RoleNumber", true);
            mBG = UIUtils.GetChild<AorRawImage>(panel, "Background", true);
            mPanel = UIUtils.GetChild(panel, "ScrollList/Panel", true);
            mGroup = mPanel.GetComponent<GridLayoutGroup>();
            mRectTransform = UIUtils.GetChild(panel, "ScrollList", true) as RectTransform;
            mAddBtn = panel.Find("Grid/Add").GetComponent<AorButton>();
            mSure = panel.Find("Grid/sure").GetComponent<AorButton>();
            mClose = panel.Find("closeBtn").GetComponent<AorButton>();
            mClose.onClick.AddListener(ClsoeClick);
            // The position header sets the sort key and passes its first arrow node to Panel1Sort,
            // which toggles the direction.
            UIUtils.JustAddOneButtonEvent(position, () =>
            {
                mSortEnum = SociatySystemView.SortEnum.position;
                Transform BattleButton = position.transform.Find("Root").GetChild(0);
                Panel1Sort(BattleButton);
            });
            if (SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President)
            {
                mSure.gameObject.SetActive(false);
            }
            mSure.onClick.AddListener(SureClick);
            mAddBtn.onClick.AddListener(AddMemberClick);
        }
        /// <summary>
        /// Loads the add-member widget, parents it under mInfoWindow rather than under this widget,
        /// and gives it the team and this widget. mInfoWindow comes from SetInfo, so SetInfo must
        /// have run first.
        /// </summary>
        private void AddMemberClick()
        {
            ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyAddMemberWidget", view =>
            {
                SociatyAddMemberWidget createWindow = view.GetComponent<SociatyAddMemberWidget>();
                view.transform.SetParent(mInfoWindow.transform, false);
                createWindow.SetInfo(mTeamData, this);
            });
        }
        /// <summary>
        /// The node's name stores the current direction. "0" becomes "1", shows child "0" and sorts
        /// up-to-down; "1" becomes "0", shows child "1" and sorts down-to-up. Either way the rows
        /// are rebuilt from the re-sorted list.
        /// </summary>
        private void Panel1Sort(Transform root)
        {
            if (root.name == "0")
            {
                root.name = "1";
                root.Find("0").gameObject.SetActive(true);
                root.Find("1").gameObject.SetActive(false);
                SelectUpToDown();
            }
            else
            {
                root.name = "0";
                root.Find("0").gameObject.SetActive(false);
                root.Find("1").gameObject.SetActive(true);
                SelectDownToUp();
            }
            InitItem();
        }
        /// <summary>
        /// InitItem reads mTeamData and memberDatas, so SetInfo has to be called before this runs.
        /// The update listener added here is removed in OnDestroy.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_04");
            InitItem();
            AppMain.Instance.GlobalEvent.AddEvent(eName.SociatyTeamMemberUpdate, RefreshView);
        }
        private void RefreshView(params object[] args)
        {
            UpdateTeamData();
        }
        /// <summary>
        /// Tells listeners that positions may have changed before the widget is removed.
        /// </summary>
        private void ClsoeClick()
        {
            Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);

            Destroy(gameObject);
        }
        /// <summary>
        /// After the player confirms, asks the server to dismiss the team; local state changes only
        /// in the success callback.
        /// </summary>
        private void SureClick()
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("dissArmy"), "", "", true, (obj) =>
            {
                GameNetBase.getNet<SociatySystemNet>().SociatyDissmissArmy(mTeamData.TeamID.ToString(), () =>
                {
                    // Local cleanup runs only if the team is still cached. Tec data tied to the
                    // team is moved to team 0, and the team is told to dismiss while it can still
                    // be read from the dictionary. Its entry is then removed and a social-tech
                    // attribute recalculation is requested.
                    if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(mTeamData.TeamID))
                    {
                        SociatySystemModel.Inst.MySociatyData.UpdateTecDataTeamID((int)mTeamData.TeamID, 0);
                        SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mTeamData.TeamID].DissmissTeam();
                        SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.Remove(mTeamData.TeamID);
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
                    }
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
                    Destroy(gameObject);
                });
            });

        }
        /// <summary>
        /// Shows the member count against the team limit, e.g. 3 members with a max of 10 gives
        /// "3/10". It then clears the old rows and requests one new row per member.
        /// </summary>
        public void InitItem()
        {
            mRoleNumber.text = memberDatas.Count + "/" + mTeamData.MaxMemberCount;
            UIUtils.ClearChildren(mPanel);
            for (int i = 0; i < memberDatas.Count; i++)
            {
                // Rows are created through a callback, and the member is captured before it; rows
                // appear in grid order of when they are parented, not by index.
                SociatyMemberData memberData = memberDatas[i];
                ResourceTool.CreatObj(itemPath, tra =>
                {
                    tra.transform.SetParent(mGroup.transform, false);
                    SociatyTeamMemberInfoItem item = tra.GetComponent<SociatyTeamMemberInfoItem>();
                    item.InitData(memberData, this);
                });
            }

            // The panel is sized as one column: height = count × (cell height + vertical spacing).
            // For example, 5 members with 100-high cells and 10 spacing give 550. The width is
            // kept.
            var size = mPanel.GetComponent<RectTransform>().sizeDelta;
            size = new Vector2(size.x, memberDatas.Count * (mGroup.cellSize.y + mGroup.spacing.y));
            mPanel.GetComponent<RectTransform>().sizeDelta = size;
        }
        /// <summary>
        /// Re-reads the team from the model by its ID, so the team must still be in the dictionary.
        /// Members are resolved again, sorted up-to-down with the current key, and the rows are
        /// rebuilt.
        /// </summary>
        public void UpdateTeamData()
        {
            mTeamData = SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mTeamData.TeamID];
            memberDatas.Clear();
            for (int i = 0; i < mTeamData.MemberDatas.Count; i++)
            {
                // Member UIDs are resolved one by one; an entry the lookup gives nothing for is
                // skipped.
                SociatyMemberData mem = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mTeamData.MemberDatas[i]);
                if (mem != null)
                    memberDatas.Add(mem);
            }
            SelectUpToDown();
            InitItem();
        }
        /// <summary>
        /// Stores the parent view and the team, resolves members as UpdateTeamData does, and sorts
        /// them, but builds no rows itself. The add button is shown only to the president or to the
        /// team's leader.
        /// </summary>
        public void SetInfo(SociatyTeamData teamData, SociatySystemView infoWindow)
        {
            mInfoWindow = infoWindow;
            mTeamData = teamData;
            memberDatas.Clear();
            for (int i = 0; i < mTeamData.MemberDatas.Count; i++)
            {
                SociatyMemberData mem = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mTeamData.MemberDatas[i]);
                if (mem != null)
                    memberDatas.Add(mem);
            }
            mTittle.text = Lang.get("Guild_name27", teamData.TeamName);
            SelectUpToDown();
            if (SociatySystemModel.Inst.MySelf.Position != SociatyPositionType.President && SociatySystemModel.Inst.MySelf.Uid != mTeamData.TeamerUID)
                mAddBtn.gameObject.SetActive(false);
            else mAddBtn.gameObject.SetActive(true);
        }
        /// <summary>
        /// Up-to-down order for each key: position sorts by position ascending, then by online,
        /// level and contribution descending. Level sorts by level descending, and last-login time
        /// sorts by the online flag descending. The contribution key leaves the current order
        /// unchanged.
        /// </summary>
        private void SelectUpToDown()
        {
            if (memberDatas == null)
                return;
            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    memberDatas = memberDatas.OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberDatas = memberDatas.OrderByDescending(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberDatas = memberDatas.OrderByDescending(v => v.onLine).ToList();
                    break;
                case SociatySystemView.SortEnum.contribution:
                    break;
            }
        }
        /// <summary>
        /// Reverses each ordering used by SelectUpToDown; the contribution key again leaves the
        /// order as it is.
        /// </summary>
        private void SelectDownToUp()
        {
            if (memberDatas == null)
                return;
            switch (mSortEnum)
            {
                case SociatySystemView.SortEnum.position:
                    memberDatas = memberDatas.OrderByDescending(v => v.Position).ThenBy(v => v.onLine).ThenBy(v => v.Level).ThenBy(v => v.Contribution).ToList();
                    break;
                case SociatySystemView.SortEnum.level:
                    memberDatas = memberDatas.OrderBy(v => v.Level).ToList();
                    break;
                case SociatySystemView.SortEnum.lastLoginTime:
                    memberDatas = memberDatas.OrderBy(v => v.onLine).ToList();
                    break;
                case SociatySystemView.SortEnum.contribution:
                    break;
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.SociatyTeamMemberUpdate, RefreshView);
            Destroy(gameObject);
        }
    }
}
