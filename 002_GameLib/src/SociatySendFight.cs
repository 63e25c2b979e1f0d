/*
 * Runs a window where the player sends a fight mail from their own sociaty to another sociaty,
 * with a message and a recipient role. The target sociaty comes from one of two places: a uid
 * passed in StartArgs, which is fetched from the server and handed to InitTargetData, or a
 * SociatyFindView that the select button loads as a child and gives this window to. InitData fills
 * in the sender's position, short name and the sends-used counter as soon as the window starts.
 * SureClick checks the inputs in a fixed order, and the first check that fails shows a message and
 * stops. On success it sends the mail through SociatySystemNet, adds one to the local send count
 * and closes the window.
 */
using HonorCore;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Utils;
using System.Collections.Generic;

namespace GameLib
{
    public class SociatySendFight : AorWindowBase
    {
        private AorButton mClose;

        private AorImage mSenderPosIcon;
        private AorText mSenderPos;
        private AorText mSenderName;

        private AorRawImage mTargetSociatyIcon;
        private AorText mTargetSociatyName;
        private AorText mTargetSociatyLv;
        
        
        private AorButton mSelectCity;
        private Dropdown mDropdown;
        private InputField _InputField;
        private AorButton mSure;
        private AorButton mHelp;
        private Transform mHelpRoot;
        private AorButton mCloseHelp;

        private AorRawImage mBG;
        private AorText mSendDount;//军团派兵剩余次数

        private Transform mContent;

        /// <summary>
        /// The three localized labels for the dropdown; their order fixes which SendTarget each
        /// dropdown index maps to in OnDropDownClick.
        /// </summary>
        private List<string> selectList;

        /// <summary>
        /// The recipient role, sent as an int in SendFightMail; it stays President until the
        /// dropdown value changes.
        /// </summary>
        private SendTarget mTarget;

        /// <summary>
        /// The target sociaty; it stays null until InitTargetData runs, and SureClick refuses to
        /// send while it is null.
        /// </summary>
        private SociatyData  curData;

        /// <summary>
        /// The send limit, used both in the "used/limit" counter text and in the first check of
        /// SureClick.
        /// </summary>
        private int maxCount;

        private SociatyFindView mSociatyFindView;
        
        public SociatySendFight()
        {
            selectList = new List<string>();
            selectList.Add(Lang.get("SociatySendMailCityer1"));
            selectList.Add(Lang.get("SociatySendMailCityer2"));
            selectList.Add(Lang.get("SociatySendMailCityer3"));

            mTarget = SendTarget.President;
            maxCount = 5;
        }
        
         
        public override void OnAwake()
        {
            base.OnAwake();

            mContent = transform.Find("Window");
            mBG = UIUtils.GetChild<AorRawImage>(mContent, "Background");
            mClose = UIUtils.GetChild<AorButton>(mContent, "closeBtn");

            mSenderPosIcon = UIUtils.GetChild<AorImage>(mContent, "SenderContent/senderPosIcon");
            mSenderPos = UIUtils.GetChild<AorText>(mContent, "SenderContent/SenderPos");
            mSenderName = UIUtils.GetChild<AorText>(mContent, "SenderContent/SenderPos/SenderName");

            mTargetSociatyIcon = UIUtils.GetChild<AorRawImage>(mContent, "SociatyTarget/dropDown/sociatyIcon");
            mTargetSociatyName = UIUtils.GetChild<AorText>(mContent, "SociatyTarget/dropDown/sociatyName");
            mTargetSociatyLv = UIUtils.GetChild<AorText>(mContent, "SociatyTarget/dropDown/sociatyName/sociatylevel");
            
            
            mDropdown = UIUtils.GetChild<Dropdown>(mContent, "SociatyTarget/dropDown1");
            mSelectCity = UIUtils.GetChild<AorButton>(mContent, "SociatyTarget/SelectTarget");
            mSure = UIUtils.GetChild<AorButton>(mContent, "SociatyTarget/sure");
            _InputField = UIUtils.GetChild<InputField>(mContent, "SociatyTarget/InputArea");

            mSendDount = UIUtils.GetChild<AorText>(mContent, "Text");
            
            mHelp = UIUtils.GetChild<AorButton>(mContent, "Help");
            mHelpRoot = UIUtils.GetChild(mContent, "HelpRoot");
            mCloseHelp = UIUtils.GetChild<AorButton>(mContent, "HelpRoot/mask");


            // The option list was filled in the constructor, so the labels are ready here, before
            // any listener can fire.
            mDropdown.AddOptions(selectList);

            mDropdown.onValueChanged.AddListener(OnDropDownClick);
            mSelectCity.onClick.AddListener(SelectCityClick);
            mClose.onClick.AddListener(CloseClick);
            mSure.onClick.AddListener(SureClick);
            
            mHelp.onClick.AddListener(OpenHelp);
            mCloseHelp.onClick.AddListener(CloseHelp);
        }
        
        
        
