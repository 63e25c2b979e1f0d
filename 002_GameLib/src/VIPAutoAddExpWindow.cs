/*
 * Popup that shows the player's VIP level, progress toward the next level and the daily auto-exp
 * limits tied to consecutive days. OnAwake finds the child widgets and spawns an effect under
 * "Effect". OnStart reads a callback from StartArgs, binds Close and fills the texts through
 * InitInfo. Closing passes the callback to CloseUI.
 */
using HonorCore.Config;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.App;


namespace GameLib
{
    public class VIPAutoAddExpWindow : AorWindowBase
    {
        AorButton mClose;
        Slider mVIPLVProgressBarHandler;
        AorText mProgressWriting;//经验值显示
        AorText mVIPLv;
        AorText mText1;
        AorText mText2;
        AorText mText3;
        Transform mContent;
        Transform mEffect;
        CallBack call;

        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("root");
            mClose = UIUtils.GetChild<AorButton>(mContent, "Background/Close", true); 
            mVIPLVProgressBarHandler = UIUtils.GetChild<Slider>(mContent, "UpgradeProgressBar", true);
            mProgressWriting = UIUtils.GetChild<AorText>(mContent, "UpgradeProgressBar/CountDown", true);
            mEffect = transform.Find("Effect");
            mVIPLv = UIUtils.GetChild<AorText>(mContent, "CurVIP/Text", true);
            mText1 = UIUtils.GetChild<AorText>(mContent, "Content/Text1", true);
            mText2 = UIUtils.GetChild<AorText>(mContent, "Content/Text2", true);
            mText3 = UIUtils.GetChild<AorText>(mContent, "Content/Text3", true);
            CreatEffect(mEffect, "Effect/uiEffect/UI_vip_effect/VIPAddExp_Effect");
        }

        private void CreatEffect(Transform mEffect ,string path)
        {
            // The effect loads asynchronously and is parented without keeping its world position,
            // so it takes the Effect node's layout.
            ResourceTool.CreatObj(path, (obj)=> {
                obj.transform.SetParent(mEffect, false);
            });
        }
        private void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.VIPAutoAddExpWindow, call);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // StartArgs must have at least one element. A non-CallBack value gives null here.
            call = StartArgs[0] as CallBack;
            mClose.onClick.AddListener(CloseClick);
            InitInfo(PlayerModel.Inst.continuouDay);
        }

        private void InitInfo(int continuouDay)
        {
            int mContinuouDay = continuouDay;
            int vipLv = PlayerModel.Inst.VipLv;
            int maxVipLv = VIPModel.Inst.MaxVIPLV;
            // This holds the ingots already recharged and the next line holds
            // the ingots the next level needs, so the text reads "recharged/needed".
            int rechargedIngot = VIPModel.Inst.HasRechargeIngot;
            int nextLvNeedIngot = VIPModel.Inst.GetNextBaseConfig().NeedIngot;
            // At or above the maximum level the text shows "Max" and the bar is set to 100.
            bool isMaxlv = vipLv >= maxVipLv;
            this.mVIPLv.text = Lang.get("Vip_Lv", vipLv.ToString());
            this.mProgressWriting.text = isMaxlv ? "Max" : rechargedIngot + "/" + nextLvNeedIngot;
            // Progress is scaled to 0-100. For example, 300 of 1000 ingots gives 30.
            this.mVIPLVProgressBarHandler.value = isMaxlv ? 100 : (float)rechargedIngot / nextLvNeedIngot * 100;
            int maxday = ConfigManager.Instance.GetConfigCount<AutoAddExpConfig>();
            // Clamps the day to the config count. For example, with 7 entries day 9 looks up 7.
            // Text2 still shows the unclamped day.
            mContinuouDay = mContinuouDay > maxday ? maxday : mContinuouDay;
            AutoAddExpConfig mAutoAddExpConfig = ConfigManager.Instance.GetConfigFromDic<AutoAddExpConfig>(mContinuouDay);
            this.mText1.text = Lang.get("Vip_Tip19",mAutoAddExpConfig.countLimit);
            this.mText2.text = Lang.get("Vip_Tip20", continuouDay);
            // The next-day key is clamped the same way, so on day 7 of 7 it stays 7.
            long mNextDay = continuouDay + 1 > maxday ? maxday : continuouDay + 1;
            int mNextDayCount = ConfigManager.Instance.GetConfigFromDic<AutoAddExpConfig>(mNextDay).countLimit;
            this.mText3.text = Lang.get("Vip_Tip21", mNextDayCount);
        }

    }
}
