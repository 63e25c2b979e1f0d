/*
 * Shows one town task entry: title, description and a scrolling list of reward items, with one or
 * two buttons. PanelType chooses what the buttons do. In the town-recommended mode the main button
 * accepts the task after a chain of checks. In the recent-activity mode it abandons an unfinished
 * task or claims a finished one's reward, and a second button leads to the task. Network replies
 * update the model, then rebuild this item or refresh the owning scroll list passed into SetData.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;

namespace GameLib
{
    public class MapTownTaskItem : HonorFore.App.MonoSwitch
    {
        AorImage taskIcon;
        Text taskName;
        Text taskDesc;
        MyScrollList awardScrollList;
        AorButton btn1;
        AorButton btn2;
        Text btn1Name;
        public PanelType panelType;
        Text taskFrom;
        Text taskPross;

        TownTaskData showdata;
        List<ItemData> awardItemData;

        public override void OnAwake()
        {
            base.OnAwake();
            taskIcon = transform.Find("Icon/InnerIcon").GetComponent<AorImage>();
            taskName = transform.Find("TaskTitle").GetComponent<Text>();
            taskDesc = transform.Find("Description").GetComponent<Text>();

            awardScrollList = transform.Find("AwardScrollList").GetComponent<MyScrollList>();

            //提交与放弃
            btn1 = transform.Find("BtnRoot/Btn1/Btn1").GetComponent<AorButton>();
            //查看去完成
            btn2 = transform.Find("BtnRoot/Btn2/Btn2").GetComponent<AorButton>();
            btn1Name = btn1.transform.Find("Writing").GetComponent<Text>();

            //齿轮行动特有
            if (panelType == PanelType.ActiveTack)
            {
                UnityEngine.Transform title = transform.Find("Title");
                taskFrom = title.Find("Text1").GetComponent<Text>();
                taskPross = title.Find("Text2").GetComponent<Text>();

            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        public void SetData(TownTaskData _showdata,MyScrollList scrollList)
        {
            showdata = _showdata;
            // With no config, the method logs and returns early. The item keeps whatever it showed
            // before.
            if (showdata.BaseData == null)
            {
                UnityEngine.Debug.LogError("王国任务TaskSystemConfig空,ID" + showdata.SID);
                return;
            }
            taskName.text = showdata.BaseData.TaskName ;
            taskDesc.text = showdata.BaseData.TaskDescription ;
            long[][] awardInfo = TaskSystemModel.Inst.ParseAwardData(showdata.BaseData.rewardArr);
            // The rewards come from the config's reward array, parsed into id/count rows and
            // turned into item data for the scroll list.
            awardItemData = BagManager.Inst.GetItemListForConfig(awardInfo, 1);

            //满级的情况在没有得到任务
            MiniMapTownData minimap = MapTownModel.Instance.TownDataS[_showdata.TownSid];
            ItemData wangguojilvData;
            // At the town's max level, the reward with sid 90801 is dropped from the list. If no
            // such entry exists, Find returns null and Remove finds nothing to remove.
            if (minimap.Lv == minimap.config.maxlevel)
            {
                 wangguojilvData = awardItemData.Find((ItemData _da) =>
                {
                    return _da.sid == 90801;
                });
                awardItemData.Remove(wangguojilvData);
            }

            awardScrollList.StartUpdataDragInfo(awardItemData.Count, RefreshAwardItem);
            // New click events replace the old ones, because SetData runs again after a task is
            // accepted. Adding listeners alone would stack one handler per call.
            btn1.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
            btn2.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
            // The second button is hidden by default. Only an unfinished ActiveTack task shows it.
            btn2.gameObject.SetActive(false);

            switch (panelType)
            {
                case PanelType.CityTask:
                    btn1Name.text = Lang.get("Map_TownTask_BtnName1");
                    // The button is grayed once the task has been taken. A click still runs the
                    // handler, which then shows a tip.
                    btn1.SetGray(showdata.IsGetTask);
                    btn1.onClick.AddListener(() =>
                    {
                        // The checks run in order: already taken, daily accept limit reached
                        // (shown with today's count and the maximum), an older task still held,
                        // then whether this task id may be taken. Only when all pass is the accept
                        // request sent.
                        if (showdata.IsGetTask)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip4"));                         
                        }
                        else if (!MapTownTaskModel.Inst.CanGetNewTask())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip3", MapTownTaskModel.Inst.TodayGetTaskNum(), MapTownTaskModel.Inst.MaxCanGetCount));
                        }
                        else if (MapTownTaskModel.Inst.HasOldTask())
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip7"));
                        }
                        else if (!MapTownTaskModel.Inst.CanGetTaskById(showdata.SID))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip5"));
                        }
                        else
                        {
                            GameNetBase.getNet<TaskSystemNet>().AcceptTownTask(showdata.TownSid, showdata.SID, (obj) =>
                            {
                                // On reply, the model and local flag are updated, and SetData
                                // rebuilds this item so the button turns gray. A global event then
                                // tells the task window to update.
                                MapTownTaskModel.Inst.AcceptTownTask(showdata.TownSid, showdata.SID);
                                showdata.IsGetTask = true;
                                SetData(showdata, scrollList);
                                PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip6"));
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.UpdateMapTownTaskWindow);
                            });
                        }

                    });
                    break;
                case PanelType.ActiveTack:
                    MiniMapTownData minitown = showdata.TownData;
                     // The town scope type's int value selects a language key for its label. The
                     // source line shows town name, level and that label.
                     var S = Lang.get("Map_Town_Type_" + (int)minitown.TownScopeType);
                    taskFrom.text = Lang.get("Map_TownTask_Tip1", minitown.config.name, minitown.Lv,S);



                    btn1Name.text = Lang.get("Task_Get");
                    // The label starts as the claim text. Unfinished tasks show progress, use the
                    // abandon label and reveal the go-to button. Finished tasks show colored
                    // finished text, and the label becomes already-claimed once the reward is
                    // taken.
                    if (showdata.State == TaskState.UnFinish)
                    {
                        taskPross.text = Lang.get("Task_Progress", showdata.CurrentProgressValue, showdata.MaxProgressValue);

                        btn1Name.text = Lang.get("Task_Abandon");
                        btn2.gameObject.SetActive(true);
                    }
                    else
                    {
                        taskPross.text = ColorTools.HandlerTextAddColor(new UnityEngine.Color32(0x90, 0xb9, 0x99, 0), Lang.get("Task_HasFinish"));
                        if (showdata.State == TaskState.FinishAndGetAward)
                        {
                            btn1Name.text = Lang.get("Task_HasGet");
                        }                         
                    }
                    btn2.onClick.AddListener(() =>
                    {
                        // Only an unfinished task leads anywhere. Other states ignore the click.
                        switch (showdata.State)
                        {
                            case TaskState.UnFinish:
                                showdata.TaskGoTo();                            
                                break;
                        }
                    });
                    btn1.onClick.AddListener(() =>
                    {
                        switch (showdata.State)
                        {
                            case TaskState.UnFinish:
                                // Once the abandon limit is reached, a tip with the maximum count
                                // is shown and no confirm dialog opens.
                                if (!MapTownTaskModel.Inst.IsCanAbandonTask)
                                {
                                    PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTask_Tip2",MapTownTaskModel.Inst.MaxCanAbandonCount));
                                    return;
                                }

                                PopViewManager.Instance.ShowConfirmView(Lang.get("MapTownTask_Tip3"), "", "", (object[] ret) =>
                                {
                                    MapTownTaskModel.Inst.AbandonTownTask(showdata.SID, showdata.TownSid, () =>
                                    {
                                        // The list is refreshed with one fewer entry, also when
                                        // that leaves zero entries.
                                        int Count = scrollList.DataCount - 1;
                                        if (Count >= 0)
                                        {
                                            scrollList.RefreshAllShowItem(Count);
                                        }
                                    });
                                });
                                break;
                            case TaskState.FinishButNotAward:
                                {
                                    GameNetBase.getNet<TaskSystemNet>().OnGetReward(showdata.SID, showdata.TownSid, taskId =>
                                    {
                                        // The reply is read as an Erlang array and parsed into
                                        // award data for the auto-closing reward window. The state
                                        // is then set to claimed locally.
                                        ErlArray _ReturnAward = taskId as ErlArray;
                                        List<AwardData> _curAwardData = PlayerModel.Inst.ParseAward(_ReturnAward, 2);
                                        GetAwardManager.Instance.ShowGetAwardWindow(_curAwardData, AwardCloseType.AutoClose, null);
                                        showdata.State = TaskState.FinishAndGetAward;
                                        int Count = scrollList.DataCount - 1;
                                        // Unlike the abandon path, a count of zero skips the
                                        // refresh: DataCount 1 gives 0 and leaves the list as it
                                        // is.
                                        if (Count > 0)
                                        {
                                            scrollList.RefreshAllShowItem(Count);
                                        }
                                        // The red point update is limited to the town task
                                        // category.
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MapTownTask);
                                    });

                                    break;
                                }                                
                            case TaskState.FinishAndGetAward:
                                break;
                        }
                    });
                    break;
                default:
                    break;
            }
        }





        void RefreshAwardItem(UnityEngine.Transform t, int index)
        {
            // Called by the award scroll list for each visible slot. The index is expected to stay
            // below the count given to StartUpdataDragInfo.
            ItemData itemData = awardItemData[index];
            t.GetComponent<ItemPref>().SetData(itemData);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        public enum PanelType
        {
            CityTask, //王国推荐的任务
            ActiveTack //近日活动
        }
    }
}