        protected override void OnStart()
        {
            base.OnStart();

            mBG.LoadImage("Texture/Common/bg_common_04");

            if (StartArgs.Length > 0) //说明不是从城市里传过来的
            {
                // StartArgs[0] is cast straight to string, so a non-string argument throws here.
                string uid = (string) StartArgs[0];

                // The reply arrives later; a new local SociatyData, separate from the curData
                // field, is parsed and gets its Uid from the requested uid before InitTargetData
                // stores it in the field.
                GameNetBase.getNet<SociatySystemNet>().GetSociatyOther(uid, erlArray =>
                {
                    SociatyData curData = new SociatyData(true);
                    curData.ParseOtherData(erlArray);
                    curData.Uid = uid;
                    InitTargetData(curData);
                });

            }
            

            // Runs without waiting for the target request, so the sender info and counter appear
            // even while the target is still loading.
            InitData();
        }
        
        private void OpenHelp()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            mHelpRoot.gameObject.SetActive(true);
        }
        private void CloseHelp()
        {
            GameAudioManager.Inst.PlayAudioByID(102);
            mHelpRoot.gameObject.SetActive(false);
        }
        
        
        /// <summary>
        /// 初始化界面信息
        /// </summary>
        public void InitData()
        {
            // For example, 2 sends used gives the text "2/5".
            mSendDount.text = SociatySystemModel.Inst.MySociatyData.mSendFightCount + "/" + maxCount;
            // The position value's ToString() is used as the sprite name inside the atlas.
            mSenderPosIcon.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB",
                SociatySystemModel.Inst.MySelf.Position.ToString());

            mSenderPos.text = SociatySystemModel.Inst.MySelf.GetPositionName();
            mSenderName.text = "[" + SociatySystemModel.Inst.MySociatyData.NameSX + "]";
        }
        
        private void OnDropDownClick(int index)
        {
            // Dropdown index 0 becomes SendTarget value 1 and index 2 becomes 3, so the enum
            // values must follow the selectList order starting at 1.
            mTarget = (SendTarget) (index + 1);
        }


        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SociatySendFight);
        }

        private void SelectCityClick()
        {
            // The prefab loads asynchronously, so the window may already be destroyed when the
            // callback runs; Unity's overloaded null test catches that case.
            ResourceTool.CreatObj("TSUprefabs/SociatySystemView/SociatyFindView", (go) =>
            {
                if (this == null)
                {
                    Destroy(go.gameObject);
                }

                if (this)
                {
                    // Passing false to SetParent keeps the view's local layout under this window;
                    // the view is then handed this window.
                    go.transform.SetParent(transform, false);
                    mSociatyFindView = go.GetComponent<SociatyFindView>();
                    mSociatyFindView.InitData(this);
                }
            }, ELoadType.Default);
        }


        /// <summary>
        /// 设置攻击军团
        /// </summary>
        public void InitTargetData(SociatyData data)
        {
            curData = data;
            // Only the name text is set; it joins the short name, the localized stage name and the
            // localized level into one templated string.
            mTargetSociatyName.text = Lang.get("SociatyStageTips10", data.NameSX, Lang.get("SociatyStage" + data.CurSociatyStage), Lang.get("Common_Level_4", data.Level));
        }

        /// <summary>
        /// 确定目标军团
        /// </summary>
        private void SureClick()
        {
            // Checks run in this order: send limit, target present, target not own sociaty,
            // length, empty text, deny words.
            if (SociatySystemModel.Inst.MySociatyData.mSendFightCount >= maxCount)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_26"), 0.5f, 0, false);
                return;
            }
            
            if (curData == null) //还没有目标军团
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_27"), 0.5f, 0, false);
                return;
            }

            if (curData.Uid == SociatySystemModel.Inst.MySociatyData.Uid)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyInfoWindow_25"), 0.5f, 0, false);
                return;
            }

            // 最大300字
            int msgLen = GameUtils.GetStringInputLength(_InputField.text);
            // Exactly 300 passes; 301 is rejected.
            if (msgLen > 300)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_5"), 0.5f, 0, false);
                return;
            }

            if (string.IsNullOrEmpty(_InputField.text))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("WriteMailWindow_15"), 0.5f, 0, false);
                return;
            }
            
            // The masked text (kv.Key) replaces the input and the popup lists the masked words
            // (kv.Value); nothing is sent, so the player must press the button again.
            if (DenyWordModel.Instance.HasDenyWordIgnoreSpecialCharacter(_InputField.text))
            {
                KeyValuePair<string,string > kv= DenyWordModel.Instance.ReplaceWordIgnoreSpecialCharacterAndGetMaskWord(_InputField.text);
                
                _InputField.text = kv.Key;
                
                PopViewManager.Instance.ShowPopView(Lang.get("Tips_HasDenyWord_SpecWord",kv.Value));
                return;
            }            


            // The send count rises only in the success callback, and it is raised locally so the
            // limit check applies again right away, then the window closes.
            GameNetBase.getNet<SociatySystemNet>().SendFightMail((int) mTarget, curData.Uid, _InputField.text, () =>
            {
                SociatySystemModel.Inst.MySociatyData.mSendFightCount++;
               
                PopViewManager.Instance.ShowFloatView(Lang.get("Horn_Tip_2"), 0.5f, 0, false);
                CloseClick();
            });
        }
    }
}
