/*
 * Base model for limited-time gift activities. It keeps a list of activity entries and a list of
 * goods, and matches each entry to a good by good ID. Server arrays fill the entries through
 * InitActivtyData and the purchase counts through InitActivtyBuyTime. Goods must already be in the
 * list, from CreateGoodsByLocalData or the nGoodList setter, for an entry to get its good. The Get
 * methods pick the entries on sale now, SendBuyItem buys through the SDK or the game server, and
 * OnBuyItemSucceed records the purchase. OpenPanel, SendGetSdkGoodList, OnReceiveSdkGoodList and
 * UpdateCurGiftNum are empty here for subclasses to fill.
 */
using System.Collections.Generic;
using System.Linq;
using HonorCore;
using HonorFore.App;
using HonorCore.Enent;
using HonorCore.Net;
using HonorCore.Time;
using HonorCore.Net.Erl;
namespace GameLib
{
	public class LimitTimeGiftModelBase : ModelBase 
    {
		private List<LimitTimeGiftDataBase> m_nDatas = new List<LimitTimeGiftDataBase>();
		private List<Json_Goods> m_nGoodList = new List<Json_Goods>();
		 public List<Json_Goods> nGoodList
        {
            get { return m_nGoodList; }
            set { m_nGoodList = value; }
        }

		/// <summary>
		/// 是否需要显示红点
		/// </summary>
        private bool m_bNeedShowRedpoint;
        public bool NeedShowRedPoint
        {
            get { return m_bNeedShowRedpoint; }
            set { m_bNeedShowRedpoint = value; }
        }

        private int m_nCurShowGiftNum;
        public int NCurShowGiftNum
        {
            get { return m_nCurShowGiftNum; }
            set { m_nCurShowGiftNum = value; }
        }

		public override void Dispose()
		{
			base.Dispose();
			// Only activity entries are dropped; the goods list is kept.
			m_nDatas.Clear();
		}
		public virtual void OpenPanel()
        {
		}
		public List<LimitTimeGiftDataBase> GetCurNeedShowDatas()
		{
			long curTime = TimeKit.GetNowUnixTime();
			List<LimitTimeGiftDataBase>  need = new List<LimitTimeGiftDataBase>();
			for(int i=0;i<m_nDatas.Count;i++)
			{
				// An entry shows only if it has a good, now lies within StartTime to EndTime
				// inclusive, and fewer than MaxTime purchases were made. For example, CurTime 2
				// with MaxTime 2 is hidden.
				if(m_nDatas[i].Good!=null 
                    && m_nDatas[i].StartTime <= curTime
					&& m_nDatas[i].EndTime>=curTime
					&& m_nDatas[i].CurTime < m_nDatas[i].MaxTime)
					need.Add(m_nDatas[i]);
			}
			// Sorted cheapest first by parsed Amount, with ties broken by the good's StartTime.
			// For example, "0.99" comes before "4.99".
			need = need.OrderBy(v=>
                StringUtils.Str2Float(v.Good.Amount))
				.ThenBy(v=>v.Good.StartTime)
				.ToList();	
			return need;
		}

		public List<LimitTimeGiftDataBase> GetCurNeedShowDatas_NotOrder()
		{
			long curTime = TimeKit.GetNowUnixTime();
			List<LimitTimeGiftDataBase>  need = new List<LimitTimeGiftDataBase>();
			for(int i=0;i<m_nDatas.Count;i++)
			{
				if(m_nDatas[i].Good!=null 
                    && m_nDatas[i].StartTime <= curTime
					&& m_nDatas[i].EndTime>=curTime
					&& m_nDatas[i].CurTime < m_nDatas[i].MaxTime)
					need.Add(m_nDatas[i]);
			}
			return need;
		}

