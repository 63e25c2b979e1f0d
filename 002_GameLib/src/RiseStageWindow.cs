/*
 * Shows the confirm dialog for raising a hero's stage: the role's name, icon and next-stage
 * background, the description, the coin cost and why the rise is blocked. OnStart reads a
 * RiseStageConfig, a callback and the RoleData from the window's start args and calls InitView.
 * The confirm button runs the callback and closes the window only if CanRiseStage was true when
 * the view was built.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;
using HonorCore;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 英雄界面升星窗口
    /// </summary>
    class RiseStageWindow:AorWindowBase
    {
        private AorButton m_btnClose;
        private CallBack m_CallBack;
        private RoleData m_roleData;
        private bool m_canRiseStar;//能否升星，因材料原因
        private Transform root;

        protected override void OnStart()
        {
            base.OnStart();

            m_btnClose = UIUtils.GetChild<AorButton>(transform, "Window#/Confirm/closeBtn");
            m_btnClose.onClick.AddListener(CloseView);

            transform.Find("Window#/Confirm/Background").GetComponent<AorRawImage>().LoadImage("Texture/Common/bg_common_04");

            // Arguments are read in order: 0 is the config, 1 the callback, which may be null, and
            // 2 the role. InitView uses the role, so it must be read first.
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.RiseStageWindow);
            RiseStageConfig config = args[0] as RiseStageConfig;
            m_CallBack = args[1] as CallBack;
            m_roleData = args[2] as RoleData;
            InitView(config);
        }

        void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.RiseStageWindow);
        }

        void InitView(RiseStageConfig config)
        {
            Transform info = transform.Find("Window#/Confirm/TitleInfo");

            // Computed once per opening, so coin or material changes while the window is open are
            // not picked up.
            m_canRiseStar = m_roleData.CanRiseStage(true);

            AorText roleName = info.Find("nameBg/name").GetComponent<AorText>();
            roleName.text = m_roleData.name;

            AorText desc = info.Find("desc").GetComponent<AorText>();
            desc.text = config.desc;

            AorRawImage icon = info.Find("icon").GetComponent<AorRawImage>();
            icon.LoadImage(m_roleData.baseConfig.icon);

            AorImage bg = info.Find("qualityBG").GetComponent<AorImage>();
            // The background follows the stage being reached, Stage + 1.
            string bgName = ItemPrefBase.GetRoleItemBgName(m_roleData.Stage + 1);
            bg.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", bgName, null, "");

            var Grid = transform.Find("Window#/Confirm/Sv/Grid");
            GridLayoutGroup grid = Grid.GetComponent<GridLayoutGroup>();
            UIUtils.ClearChildren(grid.transform);

            var tips1 = transform.Find("Window#/Confirm/tips1").gameObject;
            var tips2 = transform.Find("Window#/Confirm/tips2").gameObject;

            // tips1 shows while some stage cells are inactive. tips2 shows only when all cells are
            // active yet CanRiseStage is false, so at most one of the two is visible.
            tips1.SetActive(!m_roleData.IsAllStageCellActived());

            bool show2 = m_roleData.IsAllStageCellActived() && !m_canRiseStar;

            tips2.SetActive(show2);

            if(show2)
            {
                // The target stage is clamped to MaxStage: with Stage 9 and MaxStage 9, the config
                // for stage 9 is read instead of one for stage 10.
                int stage = m_roleData.Stage + 1;
                stage = stage > m_roleData.MaxStage ? m_roleData.MaxStage : stage;  //最大升段级段
                
                RiseStageConfig _RiseStageConfig = m_roleData.GetCurRiseStageConfig(stage);

                Text text = tips2.GetComponent<Text>();

                //升星条件提示
                RiseStageLimitType _RiseStageLimitType = m_roleData.GetRiseStageLimitType();

                // Only the hero-level and player-level limits get a text; any other limit type
                // clears it.
                if (_RiseStageLimitType == RiseStageLimitType.HeroLevel)
                    text.text = Lang.get("RiseStageWindowController_3", _RiseStageConfig.HeroLevel);
                else if (_RiseStageLimitType == RiseStageLimitType.PlayerLevel)
                    text.text = Lang.get("RiseStageWindowController_4", _RiseStageConfig.PlayerLevel);
                else
                    text.text = string.Empty;               
            }    

            Text needMoney = transform.Find("Window#/Confirm/money/Text").GetComponent<Text>();

            ResType moneyType = ResType.Res_Money;

            // The cost is wrapped in a red colour tag when coin is short; the confirm button stays
            // active either way.
            if (PlayerModel.Inst.CheckCoinEnough(moneyType, config.Money))
            {
                needMoney.text = GameUtils.NumToFormatString(config.Money);
            }
            else
            {
                needMoney.text = string.Format("<color=#fa4e4e>{0}</color>", GameUtils.NumToFormatString(config.Money));
            }

            AorButton Sure = transform.Find("Window#/Confirm/Op/Btn_Sure").GetComponent<AorButton>();
            Sure.JustAddOneButtonEvent(delegate()
            {
                // The callback runs before the window closes.
                if (m_canRiseStar)
                {
                    if (m_CallBack != null)
                        m_CallBack();
                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.RiseStageWindow);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Receive_error_consume_enough"));
                }
            });
        }

        void SetStarInfo(GameObject obj, int stage)
        {
            Text star = obj.transform.Find("Text").GetComponent<Text>();
            star.text = GameUtils.CommonRoleNameFormat(m_roleData.baseConfig, stage, true);
        }
    }
}
