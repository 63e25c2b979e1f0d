/*
 * Shows a sorted, scrolling list of first-week tasks, each row with progress, reward items and a
 * claim button. The controller hands over a filtered list through SetPanel, which sorts it in
 * place with TaskSystemModel's comparer and gives the row count to MyScrollList. The scroll list
 * then calls RefreshItem for each row it shows. When the RefreshFirstWeeksTaskPanel event fires
 * while the panel is active, the same list is sorted again and the visible rows are redrawn.
 */
using HonorFore.App;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    class FirstWeekTaskPanel : MonoSwitch
    {
        private MyScrollList myscrolllist;
        private const string taskItemPath = "TSUprefabs/FirstWeekActivity/FirstWeekTaskItem";
        public override void OnAwake()
        {
            base.OnAwake();
            myscrolllist = transform.Find("TaskList").GetComponent<MyScrollList>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshFirstWeeksTaskPanel, RefreshPanel);
        }

        List<TaskItemData> dataList;
        public void SetPanel(List<TaskItemData> _dataList)
        {
            dataList = _dataList;
            // Sorts the caller's list object in place; dataList keeps that same reference.
            dataList.Sort(TaskSystemModel.Inst.TaskSortComparer);

            myscrolllist.StartUpdataDragInfo(dataList.Count, RefreshItem, taskItemPath, 0);
        }

        private void RefreshPanel(params object[] args)
        {
            // Nothing is done while hidden, for example when the shop panel is showing. The next
            // SetPanel sorts the list anyway.
            if (!gameObject.activeSelf)
            {
                return;
            }
            // Sorted again because task states may have changed order. The visible rows are
            // redrawn without resetting the row count.
            dataList.Sort(TaskSystemModel.Inst.TaskSortComparer);
            myscrolllist.RefreshAllShowItem();
        }

        private void RefreshItem(Transform trans, int index)
        {
            if (index >= dataList.Count || index<0)
            {
                return;
            }

            TaskItemData _data = dataList[index];

            trans.Find("Title/Text").GetComponent<Text>().text = _data.BaseData.TaskDescription;


            // An unfinished task shows its current progress. Any other state shows the maximum, so
            // a finished task reads max/max. A task that has not started shows 0.
            int Value = _data.StateForServer == TaskState.UnFinish ? _data.CurrentProgressValue : _data.MaxProgressValue;

            if (!_data.IsTaskStart())
            {
                Value = 0;
            }

            trans.Find("Progreess").GetComponent<Text>().text = Lang.get("Task_Progress", Value, _data.MaxProgressValue);

            long[][] awardData = TaskSystemModel.Inst.ParseAwardData(_data.BaseData.rewardArr);
            List<ItemData> items = BagManager.Inst.GetItemListForConfig(awardData, 1);

            Transform itmpanel = trans.Find("Items");
            // Slots are named "1", "2", and so on, and slot i+1 shows items[i]. With 2 rewards and
            // 4 slots, slots 1 and 2 are shown and slots 3 and 4 are hidden.
            for (int i = 0; i < itmpanel.childCount; i++)
            {
                Transform slot = itmpanel.Find((i + 1).ToString());
                slot.gameObject.SetActive(i < items.Count);
                if (i < items.Count)
                {
                    ItemPref itemPref = slot.GetComponent<ItemPref>();
                    itemPref.SetData(items[i]);
                    itemPref.ShowName(false, false);
                }
            }

            AorButton getBtn = trans.Find("GetBtn").GetComponent<AorButton>();
            Text btn_text = getBtn.transform.Find("Text").GetComponent<Text>();

            string stateStr = GetTaskStateStr(_data.StateForServer);
            // "Not started" outranks every state. A task that has ended while still unfinished
            // shows the end text. All others show their state text.
            if (!_data.IsTaskStart())
            {
                stateStr = Lang.get("FirstWeek_UnStart");
            }
            else if (_data.IsTaskEnd() && _data.StateForServer == TaskState.UnFinish)
            {
                stateStr = Lang.get("FirstWeek_End");
            }
            btn_text.text = stateStr;
            // The button is grey and disabled unless the task has started and its reward is
            // waiting to be claimed.
            getBtn.SetGrayWithInteractable(_data.StateForServer != TaskState.FinishButNotAward || !_data.IsTaskStart());

            // Replacing the event drops any listener left from earlier data drawn into this row.
            // Only the current _data is then bound to the claim.
            getBtn.onClick = new Button.ButtonClickedEvent();
            getBtn.onClick.AddListener(() =>
            {
                FirstWeekActivityModel.Inst.GetTaskAward(_data);
            });
        }

        private string GetTaskStateStr(TaskState state)
        {
            // States other than the three listed give an empty label.
            string str = "";
            switch (state)
            {
                case TaskState.UnFinish:
                    str = Lang.get("FirstWeekTaskPanel_1");
                    break;
                case TaskState.FinishButNotAward:
                    str = Lang.get("OnlineGift_CanGet");
                    break;
                case TaskState.FinishAndGetAward:
                    str = Lang.get("Task_HasFinish");
                    break;
                default:
                    break;
            }

            return str;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshFirstWeeksTaskPanel, RefreshPanel);
        }
    }
}