		/// <summary>
		/// Counts without sorting and passes the count to UpdateCurGiftNum for red-point handling.
		/// </summary>
		public int GetCurNeedShowDatasCount(bool updateRedPoint = true)
		{
			int num = GetCurNeedShowDatas_NotOrder().Count;
			UpdateCurGiftNum(num,updateRedPoint);
			return num;
		}
		public bool CheckHasNeedShowDatas()
		{
			if(GetCurNeedShowDatas_NotOrder().Count>0)
				return true;
			else
				return false;
		}
		public void InitActivtyData( ErlArray array 
            , long  activityStartTime)
		{
			// Each element is a sub-array read in fixed order: activity ID, good ID, rewards, max
			// buys, start offset, duration, value and image name.
			int count =array.Value.Length;
			int pos = 0;
			for(int i= 0;i<count;i++)
			{

               var subArray = array.Value[i] as ErlArray;

               pos = 0;
				int activityId = StringUtils.Str2Int(subArray.Value[pos++].GetValueString());
				string goodId = subArray.Value[pos++].GetValueString();
				ErlArray  rewards = subArray.Value[pos++] as ErlArray;
				List<AwardData> awardList = PlayerModel.Inst.ParseAward(rewards,1);
				// The two time fields are offsets: start is added to activityStartTime, and the
				// duration to start. For example, activityStartTime 1000, offset 3600 and duration
				// 86400 give start 4600 and end 91000.
				int maxTime = StringUtils.Str2Int(subArray.Value[pos++].GetValueString());
                //start time
                long startTime = StringUtils.Str2Int(subArray.Value[pos++].GetValueString()) + activityStartTime;
                //end time
                long endTime = StringUtils.Str2Int(subArray.Value[pos++].GetValueString()) + startTime;
                
				int showInfo = StringUtils.Str2Int(subArray.Value[pos++].GetValueString());
				string imgPath =  subArray.Value[pos++].GetValueString();
				// A known activity ID is updated in place rather than added twice. Its good is
				// replaced only when the good ID is found; otherwise the previous good stays.
				if(this.IsExist(activityId))
				{
					LimitTimeGiftDataBase dataIn  =this.GetData(activityId);
					dataIn.InitActivityData(goodId,activityId,awardList,maxTime,startTime,endTime,showInfo,imgPath);
                    Json_Goods gd = this.GetData(goodId);
                    if (gd != null)
                    {
                        dataIn.InitGood(gd);
                    }
                }
				else
				{
					// A new entry with no matching good keeps Good null and never passes the
					// display filter.
					LimitTimeGiftDataBase dataIn  =new LimitTimeGiftDataBase();
					dataIn.InitActivityData(goodId,activityId,awardList,maxTime,startTime,endTime,showInfo,imgPath);
					//需要通过商品ID找到具体的商品信息
                    Json_Goods gd = this.GetData(goodId);
                    if (gd != null)
                    {
                        dataIn.InitGood(gd);
                    }
					m_nDatas.Add(dataIn);
				}

			}
		}
		public void InitActivtyBuyTime(ErlArray array)
		{
			int count =array.Value.Length;
			int pos = 0;
			for(int i= 0;i<count;i++)
			{
                var subArray = array.Value[i] as ErlArray;
                pos = 0;
				int activityId = StringUtils.Str2Int( subArray.Value[pos++].GetValueString());
				int buyTime =StringUtils.Str2Int( subArray.Value[pos++].GetValueString());
				// Counts for activity IDs not yet loaded are dropped, so this must follow
				// InitActivtyData.
				if(this.IsExist(activityId))
				{
					LimitTimeGiftDataBase dataIn  =this.GetData(activityId);
					dataIn.InitBuyTime(buyTime);
				}
			}
		}
		public virtual void SendGetSdkGoodList()
        {
		}
		/// <summary>
		/// 硬编码GOODID,LIST
		/// </summary>
		public void CreateGoodsByLocalData()
		{
			// Clears the activity entries, then appends six goods to the existing goods list.
			// Their prices stay strings and are parsed later for sorting and IsShowSociatyGift.
			m_nDatas.Clear();

			Json_Goods good0 = new Json_Goods();
					good0.Init("146084", Lang.get("LimitTimeGiftModel_1"),
						"0.99", "60", "", "", false, false, 0, 0, 0);
					m_nGoodList.Add(good0);

					Json_Goods good1 = new Json_Goods();
					good1.Init("146085", Lang.get("LimitTimeGiftModel_2"),
						"4.99", "300", "", "", false, false, 0, 0, 0);
					m_nGoodList.Add(good1);

					Json_Goods good2 = new Json_Goods();
					good2.Init("146086", Lang.get("LimitTimeGiftModel_3"),
						"14.99", "980", "", "", false, false, 0, 0, 0);
					m_nGoodList.Add(good2);

					Json_Goods good3 = new Json_Goods();
					good3.Init("146087", Lang.get("LimitTimeGiftModel_4"),
						"29.99", "1980", "", "", false, false, 0, 0, 0);
					m_nGoodList.Add(good3);

					Json_Goods good4 = new Json_Goods();
					good4.Init("hwlb5", Lang.get("LimitTimeGiftModel_5"),
						"49.99", "3280", "", "", false, false, 0, 0, 0);
					m_nGoodList.Add(good4);

					Json_Goods good5 = new Json_Goods();
					good5.Init("hwlb6", Lang.get("LimitTimeGiftModel_6"),
						"99.99", "6480", "", "", false, false, 0, 0, 0);
					m_nGoodList.Add(good5);

		}
		public virtual void OnReceiveSdkGoodList(params object[] args)
		{
		}

		  #region  购买礼包请求

