/*
 * Singleton that links the hospital's data, the Invalides message queue and the server calls that
 * finish a treatment. Data is looked up from BuildingManager on each access rather than stored. A
 * running treatment is the first queue item of type Invalides, and its SID carries the troop
 * count. Both the paid speed-up and the timer's end go through Over, which calls the server and
 * then TreatOver with the count the server returns. Dispose unhooks the timer handler and clears
 * the singleton, so the next Inst access builds and registers a fresh instance.
 */
using System;
using System.Collections.Generic;
using HonorCore.Enent;
using HonorCore.Net;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
	public class InvalidesModel : ModelBase
	{
		private static InvalidesModel instance;

		public static InvalidesModel Inst
		{
			get
			{
				if (instance == null)
				{
					instance = new InvalidesModel();
					// Registered when the singleton is created and removed by Dispose. When a timed
					// treatment ends, the server is asked to finish it as a normal completion.
					AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, instance.OnQueueTimerOver);
				}
				return instance;
			}
		}

		/// <summary>
		/// 数据
		/// </summary>
		public InvalidesData Data
		{
			get 
			{
				// Resolved on every access, so it follows whatever hospital model BuildingManager
				// currently holds. The as-cast yields null if that model is of another type.
				return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
            }
		}


		/// <summary>
		/// 现在的医院的配置表
		/// </summary>
		public InvalidesConfig NowLvConfig
		{
			get { return Data.GetConfigByLv(-1); }
		}

		/// <summary>
		/// 正在治疗
		/// </summary>
		public MSGQueueItemData GetQueueInvalides
		{
			get
			{
				// Only the first entry of type Invalides counts as the running treatment.
				var _list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Invalides);
				if (_list == null || _list.Count <= 0)
				{
					return null;
				}
				return _list[0];
			}
		}

		public bool IsTreatment
		{
			get { return GetQueueInvalides != null; }
		}

		public int TreatCount
		{
			get
			{
				if (IsTreatment)
				{
					// The queue item's SID holds the number of troops in treatment, which the
					// window sets when it starts one.
					return (int)GetQueueInvalides.SID;
				}
				return 0;
			}
		}

		public void Init()
		{
		}

		public void TreatOver(int num)
		{
			// Treated troops go back to the idle pool and are taken off the wounded count, which
			// the hospital's bubble reads. The resource refresh then pulls the server's values.
			DrillGroundModel.Inst.Data.IdleSoldierCount += num;
			Data.UseWoundeCount(num);
			AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Invalides);
			PopViewManager.Instance.ShowFloatView(Lang.get("Invalides_Finish", num));
			GameNetBase.getNet<UserInfoNet>().GetUserResInfoWithGM(false);
		}

		/// <summary>
		/// 查看医院窗口
		/// </summary>
		public void OpenPanel()
		{
			// Level 0 means the building is not active yet, so a notice is shown instead of the
			// window.
			if(Data.LV==0)
			{
				PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"));
				return;
			}
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.InvalidesWindow);
		}

		//可以被外界访问
		public List<KeyValuePair<string, string>> GetPromotion(int curLv, bool isShowOffset = true)
		{
			var list = new List<KeyValuePair<string, string>>();
			
			var data = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.Invalides) as InvalidesData;
			// Offset mode shows the boosted gain from curLv to curLv+1, so limits of 1000 and 1500
			// give "+500". At the top level GetConfigByLv clamps both levels to the last row,
			// giving "+0". Plain mode shows the unboosted value at curLv.
			list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_InvalidesDisplay_1"),
			isShowOffset
				? string.Format("+{0}", data.GetStorageSoldierMaxNum(true, curLv + 1) - data.GetStorageSoldierMaxNum(true, curLv))
				: data.GetStorageSoldierMaxNum(false, curLv).ToString()));
				
			list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_InvalidesDisplay_2"),
			isShowOffset
				? string.Format("+{0}", data.GetTreatNumLimit(curLv + 1, true) - data.GetTreatNumLimit(curLv, true))
				: data.GetTreatNumLimit(curLv, false).ToString()));
				
			return list;
		}

		public void SpeedUpTreat(HonorCore.Misc.CallBack<bool> _CallBack = null)
		{
			var invalidesQueueItemData = GetQueueInvalides;
			if (!Inst.IsTreatment)
			{
				if (_CallBack != null) _CallBack(false);
				return;
			}
			// The queue object supplies LeftTime, which is converted to a Res_Rmb price so
			// affordability is checked before asking the server.
			var queue = MSGQuequeManager.Inst.GetMSGQueue(invalidesQueueItemData.SID, invalidesQueueItemData.QueueType);
			if (queue == null)
			{
				if (_CallBack != null) _CallBack(false);
				return;
			}
			var CostRmb = GameUtils.GetTimeAndResChangeRmb((long)queue.LeftTime);
			if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, CostRmb))
			{
			    if (_CallBack != null) _CallBack(false);
                return;
            }
			
			Over(_CallBack,BuildingOperatorType.DirectlyFinish);
		}

		private void Over(HonorCore.Misc.CallBack<bool> _CallBack,BuildingOperatorType operatorType)
		{
			// The server reply gives the treated count and the price charged. Only a direct finish
			// deducts Res_Rmb and removes the queue entry here.
			GameNetBase.getNet<BuildingNet>().BarrackRecruitFinish((long)BuildingSID.Invalides, (int)operatorType, (num,_CostRmb) =>
			{
				var invalidesQueueItemData = GetQueueInvalides;
				
				//刷新队列,扣钱
				switch (operatorType)
				{
					case BuildingOperatorType.NormalUpgrade://正常升级
						break;
					case BuildingOperatorType.DirectlyFinish://立即完成
						PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _CostRmb);
						MSGQuequeManager.Inst.RemoveFromMSGQueue(invalidesQueueItemData.SID, invalidesQueueItemData.QueueType);
						break;
				}
				
				// Runs for both finish kinds. It is followed by the caller's callback and the
				// Invalides_Update event that the window refreshes on.
				TreatOver(num);

				if (_CallBack != null) _CallBack(true);

				AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.Invalides_Update);
			});
		}

		private void OnQueueTimerOver(params object[] objs)
		{
			// The first argument is the queue type, and timers of other queues are ignored.
			var type = (MSGQueueType) objs[0];
			if (type == MSGQueueType.Invalides)
			{
				//到点主动加入
				Over(null, BuildingOperatorType.NormalUpgrade);
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			// Removes the same handler that Inst added, so a disposed instance no longer answers
			// timer events.
			AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
			instance = null;
		}
	}
}
