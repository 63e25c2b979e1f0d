/*
 * Shows one team slot in the guild system view and routes its buttons to the team window and
 * widgets. OnAwake wires the buttons once and hides the edit and create controls from anyone but
 * the president. InitData then fills the slot from a team record and stores the owning view, which
 * later becomes the parent for the totem and member widgets. A record with neither name nor leader
 * is drawn as an empty slot. The name and leader buttons both open the team create window in edit
 * mode, and the create button opens it in create mode.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HonorCore.Misc;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// 奥术小队单个
    /// </summary>
    public class SociatyTeamItem : MonoSwitch
    {
        /// <summary>
        /// 队名
        /// </summary>
        AorText mTeamName;
        /// <summary>
        /// 名字编辑按钮
        /// </summary>
        AorButton mNameEditorBtn;
        /// <summary>
        /// 队长名字
        /// </summary>
        AorText mTeamerName;
        /// <summary>
        /// 队长编辑按钮
        /// </summary>
        AorButton mTeamerSetBtn;
        /// <summary>
        /// 图腾相关
        /// </summary>
        AorButton mTotemBtn;
        AorRawImage mTotemIcon;
        AorText mTotemDes;
        /// <summary>
        /// 队员显示
        /// </summary>
        AorText mMemberCount;
        AorButton mMemberEditorBtn;
        /// <summary>
        /// 创建小队按钮
        /// </summary>
        AorButton mCreatBtn;
        /// <summary>
        /// 显示界面
        /// </summary>
        private Transform mInfoRoot;

        private Transform mAdd;
        private AorImage mNameBG;
        /// <summary>
        /// 当前数据
        /// </summary>
        SociatyTeamData mCurTeamData;

        SociatySystemView mInfoWindow;


        public override void OnAwake()
        {
            // Visibility here follows the viewer's position at wake time. InitData later resets
            // the create button for each record, but the name button, leader button and name
            // background are not revisited.
            base.OnAwake();
            mInfoRoot = UIUtils.GetChild(transform, "Info");
            mTeamName = UIUtils.GetChild<AorText>(transform, "Info/name/Name");
            mNameBG = UIUtils.GetChild<AorImage>(transform, "Info/name");
            mNameEditorBtn = UIUtils.GetChild<AorButton>(transform, "Info/name/BtnWriteName");
            mTeamerName = UIUtils.GetChild<AorText>(transform, "Info/TeamerName");
            mTeamerSetBtn = UIUtils.GetChild<AorButton>(transform, "Info/SetBtn");
            mTotemBtn = UIUtils.GetChild<AorButton>(transform, "Info/totem");
            mAdd = UIUtils.GetChild(transform, "Info/totem/add");
            mTotemIcon = UIUtils.GetChild<AorRawImage>(transform, "Info/totem/Icon");
            mTotemDes = UIUtils.GetChild<AorText>(transform, "Info/totemDes");
            mMemberCount = UIUtils.GetChild<AorText>(transform, "Info/memberCount");
            mMemberEditorBtn = UIUtils.GetChild<AorButton>(transform, "Info/memberCount/SetBtn");
            mCreatBtn = UIUtils.GetChild<AorButton>(transform, "CreatBtn");

            mNameEditorBtn.onClick.AddListener(EditorClick);
            mTeamerSetBtn.onClick.AddListener(EditorClick);
            mCreatBtn.onClick.AddListener(CreatBtnClick);
            mMemberEditorBtn.onClick.AddListener(MemberBtnClick);

            mCreatBtn.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position==SociatyPositionType.President);
            mNameEditorBtn.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position==SociatyPositionType.President);
            mTeamerSetBtn.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President);
            mNameBG.enabled = SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President;
        }


        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="teamData"></param>
        public void InitData(SociatyTeamData teamData,SociatySystemView mWindow)
        {
            // Listeners are cleared first so that repeated InitData calls on a reused item never
            // stack the totem handler. Non-presidents get a disabled button with no handler and no
            // add marker.
            mTotemBtn.onClick.RemoveAllListeners();
            var isBoss = SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President;
            mTotemBtn.enabled = isBoss;
            if (isBoss)
                mTotemBtn.onClick.AddListener(TotemBtnClick);
            mAdd.gameObject.SetActive(isBoss);

            mInfoWindow = mWindow;
            mCurTeamData = teamData;
            // The icon texture is cleared before branching, so a reused item never keeps the
            // previous team's totem, whether the new team has one or not.
            mTotemIcon.texture = null;
            // A team with neither name nor leader counts as an empty slot and shows only the
            // create button, and only to the president.
            if (string.IsNullOrEmpty(teamData.TeamName) && string.IsNullOrEmpty(teamData.TeamerName))
            {
                mInfoRoot.gameObject.SetActive(false);
                mCreatBtn.gameObject.SetActive(isBoss);
            }
            else
            {
                mInfoRoot.gameObject.SetActive(true);
                mCreatBtn.gameObject.SetActive(false);
                mTeamName.text = teamData.TeamName;
                mTeamerName.text = teamData.TeamerName;
                // A null result hides the icon and clears the description.
                var tec = SociatySystemModel.Inst.MySociatyData.GetTecData(teamData.mTotemID);
                if (tec != null)
                {
                    mTotemIcon.gameObject.SetActive(true);
                    mTotemIcon.LoadImage(tec.config.icon);
                    var newLv = tec.Lv;
                    string percentText = string.Empty;
                    string newss = string.Empty;
                    // At max level the description is cut off just before the character that
                    // precedes its last '0', and the coloured percent is appended. For example,
                    // with a desc of "Attack +{0}" the last '0' is at index 9, so Substring(0, 8)
                    // gives "Attack +". desc must contain a '0', since otherwise the length would
                    // be negative and Substring would throw.
                    if (tec.IsMaxLevel)
                    {
                        percentText = tec.config.PercentGet[tec.Lv];
                        mTotemDes.text = tec.config.desc.Substring(0, tec.config.desc.LastIndexOf('0') - 1) + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, percentText);
                    }
                    else
                    {
                        // Below max level desc serves as a format string, with the coloured
                        // percentage as argument {0}. Both branches index PercentGet by the
                        // current level.
                        percentText = tec.config.PercentGet[newLv];
                        mTotemDes.text = string.Format(tec.config.desc, ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, percentText));
                    }
                }
                else
                {
                    mTotemDes.text = "";
                    mTotemIcon.gameObject.SetActive(false);
                }
              
                // Shows current over maximum; for example, 3 members of 5 gives "3/5".
                mMemberCount.text = teamData.CurMemberCount + "/" + teamData.MaxMemberCount;
            }
        }


        /// <summary>
        /// 编辑界面
        /// </summary>
        private void EditorClick()
        {
            // Passes the team record and true, which the create window reads as its start
            // arguments to enter edit mode.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyTeamCreatWindow, ELoadType.Default,mCurTeamData,true);
        }

        /// <summary>
        /// 图腾选择
        /// </summary>
        private void TotemBtnClick()
        {
            // The totem widget is parented under the owning view stored by InitData rather than
            // under this item, keeping its local layout. InitData must have run before the click.
            ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyTeamTotemWidget", (view) => 
            {
                var mWidget = view.GetComponent<SociatyTeamTotemWidget>();
                view.transform.SetParent(mInfoWindow.transform,false);
            });
        }
        /// <summary>
        /// 创建小队界面
        /// </summary>
        private void CreatBtnClick()
        {
            // Opens the same window with false, which means create mode, using this empty slot's
            // record and its TeamID as the team to create.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.SociatyTeamCreatWindow, ELoadType.Default, mCurTeamData,false);
        }
        /// <summary>
        /// 添加队员界面
        /// </summary>
        private void MemberBtnClick()
        {
            // The member widget is parented under the owning view and handed the team record and
            // that view.
            ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyTeamMemberInfoWidget", (view) =>
            {
                var mSociatyTeamMemberInfoWidget = view.GetComponent<SociatyTeamMemberInfoWidget>();
                view.transform.SetParent(mInfoWindow.transform, false);
                mSociatyTeamMemberInfoWidget.SetInfo(mCurTeamData,mInfoWindow);
            });
        }
    }
}