        public void SendBuyItem(LimitTimeGiftDataBase data)
        {
           
			if (Main.Inst.IsSDK) 
			{
				// needShowMapBg is true only when SumRateNum is 0. All SDK arguments are passed as
				// strings.
				bool needShowMapBg = RechargeModel.Instance.SumRateNum == 0;
	            SDKHandler.inst.SendBuyLimitTimeGood(CommonModel.Inst.CurServerId.ToString(), CommonModel.Inst.CurServerName, data.GoodId, data.Value.ToString(), data.CurTime.ToString(), data.ActivityId.ToString(), needShowMapBg.ToString());
			} 
			else 
			{
				// Outside the SDK, only the good ID and activity ID are sent.
				GameNetBase.getNet<RechargeNet> ().SendBuyLimitTimeGift(data.GoodId, data.ActivityId.ToString());
			}
        }


		public void SendBuyItem(Json_Goods good, string _activityid)
        {

			if (Main.Inst.IsSDK) 
			{
				bool needShowMapBg = RechargeModel.Instance.SumRateNum == 0;
				// Price and count come from the good itself, and the activity ID is supplied by
				// the caller.
				SDKHandler.inst.SendBuyLimitTimeGood(CommonModel.Inst.CurServerId.ToString(), CommonModel.Inst.CurServerName, good.ID, good.Amount.ToString (), good.BuyCount.ToString (), _activityid, needShowMapBg.ToString());
			} 
			else 
			{
				GameNetBase.getNet<RechargeNet> ().SendBuyLimitTimeGift(good.ID, _activityid);
			}
        }

        #endregion

		public void TipAfterBuy()
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Recharge_Tip_8"), Lang.get ("Common_Title"), "", Lang.get ("Common_Sure"));
		}
        public void OnBuyItemSucceed(ErlArray array)
        {
            int index = 0;
			// The reply is the activity ID followed by rewards. The reward window opens even if
			// the activity is unknown.
			int activityId = StringUtils.Str2Int( array.Value[index++].GetValueString());
			var awardDatas = array.Value[index++] as ErlArray;

			List<AwardData> rewards = PlayerModel.Inst.ParseAward(awardDatas, 2);

			GetAwardManager.Instance.ShowGetAwardWindow(rewards, AwardCloseType.AutoClose);

			var dataIn = GetData(activityId);
			if(dataIn!=null)
			{
				// Increments the local purchase count so the display filter hides the gift once
				// CurTime reaches MaxTime.
				dataIn.InitBuyTime(dataIn.CurTime+1);
				// Both the LimitLiBao and LimitLiBaoYuanZhu records for this activity are marked
				// successful, and their recharge check events are removed.
				var data =RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBao, activityId.ToString());
				if (data != null)
				{
					data.isSuccessForLimit = true;
					RechargeModel.Instance.RemoveEventForReChangeCheck(RechargeType.LimitLiBao, activityId.ToString());
				}

                var data1 =RechargeModel.Instance.GetLimitcuLiBaoData(RechargeType.LimitLiBaoYuanZhu, activityId.ToString());
				if (data1 != null)
				{
					data1.isSuccessForLimit = true;
					RechargeModel.Instance.RemoveEventForReChangeCheck(RechargeType.LimitLiBaoYuanZhu, activityId.ToString());
				}

				RechargeModel.Instance.noNeedTimeHandler = true;

				// Dispatched last, so listeners see the updated count and recharge state.
				AppMain.Instance.GlobalEvent.DispatchEvent((System.Enum)eName.BuyLimitTimeGiftSucceed);
			}
        }
        public virtual void UpdateCurGiftNum(int num,bool updateRedPoint = true)
        {
        }
		#region base 方法
		/// <summary>
		/// Linear searches that return the first match. The string overloads search the goods list
		/// and the int overloads search the activity entries; GetData returns null when nothing
		/// matches.
		/// </summary>
		public bool IsExist(string goodId)
		{
			for(int i=0;i<m_nGoodList.Count;i++)
			{
				if(m_nGoodList[i].ID==goodId)
					return true;
			}
			return false;
		}
		public bool IsExist(int activeId)
		{
			for(int i=0;i<m_nDatas.Count;i++)
			{
				if(m_nDatas[i].ActivityId==activeId)
					return true;
			}
			return false;
		}
		public Json_Goods GetData(string goodId)
		{
			for(int i=0;i<m_nGoodList.Count;i++)
			{
				if(m_nGoodList[i].ID==goodId)
					return m_nGoodList[i];
			}
			return null;
		}
		public LimitTimeGiftDataBase GetData(int activeId)
		{
			for(int i=0;i<m_nDatas.Count;i++)
			{
				if(m_nDatas[i].ActivityId==activeId)
					return m_nDatas[i];
			}
			return null;
		}
		#endregion
	}
}
