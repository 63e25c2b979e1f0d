/*
 * Draws one team row in the gathering list: captain name, power, member count, and a button whose
 * image and action depend on whether the team is the player's own. Init stores the team, hooks the
 * team-change event and the button, then draws the row. For another team the button runs the join
 * check, the formation picker and the join request; for the player's own team it fetches the team
 * and then opens the team room.
 */
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    class DragonHoleTeamItem : MonoSwitch
    {
        AorText mTeamName;//队长名字
        AorText mTeamCount;//队伍数量
        DragonHoleTeamInfo mTeamInfo;
        AorText mFightText;//战斗力
        AorButton mBtn;
        AorImage mBtnImage;
        Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mTeamName = UIUtils.GetChild<AorText>(mTran, "TeamName");
            mTeamCount = UIUtils.GetChild<AorText>(mTran, "TeamInfo");
            mFightText = UIUtils.GetChild<AorText>(mTran, "Fight");
            mBtn = UIUtils.GetChild<AorButton>(mTran, "GoBtn", true);
            // The button's image is swapped between the join and view sprites in OnRefresh.
            mBtnImage = mBtn.GetComponent<AorImage>();
        }

        /// <summary>
        /// Can be called again when a row is recycled; each call replaces mTeamInfo and redraws the
        /// row.
        /// </summary>
        public void Init(DragonHoleTeamInfo _info)
        {
            mTeamInfo = _info;
            InitEvent();
            InitBtnEvent();
            OnRefresh();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();
        }

        /// <summary>
        /// 初始化按钮事件
        /// </summary>
        private void InitBtnEvent()
        {
            UIUtils.JustAddOneButtonEvent(mBtn, GoBtnOnClickEvent);
        }

        /// <summary>
        /// 进入按钮事件
        /// </summary>
        private void GoBtnOnClickEvent()
        {
          
            // Other teams go through the join condition check before joining; for the player's own
            // team the team info is fetched before the room opens.
            if (!mTeamInfo.IsMyTeam)
            {
                //加入
                if (mTeamInfo.IsMeetJoinCondition(true))
                    JoinEvent(mTeamInfo);
            }
            else
            {
                //查看
                GameNetBase.getNet<TeamNet>().GetMagicTeamInfoByTeamUID(mTeamInfo.TeamUID, (DragonHoleTeamInfo teamInfo) =>
                {
                    //跳转至队伍界面
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow, ELoadType.Default, mTeamInfo.TeamUID);
                });
            }
        }

        //加入队伍
        private void JoinEvent(TeamInfo info)
        {
            CallBack<int> selectFormation = SelectFormation;
            // Opens the formation picker for this team; the chosen index comes back through
            // SelectFormation.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.FormationWindow, ELoadType.Default,
                FormationShowViewType.SelectFormationWindow, OpenSelectFormationType.JiJie, info, selectFormation);
        }

        private void SelectFormation(int index)
        {
            FormationData data = FormationManager.Instance.FormationDic[index];
            // The join request is sent only after ForamtionStateCheck calls back, with the
            // formation id passed as a string.
            MapFuncMenuManage.Inst.ForamtionStateCheck(data, PlayerMapFunc.JiJieGongJi, () => {
                GameNetBase.getNet<TeamNet>().JoinMagicTeam(mTeamInfo.TeamUID, data.id.ToString(), ParseTeamInfo);
            });
        }

        /// <summary>
        /// 获取队伍信息
        /// </summary>
        /// <param name="teamUID"></param>
        private void ParseTeamInfo(string teamUID)
        {
            // Reloads the row's team from TeamMangement by the id the server returned before
            // opening the room.
            mTeamInfo = (DragonHoleTeamInfo)TeamMangement.Instance.GetTeamByTeamUID(teamUID);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TeamRoomWindow, ELoadType.Default, teamUID);
        }

        private void InitEvent()
        {
            TeamMangement.Instance.TeamEvent.AddEvent(TeamEventEnum.Team_Change, RefreshByEvent);
        }

        private void RemoveEvent()
        {
            TeamMangement.Instance.TeamEvent.RemoveEvent(TeamEventEnum.Team_Change, RefreshByEvent);
        }

        private void RefreshByEvent(params object[] args)
        {
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        void OnRefresh()
        {
            mTeamName.text = mTeamInfo.CaptainName;
            mFightText.text = Lang.get("Common_FightValue", mTeamInfo.Power);
            mTeamCount.text = Lang.get("Common_Num_1", mTeamInfo.CurrentTeammateNum, mTeamInfo.MaxPlayerNum);

            if (!mTeamInfo.IsMyTeam)
            {
                mBtnImage.LoadImage("Atlas/MagicDragonHole/RGBA/MagicDragonHolePNG_Alpha", "btn_join_01"
                    , image =>
                    {
                        // Unity reports a destroyed component as equal to null, so the resize is
                        // skipped if the row was destroyed while the image was loading.
                        if (this == null)
                        {
                            return;
                        }
                        image.SetNativeSize();
                    }, "Atlas/MagicDragonHole/RGBA/MagicDragonHoleMat");
            }
            else
            {
                mBtnImage.LoadImage("Atlas/MagicDragonHole/RGBA/MagicDragonHolePNG_Alpha", "btn_see_01"
                    , image =>
                    {
                        if (this == null)
                        {
                            return;
                        }
                        image.SetNativeSize();
                        // Shrinks the view sprite to 80% of its native size; for example, 200x80
                        // becomes 160x64.
                        image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x * 0.8f, image.rectTransform.sizeDelta.y * 0.8f);
                    }, "Atlas/MagicDragonHole/RGBA/MagicDragonHoleMat");
            }
            // A full team, for example 5 of 5, greys the button; any lower count clears the grey.
            if (mTeamInfo.CurrentTeammateNum == mTeamInfo.MaxPlayerNum)
            {
                mBtn.SetGray(true);
            }
            else 
            {
                mBtn.SetGray(false); 
            }

        }
    }
}
