/*
 * Edits an existing team of the viewer's guild or creates one in an empty slot. The window takes
 * the team record and an edit flag as start arguments. When the flag is set it fills the form for
 * editing; otherwise it offers a create button. A separate leader-picker widget is placed under
 * the window and handed this window, and SetTeamerName is the public entry that stores a chosen
 * member in teamerData. Save and create both validate the name and run the same space,
 * special-character and banned-word checks before calling the guild network service. Their success
 * callbacks update the cached team dictionary, raise OnSociatyPositionChange and close the window.
 */
using HonorFore.GUI.AorUI.layout;
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.Asset;
using UnityEngine.Events;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 奥术创建小队编辑
    /// </summary>
    public class SociatyTeamCreatWindow : AorWindowBase
    {
        /// <summary>
        /// 关闭按钮
        /// </summary>
        AorButton mClose;
        /// <summary>
        /// 队名展示
        /// </summary>
        private Text mTeamName;
        /// <summary>
        /// 标题
        /// </summary>
        private AorText mTittle;
        /// <summary>
        /// 设置代言人名展示
        /// </summary>
        private AorText mTeamerName;
        /// <summary>
        /// 选择代言人按钮
        /// </summary>
        AorButton mSetTeamer;
        /// <summary>
        /// 保存按钮
        /// </summary>
        AorButton mSure;
        /// <summary>
        /// 创建按钮
        /// </summary>
        AorButton mCreat;
        /// <summary>
        /// 界面对象
        /// </summary>
        private Transform mContent;
        /// <summary>
        /// 输入框
        /// </summary>
        InputField mInputField;
        /// <summary>
        /// 当前数据
        /// </summary>
        SociatyTeamData mCurTeamData = null;
        /// <summary>
        /// 背景
        /// </summary>
        AorRawImage mBG;
        /// <summary>
        /// 是否是修改界面
        /// </summary>
        private bool isChange = false;
        /// <summary>
        /// 队长数据
        /// </summary>
        SociatyMemberData teamerData;
        /// <summary>
        /// 初始化窗口
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();

            mContent = UIUtils.GetChild(transform, "Window", true);
            mClose = UIUtils.GetChild<AorButton>(mContent, "closeBtn", true);
            mTittle = UIUtils.GetChild<AorText>(mContent, "Background/Txt_Title", true);
            // Both the input field and its Text child are kept. Length checks read the field's
            // text, while the space and banned-word checks read and rewrite the child's text,
            // which is also the name that gets sent.
            mInputField = UIUtils.GetChild<InputField>(mContent, "teamName/InputArea", true);
            mTeamName = UIUtils.GetChild<AorText>(mContent, "teamName/InputArea/Text", true);
            mTeamerName = UIUtils.GetChild<AorText>(mContent, "teamerName/teamerNameBG/Text", true);
            mSetTeamer = UIUtils.GetChild<AorButton>(mContent, "teamerName/SetBtn", true);
            mBG = UIUtils.GetChild<AorRawImage>(mContent, "Background", true);
            

            mSure = UIUtils.GetChild<AorButton>(mContent, "sure", true);
            mCreat = UIUtils.GetChild<AorButton>(mContent, "Creat", true);

            mClose.onClick.AddListener(CloseClick);
            mSetTeamer.onClick.AddListener(SetTeamerClick);
            mSure.onClick.AddListener(SureClick);
            mCreat.onClick.AddListener(CreatClick);

            // Only the president sees the leader picker and create button; save stays hidden until
            // the edit flow enables it in ChangeTeamName regardless of position.
            mSetTeamer.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position==SociatyPositionType.President);
            mCreat.gameObject.SetActive(SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President);
            mSure.gameObject.SetActive(false);
            // Hooking onValidateInput filters each typed character before Unity inserts it, so the
            // name is capped while it is being typed.
            mInputField.onValidateInput = _OnValidateInput;
        }

        /// <summary>
        /// Unity calls this for each typed character with the current text. It measures the text as
        /// it would be with the character appended, and returns '\0' once that length passes 10,
        /// which Unity treats as rejecting the character. Text assigned in code, as in
        /// ChangeTeamName, skips this check, so SureClick and CreatClick measure again.
        /// </summary>
        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            var inputLength = GameUtils.GetStringInputLength(text + addedChar);
            if (inputLength > 10)
            {
                return '\0';
            }
            return addedChar;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // StartArgs is expected as [team data, edit flag]. SociatyTeamItem opens this window
            // with its team and true for editing, or false for creating. With no arguments
            // mCurTeamData stays null, while save, create and the leader picker all read it.
            if (StartArgs.Length != 0)
            {
                // 'as' yields null if the first argument is not team data. The second argument is
                // cast directly and throws if it is not a bool.
                mCurTeamData = StartArgs[0] as SociatyTeamData;
                isChange = (bool)StartArgs[1];
            }

            mBG.LoadImage("Texture/Common/bg_common_04");
            // Create mode keeps the button layout chosen in OnAwake.
            if (isChange == true)
            {
                ChangeTeamName(mCurTeamData);
            }
        }

        /// <summary>
        /// 修改小队
        /// </summary>
        public void ChangeTeamName(SociatyTeamData data)
        {
            // Prefills both the input field and its Text child with the current name. It looks up
            // the current leader's member record so that SureClick can compare the chosen leader
            // against the stored TeamerUID. It then swaps the create button for the save button.
            mTeamName.text = data.TeamName;
            mTeamerName.text = data.TeamerName;
            mInputField.text = data.TeamName;
            teamerData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(data.TeamerUID);
            mTittle.text = Lang.get("Guild_name26");
            mCreat.gameObject.SetActive(false);
            mSure.gameObject.SetActive(true);
        }


        /// <summary>
        /// 选择队员修改界面
        /// </summary>
        /// <param name="mTeamerData"></param>
        public void SetTeamerName(SociatyMemberData mTeamerData)
        {
            // Receives the picked member. The choice stays local until save or create sends
            // teamerData.Uid to the server.
            teamerData = mTeamerData;
            mTeamerName.text = teamerData.name;
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void CloseClick()
        {
            Close();
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        private void SureClick()
        {
            // The two flags track the leader change and the rename separately. Each flag is set at
            // once when that part needs no request, or inside its request's success callback. The
            // lambdas capture these locals, so later writes are seen by back.
            var isChangeNameOver=false;
            var isChangeTeamerOver = false;
            // Checks run in order and stop at the first failure with a half-second float tip:
            // empty input, empty display text, length outside 3..10, then spaces, special
            // characters and banned words.
            if (string.IsNullOrEmpty(mInputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyNameEditor2"), 0.5f);
                return;
            }
            if (mTeamName.text.Equals(string.Empty))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyNameEditor3"), 0.5f);
                return;
            }
            // Example: a measured length of 2 shows the too-short tip and 11 shows the too-long
            // tip; 3 through 10 pass.
            var inputLength = GameUtils.GetStringInputLength(mInputField.text);
            if (inputLength > 10)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_10"), 0.5f);
                return;
            }
            else if (inputLength < 3)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("JoinSociatyWindow_11"), 0.5f);
                return;
            }
            // Each sanitizing branch rewrites the displayed name with the cleaned version and
            // returns without sending. The player sees the corrected name and must press again;
            // CreatClick follows the same pattern.
            if (DenyWordModel.Instance.IsExistSpace(mTeamName.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
                mTeamName.text = DenyWordModel.Instance.ReplaceSpace(mTeamName.text);
                return;
            }
            else if (DenyWordModel.Instance.HasSpecialCharcter(mTeamName.text))
            {
                mTeamName.text = DenyWordModel.Instance.ReplaceSpecialCharcter(mTeamName.text);
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
                return;
            }
            else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mTeamName.text))
            {
                // Key holds the masked name, which is put back into the field; Value is passed
                // into the tip text.
                var tempKVP = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mTeamName.text);
                mTeamName.text = tempKVP.Key;
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecWord", new object[] { tempKVP.Value }), 0.5f);
                return;
            }

            // back is invoked after each request succeeds and once more at the end of this method,
            // but it acts only when both flags are true. The event and the close therefore follow
            // the last pending success, or happen immediately if nothing changed.
            CallBack back = new CallBack(() => {
                if(isChangeNameOver==true && isChangeTeamerOver ==true)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyTeamCreatWindow);
                }
            });

            // A leader change is sent only when the chosen uid differs from the stored one.
            // teamerData must be non-null here, as set by ChangeTeamName or SetTeamerName.
            if (teamerData.Uid!=mCurTeamData.TeamerUID)
            {
                if(mCurTeamData.TeamName==mTeamName.text)
                {
                    isChangeNameOver = true;
                }
                //军团长修改
                GameNetBase.getNet<SociatySystemNet>().SociatyChangeTeamer(mCurTeamData.TeamID.ToString(), teamerData.Uid, new CallBack(() =>
                {
                    // On success the cached record takes the new leader uid and is written back
                    // into the team dictionary under its TeamID.
                    mCurTeamData.TeamerUID = teamerData.Uid;
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mCurTeamData.TeamID] = mCurTeamData;
                    isChangeTeamerOver = true;
                    back.Invoke();
                }));
            }
            else
            {
                isChangeTeamerOver = true;
            }
            // The rename compares against the display text, which the sanitizing steps above may
            // have rewritten, and sends that text.
            if (mCurTeamData.TeamName != mTeamName.text)
            {
                GameNetBase.getNet<SociatySystemNet>().SociatyChangeName(mCurTeamData.TeamID.ToString(), mTeamName.text, new CallBack(() =>
                {
                    mCurTeamData.TeamName = mTeamName.text;
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[mCurTeamData.TeamID].TeamName = mTeamName.text;
                    isChangeNameOver = true;
                    back.Invoke();
                }));
            }
            else
            {
                isChangeNameOver = true;
            }
            back.Invoke();
        }

        /// <summary>
        /// 创建按钮
        /// </summary>
        private void CreatClick()
        {
            // Creation validates like SureClick, but it measures length with GetUWidthLength on
            // the input field and uses the Sociaty_TeamTips messages. The leader check comes only
            // after all the name checks.
            if (mTeamName.text.Equals(string.Empty))
            {
                PopViewManager.Instance.ShowPopView(Lang.get("SociatyNameEditor1"));
                return;
            }

            var length = mInputField.text.GetUWidthLength();
            if (length > 10)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Sociaty_TeamTips2"), 0.5f);
                return;
            }
            else if (length < 3)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Sociaty_TeamTips1"), 0.5f);
                return;
            }
            if (DenyWordModel.Instance.IsExistSpace(mTeamName.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
                mTeamName.text = DenyWordModel.Instance.ReplaceSpace(mTeamName.text);
                return;
            }
            else if (DenyWordModel.Instance.HasSpecialCharcter(mTeamName.text))
            {
                mTeamName.text = DenyWordModel.Instance.ReplaceSpecialCharcter(mTeamName.text);
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_HasDenyWord_SpecialCharcter"), 0.5f);
                return;
            }
            else if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(mTeamName.text))
            {
                var tempKVP = DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(mTeamName.text);
                mTeamName.text = tempKVP.Key;
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord", new object[] { tempKVP.Value }));
                return;
            }

            // In create mode teamerData stays null until a leader is supplied through
            // SetTeamerName, so this blocks creating a team without a leader.
            if (teamerData==null)
            {
                PopViewManager.Instance.ShowPopView(Lang.get("SociatyTips1"));
                return;
            }
            // The request reuses the TeamID of the slot record passed in as a start argument. On
            // success that same record gets the name and leader, and the leader is added to its
            // members. The leader's member entry is then tied to the team and the record is added
            // to the team dictionary before the event fires and the window closes.
            GameNetBase.getNet<SociatySystemNet>().SociatyCreatGroup(mCurTeamData.TeamID.ToString(), mTeamName.text, teamerData.Uid, new CallBack(() =>
            {
                mCurTeamData.TeamName = mTeamName.text;
                mCurTeamData.TeamerUID = teamerData.Uid;
                mCurTeamData.MemberDatas.Add(teamerData.Uid);
                SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mCurTeamData.TeamerUID).TeamID = mCurTeamData.TeamID;
                SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.Add(mCurTeamData.TeamID, mCurTeamData);
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
                ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatyTeamCreatWindow);
            }));
        }

        /// <summary>
        /// 选择队长窗口
        /// </summary>
        private void SetTeamerClick()
        {

            // The picker prefab is created through a callback. It is parented under this window
            // with worldPositionStays false, keeping its prefab-local layout, and is given this
            // window, the edit flag and the current team record.
            ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatySetTeamerWidget", (view) => 
            {
                view.transform.SetParent(this.transform, false);
                var mSociatySetTeamerWidget= view.GetComponent<SociatySetTeamerWidget>();
                mSociatySetTeamerWidget.SetInfo(this,isChange,mCurTeamData);
            });
        }
    }
}
