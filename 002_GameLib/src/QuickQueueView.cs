/*
 * Builds a scroll list of quick-queue buttons for formation, city building, technology and
 * military queues. Each button shows a busy/total count and opens its own window when clicked.
 * OnStart fills mAllShowQuicks, builds the list through Init and subscribes to many global events.
 * Every event leads into RefreshQuickQueueBtnDescEvent, which adds the technology entry once its
 * building unlocks and then rebuilds the list. OnEnable rebuilds the entries in reverse order
 * after the first start, and OnDestroy unsubscribes. RefreshItem maps each list index to an entry,
 * so mAllShowQuicks decides what the list shows.
 */
using HonorFore.GUI.AorUI.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using HonorFore.App;
using HonorCore.Enent;
using System.Collections.Generic;
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using EventSystems = UnityEngine.EventSystems;

namespace GameLib
{
    public class QuickQueueView : MonoSwitch
    {
        private MyScrollList mMyScrollList;
        /// <summary>
        /// Entries in display order. The scroll list asks for items by index into this list, so
        /// after any change its Count must be sent again through StartUpdataDragInfo.
        /// </summary>
        private List<QuickQueuGroup> mAllShowQuicks = new List<QuickQueuGroup>();
        private bool mIsinit;
        private bool isClick;
        public static bool isOpen;
        private RectTransform mTran;
        /// <summary>
        /// Set when the technology entry has just been inserted, so the list is rebuilt even under
        /// an inactive parent. It stays set until a rebuild happens.
        /// </summary>
        private bool isNeedRefresh;
        public override void OnAwake()
        {
            base.OnAwake();

            mTran = this.transform.GetComponent<RectTransform>();

            this.mMyScrollList = this.transform.Find("QuikQueuePanel").GetComponent<MyScrollList>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Start order is Formation, Building, Technology (only when the academy is unlocked),
            // then Military; OnEnable later uses the reverse order.
            this.mAllShowQuicks.Add(new QuickQueuGroup( QuickQueueType.Formation, OnClickQuickQueueFormationBtn, "UnResourcePoint", "icon_war_01"));
            this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Building, OnClickQuickQueueBuildingBtn, "UnCity", "icon_building_01"));

