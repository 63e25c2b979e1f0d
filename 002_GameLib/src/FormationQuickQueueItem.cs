/*
 * Shows one troop formation in a quick-queue list: either an idle hint, or a state icon, a title,
 * up to three description lines, a coordinate link and a countdown bar. OnAwake caches the child
 * widgets. OnStart registers OnTimer with TimerManager once per second, and it stays registered
 * until OnDestroy. InitData fills the row from the player's own formation and its Formation queue
 * entry. InitOtherData and InitOtherPlayerArmyData fill it for another player's troops and never
 * set a queue entry, so OnTimer keeps the progress bar hidden for those rows. Coordinate lines are
 * hyperlinks whose clicks are passed to ChatModel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorCore.Time;
using HonorCore.Config;
using UnityEngine.Events;
using HonorCore.Misc;

namespace GameLib
{
    public class FormationQuickQueueItem : MonoSwitch
    {
        AorImage mFormationIcon;
        AorImage mFormationStateIcon;
        
        Transform mFormationInfoNode;
        Text mInfoTitle;
        AorTextIncSprites mInfoDescr1;
        AorTextIncSprites mInfoDescr2;
        AorTextIncSprites mInfoDescr3;
        Slider mProgress;
        Text mProgressLabel;
        GameObject mInOrderHint;

        /// <summary>
        /// Each Init method sets only the one of these three fields that matches its argument.
        /// </summary>
        public FormationData ThisFormationData;
        public OtherFormationData ThisOtherFormationData;
        public MapArmyData ThisOtherArmyData;
        
        /// <summary>
        /// Only InitData sets these two fields. The army data is the queue entry's Arg when that
        /// Arg is a MapArmyData. OnTimer reads the queue entry on every tick.
        /// </summary>
        MSGQueueItemData mMSGQueueItemData = null;
        MapArmyData mMapArmyData = null;
        
        public override void OnAwake()
        {
            mFormationIcon = transform.Find("FormationIcon").GetComponent<AorImage>();
            mFormationStateIcon = mFormationIcon.transform.Find("FormationStateIcon").GetComponent<AorImage>();
            mFormationInfoNode = transform.Find("Info");
            mInfoTitle = mFormationInfoNode.Find("Title").GetComponent<Text>();
            mInfoDescr1 = mFormationInfoNode.Find("Descr1").GetComponent<AorTextIncSprites>();
            mInfoDescr2 = mFormationInfoNode.Find("Descr2").GetComponent<AorTextIncSprites>();
            mInfoDescr3 = mFormationInfoNode.Find("Descr3").GetComponent<AorTextIncSprites>();
            mProgress = mFormationInfoNode.Find("Progress").GetComponent<Slider>();
            mProgressLabel = mProgress.transform.Find("Label").GetComponent<Text>();
            mInOrderHint = transform.Find("InOrderHint").gameObject;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The timer is registered here, not in InitData, so it runs whatever the row shows.
            // When no queue entry exists, each tick only hides the bar.
            TimerManager.AddTimer(1, OnTimer);
        }

        public void InitData(FormationData _FormationData)
        {
            ThisFormationData = _FormationData;
            
            mFormationIcon.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", GameUtils.GetMSGFormationIconName((int)ThisFormationData.id));

            // Looked up by formation id and the Formation queue type. When no entry exists,
            // mMapArmyData is not assigned.
            mMSGQueueItemData = MSGQuequeManager.Inst.GetMSGQueue(ThisFormationData.id, MSGQueueType.Formation);
            if (mMSGQueueItemData != null)
            {
                if (mMSGQueueItemData.Arg is MapArmyData)
                {
                    mMapArmyData = mMSGQueueItemData.Arg as MapArmyData;
                }
            }

            // Called directly so the bar is right before the first tick. It must come after the
            // queue entry is fetched above.
            OnTimer();

            // The row is switched to its action layout first. The Idle case and the fallbacks
            // below switch it back to the idle hint.
            SetActionState();
            switch (ThisFormationData.CurrentState)
            {
                case FormationState.Idle:
                    SetIdleState();
                    break;

                case FormationState.March:
                case FormationState.March_GoBack:
                    // Every non-idle state except Garrison reads mMapArmyData. Without a queue
                    // entry or its army data the formation is shown as idle instead.
                    if (mMSGQueueItemData == null || mMapArmyData == null)
                    {
                        SetIdleState();
                        return;
                    }
                    // The destination is the army's endPos, shown as a coordinate link in the
                    // first line. Clicks on it go to OnJumpClick.
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(ThisFormationData.CurrentState));
                    mInfoTitle.text = Lang.get("MSGQueue_Destination");
                    mInfoDescr1.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr2.text = "";
                    mInfoDescr3.text = "";
                    mInfoDescr1.onHrefClick.AddListener(OnJumpClick);
                    break;

                case FormationState.Garrison:
                    // This state points at the player's own city position from MapModel. The first
                    // line shows the player's sociaty name, or the not-in-sociaty text when that
                    // name is null or empty.
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.Garrison));
                    mInfoTitle.text = Lang.get("MSGQueue_SelfCity");
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(MapModel.Instance.myCityMapPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    // A CanvasGroup with blocksRaycasts false makes the UI event system ignore
                    // pointer hits on these two lines. The third line keeps its hyperlink clicks.
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    break;

                case FormationState.HelpDefense:
                    if (mMSGQueueItemData == null || mMapArmyData == null)
                    {
                        SetIdleState();
                        return;
                    }
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.HelpDefense, mMapArmyData));
                    // The army's endPosInfo, as a string, is used as a member uid. If no member of
                    // the player's sociaty matches, the title is left empty.
                    SociatyMemberData tmpSociatyMemberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mMapArmyData.endPosInfo.ToString());
                    if (tmpSociatyMemberData == null)
                        mInfoTitle.text = "";
                    else
                        mInfoTitle.text = tmpSociatyMemberData.name;
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    break;
                case FormationState.Mapcity_Defense:
                    if (mMSGQueueItemData == null || mMapArmyData == null)
                    {
                        SetIdleState();
                        return;
                    }
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.Mapcity_Defense));
                    // The town is found from the integer parts of endPos, so (12.7, 40.2) becomes
                    // (12, 40). A capital puts its coordinate link in the second line and empties
                    // the third. Any other town shows the belong line first and the link in the
                    // third line.
                    MapAreaTownConfig mapAreaTown = MapModel.Instance.GetMapAreaTownForUV((int)mMapArmyData.endPos.x, (int)mMapArmyData.endPos.y, true);
                    if (mapAreaTown.IsCapital)
                        mInfoTitle.text = Lang.get("MSGQueue_Capital") + mapAreaTown.name;
                    else
                        mInfoTitle.text = Lang.get("MSGQueue_County") + mapAreaTown.name;
                    SociatyMemberData tmpSocietyMemberData = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(mMapArmyData.endPosInfo.ToString());
                    if (mapAreaTown.IsCapital)
                    {
                        mInfoDescr2.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                        mInfoDescr3.text = "";
                        mInfoDescr2.onHrefClick.AddListener(OnJumpClick);
                        mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                    else
                    {
                        mInfoDescr1.text = Lang.get("MSGQueue_Belong") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                        mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                        mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                        mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                        mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    }
                    break;

                case FormationState.Collect:
                    if (mMSGQueueItemData == null || mMapArmyData == null)
                    {
                        SetIdleState();
                        return;
                    }
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.Collect));
                    // endPosInfo is used here as a resource config id. The title is the resource
                    // name followed by its level in green.
                    MapResourseConfig mapResConfig = TileMapData.GetResConfig((int)mMapArmyData.endPosInfo);
                    mInfoTitle.text = mapResConfig.name + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, Lang.get("Common_Level_4", mapResConfig.Lv));
                    
                    mInfoDescr1.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr1.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    
                    // The time spent so far is passed in, and the callback writes the number it
                    // receives after the collected label. The resource word is the language text
                    // for the enum name of the first output type. OnTimer repeats the calculation
                    // each second.
                    mMapArmyData.CalcNowCollectCount(mMSGQueueItemData.SpendTime, (num) => {
                        mInfoDescr2.text = Lang.get("MSGQueue_HasCollect") + ":" + Lang.get(((ResType)mapResConfig.output[0]).ToString()) + num;
                    });
                    
                    mInfoDescr3.text = "";
                    break;

                case FormationState.Patrol:
                    if (mMSGQueueItemData == null || mMapArmyData == null)
                    {
                        SetIdleState();
                        return;
                    }
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.Patrol));
                    mInfoTitle.text = Lang.get("MSGQueue_Destination");
                    mInfoDescr1.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr1.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr2.text = "";
                    mInfoDescr3.text = "";
                    break;
                case FormationState.MapBuidingDefense:
                    if (mMSGQueueItemData == null || mMapArmyData == null)
                    {
                        SetIdleState();
                        return;
                    }
                    // This state reuses the Garrison icon. The title is the name of the
                    // MapBuildingConfig whose key is the army's endPosInfo.
                    mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.Garrison));
                    mInfoTitle.text = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(mMapArmyData.endPosInfo).name;
                    mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
                    mInfoDescr3.text = GameUtils.ToCoordText(GetXYShowString(mMapArmyData.endPos));
                    mInfoDescr3.onHrefClick.AddListener(OnJumpClick);
                    mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                    break;
            }
        }

        //初始化其他玩家部队数据
        public void InitOtherData(OtherFormationData data)
        {
            // The icon is the HelpDefense one. The sociaty line is built from MySociatyData, the
            // local player's sociaty. The third line and the progress bar are hidden.
            ThisOtherFormationData = data;
            SetActionState();
            mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.HelpDefense));
            mInfoTitle.text = data.PlayerName;
            mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Name) ? Lang.get("MSGQueue_NotInSociaty") : SociatySystemModel.Inst.MySociatyData.Name);
            mInfoDescr3.gameObject.SetActive(false);
            mProgress.gameObject.SetActive(false);
            mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
        }

        public void InitOtherPlayerArmyData(MapArmyData data,string sociatyName)
        {
            // Same layout as InitOtherData, but the title is the army's userName and the sociaty
            // name comes from the caller.
            ThisOtherArmyData = data;
            SetActionState();
            mFormationStateIcon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetFormationStateIcon(FormationState.HelpDefense));
            mInfoTitle.text = data.userName;
            mInfoDescr1.text = Lang.get("MSGQueue_Sociaty") + ":" + sociatyName;
            mInfoDescr3.gameObject.SetActive(false);
            mProgress.gameObject.SetActive(false);
            mInfoDescr1.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
            mInfoDescr2.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
        }

        void OnJumpClick(string link)
        {
            // link is the href text of the clicked coordinate line, and
            // ChatModel.OnClickSpecFuntion decides what to do with it.
            ChatModel.Instance.OnClickSpecFuntion(link);
        }

        string GetXYShowString(Vector2 pos)
        {
            // Each axis uses default float formatting, so (12, 34) gives "12,34" and (12.5, 34)
            // gives "12.5,34".
            return pos.x + "," + pos.y;
        }

        void SetIdleState()
        {
            // Hides the state icon and the info block and shows the in-order hint. SetActionState
            // does the reverse.
            mFormationStateIcon.gameObject.SetActive(false);
            mFormationInfoNode.gameObject.SetActive(false);
            mInOrderHint.SetActive(true);
        }

        void SetActionState()
        {
            mFormationStateIcon.gameObject.SetActive(true);
            mFormationInfoNode.gameObject.SetActive(true);
            mInOrderHint.SetActive(false);
        }

        void OnTimer()
        {
            if (mMSGQueueItemData != null)
            {
                mProgress.gameObject.SetActive(true);
                // A NeedTime of -1 marks an entry with no duration, and the bar is hidden for it.
                if (mMSGQueueItemData.NeedTime != -1)
                {
                    int left_time = mMSGQueueItemData.LeftTime;
                    // LeftTime is clamped to 0..NeedTime, and then both the label and the bar use
                    // one second less. With NeedTime 11 and LeftTime 6, the label shows 5 seconds
                    // and the value is 1 - 5/10 = 0.5. LeftTime 11 gives 0 and LeftTime 1 gives 1.
                    left_time = Mathf.Clamp(left_time, 0, mMSGQueueItemData.NeedTime);

                    mProgressLabel.text = TimeUtils.GetTimeChineseDescWithDay(Mathf.Max(left_time - 1, 0));
                    mProgress.value = 1 - (float)(left_time - 1) / (mMSGQueueItemData.NeedTime - 1);
                }
                else
                {
                    mProgress.gameObject.SetActive(false);
                }

                // The collected amount is redrawn each tick only during Collect. ThisFormationData
                // is read only here, and this point is reached only after InitData has set a queue
                // entry.
                if (mMapArmyData != null && ThisFormationData.CurrentState == FormationState.Collect)
                {
                    mMapArmyData.CalcNowCollectCount(mMSGQueueItemData.SpendTime, (num) =>
                    {
                        var resConfig = TileMapData.GetResConfig((int)mMapArmyData.endPosInfo);
                        if (mInfoDescr2 != null)
                        {
                            mInfoDescr2.text = Lang.get("MSGQueue_HasCollect") + Lang.get(((ResType)resConfig.output[0]).ToString()) + num;
                        }
                    });
                }
            }
            else
            {
                // With no queue entry, as after InitOtherData or InitOtherPlayerArmyData, the bar
                // stays hidden.
                mProgress.gameObject.SetActive(false);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the timer added in OnStart.
            TimerManager.RemoveTimer(OnTimer);
        }
    }
}
