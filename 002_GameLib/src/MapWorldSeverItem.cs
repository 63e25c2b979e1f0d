using UnityEngine;
using UnityEngine.Events;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// 服务器Item
    /// </summary>
    class MapWorldSeverItem : MonoSwitch
    {
        /// <summary>
        /// The m icon.
        /// </summary>
        private AorImage mIcon;

        /// <summary>
        /// The m button.
        /// </summary>
        private AorButton mBtn;

        /// <summary>
        /// The m name text.
        /// </summary>
        private Text mNameText;

        /// <summary>
        /// The m sociaty text.
        /// </summary>
        private Text mSociatyText;

        /// <summary>
        /// The m king text.
        /// </summary>
        private Text mKingText;

        /// <summary>
        /// The m config.
        /// </summary>
        private TempServerConfig mConfig;

        /// <summary>
        /// The m self icon.
        /// </summary>
        private UnityEngine.UI.Image mSelfIcon;

        /// <summary>
        /// The m call back.
        /// </summary>
        private HonorCore.Misc.CallBack mCallBack;

        /// <summary>
        /// The m tran.
        /// </summary>
        private Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();

            mTran = transform;
            mIcon = UIUtils.GetChild<AorImage>(mTran, "icon");
            mBtn = UIUtils.GetChild<AorButton>(mTran, "Btn");
            mNameText = UIUtils.GetChild<Text>(mTran, "Name");
            mSociatyText = UIUtils.GetChild<Text>(mTran, "Sociaty/Name");
            mKingText = UIUtils.GetChild<Text>(mTran, "King/Name");
        }

        /// <summary>
        /// The click handler is bound here, after OnAwake has already looked up mBtn.
        /// </summary>
        void Start()
        {
            InitBtn();
        }

        /// <summary>
        /// Inits the button.
        /// </summary>
        private void InitBtn()
        {
            UIUtils.JustAddOneButtonEvent(mBtn, OnClickServer);
        }

        /// <summary>
        /// Ons the click server.
        /// </summary>
        private void OnClickServer()
        {
            // The click does nothing until Init supplies a callback.
            if (mCallBack != null)
                mCallBack.Invoke();
        }

        /// <summary>
        /// Server数据
        /// </summary>
        /// <param name="_config">Config.</param>
        public void Init(TempServerConfig _config, CallBack call)
        {
            // Init uses the child references found in OnAwake, so it must not run before OnAwake.
            mConfig = _config;
            mCallBack = call;
            //图片
            mIcon.LoadImage(_config.atlasPath, _config.spriteName, image => { }, _config.matPath);

            // The label reads as "#" followed by the server id and the localized name line, for
            // example "#12 " plus the text built from ServerName.
            mNameText.text = string.Format("#{0} {1}", mConfig.id.ToString(),
                Lang.get("DetailMapWindow_Desc1", mConfig.ServerName));
        }

    }
}
