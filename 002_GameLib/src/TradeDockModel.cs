/*
 * Runs the trade dock building as a lazily created singleton. It reads the dock's data from the
 * building manager, collects award boxes through the message queue and the server, converts one
 * chosen resource into the others in a fixed list, and flies a ship along three configured paths.
 * The constructor loads path points, timings and dock configs and subscribes to the ship-fly,
 * day-cross and queue-timer events; Dispose removes those handlers and drops the singleton. SetNum
 * and ResDicClean edit conversion amounts in the static resDic, and ChangeLimitNum sums them into
 * Data.ConvertNum before Convert checks and sends them. ShipFlyInit works out elapsed flight time
 * from the queued award-box item and hands it to DoPath.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorCore.Config;
using HonorFore.App;
using DG.Tweening;

namespace GameLib
{
    using System;
    using System.Collections.Generic;
    using HonorCore.Misc;
    using HonorCore.Net;
    using HonorCore.Net.Erl;
    using UnityEngine;
    using HonorFore.Asset;

    public class TradeDockModel : ModelBase
    {
        private static TradeDockModel instance;

        #region 数据属性
        /// <summary>
        /// Looked up from BuildingManager on every access rather than cached, and the as cast
        /// yields null if the matched model is not a TradeDockData.
        /// </summary>
        public TradeDockData Data
        {
            get
            {
                return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.TradeDock) as TradeDockData;
            }
        }

       

        public Transform mFlyShipRoot;
        public Animator flyShipAni;
        public Animation tradeDockAni;

        public Animation kuangcheAnimation;

        /// <summary>
        /// Gets one entry per ShipFlyType value in the constructor, so configs can be indexed by
        /// type without checking the key first.
        /// </summary>
        public Dictionary<ShipFlyType, FlyTypeInfo> FlyTypeInfoDic = new Dictionary<ShipFlyType, FlyTypeInfo>();


        public List<AorButton> CurAwardBoxImgList = new List<AorButton>();



        /// <summary>
        /// Creates the instance on first access. After Dispose clears it, the next access builds a
        /// fresh model and runs the constructor's subscriptions again.
        /// </summary>
        public static TradeDockModel Inst
        {
            get
            {
                return instance ?? (instance = new TradeDockModel());
            }
        }

        public TradeDockModel()
        {          
            // resDic is static, so it survives between instances; clearing it first stops Add from
            // throwing on duplicate keys when a later instance is constructed.
            resDic.Clear();
            for (int i = 0; i < _resList.Count; i++)
            {
                resDic.Add(_resList[i], 0);
            }

            // Pre-filling every enum value lets the loop below add points by config type. A config
            // whose FlyType is not an enum value would throw KeyNotFoundException.
            foreach (ShipFlyType type in Enum.GetValues(typeof(ShipFlyType)))
            {
                FlyTypeInfoDic.Add(type, new FlyTypeInfo(type));
            }

            var Sids = ConfigManager.Instance.GetConfigSidDic<FlyShipPosConfig>();
            for (int s = 0; s < Sids.Length; s++)
            {
                FlyShipPosConfig config = ConfigManager.Instance.GetConfigFromDic<FlyShipPosConfig>(Sids[s]);
                ShipFlyType type = (ShipFlyType)config.FlyType;
                // Points are appended in the order the config sids come back, and that order
                // becomes the order of the path's waypoints.
                FlyTypeInfoDic[type].poslist.Add(config.Pos);
            }

            string strFlyTime = GameUtils.GetGlobalDef(GlobalDef.FlyShipTime);
            // The global value must hold at least three '+'-separated integers, read in the order
            // depart, getback, delay; fewer parts throw an index exception.
            string[] strArr = strFlyTime.Split('+');
            departTime= StringUtils.ToInt(strArr[0]);
            getbackTime = StringUtils.ToInt(strArr[1]);
            delayTime = StringUtils.ToInt(strArr[2]);         
            

            departPath = FlyTypeInfoDic[ShipFlyType.depart].poslist.ToArray();
            outsidePath = FlyTypeInfoDic[ShipFlyType.outside].poslist.ToArray();
            getbackPath = FlyTypeInfoDic[ShipFlyType.getback].poslist.ToArray();

            Main.Inst.GlobalEvent.AddEvent(eName.TradeDockShipFly, ShipFlyInit);

            ConfigManager.Instance.GetConfigDic<TradeDockConfig>(AllTradeDockDatas);

            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, OnDayCross);

            // Fires for every queue timer that finishes and acts only on the award-box type. Each
            // finished cycle adds one box while the count is below the limit for the lord level,
            // then queues the next cycle starting now. A CD of -1 stops any further cycles.
            callback = delegate (object[] arr)
            {
                MSGQueueType type = (MSGQueueType)arr[0];
                if (type == MSGQueueType.TradeDockAwardBox)
                {
                    TradeDockData Data = this.Data;
                    if (Data.CurAwardBoxNum < Data.GetAwardBoxLimitNum(Data.LordLv))
                    {
                        Data.CurAwardBoxNum += 1;
                        if(Data.CurAwardBoxCD!=-1)
                        {
                            var data = new MSGQueueItemData();
                            data.QueueType = MSGQueueType.TradeDockAwardBox;
                            data.StartTime = global::HonorCore.Time.TimeKit.GetSecondTime();
                            data.NeedTime = Data.CurAwardBoxCD;
                            data.SID = 34301; ;                          
                            MSGQuequeManager.Inst.AddToMSGQueue(data);
                        }

                    }
                }
            };
            // The delegate is kept in the callback field so Dispose can remove this same handler.
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, callback);

        }

        #endregion



        /// <summary>
        /// Returns the first queued award-box item, or null when the queue has none.
        /// </summary>
        public MSGQueueItemData GetQueueTradeDockAwardBox
        {
            get
            {
                List<MSGQueueItemData> list = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.TradeDockAwardBox);
                if (list == null || list.Count == 0)
                {
                    return null;
                }
                return list[0];
            }
        }

        #region 网络数据
        /// <summary>
        /// Asks the server to take the boxes. The reply holds a [count, start time] pair in
        /// Value[0] and the award list in Value[1]. The local count is zeroed and then overwritten
        /// from the server's pair before the red point is refreshed.
        /// </summary>
        public void GetAwardBox(CallBack onComplete = null)
        {
            TradeDockData Data = this.Data;
            BuildingNet net = GameNetBase.getNet<BuildingNet>();
            net.TackAwardBox(delegate (ErlArray messageData)
            {
                Data.CurAwardBoxNum = 0;
                GameAudioManager.Inst.PlayAudioByID(10037);
                ErlArray awardBoxInfo = (ErlArray)messageData.Value[0];                
                int curAwardBoxNum = StringUtils.Str2Int(awardBoxInfo.Value[0].GetValueString());              
                long curAwardBoxTime = StringUtils.Str2Long(awardBoxInfo.Value[1].GetValueString());
                this.Data.InitTradeDockData(curAwardBoxNum, curAwardBoxTime);
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_TradeDock);
                
                // A box timer is queued only when none exists, so a cycle already running is not
                // duplicated. The new one starts at the server's time, cast to int.
                if (GetQueueTradeDockAwardBox == null)
                {
                    if (Data.CurAwardBoxCD != -1)
                    {
                        var data = new MSGQueueItemData();
                        data.QueueType = MSGQueueType.TradeDockAwardBox;
                        data.StartTime = (int)curAwardBoxTime;
                        data.NeedTime = Data.CurAwardBoxCD;
                        data.SID = 34301;
                        MSGQuequeManager.Inst.AddToMSGQueue(data);
                    }

                }
                // onComplete runs before the award window is shown and before AwardBoxCompass is
                // dispatched.
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }
                ErlArray awardInfo = messageData.Value[1] as ErlArray;
                List<AwardData> awards = PlayerModel.Inst.ParseAward(awardInfo, 2);
                GetAwardManager.Instance.ShowGetAwardWindow(awards, AwardCloseType.BtnClose, null, null, false);

                Main.Inst.GlobalEvent.DispatchEvent(eName.AwardBoxCompass);


            });
        }
        #endregion



        #region 兑换资源
        /// <summary>
        /// Target amount for each of the four resources in _resList, shared by all instances. The
        /// entry for FromType is forced back to 0 by ChangeLimitNum.
        /// </summary>
        public static Dictionary<ResType, long> resDic = new Dictionary<ResType, long>();

        public static List<ResType> _resList = new List<ResType>()
        {
            ResType.Res_Forage,
            ResType.Res_Wood,
            ResType.Res_Mineral,
            ResType.Res_Iron,
        };

        /// <summary>
        /// Kept so the exact delegate added in the constructor can be removed in Dispose.
        /// </summary>
        HonorCore.Enent.EventCallBack callback;


        /// <summary>
        /// ResType.Null means no source is chosen; the switch in ChangeLimitNum then matches
        /// nothing and zeroes no entry.
        /// </summary>
        private ResType _fromType = ResType.Null;
        public ResType FromType
        {
            get { return _fromType; }
            set { _fromType = value; }
        }

        /// <summary>
        /// Zeroes every target and recomputes, which leaves Data.ConvertNum at 0.
        /// </summary>
        public void ResDicClean()
        {
            resDic[ResType.Res_Forage] = 0;
            resDic[ResType.Res_Wood] = 0;
            resDic[ResType.Res_Mineral] = 0;
            resDic[ResType.Res_Iron] = 0;
            ChangeLimitNum();
        }

        /// <summary>
        /// Divides by the convert ratio. With ratio 2 and needNum 100, baseRatio is 0.5 and the
        /// result is 50. A ratio of 0 returns 0 instead of dividing by zero, and the cast to long
        /// drops any fraction.
        /// </summary>
        private long NeedResNum(long needNum)
        {
            //基于兑换的资源的总量以及消耗的粮食的总量 以及基础兑换的比例 得到的所有需要兑换的量
            float baseRatio = 0;
            if (Data.GetConvertRatio() != 0)
            {
                baseRatio = 1.0f / Data.GetConvertRatio();
            }
            return (long)(baseRatio * needNum);
        }


        /// <summary>
        /// Only the four convertible types are stored; any other type is ignored, but the totals
        /// are still recomputed.
        /// </summary>
        public void SetNum(ResType toType, long num)
        {
            switch (toType)
            {
                case ResType.Res_Forage:
                    resDic[ResType.Res_Forage] = num;
                    break;
                case ResType.Res_Wood:
                    resDic[ResType.Res_Wood] = num;
                    break;
                case ResType.Res_Mineral:
                    resDic[ResType.Res_Mineral] = num;
                    break;
                case ResType.Res_Iron:
                    resDic[ResType.Res_Iron] = num;
                    break;
            }

            ChangeLimitNum();
        }

        //先给资源返还完毕 然后再增加数据
        public long ChangeLimitNum()
        {
            CallBack back = delegate ()
            {
                HonorCore.Log.Error("错误ChangeLimitNum");
            };

            // A non-zero amount on the source resource itself is logged as an error and reset to
            // 0, so the source is never counted in the sum below.
            switch (FromType)
            {
                case ResType.Res_Forage:
                    if (resDic[ResType.Res_Forage] != 0)
                    {
                        back();
                        resDic[ResType.Res_Forage] = 0;
                    }
                    break;
                case ResType.Res_Wood:
                    if (resDic[ResType.Res_Wood] != 0)
                    {
                        back();
                        resDic[ResType.Res_Wood] = 0;

                    }
                    break;
                case ResType.Res_Mineral:
                    if (resDic[ResType.Res_Mineral] != 0)
                    {
                        back();
                        resDic[ResType.Res_Mineral] = 0;
                    }
                    break;
                case ResType.Res_Iron:
                    if (resDic[ResType.Res_Iron] != 0)
                    {
                        back();
                        resDic[ResType.Res_Iron] = 0;
                    }
                    break;
            }

            // The sum of all four target amounts is the total to receive. The return value is that
            // total passed through NeedResNum.
            Data.ConvertNum = resDic[ResType.Res_Forage] + resDic[ResType.Res_Wood] + resDic[ResType.Res_Mineral] + resDic[ResType.Res_Iron];

            return NeedResNum(Data.ConvertNum);
        }



        /// <summary>
        /// Room left for type under the convert limit after the other targets, excluding the
        /// source. For example, with a limit of 1000, source forage, type iron, wood 200 and
        /// mineral 300, the result is 1000 - 500 = 500; it can be negative.
        /// </summary>
        public long NumLimit(ResType type)
        {
            long limit = 0;

            for (int i = 0; i < _resList.Count; i++)
            {
                if (_resList[i] != FromType && _resList[i] != type)
                {
                    limit = limit + resDic[_resList[i]];
                }
            }

            long num = Data.GetConvertLimit() - limit;

            return num;
        }

        /// <summary>
        /// Same as NumLimit, but the cap is the player's holding of FromType times the convert
        /// ratio. For example, 100 held at ratio 2 gives 200 minus the other targets. The product
        /// is truncated to long.
        /// </summary>
        public long NumLimit2(ResType type)
        {
            long limit = 0;

            for (int i = 0; i < _resList.Count; i++)
            {
                if (_resList[i] != FromType && _resList[i] != type)
                {
                    limit = limit + resDic[_resList[i]];
                }
            }

            long num = (long)(PlayerModel.Inst.GetCoinCount(FromType) * Data.GetConvertRatio()) - limit;

            return num;     
        }

        /// <summary>
        /// ChangeLimitNum runs first so the checks below see an up-to-date ConvertNum. The checks
        /// run in order (amount above zero, times left, under the limit, enough of the source
        /// held), and the first one that fails shows its message and stops.
        /// </summary>
        public void Convert(CallBack call)
        {
            ChangeLimitNum();

            if (Data.ConvertNum <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ConvertNumIsZero"), 0.5f, 0, false);
                return;
            }

            if (Data.ConvertTimes <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ConvertTimesIsZero"), 0.5f, 0f, false);
                return;
            }

            if (Data.ConvertNum > Data.GetConvertLimit())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ConvertNumOutofRange"), 0.5f, 0f, false);
                return;
            }

            // The coin check uses ConvertNum cast to int as the amount of FromType required.
            if (!PlayerModel.Inst.CheckCoinEnough(FromType, (int)Data.ConvertNum))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ResNotEnough"), 0.5f, 0f, false);
                return;
            }

            BuildingNet net = GameNetBase.getNet<BuildingNet>();

           

            // On success, one daily conversion is used up and the source choice is cleared. The
            // reply's Value[0] feeds both the award parse and a resource refresh, and Value[1]
            // refreshes resources again; resDic itself is not cleared here.
            net.TradeDockConvert(Inst.Data.SID, FromType, resDic, delegate (System.Object info)
            {
                GameAudioManager.Inst.PlayAudioByID(10038);
                PopViewManager.Instance.ShowFloatView(Lang.get("TradeDock_ConvertSuccess"), 0.5f, 0f, false);
                Data.ConvertTimes -= 1;
                FromType = ResType.Null;

                ErlArray arr = ((info as ErlArray).Value[0] as ErlArray);
                List<AwardData> awards = PlayerModel.Inst.ParseAward(arr, 2);
                ResourceUtils.RefreshResource(arr);

                ErlArray arrResource = ((info as ErlArray).Value[1] as ErlArray);
                ResourceUtils.RefreshResource(arrResource);

                if (call != null)
                {
                    call();
                }


            });
        }

        #endregion

        #region 飞船飞行相关
        /// <summary>
        /// The three timings come from the global definition in the constructor. outSideTime is
        /// worked out in ShipFlyInit from the queued item's total time.
        /// </summary>
        int departTime;
        int getbackTime;
        int outSideTime;
        int delayTime;

        Vector3[] departPath;
        Vector3[] outsidePath;
        Vector3[] getbackPath;

        /// <summary>
        /// args[0] must be the ship's root transform, whose parent holds the ani/budao11 and
        /// ani/ZC_kuangche children, and args[1] must be the ship GameObject. When no award-box
        /// item is queued, nothing is animated.
        /// </summary>
        public void ShipFlyInit(object[] args)
        {
            Transform _FlyShipRoot = args[0] as Transform;
            GameObject flyShipGo =args[1] as GameObject;
            flyShipAni = flyShipGo.GetComponent<Animator>();
            tradeDockAni = _FlyShipRoot.parent.Find("ani/budao11").GetComponent<Animation>();
            kuangcheAnimation = _FlyShipRoot.parent.Find("ani/ZC_kuangche").GetComponent<Animation>();
            departPath = FlyTypeInfoDic[ShipFlyType.depart].poslist.ToArray();
            outsidePath = FlyTypeInfoDic[ShipFlyType.outside].poslist.ToArray();
            getbackPath = FlyTypeInfoDic[ShipFlyType.getback].poslist.ToArray();

            //【规定飞行时间+开始时间】跟建筑现在经历时间进行对比 计算路径
            MSGQueueItemData data = MSGQuequeManager.Inst.GetMSGQueue((long)34301, MSGQueueType.TradeDockAwardBox);

            // SpendTime is the elapsed time of the current box cycle. If it is past delayTime, the
            // flight starts at once with the delay subtracted. Otherwise the depart trigger fires
            // and the flight waits out the rest of the delay from position 0.
            if (data != null)
            {
                int nTotalTime = data.NeedTime;
                int NeedTime = data.SpendTime;
                int timerAfter = 0;
                if (NeedTime > delayTime)
                {
                    timerAfter = 0;
                    NeedTime -= delayTime;
                    if (flyShipAni != null)
                    {
                        flyShipAni.SetBool("IsFly", true);
                    }
                }
                else
                {
                    if (flyShipAni != null)
                    {
                        flyShipAni.SetBool("IsFly", true);
                        flyShipAni.SetTrigger("trigger_Depart");
                    }

                    timerAfter = delayTime - NeedTime;
                    NeedTime = 0;

                }

                // Whatever part of the cycle is not delay, departure or return goes to the middle
                // leg, kept at least 1. For example, a total of 600 with delay 10, depart 30 and
                // getback 30 gives 530.
                outSideTime = Math.Max(nTotalTime - delayTime - departTime - getbackTime, 1);


                HonorCore.Time.TimerManager.AddTimer(timerAfter, () =>
                {
                    if (_FlyShipRoot == null)
                    {
                        return;
                    }

                    
                    // NeedTime here is the value adjusted above, so the path resumes at the flight
                    // time already elapsed. When the flight ends, the return state is set, the
                    // dock animation plays, and the kuangche animation plays on a 5-unit timer if
                    // the root still exists.
                    DoPath(_FlyShipRoot, nTotalTime - delayTime, NeedTime, call: ()=> {

                        if (flyShipAni != null)
                        {
                            flyShipAni.SetTrigger("trigger_CameBack");
                            flyShipAni.SetBool("IsFly", false);
                        }                       

                        if (tradeDockAni != null)
                        {
                            tradeDockAni.Play();
                        }

                        HonorCore.Time.TimerManager.AddTimer(5, () =>
                        {
                            if (_FlyShipRoot == null)
                            {
                                return;
                            }

                            if (kuangcheAnimation != null)
                            {
                                kuangcheAnimation.Play();
                            }

                        }, true, false);

                    });

                });
            }
        }

        /// <summary>
        /// Chains the three legs depart, outside and getback, and starts at the leg that spendTime
        /// falls in. For example, with depart 30 and outside 530, a spendTime of 100 starts the
        /// outside leg 70 into its run. All three path arrays must be non-empty because their first
        /// point is read.
        /// </summary>
        public void DoPath(Transform trans, int totalNeedTime, int spendTime, CallBack call=null)
        {
        
            if (trans == null)
            {
                return;
            }
            if (spendTime != 0)
            {
                if (flyShipAni!=null)
                {
                    flyShipAni.Play("fei_yidong");
                }              
            }
            
            if (spendTime < departTime)
            {
                trans.position = departPath[0];
                // Goto applies to the first leg only and jumps it to spendTime while playing. The
                // later legs are created fresh from each leg's OnComplete, so they start from
                // their own beginning.
                trans?.DOPath(departPath, departTime, PathType.Linear, PathMode.Ignore, 10).SetEase(Ease.Linear).SetLookAt(0.05f).OnComplete(() =>
                {
                                    
                    trans?.DOPath(outsidePath, outSideTime, PathType.Linear, PathMode.Ignore, 5).SetEase(Ease.Linear).SetLookAt(0.05f).OnComplete(() =>
                    {                         
                        trans?.DOPath(getbackPath, getbackTime, PathType.Linear, PathMode.Ignore, 10).SetEase(Ease.Linear).SetLookAt(0.05f).OnComplete(() =>
                        {
                            if (call!=null)
                            {
                                call();
                            }      
                        }).OnUpdate(() =>
                        {
                            // Keeps only the yaw on the return leg so the look-ahead rotation does
                            // not tilt the ship.
                            trans.localEulerAngles = new Vector3(0, trans.localEulerAngles.y, 0);
                        });
                    });
                }).Goto(spendTime, true);
            }
            else if (spendTime >= departTime && spendTime < departTime + outSideTime)
            {
                spendTime -= departTime;
                trans.position = outsidePath[0];
                trans?.DOPath(outsidePath, outSideTime, PathType.Linear, PathMode.Ignore, 5).SetEase(Ease.Linear).SetLookAt(0.05f).OnComplete(() =>
                {               
                    trans?.DOPath(getbackPath, getbackTime, PathType.Linear, PathMode.Ignore, 10).SetEase(Ease.Linear).SetLookAt(0.05f).OnComplete(() =>
                    {
                        if (call != null)
                        {
                            call();
                        }                      
                    }).OnUpdate(() =>
                    {
                        trans.localEulerAngles = new Vector3(0, trans.localEulerAngles.y, 0);
                    });
                }).Goto(spendTime, true);
            }
            else
            {
                // What remains after the first two legs is the offset into the return leg.
                spendTime -= departTime + outSideTime;
                trans.position = getbackPath[0];
                var backTween = trans?.DOPath(getbackPath, getbackTime, PathType.Linear, PathMode.Ignore, 10).SetEase(Ease.Linear).SetLookAt(0.05f).OnComplete(() =>
                {
                    if (call != null)
                    {
                        call();
                    }
                });
                backTween.Goto(spendTime, true);
                backTween.OnUpdate(() =>
                {
                    trans.localEulerAngles = new Vector3(0, trans.localEulerAngles.y, 0);
                });
            }
        }
        #endregion




        #region 功能函数 
        /// <summary>
        /// Restores the daily conversion count and asks the server for the box state. This reply is
        /// a flat [count, start time] pair, unlike the nested one in GetAwardBox.
        /// </summary>
        public void OnDayCross(params object[] args)
        {

            Data.ConvertTimes = Data.GetConvertTimes();
            BuildingNet net = GameNetBase.getNet<BuildingNet>();
            net.RefreshAwardBox(delegate(ErlArray messageData)
            {
                int curAwardBoxNum = StringUtils.Str2Int(messageData.Value[0].GetValueString());
                long curAwardBoxTime = StringUtils.Str2Long(messageData.Value[1].GetValueString());
                Data.InitTradeDockData(curAwardBoxNum, curAwardBoxTime);
                
            });
        }        
        #endregion
        #region UI相关打开界面
        public void OpenPanel()
        {           
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.TradeDockWindow, ELoadType.Default);       
        }
        #endregion

        /// <summary>
        /// Filled from the TradeDockConfig dictionary in the constructor.
        /// </summary>
        public List<TradeDockConfig> AllTradeDockDatas = new List<TradeDockConfig>();

        /// <summary>
        /// Clears the singleton so Inst builds a new model, and removes the day-cross, queue-timer
        /// and ship-fly handlers added in the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            instance = null;
            global::HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay, OnDayCross);
            global::HonorFore.App.AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, callback);
            Main.Inst.GlobalEvent.RemoveEvent(eName.TradeDockShipFly, ShipFlyInit);
        }
    }
}
