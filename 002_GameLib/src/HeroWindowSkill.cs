/*
 * Shows one hero skill's details and raises its level by one through the server. OnAwake binds the
 * widgets, and OnStart takes the SkillData and RoleData from StartArgs and calls Init.
 * UpLevelClick repeats Init's unlock, max-level and coin checks before sending the request. The
 * reply sets the new level, redraws through Init, recomputes role stats and dispatches
 * SkillLevelUp.
 */
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;


using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using HonorFore.App;
using HonorCore;

namespace GameLib
{
    /// <summary>
    /// 英雄界面技能提升界面
    /// </summary>
    public class HeroWindowSkill : AorWindowBase
    {

        private AorText mText;
        private ItemPrefBase mItemPref;
        private AorText mName;
        private AorText mLv;
        private AorButton mClose;
        private AorText mCost;
        private AorButton mUpLevel;
        private AorRawImage mBG;
        private RoleData mRoleData;
        private SkillData mSkillData;
        private AorText mOpenTips;
        private Transform mEffect;
        private Transform mType;

        public override void OnAwake()
        {
            base.OnAwake();

            mText = UIUtils.GetChild<AorText>(transform, "Background/VerticalPanel/Content/Des");
            mBG = UIUtils.GetChild<AorRawImage>(transform, "Background");
            mItemPref = UIUtils.GetChild<ItemPrefBase>(transform, "ItemPref/ItemPref");
            mEffect = UIUtils.GetChild(transform, "ItemPref/effect");
            mType = UIUtils.GetChild(transform, "ItemPref/type");
            mName = UIUtils.GetChild<AorText>(transform, "name");
            mLv = UIUtils.GetChild<AorText>(transform, "lv");
            mCost = UIUtils.GetChild<AorText>(transform, "Cost");
            mUpLevel = UIUtils.GetChild<AorButton>(transform, "UpBtn");
            mClose = UIUtils.GetChild<AorButton>(transform, "Close");

            mOpenTips = UIUtils.GetChild<AorText>(transform, "OpenTips");

            mClose.onClick.AddListener(CloseClick);
            //背景图片
            mBG.LoadImage("Texture/Common/bg_common_04");

            mUpLevel.onClick.AddListener(UpLevelClick);

            // Hidden until a level-up succeeds; the effect loaded in OnStart is parented under it.
            mEffect.gameObject.SetActive(false);

        }

        /// <summary>
        /// 技能提升
        /// </summary>
        private void UpLevelClick()
        {
            // The checks run in order: feature open, unlock stage, max level, then coin. The first
            // one that fails shows its tip and stops.
            if (!FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroSkillUp, true)) //功能开启判断
                return;

            //是否达到激活条件
            bool open = mRoleData.Stage >= mSkillData.baseData.openCondition;
            // The skill is locked while Stage is below openCondition. The tip names the required
            // grade and appends +num when the helper returns a positive offset, so a num of 2
            // reads as the colour text followed by +2.
            if (!open)
            {
                string str = GameUtils.GetColorByQualityToString(mSkillData.baseData.openCondition);
                int num = GameUtils.GetColorByQualityToNum(mSkillData.baseData.openCondition);

                if (num > 0)
                {
                    str += "+" + num;
                }
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_SkillTips4", str));
                return;
            }

            if (mSkillData.IsMaxLv)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("HeroView_SkillTips3"));
                return;
            }

            long coinCount = PlayerModel.Inst.GetCoinCount(ResType.Res_Money);

            // Level n is priced by upLevelCost[n - 1], so a level 1 skill uses the first entry; at
            // level 0 the coin check is skipped.
            if (mSkillData.Lv > 0 && coinCount < mSkillData.baseData.upLevelCost[mSkillData.Lv - 1])
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CoinNotEnough"));
                return;
            }

            GameNetBase.getNet<HeroNet>().SkillUpLevel(mRoleData.uid, mSkillData.mIndex, delegate (object data)
           {
               // Switching it off and then on restarts the effect on repeated upgrades.
               mEffect.gameObject.SetActive(false);
               mEffect.gameObject.SetActive(true);

               GameAudioManager.Inst.PlayAudioByID(10022);

               PopViewManager.Instance.ShowFloatView(Lang.get("MagicDragon_Tab_40"));

               // Reply element 0 is the new level and element 1 the resource changes.
               var array = data as ErlArray;
               int lv = StringUtils.ToInt(array.Value[0].GetValueString());
               var resData = array.Value[1] as ErlArray;

               ResourceUtils.RefreshResource(resData);

               mSkillData.Lv = lv;

               Init(mSkillData);

               mRoleData.OnUpdateProp(RoleData.PropModelType.Skill, true);
               AppMain.Instance.GlobalEvent.DispatchEvent(eName.SkillLevelUp);
           }
            );




        }

        protected override void OnStart()
        {
            base.OnStart();

            // The argument order matters: the SkillData must come first and the RoleData second.
            mSkillData = StartArgs[0] as SkillData;
            mRoleData = StartArgs[1] as RoleData;

            Init(mSkillData);

            ResourceTool.CreatObj("Effect/uiEffect/UI_jinengshengji01_effect/UI_jinengshengji01_effect", delegate (GameObject effect)
           {
               effect.transform.SetParent(mEffect, false);
           });
        }

        private void Init(SkillData data)
        {
            this.gameObject.SetActive(true);
            // Draws the current level. A locked skill swaps the cost and button for the unlock tip
            // but still falls through to the later checks.
            mText.text = data.GetSkillDes();

            mName.text = data.baseData.name;

            mLv.text = Lang.get("Common_Level_4", data.Lv);

            mItemPref.SetData(0, data.baseData.icon);
            
            mItemPref.SetSkillBg();
            mType.gameObject.SetActive(false);

            //是否达到激活条件
            bool open = mRoleData.Stage >= mSkillData.baseData.openCondition;
            if (!open)
            {
                mOpenTips.gameObject.SetActive(true);
                mCost.gameObject.SetActive(false);
                mUpLevel.gameObject.SetActive(false);

                string str = GameUtils.GetColorByQualityToString(mSkillData.baseData.openCondition);
                int num = GameUtils.GetColorByQualityToNum(mSkillData.baseData.openCondition);

                if(num>0)
                {
                    str += "+" + num;
                }

                mOpenTips.text = Lang.get("HeroView_SkillTips4", str);
            }


            if (mSkillData.IsMaxLv)
            {
                mOpenTips.gameObject.SetActive(true);
                mCost.gameObject.SetActive(false);
                mUpLevel.gameObject.SetActive(false);
                // At or above SkillData.MAXLV the reached-max text is shown; when IsMaxLv holds
                // below that level, a different text is used.
                mOpenTips.text = mSkillData.Lv >= SkillData.MAXLV ? Lang.get("Common_ReachMaxLevel") : Lang.get("GameOverView_8");
                return;
            }

            if (data.Lv > 0)
            {
                long coinCount = PlayerModel.Inst.GetCoinCount(ResType.Res_Money);

                int cost = data.baseData.upLevelCost[data.Lv - 1];

                // The cost text is coloured through SociatyColor_Red when coin is short; at level
                // 0 it is left as it was.
                mCost.text = coinCount >= cost ? cost.ToString() : Lang.get("SociatyColor_Red", cost);
            }
        }

        private void CloseClick()
        {
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroWindowSkill);
        }
      
    }
}
