/*
 * Drives the bottom lottery panel, where panel 1 holds the coin lottery and panel 2 holds the gold
 * lottery with once and ten-times buttons. The constructor finds every widget by path under Info,
 * wires the buttons, fetches both LotteryData objects and records the panels' starting x.
 * RefreshView recomputes free-draw hints, countdowns and costs, coloring a cost red when the
 * player's Res_Rmb falls short. Draw buttons send requests through LotteryModel, and PlayAnim then
 * refreshes on success or slides the panels back with ShowWgt on failure.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    public class LotteryBottomView
    {
        private GameObject m_objWgt;

        /// <summary>
        /// 铜币抽卡面板界面
        /// </summary>
        private RectTransform m_rectNormal;

        /// <summary>
        /// 铜币抽卡消耗顶部
        /// </summary>
        private GameObject m_objNormalOnceCost;

        /// <summary>
        /// 铜币消耗
        /// </summary>
        private AorText m_txtNormalOnceCost;

        /// <summary>
        /// 铜币抽卡CD
        /// </summary>
        private AorText mCoinCDText;

        /// <summary>
        /// 铜币抽卡下次免费的时间提示
        /// </summary>
        private GameObject normalLotteryOnceNextLeftTimeObj;

        private Text text_normalLotteryOnceNextLeftTime;//普通抽卡下一次免费剩余时间
        /// <summary>
        /// 铜币抽卡预览
        /// </summary>
        private AorButton normalAwardPoolPreview_btn;

        /// <summary>
        /// 钻石抽卡面板界面
        /// </summary>
        private RectTransform m_rectAdvanced;

        /// <summary>
        /// 钻石抽卡顶部消耗
        /// </summary>
        private GameObject m_objAdvancedOnceCost;
        /// <summary>
        /// 钻石抽卡免费
        /// </summary>
        private AorText mDiamondFreeText;
        /// <summary>
        /// 钻石抽卡CD
        /// </summary>
        private AorText mDiamondCDText;

        private Text m_txtAdvancedOnceCost;
        /// <summary>
        /// 钻石抽卡下次免费的时间提示
        /// </summary>
        private GameObject advancedLotteryOnceNextLeftTimeObj;

        private Text text_advancedLotteryOnceNextLeftTime;//钻石抽卡下一次免费剩余时间

        /// <summary>
        /// 10连抽 消耗
        /// </summary>
        private Text m_txtAdvancedTenTimeCost;
        /// <summary>
        /// 10连抽 折扣价格
        /// </summary>
        private Text m_txtAdvancedTenTimeCost_Origin;

        /// <summary>
        /// 铜币抽卡生成的活动数据
        /// </summary>
        private LotteryData normalLotteryData;
        /// <summary>
        /// 钻石抽卡生成的活动数据
        /// </summary>
        private LotteryData advancedLotteryData;

        /// <summary>
        /// Starting x of panel 1, read in the constructor; ShowWgt returns the panel here.
        /// </summary>
        private float m_nLeft_x_1;

        /// <summary>
        /// Off-screen x that HideWgt slides panel 1 to.
        /// </summary>
        private float m_nLeft_x_2 = -1200f;

        /// <summary>
        /// Starting x of panel 2, read in the constructor; ShowWgt returns the panel here.
        /// </summary>
        private float m_nRight_x_1;

        /// <summary>
        /// Off-screen x that HideWgt slides panel 2 to.
        /// </summary>
        private float m_nRight_x_2 = 1200f;

        /// <summary>
        /// Duration in seconds of every slide tween.
        /// </summary>
        private float m_nDuration = 0.5f;

        private LotteryWindow mLottery;

        private LotteryAwardPoolPreviewView mPreView;

        /// <summary>
        /// Every lookup assumes the prefab layout under Info. The start x values are captured here,
        /// so the panels must be at their resting place when the view is built.
        /// </summary>
        public LotteryBottomView(GameObject gameObject, LotteryWindow parent)
        {
            mLottery = parent;
            m_objWgt = gameObject;

            var infoTransForm = gameObject.transform.Find("Info").transform;

            m_rectNormal = UIUtils.GetChild(infoTransForm.gameObject, "1").GetComponent<RectTransform>();

            m_rectAdvanced = UIUtils.GetChild(infoTransForm.gameObject,  "2").GetComponent<RectTransform>();

            m_objNormalOnceCost = UIUtils.GetChild(infoTransForm.gameObject, "1/Once/Cost");
            m_txtNormalOnceCost = UIUtils.GetChild<AorText>(infoTransForm.gameObject, "1/Once/Cost/Text");
            normalLotteryOnceNextLeftTimeObj = UIUtils.GetChild(infoTransForm.gameObject, "1/text_NextFreeLeftTime");
            text_normalLotteryOnceNextLeftTime = UIUtils.GetChild<Text>(normalLotteryOnceNextLeftTimeObj, "Text");
            mCoinCDText = UIUtils.GetChild<AorText>(infoTransForm.gameObject, "1/Once/Cost/CountDown");

            m_objAdvancedOnceCost = UIUtils.GetChild(infoTransForm.gameObject, "2/Once/Cost/Cost");
            m_txtAdvancedOnceCost = UIUtils.GetChild<Text>(infoTransForm.gameObject, "2/Once/Cost/Cost/Text");
            mDiamondFreeText = UIUtils.GetChild<AorText>(infoTransForm.gameObject, "2/Once/Cost/Free");
            mDiamondCDText = UIUtils.GetChild<AorText>(infoTransForm.gameObject, "2/Once/Cost/CountDown");
            advancedLotteryOnceNextLeftTimeObj = UIUtils.GetChild(infoTransForm.gameObject, "2/text_NextFreeLeftTime");
            text_advancedLotteryOnceNextLeftTime = UIUtils.GetChild<Text>(advancedLotteryOnceNextLeftTimeObj, "Text");

            m_txtAdvancedTenTimeCost = UIUtils.GetChild<Text>(infoTransForm.gameObject, "2/Ten/Cost/Text");
            m_txtAdvancedTenTimeCost_Origin = UIUtils.GetChild<Text>(infoTransForm.gameObject, "2/Ten/Cost_Origin/Text");

            AorButton m_btn_Normalonce = UIUtils.GetChild<AorButton>(infoTransForm.gameObject, "1/Once/Button");
            m_btn_Normalonce.onClick.AddListener(new UnityAction(this.OnBtnCoinOnceClick));

            AorButton m_btn_Acvancedonce = UIUtils.GetChild<AorButton>(infoTransForm.gameObject, "2/Once/Button");
            m_btn_Acvancedonce.onClick.AddListener(new UnityAction(this.OnBtnGoldOnceClick));

            AorButton m_btn_tentimes = UIUtils.GetChild<AorButton>(infoTransForm.gameObject, "2/Ten/Button");
            m_btn_tentimes.onClick.AddListener(new UnityAction(this.OnBtnGoldTenTimesClick));

            // The pool preview button sits under panel 2 and opens the preview window.
            normalAwardPoolPreview_btn = infoTransForm.Find("2/button_AwardPoolPreview").GetComponent<AorButton>();
            normalAwardPoolPreview_btn.onClick.AddListener(()=> { OpenAwardPoolPreview(); });
            // Both LotteryData objects are fetched once here and read again on each refresh.
            this.normalLotteryData = LotteryModel.Instance.GetData(LotteryType.Hero_CoinLottery);
            this.advancedLotteryData = LotteryModel.Instance.GetData(LotteryType.Hero_GoldLottery);
            this.m_nLeft_x_1 = this.m_rectNormal.transform.localPosition.x;
            this.m_nRight_x_1 = this.m_rectAdvanced.transform.localPosition.x;
        }

        /// <summary>
        /// Updates the coin hint first, then the gold hint. Above 1 the count is passed to
        /// Lottery_Tips_1, so 3 gives that text with 3; a count of 1, 0 or less uses Lottery_Tips_2
        /// with no number.
        /// </summary>
        public void RefreshView()
        {
            this.UpdateNormalOnce();
            int num = LotteryModel.Instance.GetGoldLotteryGetAwardRemainTimes();
            if (num > 1)
            {
                text_advancedLotteryOnceNextLeftTime.text = Lang.get("Lottery_Tips_1", num);
            }
            else
            {
                text_advancedLotteryOnceNextLeftTime.text= Lang.get("Lottery_Tips_2");
            }
            this.UpdateGoldOnce();
            this.UpdateAdvancedTenTimes();
        }

        //打开抽卡活动奖池预览界面
        private void OpenAwardPoolPreview()
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.LotteryAwardPoolPreviewView, ELoadType.Default);
        }

        /// <summary>
        /// 刷新广告藏宝图
        /// </summary>
        public void UpdateNormalOnce()
        {
            // Fills the coin hint with the values GetRemainTime and GetMaxTime return for the coin
            // lottery.
            text_normalLotteryOnceNextLeftTime.text = Lang.get("LotteryWindow_2", LotteryModel.Instance.GetRemainTime(LotteryType.Hero_CoinLottery),
                        LotteryModel.Instance.GetMaxTime(LotteryType.Hero_CoinLottery));
        }

        /// <summary>
        /// 刷新钻石宝箱
        /// </summary>
        public void UpdateGoldOnce()
        {
            // A NextTime of zero or below means a free gold draw: the cost and countdown are
            // hidden and the free label is shown. Above zero, the countdown shows NextTime
            // formatted by GetTimeDesc, and the once cost turns red when the player's Res_Rmb
            // cannot cover it.
            if (this.advancedLotteryData.NextTime <= 0)
            {
                m_objAdvancedOnceCost.SetActive(false);
                mDiamondFreeText.gameObject.SetActive(true);
                mDiamondCDText.gameObject.SetActive(false);
            }
            else if (advancedLotteryData.NextTime > 0)
            {
                m_objAdvancedOnceCost.SetActive(true);
                mDiamondFreeText.gameObject.SetActive(false);
                mDiamondCDText.gameObject.SetActive(true);
                mDiamondCDText.text = Lang.get("WineShop_FreeNextTime", TimeUtils.GetTimeDesc(advancedLotteryData.NextTime, 3));

                int cost = this.advancedLotteryData.GetOnceCost();
                m_txtAdvancedOnceCost.text = cost.ToString();
                bool enough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, false);
                m_txtAdvancedOnceCost.color = (enough ? ColorTools.Color_White : ColorTools.red);
            }
            // The coin countdown is blank when either FreeTime or NextTime is zero or below;
            // otherwise it shows NextTime.
            if (this.normalLotteryData.FreeTime <= 0 || this.normalLotteryData.NextTime <= 0)
            {
                mCoinCDText.text = "";
            }
            else
            {
                mCoinCDText.text = Lang.get("WineShop_FreeNextTime", TimeUtils.GetTimeDesc(this.normalLotteryData.NextTime, 3));
            }
        }

        /// <summary>
        /// 刷新钻石10次藏宝图
        /// </summary>
        public void UpdateAdvancedTenTimes()
        {
            // The ten-times cost is colored inline with markup rather than through the Text color:
            // white when affordable, red otherwise.
            int tenTimesCost = this.advancedLotteryData.GetTenTimesCost();
            bool enough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, tenTimesCost, false);
            m_txtAdvancedTenTimeCost.text = ColorTools.HandlerTextAddColor((enough ? ColorTools.Color_White : ColorTools.red), tenTimesCost.ToString());
        }

        public void HideWgt()
        {
            // Slides panel 1 to x -1200 and panel 2 to x 1200 over m_nDuration.
            this.m_rectNormal.DOLocalMoveX(this.m_nLeft_x_2, this.m_nDuration, false);
            this.m_rectAdvanced.DOLocalMoveX(this.m_nRight_x_2, this.m_nDuration, false);
        }

        public void ShowWgt()
        {
            // Moves both panels back to the x values captured in the constructor.
            this.m_rectNormal.DOLocalMoveX(this.m_nLeft_x_1, this.m_nDuration, false).OnComplete(delegate
            {
            });
            this.m_rectAdvanced.DOLocalMoveX(this.m_nRight_x_1, this.m_nDuration, false);
        }

        private void OnBtnCoinOnceClick()
        {
            // A coin draw is sent only when the coin lottery's remaining value is above zero and
            // its NextTime is zero or below. A remaining value of zero or less shows
            // Lottery_Tips_4, and a NextTime above zero shows Lottery_Tips_3.
            int cooldown = LotteryModel.Instance.GetRemainTime(LotteryType.Hero_CoinLottery);

            if (cooldown <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Lottery_Tips_4"), 0.5f, 0f, false);
                return;
            }
            if (this.normalLotteryData.NextTime <= 0)
            {
                LotteryModel.Instance.SendLottery(LotteryType.Hero_CoinLottery, 1, delegate (bool bSucceed)
                {
                    this.PlayAnim(bSucceed);
                });
                return;
            }
            PopViewManager.Instance.ShowFloatView(Lang.get("Lottery_Tips_3"), 0.5f, 0f, false);
        }

        private void OnBtnGoldOnceClick()
        {
            // The gold once draw is sent at once, with no local check before sending.
            LotteryModel.Instance.SendLottery(LotteryType.Hero_GoldLottery, 1, delegate (bool bSucceed)
            {
                this.PlayAnim(bSucceed);
            });
        }

        /// <summary>
        /// Shared result handler for all three draw buttons: success refreshes the texts and costs,
        /// and failure runs ShowWgt to slide the panels back into place.
        /// </summary>
        private void PlayAnim(bool bSucceed)
        {
            if (bSucceed)
            {
                RefreshView();
                return;
            }
            this.ShowWgt();
        }

        private void OnBtnGoldTenTimesClick()
        {
            // Requests ten gold draws in one call, with the same result handling as the single
            // draws.
            LotteryModel.Instance.SendLottery(LotteryType.Hero_GoldLottery, 10, delegate (bool bSucceed)
            {
                this.PlayAnim(bSucceed);
            });
        }
    }
}
