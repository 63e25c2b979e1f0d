/*
 * Displays details of a town tile passed in as the first start argument. OnAwake caches the UI
 * elements under TownInfo, OnStart reads the MapTileTownData and fills those elements through
 * Init, and OnTimer keeps a countdown to the tile's state end time current. The countdown
 * registers itself again with TimerManager on each tick until the end time passes, then hides its
 * text. OnDestroy removes the timer so it stops with the window.
 */
using UnityEngine;
using System;
using HonorFore.GUI.AorUI.layout;
using UnityEngine.UI;
using HonorCore.Time;
using HonorFore.App;

namespace GameLib
{
    class AvalongLookWindow : AorWindowBase
    {
        private Transform mTran;
        private AorButton mCloseBtn;
        private Transform mTownInfoTran;
        private Transform mSocitatyTran;
        /// <summary>
        /// Init and OnTimer both read this, so OnStart must assign it before calling Init.
        /// </summary>
        private MapTileTownData mAvalongTileData;

        private AorText mStateTimeText;
        private AorImage mTownImage;
        private AorImage mSocitayFlagImage;
        private AorText mKingName;
        private AorText mSocitayName;
        private AorText mGarrisonText;
        private AorText mNpcTroopNumText;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = this.transform;
            mCloseBtn = UIUtils.GetChild<AorButton>(mTran, "Background/btn_close/close", true);
            mTownInfoTran = mTran.Find("TownInfo");
            mTownImage = UIUtils.GetChild<AorImage>(mTownInfoTran,"townBack/townImage",true);
            mStateTimeText = UIUtils.GetChild<AorText>(mTownInfoTran, "stageInfo/Text", true);
            mSocitayFlagImage = UIUtils.GetChild<AorImage>(mTownInfoTran, "sociaty/flag", true);
            mSocitayName = UIUtils.GetChild<AorText>(mTownInfoTran, "sociaty/Text", true);
            mKingName = UIUtils.GetChild<AorText>(mTownInfoTran, "king/Text", true);
            mGarrisonText = UIUtils.GetChild<AorText>(mTownInfoTran, "garrison/Text", true);
            mNpcTroopNumText = UIUtils.GetChild<AorText>(mTownInfoTran, "Npc/Text", true);
            mSocitatyTran = mTownInfoTran.Find("sociaty");
        }
        protected override void OnStart()
        {
            base.OnStart();
            var _args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.AvalongLookWindow);
            // Argument 0 must be a MapTileTownData; the as cast gives null for any other type.
            mAvalongTileData = _args[0] as MapTileTownData;
            InitBenEvent();
            Init();
        }
        private void InitBenEvent()
        {
            UIUtils.JustAddOneButtonEvent(mCloseBtn,CloseView);
        }
        private void CloseView()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.AvalongLookWindow);
        }

        private void Init()
        {
            // The town icon is loaded only while no sprite is set. Its name is built from
            // spriteId, so spriteId 5 gives city_5, and the callback resizes the image to the
            // texture's native size.
            if (this.mTownImage.sprite==null)
            {
                string icon = string.Format("city_{0}",mAvalongTileData.spriteId);
                mTownImage.LoadImage("Atlas/CityTownIcon/RGBA/CityTownIcon_RGBA", icon,(texture)=> {

                    texture.SetNativeSize();
                });
            }
            // Runs the first countdown update at once rather than waiting for a tick.
            OnTimer();

            long flagImgID=long.Parse(GameUtils.GetGlobalDef(GlobalDef.AvalongTownIconInfo));
            SociatyData.LoadAndSetFlagWithImage(mSocitayFlagImage.transform, new IconInfo(flagImgID));
            mSocitayName.text = Lang.get("Avalong_Sociaty_Desc1");
            mKingName.text = Lang.get("Avalong_Sociaty_Desc2");
            // Shows the defending army count against the NPC defender cap, for example 3 and 10
            // passed as the two format arguments.
            mGarrisonText.text = Lang.get("Common_Num_1", mAvalongTileData.externalDefenceData.fightArmyInfo.Count, mAvalongTileData.externalDefenceData.NpcDefencerMaxNum);
            mNpcTroopNumText.text = mAvalongTileData.GetNpcTroopsNum().ToString();
        }
        override protected void OnDestroy()
        {
            base.OnDestroy();
            TimerManager.RemoveTimer(OnTimer);
        }
        private void OnTimer()
        {
            // Unity's overloaded null check is true once this window is destroyed, so a pending
            // tick does nothing then.
            if (this == null)
            {
                return;
            }
            long startTime = mAvalongTileData.stateTimeStart;
            long timeNow=TimeKit.GetNowUnixTime();
            long endTime= mAvalongTileData.stateTimeEnd;
            // Remaining time until the state ends: an end of 1000 and a now of 940 leave 60.
            long dataUpdateTimeL = endTime - timeNow;
            if (timeNow < endTime)
            {
                string desStr = TimeUtils.GetTimeChineseDescWithDay(dataUpdateTimeL, false, true,2,true);
                mStateTimeText.text = desStr;
                // Registers the next tick; each tick repeats this until the end time is reached.
                TimerManager.AddTimer(1,OnTimer, true);
            }
            else
            {
                // Once the end time is reached, the countdown text is hidden and the timer is
                // removed, so ticking stops.
                mStateTimeText.gameObject.SetActive(false);
                TimerManager.RemoveTimer(OnTimer);
            }
        }

    }
}
