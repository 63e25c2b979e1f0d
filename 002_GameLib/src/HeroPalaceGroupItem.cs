/*
 * Drives one row of the palace group list, shown either as an owned group that can be chosen or as
 * a locked group that can be bought. The window calls one of two InitData overloads per row and
 * passes the current group, an integer mode and a team id. The mode sets the button and state
 * labels and decides what choosing a group does. Buying asks for confirmation, checks currency,
 * asks the server to unlock the next group id, then saves that group as the choice, broadcasts a
 * refresh and closes the window. OnStart attaches the click listeners to widgets that OnAwake
 * cached.
 */
using UnityEngine;
using HonorFore.GUI.AorUI;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.Asset;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore;
using BattleSystem;

namespace GameLib
{
    internal class HeroPalaceGroupItem : MonoSwitch
    {
        Transform mOpenRoot;
        Transform mLockRoot;
        AorText mName;
        AorText mLockName;
        AorButton mOpen;
        AorButton mUse;
        Transform mStateRoot;
        AorText mState;
        HeroPalaceGroupConfig mGroupConfig;
        AorText mBtnText;
        /// <summary>
        /// Mode passed from the window: 0 only switches the displayed group, 1 assigns the group to
        /// the team in mTeamID through the server, and 2 assigns it to formation 0 through the PvE
        /// request.
        /// </summary>
        int isEditor = 0;
        long mTeamID;

        public override void OnAwake()
        {
            base.OnAwake();
            mOpenRoot = transform.GetChild("OpenRoot");
            mLockRoot = transform.GetChild("LockRoot");
            mLockName = transform.GetChild<AorText>("LockRoot/name");
            mName = transform.GetChild<AorText>("OpenRoot/name");
            mOpen = transform.GetChild<AorButton>("LockRoot/open");
            mUse = transform.GetChild<AorButton>("OpenRoot/use");
            mState = transform.GetChild<AorText>("OpenRoot/state/Text");
            mBtnText = transform.GetChild<AorText>("OpenRoot/use/Text");
            mStateRoot = transform.GetChild("OpenRoot/state");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mOpen.onClick.AddListener(OpenClick);
            mUse.onClick.AddListener(UseClick);
        }

        /// <summary>
        /// Owned group: the state marker shows only on the current group, the use button only on an
        /// open group that is not current, and the open button only while the group is not open.
        /// </summary>
        public void InitData(HeroPalaceGroupData data, long mCurGroupID, int editor, long teamid)
        {
            mTeamID = teamid;
            isEditor = editor;
            mBtnText.text = isEditor == 0 ? Lang.get("JoinSociatyWindow_14") : Lang.get("Common_Use");
            mState.text = isEditor == 0 ? Lang.get("HeroPalaceTips17") : Lang.get("ChangePlayerInfoWindow_1");
            mGroupConfig = data.baseConfig;
            mName.text = data.mName;
            mOpenRoot.gameObject.SetActive(true);
            mLockRoot.gameObject.SetActive(false);
            mStateRoot.gameObject.SetActive(data.baseConfig.id == mCurGroupID);
            mOpen.gameObject.SetActive(!data.isOpen);
            mUse.gameObject.SetActive(data.isOpen && !(data.baseConfig.id == mCurGroupID));
        }

        /// <summary>
        /// Locked group: only the lock root and its open button are shown, and the use button is
        /// hidden.
        /// </summary>
        public void InitData(HeroPalaceGroupConfig data, long mCurGroupID, int editor, long teamid)
        {
            mTeamID = teamid;
            isEditor = editor;
            mName.text = data.name;
            mLockName.text = Lang.get(data.name);
            mOpenRoot.gameObject.SetActive(false);
            mLockRoot.gameObject.SetActive(true);
            mStateRoot.gameObject.SetActive(false);
            mOpen.gameObject.SetActive(true);
            mUse.gameObject.SetActive(false);
        }

        void OpenClick()
        {
            // The number of owned groups is used as the index of the next group to buy: with two
            // groups owned, id is 2, the cost comes from config[2] and the server is asked to
            // unlock group 3.
            var id = HeroPalaceModel.Instance.mGroupDatas.Count;
            var cost = HeroPalaceModel.Instance.config[id].openCost;
            var str = Lang.get("HeroPalaceTips7", cost);
            PopViewManager.Instance.ShowConfirmView2(str, "", "", false, (HonorCore.Misc.CallBack<object[]>)((object[] arg) =>
            {
                // Runs only after the player confirms; when CheckCoinEnough returns false, no
                // request is sent.
                var isSuccess = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost);
                if (!isSuccess)
                    return;
                GameNetBase.getNet<HeroPalaceNet>().HeroPalaceGroupUnlock(id + 1, new HonorCore.Misc.CallBack(() =>
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUnlickInEnt"), 0.5f, 0f, false);
                    // On success the new group becomes the saved choice, and the refresh event
                    // carries its id as a long.
                    PlayerPrefsManager.Instance.SetGetHeropalace(id + 1);
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceRefresh, (long)(id + 1));
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceGroupWindow, null);
                }));
            }), null);       
        }

        void UseClick()
        {
            // Mode 0 acts locally with no request. Modes 1 and 2 update the cached formation only
            // inside the server callback and then recompute hero attributes. Any other mode does
            // nothing.
            if (isEditor == 0)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.HeroPalaceRefresh, mGroupConfig.id);
                PlayerPrefsManager.Instance.SetGetHeropalace((int)mGroupConfig.id);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceGroupWindow, null);
            }
            else if (isEditor == 1)
            {
                GameNetBase.getNet<HeroPalaceNet>().SelectGroup((int)mGroupConfig.id, (int)mTeamID, new CallBack(() =>
                 {
                     // Indexes FormationDic by the team id, so that formation must already be in
                     // the dictionary.
                     FormationManager.Instance.FormationDic[(int)mTeamID].mGroupID = mGroupConfig.id;
                     Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh);
                     ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceGroupWindow, null);
                     BagManager.Inst.UpdateAllHeroPVPAttribute();
                     Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, mTeamID);
                 }));
            }
            else if (isEditor == 2)
            {
                GameNetBase.getNet<HeroPalaceNet>().SelectPveGroup((int)mGroupConfig.id, new CallBack(() =>
                 {
                     FormationManager.Instance.FormationDic[0].mGroupID = mGroupConfig.id;
                     Main.Inst.GlobalEvent.DispatchEvent(eNameUI.FormationViewOnRefresh, 0);
                     ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceGroupWindow, null);
                     BagManager.Inst.UpdateAllHeroPVEAttribute();
                     Main.Inst.GlobalEvent.DispatchEvent(eName.OnFormationUpdate, 0);
                 }));
            }
        }
    }
}