            if (!BuildingManager.Inst.IsLock(BuildingSID.TechnologyAcademy))
            {
                this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Tech, OnClickQuickQueueTechBtn, "UnGarrison", "icon_science_01"));
            }

            this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Military, OnClickQuickQueueMilitaryBtn, "UnGarrison", "icon_army_01"));

            // Init must run after the entries are added, since it passes their count to the scroll
            // list.
            this.Init();

            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.WeaponQueueFinish, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.AddEvent(TaskChangeEvent.RefreshTaskModel, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.AddEvent(eName.OnResUpdate, RefreshQuickQueueForResEvent);

            Main.Inst.GlobalEvent.AddEvent(eNameUI.Barracks_Update, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.Invalides_Update, RefreshQuickQueueBtnDescEvent);

            //建筑事件记得注册 刷新
            Main.Inst.GlobalEvent.AddEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.AddEvent(QueueChangeEnum.Add, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.AddEvent(QueueChangeEnum.Del, RefreshQuickQueueBtnDescEvent);

            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationDataUpdate, RefreshQuickQueueBtnDescEvent);

            // mIsinit gates OnEnable, so the rebuild there only happens after OnStart has filled
            // the entries and set up the scroll list.
            this.mIsinit = true;

        }

           


        //点击城建快速队列
        private void OnClickQuickQueueBuildingBtn(GameObject _ClickObject, EventSystems.PointerEventData _PointData)
        {
            BuildingManager.Inst.MainHasCheckTempQueue = true;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityQuickQueueWindow, ELoadType.Default);
        }



        //点击要塞队列
        private void OnClickQuickQueueFormationBtn(GameObject _ClickObject, EventSystems.PointerEventData _PointData)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.WarInfoWindow, ELoadType.Default);
        }

        //点击军队快速队列
        private void OnClickQuickQueueMilitaryBtn(GameObject _ClickObject, EventSystems.PointerEventData _PointData)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MilitaryQuickQueueWindow, ELoadType.Default);
        }



        //点击科技快速队列
        private void OnClickQuickQueueTechBtn(GameObject _ClickObject, EventSystems.PointerEventData _PointData)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.TechnologyQueueWindow, ELoadType.Default);
        }

        //资源变动 刷新一下资源快速队列的数据显示
        private void RefreshQuickQueueForResEvent(params object[] _Arsg)
        {
            // The first event argument is cast to ResType. Only VIP experience changes trigger a
            // refresh; other resources are ignored.
            ResType _ResType = (ResType)_Arsg[0];
            if (_ResType == ResType.Res_VipExp)
            {
                RefreshQuickQueueBtnDescEvent();
            }
        }

        private void RefreshQuickQueueBtnDescEvent(params object[] _Args)
        {

            // Holds the technology entry itself, not an index, or null when it is absent.
            var tempTechIndex = mAllShowQuicks.Find((v) => { return v.QueueType == QuickQueueType.Tech; });


            // If the academy unlocks after start, the technology entry is inserted once at
            // position 1, right after the first entry. The null check keeps it from being added
            // twice.
            if (BuildingManager.Inst.IsLock(BuildingSID.TechnologyAcademy) == false && tempTechIndex == null)
            {
                isNeedRefresh = true;
                var tempTech = new QuickQueuGroup(QuickQueueType.Tech, OnClickQuickQueueTechBtn, "UnGarrison", "icon_science_01");
                this.mAllShowQuicks.Insert(1, tempTech);
            }

            // A rebuild needs the list object itself to be active. It then runs when the list is
            // visible in the hierarchy, or when a new entry is pending even under an inactive
            // parent. If the list object is inactive, the pending flag stays set for a later
            // event.
            if (mMyScrollList.gameObject.activeSelf)
            {
                if (mMyScrollList.gameObject.activeInHierarchy || isNeedRefresh)
                {
                    mMyScrollList.StartUpdataDragInfo(mAllShowQuicks.Count, RefreshItem, null);
                    isNeedRefresh = false;
                }
            }
           

        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (mIsinit)
            {
                // Clears and rebuilds every entry so the technology entry matches the academy's
                // current lock state, then sends the new count.
                mAllShowQuicks.Clear();
                this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Military, OnClickQuickQueueMilitaryBtn, "UnGarrison", "icon_army_01"));

                if (!BuildingManager.Inst.IsLock(BuildingSID.TechnologyAcademy))
                {
                    this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Tech, OnClickQuickQueueTechBtn, "UnGarrison", "icon_science_01"));
                }

                this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Building, OnClickQuickQueueBuildingBtn, "UnCity", "icon_building_01"));
                this.mAllShowQuicks.Add(new QuickQueuGroup(QuickQueueType.Formation, OnClickQuickQueueFormationBtn, "UnResourcePoint", "icon_war_01"));
                mMyScrollList.StartUpdataDragInfo(mAllShowQuicks.Count, RefreshItem, null);
            }
        }



        private void Init()
        {
            // Once the list reports that its items are built, the list transform is passed to
            // SetCanvasGroupIgnoreParentGroups with false.
            mMyScrollList.InitItemFinish = (() =>
            {
                UIUtils.SetCanvasGroupIgnoreParentGroups(mMyScrollList.transform, false);
            });
            mMyScrollList.StartUpdataDragInfo(mAllShowQuicks.Count, RefreshItem, null);
        }



        /// <summary>
        /// 刷新每一个item
        /// </summary>
        /// <param name="_Transform"></param>
        private void RefreshItem(Transform _Transform, int _Index)
        {
            QuickQueuGroup mTempQuickGroup = mAllShowQuicks[_Index];
            // Items are reused across rebuilds, so old click listeners are removed before this
            // entry's handler is added. Otherwise one click would fire several handlers.
            _Transform.GetComponent<AorUIEventListener>().onEventClick.RemoveAllListeners();
            _Transform.GetComponent<AorUIEventListener>().onEventClick.AddListener(mTempQuickGroup.ClickCallBack);
            AorImage _InnerIcon = UIUtils.GetChild<AorImage>(_Transform, "icon", true);
            // The sprite is looked up by the entry's QueueName in the main page atlas.
            _InnerIcon.LoadImage("Atlas/MainPage/RGBA/MainPageAtlas_RGBA", mTempQuickGroup.QueueName);
            Text _Desc = _Transform.Find("Desc").GetComponent<Text>();
            RefreshQuickQueueDesc(mTempQuickGroup.QueueType, _Desc);
            RedPointPref mRedPoint = _Transform.Find("RedPointPref").GetComponent<RedPointPref>();
            // Only the military entry gets a red-point type. Every other entry is reset to None,
            // so a reused item drops any leftover red point.
            if (mTempQuickGroup.QueueType == QuickQueueType.Military)
            {
                mRedPoint.Init(RedPointType.QuickQueueMilitary);
            }
            else
            {
                mRedPoint.Init(RedPointType.None);
            }
        }


        /// <summary>
        /// 刷新具体按钮显示
        /// </summary>
        /// <param name="_QueueType"></param>
        private void RefreshQuickQueueDesc(QuickQueueType _QueueType, Text _Desc)
        {
            switch (_QueueType)
            {
                case QuickQueueType.Building:
                    RefreshCityQuickQueueBtnDesc(_Desc);
                    break;
                case QuickQueueType.Formation:
                    RefreshFormationQuickQueueBtnDesc(_Desc);
                    break;
                case QuickQueueType.Military:
                    RefreshMilitaryQuickQueueBtnDesc(_Desc);
                    break;
                case QuickQueueType.Tech:
                    RefreshTechQuickQueueBtnDesc(_Desc);
                    break;
                default:
                    break;



            }
        }


        private void RefreshTechQuickQueueBtnDesc(Text _Desc)
        {
            // Busy is the number of queued technology messages, and total is the queue count from
            // TechnologyModel, shown as, for example, "1/2".
            int _Busy = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Technology).Count;
            int _Total = TechnologyModel.Instance.GetBuildingUpgradeQueueCount();
            _Desc.text = _Busy.ToString() + "/" + _Total.ToString();
        }

        /// <summary>
        /// 玩家建造快速队列显示
        /// </summary>
        private void RefreshCityQuickQueueBtnDesc(Text _Desc)
        {

            // Building upgrades and dismantles both count as busy, measured against one total from
            // BuildingManager.
            List<MSGQueueType> mNameList = new List<MSGQueueType>();
            mNameList.Add(MSGQueueType.BuildingUpgrade);
            mNameList.Add(MSGQueueType.BuildingDismantle);

            int _Busy = MSGQuequeManager.Inst.GetMSGQueueListByType(mNameList).Count;

            int _Total = BuildingManager.Inst.GetBuildingUpgradeQueueCount();
            _Desc.text = _Busy.ToString() + "/" + _Total.ToString();
        }

        private void RefreshFormationQuickQueueBtnDesc(Text _Desc)
        {
            List<FormationData> mAllFormationData = new List<FormationData>(FormationManager.Instance.FormationDic.Values);

            
            int _Busy = 0;
            int _Total = 0;
            for (int i = 0; i < mAllFormationData.Count; i++)
            {
                // A formation counts toward the total only if it is unlocked, edited and holds at
                // least one role; among those, any state other than Idle counts as busy. Three
                // such formations with one not Idle show "1/3".
                if (mAllFormationData[i].IsLocked() == false && mAllFormationData[i].CurrentState != FormationState.NotEdited && mAllFormationData[i].GetRoleList().Count > 0)
                {
                    _Total++;
                    if(mAllFormationData[i].CurrentState != FormationState.Idle)
                    {
                        _Busy++;
                    }
                }
            }

            _Desc.text = _Busy.ToString() + "/" + _Total.ToString();
        }

        /// <summary>
        /// 出征待机队列快速队列显示
        /// </summary>
        private void RefreshMilitaryQuickQueueBtnDesc(Text _Desc)
        {
            int _Busy = 0;
            if (BarracksModel.Inst.IsRecruit)
            {
                _Busy++;
            }
            if (InvalidesModel.Inst.IsTreatment)
            {
                _Busy++;
            }

            // The military button always shows a total of 2. Barracks recruiting and treatment
            // each add 1 to busy while active, so the text ranges from "0/2" to "2/2".
            int _Total = 2;
            _Desc.text = _Busy.ToString() + "/" + _Total.ToString();
        }




        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Each handler registered in OnStart is removed here so global events stop reaching a
            // destroyed view.
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.WeaponQueueFinish, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshTaskModel, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnResUpdate, RefreshQuickQueueForResEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Barracks_Update, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.Invalides_Update, RefreshQuickQueueBtnDescEvent);

            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(BuildingStateChange.NormalUpgradeTimeOver, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(QueueChangeEnum.Add, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(QueueChangeEnum.Del, RefreshQuickQueueBtnDescEvent);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationDataUpdate, RefreshQuickQueueBtnDescEvent);
        }
    }

}
