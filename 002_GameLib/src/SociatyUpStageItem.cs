/*
 * A single stage card for the guild. It shows the stage title and earnings, a stage-and-level
 * requirement row, and a city-count requirement row, each coloured green or red by whether the
 * player's guild meets it. The window calls InitData with two flags. The up flag enables the start
 * button or the monster target. The down flag shows a countdown to downStageTime and registers
 * CDDown with the timer manager. CDDown removes itself when the countdown reaches zero, and
 * OnDestroy removes it too. A config whose sociatyLv[0] is 0 shows only the placeholder.
 * BeginBtnClick checks permission and requirements on the client before requesting the stage
 * start.
 */
using GameLib;
using DG.Tweening;
using HonorCore;
using HonorCore.Time;
using HonorCore.Net;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class SociatyUpStageItem : MonoSwitch
    {
        Color green = new Color(0f, 0f, 0f);
        Color red = new Color(0f, 0f, 0f);

        SociatySystemStageConfig mCureConfig;
        AorText mTittle;
        Transform mCurCityItem;
        AorImage mCurCityIcon;
        AorText mCurCityInfo;
        Transform mNeedCityItem;
        AorImage mNeedCityIcon;
        AorText mNeedCityInfo;
        Transform mTarget;
        AorText mTargetText;
        AorText mTargetPosText;
        AorButton mPosBtn;
        AorRawImage mBG;
        Transform mNull;
        AorText mEarningsText;
        AorButton mBeginBtn;
        AorButton mGotoTaskBtn;
        AorText mDownStageCD;
        RedPointPref mStagePointPref;
        RedPointPref mGotoPref;
        public override void OnAwake()
        {
            base.OnAwake();
            mBG = UIUtils.GetChild<AorRawImage>(transform, "Background");
            mTittle = UIUtils.GetChild<AorText>(transform, "Background/Txt_Title");
            mCurCityItem = UIUtils.GetChild(transform, "Par/CurCityItem");
            mCurCityIcon = UIUtils.GetChild<AorImage>(transform, "Par/CurCityItem/CityIcon");
            mCurCityInfo = UIUtils.GetChild<AorText>(transform, "Par/CurCityItem/Text");
            mNeedCityItem = UIUtils.GetChild(transform, "Par/NeedCityItem");
            mNeedCityIcon = UIUtils.GetChild<AorImage>(transform, "Par/NeedCityItem/CityIcon");
            mNeedCityInfo = UIUtils.GetChild<AorText>(transform, "Par/NeedCityItem/Text");
            mTarget = UIUtils.GetChild(transform, "Target");
            mTargetText = UIUtils.GetChild<AorText>(transform, "Target/TargetText/Target");
            mTargetPosText = UIUtils.GetChild<AorText>(transform, "Target/TargetText/PosBtn/Text");
            mPosBtn = UIUtils.GetChild<AorButton>(transform, "Target/TargetText/PosBtn");
            mEarningsText = UIUtils.GetChild<AorText>(transform, "earningsText/earnings");
            mNull = UIUtils.GetChild(transform, "Par/null");
            mDownStageCD = UIUtils.GetChild<AorText>(transform, "DownStageCD");
            mBeginBtn = UIUtils.GetChild<AorButton>(transform, "BeginUpStage");
            mStagePointPref = UIUtils.GetChild<RedPointPref>(transform, "BeginUpStage/RedPointPref");
            mGotoPref = UIUtils.GetChild<RedPointPref>(transform, "GotoTaskBtn/RedPointPref");
            mGotoTaskBtn = UIUtils.GetChild<AorButton>(transform, "GotoTaskBtn");
            mPosBtn.onClick.AddListener(PosBtnClick);
            mBeginBtn.onClick.AddListener(BeginBtnClick);
            mGotoTaskBtn.onClick.AddListener(GotoBtnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
            mBG.LoadImage("Texture/Common/bg_common_01");
        }

        public void InitData(SociatySystemStageConfig curConfig,bool isUpStageItem = false,bool IsDownStageItem = false)
        {
            mCureConfig = curConfig;
            mTittle.text = mCureConfig.name;
            mEarningsText.text = Lang.get("SociatyStageTips3", curConfig.legionNumber);
            // Cleared here so cards built without the down flag show no countdown text.
            mDownStageCD.text = "";
            if (IsDownStageItem)
            {
                long nowTime = TimeKit.GetNowUnixTime();
                // Remaining seconds are the stored downStageTime minus the current Unix time, so a
                // time already passed gives zero or a negative value.
                long loseTime = SociatySystemModel.Inst.MySociatyData.downStageTime - nowTime;
                TimeUtils.ConvertSecondSTo_h_m_s(loseTime);
                mDownStageCD.text = Lang.get("SociatyUpStageTips6", TimeUtils.ConvertSecondSTo_h_m_s(loseTime));
                TimerManager.AddTimer(1, CDDown);
            }
            // A required stage of 0 marks an empty config: requirement rows and target are hidden
            // and the placeholder is shown. The early return also skips red-point setup and the
            // buttons.
            if (curConfig.sociatyLv[0] == 0)
            {
                mCurCityItem.gameObject.SetActive(false);
                mNeedCityItem.gameObject.SetActive(false);
                mTarget.gameObject.SetActive(false);
                mNull.gameObject.SetActive(true);
                return;
            }

            mStagePointPref.Init(RedPointType.Union_UpStage);
            mGotoPref.Init(RedPointType.Union_UpStage);
            // sociatyLv holds the required stage at index 0 and the required guild level at index
            // 1; ouccpyCityNum holds a city type at index 0 and the required count of that type at
            // index 1.
            mCurCityIcon.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_Stage" + curConfig.sociatyLv[0], (img) => { img.SetNativeSize(); });

            int playerCurCityNum = SociatySystemModel.Inst.MySociatyData.GetCityNumberByType(curConfig.ouccpyCityNum[0]);

            string tempCurInfo = Lang.get("SociatyStage" + curConfig.sociatyLv[0]) + Lang.get("Common_Level_4", curConfig.sociatyLv[1]);
            // Green needs both requirements met. Example: the guild is at stage 2, level 5 and the
            // config requires stage 3, level 1, so the text is red because the stage is lower.
            if ((SociatySystemModel.Inst.MySociatyData.CurSociatyStage < curConfig.sociatyLv[0]) || (SociatySystemModel.Inst.MySociatyData.Level < curConfig.sociatyLv[1]))
            {
                tempCurInfo = Lang.get("SociatyColor_Red", tempCurInfo);
            }
            else
            {
                tempCurInfo = Lang.get("SociatyColor_Green", tempCurInfo);
            }
            mCurCityInfo.text = tempCurInfo;
            mNeedCityIcon.LoadImage("Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB", "icon_city_" + curConfig.ouccpyCityNum[0], (img) => { img.SetNativeSize(); });
            // Only the owned count is coloured, and the required count follows it: owning 2 of a
            // required 3 shows a red "2" then "/3".
            string tempNeedCity = playerCurCityNum >= curConfig.ouccpyCityNum[1] ? Lang.get("SociatyColor_Green", playerCurCityNum) : Lang.get("SociatyColor_Red", playerCurCityNum);
            string tempNeedCityInfo = tempNeedCity + "/" + curConfig.ouccpyCityNum[1];
            mNeedCityInfo.text = Lang.get("SociatyCityType" + curConfig.ouccpyCityNum[0]) + tempNeedCityInfo;

            if (isUpStageItem)
            {
                SociatyPositionType positionType = SociatySystemModel.Inst.MySelf.Position;
                bool isPower = SociatySystemModel.Inst.MySociatyData.StatusCheck(positionType, SociatyPermissionsType.SociatyUpStage);
                // The start button needs the up-stage permission and no running down-stage
                // countdown, meaning downStageTime is at most 0.
                mBeginBtn.gameObject.SetActive(isPower && SociatySystemModel.Inst.MySociatyData.downStageTime <= 0);
                // A positive monsterID means a target is active. In that case the start button is
                // hidden even when allowed, the go-to button is shown, and the monster's
                // coordinates are shown as "x,y".
                if (SociatySystemModel.Inst.MySociatyData.monsterID > 0)
                {
                    mTarget.gameObject.SetActive(true);
                    Vector2 mMonsterPos = SociatySystemModel.Inst.MySociatyData.monsterCoord;
                    mTargetPosText.text = mMonsterPos.x + "," + mMonsterPos.y;
                    mBeginBtn.gameObject.SetActive(false);
                    mGotoTaskBtn.gameObject.SetActive(true);
                    MapMonsterConfig mMapMonsterConfig = ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(SociatySystemModel.Inst.MySociatyData.monsterID);
                    mTargetText.text = Lang.get("SociatyStageTips2", mMapMonsterConfig.name);
                }
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(CDDown);
        }
        void CDDown()
        {
            long nowTime = TimeKit.GetNowUnixTime();
            long loseTime = SociatySystemModel.Inst.MySociatyData.downStageTime - nowTime;
            mDownStageCD.text = Lang.get("SociatyUpStageTips6", TimeUtils.ConvertSecondSTo_h_m_s(loseTime));
            // Once the remaining time is at most zero the timer unregisters itself after writing
            // that final text.
            if (loseTime <= 0)
            {
                TimerManager.RemoveTimer(CDDown);
            } 
        }
        void PosBtnClick()
        {
            Vector2 mMonsterPos = SociatySystemModel.Inst.MySociatyData.monsterCoord;
            // Coordinates are truncated to int before the map jump; GotoBtnClick performs the same
            // jump.
            FunctionGuide.Instance.GuideMapView_Pos((int)mMonsterPos.x, (int)mMonsterPos.y, null, MapJumpType.JustShowSelect);
        }
        void BeginBtnClick()
        {
            SociatyPositionType positionType = SociatySystemModel.Inst.MySelf.Position;
            bool isPower = SociatySystemModel.Inst.MySociatyData.StatusCheck(positionType, SociatyPermissionsType.SociatyUpStage);
            if (!isPower)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyStageTips8"), .5f, 0f);
                return;
            }
            int playerCurCityNum = SociatySystemModel.Inst.MySociatyData.GetCityNumberByType(mCureConfig.ouccpyCityNum[0]);
            // Repeats the requirement test from InitData, but with the city count added: any unmet
            // stage, level or city requirement blocks the request and shows a tip.
            if ((SociatySystemModel.Inst.MySociatyData.CurSociatyStage < mCureConfig.sociatyLv[0] ) || (SociatySystemModel.Inst.MySociatyData.Level < mCureConfig.sociatyLv[1])||(playerCurCityNum < mCureConfig.ouccpyCityNum[1]))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("SociatyStageTips9"), .5f, 0f);
                return;
            }
            GameNetBase.getNet<SociatySystemNet>().SociatyStartUpStage(SociatySystemModel.Inst.GetMySociatyUid(), delegate ()
            {
                // On success the card is rebuilt as an up-stage card without the down flag. This
                // re-reads monsterID, so the go-to button appears if the server has set a target
                // by then.
                InitData(mCureConfig,true);
            });

        }
        void GotoBtnClick()
        {
            Vector2 mMonsterPos = SociatySystemModel.Inst.MySociatyData.monsterCoord;
            FunctionGuide.Instance.GuideMapView_Pos((int)mMonsterPos.x, (int)mMonsterPos.y, null, MapJumpType.JustShowSelect);
        }


    }
}
