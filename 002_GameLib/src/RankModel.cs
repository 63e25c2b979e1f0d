/*
 * Caches server ranking pages per integer rank type and parses the Erlang-term replies of the
 * ranking and activity requests into RankData lists. Cached lists keep the player's own entry at
 * index 0 and the entry for rank k at index k. On a miss, GetRankListData fetches 100-rank pages
 * starting at the next uncached rank. It stops once the requested end, capped at 300, is covered
 * or the server returns a short page. The cache is emptied by a GetRankListData call that comes
 * after 4 quiet seconds, at each configured time of day by a self-rearming timer, and by Dispose,
 * which also drops the lazily built singleton. Several parsers store their results in the same
 * dictionary under a given or fixed key, and these clears remove those lists too.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using System.Linq;
using HonorCore.Time;
using UnityEngine;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    public class RankModel
    {
        /// <summary>
        /// Set on the first read of Inst and reset to null by Dispose; the next read after that
        /// builds a fresh instance, which reloads the refresh times and arms its own timer.
        /// </summary>
        private static RankModel mInst;

        /// <summary>
        /// Upper bound for a cached request: GetRankListData lowers any larger _EndIndex to this
        /// value before it reads the cache or fetches.
        /// </summary>
        public const int cMaxCount = 300;
        /// <summary>
        /// Page size for cache fills: the private server fetch limits each request to this many
        /// ranks, so start 101 with end 250 is cut to 101–200.
        /// </summary>
        private const int cPerGetServerCount = 100;

        /// <summary>
        /// Each list holds the player's own entry at index 0 and rank k at index k, because pages
        /// are parsed with Order = start + i and later pages drop their self entry before being
        /// appended.
        /// </summary>
        private Dictionary<int, List<RankData>> mRankListData;//key为排行榜的类型  直接取值为排行榜前三百 服务器返回数据的数量可能是20

        /// <summary>
        /// Written by each cache-filling reply and cleared together with mRankListData, so for
        /// types filled through GetRankListData both dictionaries hold the same keys.
        /// </summary>
        private Dictionary<int, bool> mRankServerHasNoData;//key为排行榜的类型  value代表此类型的服务器返回的数据是否少于请求的数据了
        private CallBack<List<RankData>> mCallBackRD;

        
        public static RankModel Inst
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new RankModel();
                }

                return mInst;
            }
        }


        /// <summary>
        /// Refresh moments, compared against TimeUtils.GetCurrentDaySecondS. They are loaded once
        /// in the constructor and kept in ascending order, so the scheduler finds the next one with
        /// a forward scan.
        /// </summary>
        private List<int> RankRefreshTimingS;

        /// <summary>
        /// Starts true, so the first GetRankListData call clears the cache; each call sets it false
        /// and restarts a 4-second timer that sets it back.
        /// </summary>
        private bool IsCanReFresh = true;//是否可以刷新排行榜


        /// <summary>
        /// The refresh times are loaded before the timer is armed because NatureRefreshRankModel
        /// schedules from that list; with an empty list no timer is armed.
        /// </summary>
        public RankModel()
        {
            mRankListData = new Dictionary<int, List<RankData>>();
            mRankServerHasNoData = new Dictionary<int, bool>();
            RankRefreshTimingS = new List<int>();
            GetOfflineTaskRefreshTiming();
            NatureRefreshRankModel();

        }


        //获取刷新时间段
        private void GetOfflineTaskRefreshTiming()
        {
            // The global setting is a '+'-separated list of integers; int.Parse throws on any part
            // that is not a whole number, including an empty part, and that exception escapes the
            // constructor.
            var strArray = GameUtils.GetGlobalDef(GlobalDef.RankModelRefreshTimes);
            var tempArray = strArray.Split('+');
            for (int i = 0; i < tempArray.Length; i++)
            {
                RankRefreshTimingS.Add(int.Parse(tempArray[i]));
            }

            // Sorts in ascending order; the comparer never returns 0, so equal times may end up in
            // either order.
            RankRefreshTimingS.Sort((a, b) => { return a <= b ? -1 : 1; });


        }



        /// <summary>
        /// Clears the cache at each configured time and arms a one-shot timer for the next one.
        /// Example with times 36000 and 72000: at 50000 the first has passed and the second has
        /// not, so the wait is 22000. At 80000 both have passed, and the last index arms 24 *
        /// ONE_HOUR_SECOND - 80000 + 36000, which wraps to the first time of the next day.
        /// </summary>
        private void NatureRefreshRankModel()
        {

            // Returns before arming any timer. Only the constructor and this method's own timer
            // call it, so the instance then gets no timed refresh until a new one is built.
            if (PlayerModel.Inst == null || string.IsNullOrEmpty(PlayerModel.Inst.Uid))
            {
                return;
            }
            // The timer that called this run is removed first, so each run arms exactly one.
            TimerManager.RemoveTimer(NatureRefreshRankModel);
            var currentTime = TimeUtils.GetCurrentDaySecondS();
            for (int i = 0; i < RankRefreshTimingS.Count; i++)
            {
                // A refresh happens only when the current value equals a configured time exactly;
                // in every other case the scan only schedules the next time.
                if (currentTime == RankRefreshTimingS[i])
                {
                    // Empties both caches before RankModelRefresh is dispatched, so listeners that
                    // request data in response start from an empty cache.
                    RefreshRankData();

                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RankModelRefresh);
                    if (i == RankRefreshTimingS.Count - 1)
                    {
                        // The last time of the day matched, so the next run is the first time of
                        // the following day.
                        TimerManager.AddTimer((float)(24 * GameUtils.ONE_HOUR_SECOND - currentTime + RankRefreshTimingS[0]), NatureRefreshRankModel);
                    }
                    else
                    {
                        // An earlier time matched, so the next run is the following time; for
                        // example, a match at 36000 with 72000 next gives a wait of 36000.
                        TimerManager.AddTimer((float)(RankRefreshTimingS[i + 1] - currentTime), NatureRefreshRankModel);
                    }
                    break;
                }
                else if (currentTime < RankRefreshTimingS[i])
                {
                    // This is the first time still ahead of now, and because the list is sorted it
                    // is also the nearest, so the scan stops here.
                    TimerManager.AddTimer((float)(RankRefreshTimingS[i] - currentTime), NatureRefreshRankModel);
                    break;
                }
                else
                {
                    // Every time has already passed today, so the timer wraps to the first time of
                    // the next day.
                    if (i == RankRefreshTimingS.Count - 1)
                    {
                        TimerManager.AddTimer((float)(24 * GameUtils.ONE_HOUR_SECOND - currentTime + RankRefreshTimingS[0]), NatureRefreshRankModel);
                    }
                }
            }


        }
        /// <summary>
        /// Empties both caches, so the next cached request starts again from rank 1; the params
        /// argument is not read.
        /// </summary>
        private void RefreshRankData(params object[] _Args)
        {
            mRankListData.Clear();
            mRankServerHasNoData.Clear();
        }



        /// <summary>
        /// Maps the personal rank kind and refer type to a server type code. The call then either
        /// fetches the exact range uncached, with the self entry at index 0 of the result, or goes
        /// through the paged cache.
        /// </summary>
        public void GetRankListData(RankType _RankType, RankPersonalReferType _RankReferType, int _StartIndex = 1, int _EndIndex = 50, CallBack<List<RankData>> _CallBack = null, bool _IsDirectlyFromServer = false)
        {
            var type = GameUtils.RankTypeSConvertToServerType(_RankType, _RankReferType);
            if (_IsDirectlyFromServer)
            {
                GetRankListDataFromServer(type, _StartIndex, _EndIndex, _CallBack);
            }
            else
            {
                GetRankListData(type, _StartIndex, _EndIndex, _CallBack);
            }
        }


        /// <summary>
        /// Same routing as the personal overload, but with an army-group refer type used for the
        /// type code.
        /// </summary>
        public void GetRankListData(RankType _RankType, RankArmyGroupReferType _RankReferType, int _StartIndex = 1, int _EndIndex = 50, CallBack<List<RankData>> _CallBack = null, bool _IsDirectlyFromServer = false)
        {
            var type = GameUtils.RankTypeSConvertToServerType(_RankType, _RankReferType);
            if (_IsDirectlyFromServer)
            {
                GetRankListDataFromServer(type, _StartIndex, _EndIndex, _CallBack);
            }
            else
            {
                GetRankListData(type, _StartIndex, _EndIndex, _CallBack);
            }
        }

        /// <summary>
        /// Uses server type 8, which ParseRankDataList hands to the dragon-hole parser with its
        /// floor and point values.
        /// </summary>
        public void GetMagicDragonHoleData(int _StartIndex = 1, int _EndIndex = 50, CallBack<List<RankData>> _CallBack = null, bool _IsDirectlyFromServer = false)
        {
            var type = 8;
            if (_IsDirectlyFromServer)
            {
                GetRankListDataFromServer(type, _StartIndex, _EndIndex, _CallBack);
            }
            else
            {
                GetRankListData(type, _StartIndex, _EndIndex, _CallBack);
            }
        }


        /// <summary>
        /// Timer target that reopens the cache-clearing window four seconds after the most recent
        /// GetRankListData call.
        /// </summary>
        private void CanRefreshTimer()
        {
            IsCanReFresh = true;
        }

        //传入_Type参数
        //之前获取过数据--判断是否获得的是所有的数据---假如是所有的数据----直接取到更大的那个值
        //                                        ----假如不是所有的数据----判断需求值是否大于当前队列的值----------大于一直请求数据 直到大于等于
        //                                                                                                  ----小于直接取到更大的那个值
        //创建过数据----------判断需求值是否大于当前队列的值----------大于一直请求数据 直到大于等于----小于直接取得更大的那个值
        public void GetRankListData(int _Type, int _StartIndex = 1, int _EndIndex = cPerGetServerCount, CallBack<List<RankData>> _CallBack = null)
        {
            // The cache is cleared only when no call ran in the last 4 seconds. Every call,
            // including the re-entry after each page fetch, restarts that window, so a burst of
            // calls shares one cache.
            if (IsCanReFresh)
            {
                RefreshRankData();
            }
            IsCanReFresh = false;
            TimerManager.RemoveTimer(CanRefreshTimer);
            TimerManager.AddTimer(4f, CanRefreshTimer);

            List<RankData> rankDatas = new List<RankData>();

            // Only the end is capped here; the start index is used as given in the branches below.
            _EndIndex = Mathf.Min(_EndIndex, cMaxCount);

            List<RankData> rankList;
            if (mRankListData.TryGetValue(_Type, out rankList))
            {
                //判断服务器返回的数据是否为所有的数据
                if (mRankServerHasNoData[_Type])
                {
                    // The server has no more rows, so only cached data is served. Example: 46
                    // entries (self plus ranks 1–45) and a request for 1–50 give end 45 and ranks
                    // 1–45. A start of 46 or more yields an empty list, which is still passed to
                    // the callback.
                    if (_StartIndex < rankList.Count)
                    {
                        _EndIndex = Mathf.Clamp(_EndIndex, _StartIndex, rankList.Count - 1);
                        _StartIndex = Mathf.Clamp(_StartIndex, 0, _EndIndex);

                        for (int i = _StartIndex; i <= _EndIndex; i++)
                        {
                            rankDatas.Add(rankList[i]);
                        }
                    }
                    if (_CallBack != null)
                        _CallBack(rankDatas);
                }
                else
                {
                    //判断需求值是否大于当前队列的值
                    if (_EndIndex < rankList.Count)
                    {
                        for (int i = _StartIndex; i <= _EndIndex; i++)
                        {
                            rankDatas.Add(rankList[i]);
                        }
                        if (_CallBack != null)
                            _CallBack(rankDatas);
                    }
                    else
                    {
                        // Fetches the next page from the cached count, then re-enters with the
                        // original range; each round adds a page or marks the type exhausted.
                        // Example with an uncached end of 250: pages 1–100, 101–200 and 201–250
                        // are fetched, and then the copy runs.
                        GetRankListDataFromServer(_Type, _StartIndex, _EndIndex, true, () =>
                        {
                            GetRankListData(_Type, _StartIndex, _EndIndex, _CallBack);
                        });
                    }
                }
            }
            else
            {
                // Not cached yet: fetches from rank 1 (at most 100 ranks), then re-enters, and the
                // re-entry takes one of the cached branches above.
                GetRankListDataFromServer(_Type, _StartIndex, _EndIndex, false, () =>
                {
                    GetRankListData(_Type, _StartIndex, _EndIndex, _CallBack);
                });
            }

        }


        /// <summary>
        /// Fetches an activity ranking by sid and picks the parser by rank kind; a kind with no
        /// case passes null to the callback. Nothing is cached, and Order counts from 1 regardless
        /// of startIndex.
        /// </summary>
        public void GetActivityDataRankList(RankType rankType, int sid, int startIndex, int endIndex, CallBack<List<RankData>> callBack = null)
        {
            GameNetBase.getNet<RankNet>().GetRankListData(sid, startIndex, endIndex, erlArray =>
            {
                List<RankData> rankDatas = null;

                switch (rankType)
                    {
                    case RankType.Personal:
                            rankDatas = ParsePersonScoreRankData(sid, erlArray);
                        break;
                    case RankType.Personal1:
                        rankDatas = ParsePersonScoreRankData1(sid, erlArray);
                        break;
                    case RankType.ArmyGroup:
                            rankDatas = ParseSociatyScoreRankData(sid, erlArray);
                        break;
                    case RankType.MapBoss:
                        rankDatas = ParseMapBossData(sid, erlArray);
                        break;
                }
                if (callBack != null)
                    callBack(rankDatas);
            });
        }

        //_Type:排行榜类型
        //_StartIndex:起始下标
        //_EndIndex:终止下标
        public void GetRankListDataFromServer(int _Type, int _StartIndex, int _EndIndex, CallBack<List<RankData>> _CallBack = null)
        {
            List<RankData> getRankData = new List<RankData>();
            // Uncached fetch of the exact range: the result has the self entry at index 0, and
            // every other row has Order = _StartIndex + i.
            GameNetBase.getNet<RankNet>().GetRankListData(_Type, _StartIndex, _EndIndex, _ErlArray =>
            {
                getRankData = ParseRankDataList(_Type, _StartIndex, _ErlArray);

                if (_CallBack != null)
                    _CallBack(getRankData);

            });
        }

        /// <summary>
        /// Chooses the row parser by type code: codes accepted by IsSociatyType get army-group
        /// rows, 8 gets dragon-hole rows, and all others get personal rows.
        /// </summary>
        private List<RankData> ParseRankDataList(int _Type, int _StartIndex, ErlArray _erl)
        {
            List<RankData> rankDatas = new List<RankData>();

            if (IsSociatyType(_Type))
            {
                rankDatas = ParseSociatyRankData(_Type, _StartIndex, _erl);
            }
            else if (_Type == 8)
            {
                rankDatas = ParseDragonHoleRank(_Type, _StartIndex, _erl);
            }
            else
            {
                rankDatas = ParseCommonDataS(_Type, _StartIndex, _erl);
            }

            return rankDatas;
        }

        /// <param name="_IsHasTypeValue">队列是否有值--判断队列是否有值的依据在于开始请求的标志位是否为0-----因为排行榜服务器上限为300-以后如果大于300则创建一个新的队列</param>
        private void GetRankListDataFromServer(int _Type, int _StartIndex, int _EndIndex, bool _IsHasTypeValue, CallBack _CallBack = null)
        {
            // Resumes after the last cached rank. With self at index 0, a count of 101 means ranks
            // 1–100 are held, so the next page starts at 101; without cached data the page starts
            // at 1.
            _StartIndex = _IsHasTypeValue ? mRankListData[_Type].Count : 1;
            // Limits the page to 100 ranks: for start 101 and end 250, 250 - 101 = 149 is not
            // below 100, so end becomes 200; for start 1 and end 50 the end stays 50.
            _EndIndex = _EndIndex - _StartIndex < cPerGetServerCount ? _EndIndex : _StartIndex + cPerGetServerCount - 1;//每次请求100条数据

            List<RankData> getRankData = new List<RankData>();
            GameNetBase.getNet<RankNet>().GetRankListData(_Type, _StartIndex, _EndIndex, _ErlArray =>
            {
                getRankData = ParseRankDataList(_Type, _StartIndex, _ErlArray);

                // Example: page 101–200 expects 100 rows plus the self entry. Fewer than 101
                // entries marks the type exhausted, and later calls then serve only what is
                // cached.
                if (getRankData.Count < (_EndIndex - _StartIndex + 1) + 1)//+1是自己的数据单独请求的
                {
                    mRankServerHasNoData[_Type] = true;
                }
                else
                {
                    mRankServerHasNoData[_Type] = false;
                }

                if (_StartIndex == 1)//如果开始请求的标志位是1--则在队列里面新增一个数据
                {
                    // A start of 1 only happens when the type is not cached yet. Two such requests
                    // may overlap, so the later reply replaces the first page.
                    mRankListData[_Type] = getRankData;
                }
                else//当开始请求的标志位不是1的时候----则在队列尾添加数据---队列尾指的是mRankListData[_Type]
                {
                    // Drops this page's self entry so that indexes stay equal to ranks; since
                    // start equals the old count, the first appended row lands at index start.
                    getRankData.RemoveAt(0);
                    mRankListData[_Type].AddRange(getRankData);
                }

                // The continuation runs after the cache and flag are updated, so the re-entered
                // GetRankListData sees the new page.
                if (_CallBack != null)
                    _CallBack();

            });
        }



        /// <summary>
        /// 是否是军团的等级类型
        /// </summary>
        public bool IsSociatyLVType(int _Type)
        {
            return _Type == 4 || _Type == 401 || _Type == 402 || _Type == 403;
        }

        /// <summary>
        /// 是否是军团的战坟类型
        /// </summary>
        public bool IsSociatyPowerType(int _Type)
        {
            return _Type == 6 || _Type == 601 || _Type == 602 || _Type == 603;
        }

        /// <summary>
        /// 是否是军团类型
        /// </summary>
        public bool IsSociatyType(int _Type)
        {
            // Union of the level and power codes with the 5 family; ParseRankDataList sends every
            // code listed here to ParseSociatyRankData.
            return _Type == 4 || _Type == 401 || _Type == 402 || _Type == 403 || _Type == 5 || _Type == 501 || _Type == 502 || _Type == 503 || _Type == 6 || _Type == 601 || _Type == 602 || _Type == 603;
        }


        /// <summary>
        /// 解析自己的排行榜数据
        /// </summary>
        private SelfRankData ParseSelfData(ErlArray _SelfArray)
        {
            // Reads the first three values of the self array as integers: current rank,
            // yesterday's rank and current value. The result becomes the index-0 entry of the
            // parsed lists.
            SelfRankData rankDatas = new SelfRankData();

            rankDatas.CurrentRanking = StringUtils.Str2Int(_SelfArray.Value[0].GetValueString());
            rankDatas.YesterdayRanking = StringUtils.Str2Int(_SelfArray.Value[1].GetValueString());
            rankDatas.CurrentValue = StringUtils.Str2Int(_SelfArray.Value[2].GetValueString());

            return rankDatas;
        }

        private List<RankData> ParseDragonHoleRank(int _Type, int _StartIndex, ErlArray _ErlArray)
        {
            List<RankData> rankDatas = new List<RankData>();

            // Reply shape: element 0 is the self array and element 1 is the array of rows.
            var selfArray = _ErlArray.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            //其他玩家
            var sortArray = _ErlArray.Value[1] as ErlArray;

            for (int i = 0; i < sortArray.Value.Length; i++)
            {
                var data = sortArray.Value[i] as ErlArray;
                MapDragonHoleRankData rankData = new MapDragonHoleRankData();
                // Order follows the requested start, so it matches the list index once the page is
                // cached.
                rankData.Order = _StartIndex + i;
                rankData.Type = _Type;

                rankData.UID = StringUtils.Str2Long(data.Value[0].GetValueString());
                rankData.Name = data.Value[1].GetValueString();
                rankData.SociatyName = data.Value[2].GetValueString();
                // The fourth field is a nested pair holding the floor and then the point value.
                ErlArray valueArray = data.Value[3] as ErlArray;

                //探索值
                rankData.floor = StringUtils.Str2Int(valueArray.Value[0].GetValueString());
                rankData.point = StringUtils.Str2Int(valueArray.Value[1].GetValueString());

                rankDatas.Add(rankData);
            }

            return rankDatas;
        }


        private List<RankData> ParseCommonDataS(int _Type, int _StartIndex, ErlArray _ErlArray)
        {
            List<RankData> rankDatas = new List<RankData>();

            var selfArray = _ErlArray.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            //其他玩家
            var sortArray = _ErlArray.Value[1] as ErlArray;

            for (int i = 0; i < sortArray.Value.Length; i++)
            {
                var data = sortArray.Value[i] as ErlArray;
                PersonalRankData rankData = new PersonalRankData();
                rankData.Order = _StartIndex + i;
                rankData.Type = _Type;

                // Row fields in order: uid, name, army-group name, ranking value, flag icon id.
                rankData.UID = StringUtils.Str2Long(data.Value[0].GetValueString());
                rankData.Name = data.Value[1].GetValueString();

                rankData.SociatyName = data.Value[2].GetValueString();

                rankData.ReferCount = StringUtils.Str2Long(data.Value[3].GetValueString());
                rankData.Flag = new IconInfo(StringUtils.Str2Long(data.Value[4].GetValueString()));

                rankDatas.Add(rankData);
            }

            return rankDatas;
        }

        /// <summary>
        /// Army-group rows carry ten fields: uid, name, flag, country, member count, level, advance
        /// level, power, commander name and city count, read by fixed position.
        /// </summary>
        public List<RankData> ParseSociatyRankData(int _Type, int _StartIndex, ErlArray _ErlArray)
        {
            List<RankData> rankDatas = new List<RankData>();

            var selfArray = _ErlArray.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            //军团数据
            var sortArray = _ErlArray.Value[1] as ErlArray;
            for (int i = 0; i < sortArray.Value.Length; i++)
            {
                var data = sortArray.Value[i] as ErlArray;
                SociatyRankData rankData = new SociatyRankData();
                rankData.Order = _StartIndex + i;
                rankData.Type = _Type;

                rankData.UID = StringUtils.Str2Long(data.Value[0].GetValueString());
                rankData.Name = data.Value[1].GetValueString();

                rankData.Flag = new IconInfo(StringUtils.Str2Long(data.Value[2].GetValueString()));
                rankData.Country = StringUtils.Str2Int(data.Value[3].GetValueString());

                rankData.MemberCount = StringUtils.Str2Int(data.Value[4].GetValueString());
                rankData.Level = StringUtils.Str2Int(data.Value[5].GetValueString());
                rankData.AdvanceLv = StringUtils.Str2Int(data.Value[6].GetValueString());
                rankData.Power = StringUtils.Str2Int(data.Value[7].GetValueString());

                rankData.CommanderName = data.Value[8].GetValueString();
                rankData.CityCount = StringUtils.Str2Int(data.Value[9].GetValueString());

                rankDatas.Add(rankData);
            }

            return rankDatas;
        }

        /// <summary>
        /// 解析个人积分排行榜数据
        /// </summary>
        private List<RankData> ParsePersonScoreRankData(int type, ErlArray erlArray)
        {
            List<RankData> rankDatas = new List<RankData>();

            var selfArray = erlArray.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            var sortArray = erlArray.Value[1] as ErlArray;
            for (int i = 0, l = sortArray.Value.Length; i < l; i++)
            {
                int index = 0;
                var data = sortArray.Value[i] as ErlArray;
                PersonalRankData rankData = new PersonalRankData();
                // Order counts from 1 within the reply, independent of any requested start. Row
                // fields are uid, name, army-group uid, army-group name and score.
                rankData.Order = i + 1;

                rankData.Uid = StringUtils.Str2Long(data.Value[index++].GetValueString());
                rankData.Name = data.Value[index++].GetValueString();

                rankData.SociatyUid = StringUtils.Str2Long(data.Value[index++].GetValueString());
                rankData.SociatyName = data.Value[index++].GetValueString();

                rankData.ReferCount = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankDatas.Add(rankData);
            }

            return rankDatas;
        }
        /// <summary>
        /// 解析个人积分排行榜数据
        /// </summary>
        private List<RankData> ParsePersonScoreRankData1(int type, ErlArray erlArray)
        {
            List<RankData> rankDatas = new List<RankData>();

            var selfArray = erlArray.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            var sortArray = erlArray.Value[1] as ErlArray;
            for (int i = 0, l = sortArray.Value.Length; i < l; i++)
            {
                int index = 0;
                var data = sortArray.Value[i] as ErlArray;
                PersonalRankData rankData = new PersonalRankData();
                rankData.Order = i + 1;

                rankData.Uid = StringUtils.Str2Long(data.Value[index++].GetValueString());
                rankData.Name = data.Value[index++].GetValueString();

                rankData.SociatyUid = StringUtils.Str2Long(data.Value[index++].GetValueString());
                rankData.SociatyName = data.Value[index++].GetValueString();
                // The fifth field is skipped; the flag and the score follow it.
                index++;

                rankData.Flag = new IconInfo(StringUtils.Str2Long(data.Value[index++].GetValueString()));
                rankData.ReferCount = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankDatas.Add(rankData);
            }

            return rankDatas;
        }
        /// <summary>
        /// 解析军团积分排行榜数据
        /// </summary>
        private List<RankData> ParseSociatyScoreRankData(int type, ErlArray erlArray)
        {
            List<RankData> rankDatas = new List<RankData>();

            var selfArray = erlArray.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            var sortArray = erlArray.Value[1] as ErlArray;
            for (int i = 0, l = sortArray.Value.Length; i < l; i++)
            {
                int index = 0;
                var data = sortArray.Value[i] as ErlArray;
                SociatyRankData rankData = new SociatyRankData();
                // Row fields in order: uid, name, flag, level, advance level, score; Order counts
                // from 1 within the reply.
                rankData.Order = i + 1;

                rankData.UID = StringUtils.Str2Long(data.Value[index++].GetValueString());
                rankData.Name = data.Value[index++].GetValueString();

                rankData.Flag = new IconInfo(StringUtils.Str2Long(data.Value[index++].GetValueString()));

                rankData.Level = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankData.AdvanceLv = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankData.ReferCount = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankDatas.Add(rankData);
            }

            return rankDatas;
        }


        /// <summary>
        /// 军团搜索列表
        /// </summary>
        public List<RankData> ParseSociatySearchData(ErlArray _ErlArry)
        {
            // Search results are tagged with type 5, one of the army-group codes.
            int _Type = 5;
            List<RankData> rankDatas = new List<RankData>();

            var rankArray = _ErlArry.Value[0] as ErlArray;
            var sortArray = _ErlArry.Value[1] as ErlArray;

            // Two parallel arrays: element 0 holds each entry's rank, and element 1 holds the row
            // at the same index, so the row array must be at least as long as the rank array.
            for (int i = 0; i < rankArray.Value.Length; i++)
            {
                SociatyRankData rankData = new SociatyRankData();
                rankData.Order = StringUtils.Str2Int(rankArray.Value[i].GetValueString());
                rankData.Type = _Type;

                var data = sortArray.Value[i] as ErlArray;
                int index = 0;

                rankData.UID = StringUtils.Str2Long(data.Value[index++].GetValueString());
                rankData.Name = data.Value[index++].GetValueString();

                rankData.Flag = new IconInfo(StringUtils.Str2Long(data.Value[index++].GetValueString()));
                rankData.Country = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankData.MemberCount = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankData.Level = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankData.AdvanceLv = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankData.Power = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankData.CommanderName = data.Value[index++].GetValueString();
                rankData.CityCount = StringUtils.Str2Int(data.Value[index++].GetValueString());

                rankDatas.Add(rankData);
            }
            // Sorts by the rank taken from the reply, and OrderBy keeps input order for equal
            // ranks. No self entry is added, so index 0 is the best-ranked result.
            rankDatas = rankDatas.OrderBy(v => v.Order).ToList();
            return rankDatas;

        }

        /// <summary>
        /// 解析龙穴boss排行榜
        /// </summary>
        public List<RankData> ParseMapBossData(int _type, ErlArray _ErlArry)
        {
            List<RankData> rankDatas = new List<RankData>();

            var selfArray = _ErlArry.Value[0] as ErlArray;
            rankDatas.Add(ParseSelfData(selfArray));

            var sortArray = _ErlArry.Value[1] as ErlArray;

            for (int i = 0; i < sortArray.Value.Length; i++)
            {
                // Row fields: army-group uid (kept as a string), name, flag, level and a count
                // value; Order counts from 1.
                MapBossRankData rankData = new MapBossRankData();
                rankData.Order = i + 1;
                rankData.Type = _type;

                var data = sortArray.Value[i] as ErlArray;
                int index = 0;
                rankData.sociatyUid = data.Value[index++].GetValueString();
                rankData.sociatyName = data.Value[index++].GetValueString();
                rankData.sociatyFlag = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankData.sociatyLv = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankData.num = StringUtils.Str2Int(data.Value[index++].GetValueString());
                rankDatas.Add(rankData);
            }

            return rankDatas;
        }

        /// <summary>
        /// 解析攻城功勋排行榜邮件数据
        /// </summary>
        public void ParseAtkCityAwardMailRankData(int type, ErlList _datas)
        {
            List<RankData> rankDatas = new List<RankData>();
            bool hasSelf = false;
            // Row fields are uid, player name and damage ratio, and Order is the 1-based row
            // position.
            for (int i = 0; i < _datas.Value.Length; i++)
            {
                ErlArray _data = _datas.Value[i] as ErlArray;
                AtkCityAwardRankData rankData = new AtkCityAwardRankData();
                int index = 0;
                rankData.UID = StringUtils.Str2Long(_data.Value[index++].GetValueString());
                rankData.Order = i + 1;
                rankData.PlayerName = _data.Value[index++].GetValueString();
                rankData.HurtValueRatio = StringUtils.Str2Int(_data.Value[index++].GetValueString());
                rankData.Type = type;
                rankData.RankType = RankType.AtkCityAwardMail;

                rankDatas.Add(rankData);
                // When the player's own uid matches, that row is also inserted at index 0, so it
                // appears both there and at its rank. Otherwise index 0 holds a null placeholder.
                if (rankData.UID == StringUtils.Str2Long(PlayerModel.Inst.Uid))
                {
                    rankDatas.Insert(0, rankData);
                    hasSelf = true;
                }
            }
            // Keeps index 0 reserved, so index k still holds rank k when the player is not in the
            // list.
            if (!hasSelf)
            {
                rankDatas.Insert(0, null);
            }
            // Replaces any list stored under this type. These lists sit in the cache that
            // RefreshRankData empties, so a timed refresh or a GetRankListData call after its
            // 4-second window removes them.
            if (mRankListData.ContainsKey(type))
            {
                mRankListData[type] = rankDatas;
            }
            else
            {
                mRankListData.Add(type, rankDatas);
            }
        }

        /// <summary>
        /// Produces the same list as the ErlList overload for a reply given as an ErlArray, reading
        /// the three fields by fixed index.
        /// </summary>
        public void ParseAtkCityAwardMailRankData(int type, ErlArray _datas)
        {
            List<RankData> rankDatas = new List<RankData>();
            bool hasSelf = false;
            for (int i = 0; i < _datas.Value.Length; i++)
            {
                var _data = _datas.Value[i] as ErlArray;
                var rankData = new AtkCityAwardRankData();
                rankData.UID = StringUtils.Str2Long(_data.Value[0].GetValueString());
                rankData.Order = i + 1;
                rankData.PlayerName = _data.Value[1].GetValueString();
                rankData.HurtValueRatio = StringUtils.Str2Int(_data.Value[2].GetValueString());
                rankData.Type = type;
                rankData.RankType = RankType.AtkCityAwardMail;
                rankDatas.Add(rankData);

                if (rankData.UID == StringUtils.Str2Long(PlayerModel.Inst.Uid))
                {
                    rankDatas.Insert(0, rankData);
                    hasSelf = true;
                }
            }
            if (!hasSelf)
            {
                rankDatas.Insert(0, null);
            }
            if (mRankListData.ContainsKey(type))
            {
                mRankListData[type] = rankDatas;
            }
            else
            {
                mRankListData.Add(type, rankDatas);
            }
        }

        /// <summary>
        /// Reads a stored award list by rank. Example: 11 entries (slot 0 plus 10 rows) and the
        /// range 1–100 give end = Clamp(100, 1, 10) = 10, so rows 1–10 are returned. The slot-0
        /// entry is returned only when startIndex is 0.
        /// </summary>
        public List<RankData> GetAtkCityAwardRankData(int type, int startIndex = 1, int endIndex = cPerGetServerCount)
        {
            List<RankData> rankDatas = new List<RankData>();
            List<RankData> rankList;
            if (!mRankListData.TryGetValue(type, out rankList))
            {
                // Throws when ParseAtkCityAwardMailRankData has not stored this type, or when a
                // cache clear has removed it.
                throw new Exception("排行榜数据类型错误");
            }
            else
            {
                endIndex = Mathf.Clamp(endIndex, startIndex, rankList.Count() - 1);
                if (startIndex < rankList.Count)
                {
                    startIndex = Mathf.Clamp(startIndex, 0, endIndex);
                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        rankDatas.Add(rankList[i]);
                    }
                }
                return rankDatas;
            }
        }

        /// <summary>
        /// Builds the dark-soul list with the same index-0 convention: the self entry, or null when
        /// the self array has fewer than two values, followed by rows of name and score ranked from
        /// 1.
        /// </summary>
        public List<RankData> ParseDarkSoulRankData(ErlArray erlArray)
        {
            var rankDatas = new List<RankData>();

            var selfArray = erlArray.Value[0] as ErlArray;
            if (selfArray.Value.Length > 1)
            {
                rankDatas.Add(new DarkSoulAttackRankData()
                {
                    Order = StringUtils.Str2Int(selfArray.Value[0].GetValueString()),
                    PlayerName = PlayerModel.Inst.Nickname,
                    Score = StringUtils.Str2Int(selfArray.Value[1].GetValueString())
                });
            }
            else
            {
                rankDatas.Add(null);
            }

            var sortArray = erlArray.Value[1] as ErlArray;
            for (int i = 0; i < sortArray.Value.Length; i++)
            {
                var data = sortArray.Value[i] as ErlArray;
                rankDatas.Add(new DarkSoulAttackRankData()
                {
                    Order = i + 1,
                    PlayerName = data.Value[0].GetValueString(),
                    Score = StringUtils.Str2Int(data.Value[1].GetValueString())
                });
            }

            // Stored under the fixed key 7, which GetDarkSoulRankDatas reads back.
            if (mRankListData.ContainsKey(7))
            {
                mRankListData[7] = rankDatas;
            }
            else
            {
                mRankListData.Add(7, rankDatas);
            }

            return rankDatas;
        }

        public void GetDarkSoulRankDatas(bool isGetNewData, CallBack<List<RankData>> callBack)
        {
            // Requests through ActivityModel when new data is asked for or key 7 is absent, for
            // example after a cache clear. Otherwise the stored list goes to the callback
            // synchronously.
            if (isGetNewData || !mRankListData.ContainsKey(7))
            {
                ActivityModel.Inst.GetDarkSoulAttackRankData(SociatySystemModel.Inst.GetMySociatyUid(), callBack);
            }
            else
            {
                if (callBack != null)
                {
                    callBack(mRankListData[7]);
                }
            }
        }

        public List<List<RankData>> ParseDuplicateRankData(ErlArray _ErlArry)
        {
            var lst = new List<List<RankData>>();
            // Exactly two lists are read here: rows in the first carry a time value, and rows in
            // the second carry a power value.
            for (int i = 0; i < 2; i++)
            {
                var datas = _ErlArry.Value[i] as ErlArray;
                var rankList = new List<RankData>();
                for (int j = 0; j < datas.Value.Length; j++)
                {
                    var data = datas.Value[j] as ErlArray;
                    var rankData = new DuplicateRankData();
                    rankData.Order = j + 1;

                    var index = 0;
                    // Row fields are uid, level, name, icon and then the list's own value. Order
                    // counts from 1 within each list, and there is no self entry.
                    rankData.UID = StringUtils.Str2Long(data.Value[index++].GetValueString());
                    rankData.lv = StringUtils.Str2Int(data.Value[index++].GetValueString());
                    rankData.name = data.Value[index++].GetValueString();
                    rankData.icon = StringUtils.Str2Int(data.Value[index++].GetValueString());
                    if (i == 0)
                    {
                        rankData.timeNum = StringUtils.Str2Int(data.Value[index++].GetValueString());
                    }
                    else
                    {
                        rankData.powerNum = StringUtils.Str2Int(data.Value[index++].GetValueString());
                    }
                    rankList.Add(rankData);
                }
                lst.Add(rankList);
            }
            return lst;
        }

        public void GetDuplicateRankData(int sid, CallBack<List<List<RankData>>> _CallBack)
        {
            // Parses both lists and returns them through the callback; nothing is cached.
            GameNetBase.getNet<RankNet>().GetDuplicateRank(sid, erlArray =>
            {
                if (_CallBack != null)
                    _CallBack(ParseDuplicateRankData(erlArray));
            });
        }


        /// <summary>
        /// Resets all state, removes both timers and drops the singleton. The next Inst read
        /// constructs a new model, which reloads the refresh times and may arm a new refresh timer.
        /// </summary>
        public void Dispose()
        {
            mRankListData.Clear();
            mRankServerHasNoData.Clear();

            RankRefreshTimingS.Clear();

            IsCanReFresh = true;
            TimerManager.RemoveTimer(this.CanRefreshTimer);
            TimerManager.RemoveTimer(this.NatureRefreshRankModel);

            mInst = null;
        }
    }
}
