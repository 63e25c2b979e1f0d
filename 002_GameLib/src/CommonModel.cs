/*
 * Lazily created singleton that holds session and server data and gathers shared helpers. It works
 * out a horizontal offset for wide or notched screens, counts days since the server opened or the
 * player was created, fetches other players' data over the network, parses the replies into
 * UserData, and opens the matching windows. It also runs a midnight timer that re-arms itself and
 * schedules local pushes. For a missing resource, it uses a bag item, sends the player to the
 * mall, or shows a float tip. ServerStartTime must be set before the day and time helpers are
 * called, or they measure from zero.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using System.Linq;
using System;
using HonorFore.App;
using HonorFore.Game;
using HonorCore.Enent;
using HonorCore.Time;
using HonorFore.GUI.AorUI;
using HonorFore.Asset;


namespace GameLib
{
    public class CommonModel
    {
        /// <summary>
        /// Created on the first read of Inst and never cleared in this class, so every caller
        /// shares one set of fields.
        /// </summary>
        private static CommonModel mInst;

        public static string NET_ERROR_TIP_NEED_RELOGIN = "no_role_uid";

        public bool IsNeedAdapter;
        public float BgWidth;
        public float EffectScale;
        public float EffectOffset;
        private string m_ServerName;
        private int m_ServerId;
        /// <summary>
        /// Server open time, in the same units as TimeKit.GetNowUnixTime. It is read by
        /// GetOpenServerPassDay, GetServerPassDayToSpecTime and GetCurrentTimeInOpenServer.
        /// </summary>
        public int ServerStartTime;

        /// <summary>
        /// Zero means the server has not been combined, which is what CheckHasCombineServer tests.
        /// </summary>
        private long m_nServerCombineTime;

        /// <summary>
        /// ResNotEought stores these two values so its delayed timer can read them one second
        /// later; a second call before the timer fires overwrites them.
        /// </summary>
        private System.Action usePropOverCallBack;
        private ResType usePropResType;

        public static CommonModel Inst
        {
            get
            {
                if (mInst == null)
                {
                    mInst = new CommonModel();
                }

                return mInst;
            }
        }

        /// <summary>
        /// -999 marks "not computed yet". The value is worked out on the first read and then
        /// cached, so later stage or screen changes are not picked up.
        /// </summary>
        private float mSizeWidthAddOffset = -999;
        public float SizeWidthAddOffset
        {
            get
            {
                if (mSizeWidthAddOffset == -999)
                {
                    AorUIManager aorUIManager = Main.Inst.GetManager<AorUIManager>();
                    // On a notch screen, the offset is half the gap between the stage's real width
                    // and its design width.
                    if (aorUIManager.IsNotchScreen)
                    {
                        mSizeWidthAddOffset = ((aorUIManager.Stage.sizeDelta.x - aorUIManager.StageSize.x) / 2);
                    }
                    else
                    {
                        // Otherwise it is the width the screen would have at the design height,
                        // minus the design width, halved. Example: a 1334x750 design on a
                        // 2436x1125 screen gives 2436*750/1125 = 1624, and (1624-1334)/2 = 145.
                        mSizeWidthAddOffset = ((Screen.width * aorUIManager.StageSize.y / Screen.height - aorUIManager.StageSize.x) / 2);
                    }
                }
                return mSizeWidthAddOffset;
            }
        }

        /// <summary>
        /// 切刘海屏后，得到的物体不一定的中心位置在0.5f
        /// 判断当前物体的锚点，以0.5分界
        /// </summary>
        public void SetFakeCenterPiovot(RectTransform _Rect)
        {
            // Edges anchored at or left of the middle move left by the offset, and edges anchored
            // right of it move right, pushing the element toward the screen edges. Example:
            // anchorMin.x 0, offsetMin.x 20 and offset 145 give -125. An anchor of exactly 0.5
            // counts as left.
            Vector2 _MinOffset = new Vector2(_Rect.offsetMin.x + (_Rect.anchorMin.x <= 0.5f ? -SizeWidthAddOffset : SizeWidthAddOffset), _Rect.offsetMin.y);
            Vector2 _MaxOffset = new Vector2(_Rect.offsetMax.x + (_Rect.anchorMax.x <= 0.5f ? -SizeWidthAddOffset : SizeWidthAddOffset), _Rect.offsetMax.y);
            _Rect.offsetMin = _MinOffset;
            _Rect.offsetMax = _MaxOffset;
        }

        public string CurServerName
        {
            get
            {
                return m_ServerName;
            }
            set
            {
                m_ServerName = value;
            }
        }
        public int CurServerId
        {
            get
            {
                return m_ServerId;
            }
            set
            {
                m_ServerId = value;
            }
        }


        /// <summary>
        /// Duration makes the span positive whatever the order, and Days drops partial days. The +1
        /// makes the opening day count as day 1. Example: 30 hours after opening, Days is 1, so it
        /// returns 2. Days are counted in 24-hour blocks from the exact open time, not by calendar
        /// date.
        /// </summary>
        public int GetOpenServerPassDay()
        {
            int time = Inst.ServerStartTime;
            DateTime dtime = TimeKit.GetDateTime(time);
            DateTime dt = TimeKit.GetNowDateTime();

            TimeSpan span = dtime.Subtract(dt).Duration();

            int ellDay = span.Days;
            ++ellDay;

            return ellDay;
        }


        /// <summary>
        /// Same counting as GetOpenServerPassDay, but measured from server open to the given time
        /// instead of to now.
        /// </summary>
        public int GetServerPassDayToSpecTime(int time)
        {
            int start = Inst.ServerStartTime;

            DateTime startTime = TimeKit.GetDateTime(start);
            DateTime endTime = TimeKit.GetDateTime(time);

            TimeSpan span = startTime.Subtract(endTime).Duration();

            int ellDay = span.Days;
            ++ellDay;

            return ellDay;
        }


        public int GetCreatPlayerPassDay()
        {
            int createTime = PlayerModel.Inst.createTime;
            DateTime createDate = TimeKit.GetDateTime(createTime);
            // Cutting the creation time to midnight makes the count follow calendar days. Example:
            // created at 23:00 and checked at 01:00 the next day gives a 25-hour span, so Days is
            // 1 and the result is 2.
            DateTime newdt = new DateTime(createDate.Year, createDate.Month, createDate.Day);
            DateTime dt = TimeKit.GetNowDateTime();
            TimeSpan span = newdt.Subtract(dt).Duration();

            int ellDay = span.Days;
            ++ellDay;

            return ellDay;
        }

        /// <summary>
        /// 取当前时间距离开服的时间（秒）
        /// </summary>
        public long GetCurrentTimeInOpenServer()
        {
            return TimeKit.GetNowUnixTime() - CommonModel.Inst.ServerStartTime;
        }

        public void SetServerCombineTime(long time)
        {
            m_nServerCombineTime = time;
        }

        public long GetServerCombineTime()
        {
            return m_nServerCombineTime;
        }

        public bool CheckHasCombineServer()
        {
            return m_nServerCombineTime != 0;
        }

        /// <summary>
        /// The window reads its object[] by position. This overload passes only data and the shield
        /// flag; the uid overload passes five values, and the UserData overload passes three
        /// without any request.
        /// </summary>
        public void SendFindUserDataAndShowView(string name, bool bShowSheldBtn = false)
        {
            CommonModel.Inst.SendFindUserData(name, delegate (UserData data)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, ELoadType.Default, new object[] { data, bShowSheldBtn });


            });

        }

        public void SendFindUserDataAndShowView(long roleUid, bool bShowSheldBtn = false, bool bShowInvitBtn = false, bool bShowContactBtn = true,bool bShowReportBtn=false)
        {
            CommonModel.Inst.SendFindUserData(roleUid, delegate (UserData data)
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, ELoadType.Default, new object[] { data, bShowSheldBtn, bShowInvitBtn, bShowContactBtn, bShowReportBtn });
            });
        }

        public void SendFindUserDataAndShowView(UserData data, bool bShowSheldBtn = false, bool bShowInvitBtn = false)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.OtherUserInfoView, ELoadType.Default, new object[] { data, bShowSheldBtn, bShowInvitBtn });
        }

        public void SendHeroInfoData(string uid, CallBack<RoleData> call)
        {
            // The request is sent even when call is null; the reply is then parsed and dropped.
            GameNetBase.getNet<UserInfoNet>().SendGetOtherHeroInfo(uid, delegate (ErlArray arr)
            {
                RoleData data = new RoleData(arr);
                if (call != null)
                {
                    call(data);
                }
            });
        }


        public void SendDragonInfoData(string uid, CallBack<MagicDragonData> call)
        {
            GameNetBase.getNet<UserInfoNet>().SendGetOtherDragonInfo(uid, delegate (ErlArray arr)
            {
                MagicDragonData newDragon = MagicDragonModel.Instance.InitMagicDragonData(arr);
                if (call != null)
                {
                    call(newDragon);
                }
            });
        }

        public void SendFindUserData(string name, CallBack<UserData> callBack)
        {
            GameNetBase.getNet<UserInfoNet>().SendGetOtherUserInfo(name, delegate (ErlArray arr)
            {
                // The reply is parsed with the same positional layout as ParseUserData.
                UserData data = ParseUserData(arr);
                if (callBack != null)
                {
                    callBack(data);
                }
            });
        }

        public void SendFindUserData(long _UID, CallBack<UserData> callBack)
        {
            GameNetBase.getNet<UserInfoNet>().SendGetOtherUserInfo(_UID, delegate (ErlArray arr)
            {
                UserData data = ParseUserData(arr);
                if (callBack != null)
                {
                    callBack(data);
                }
            });
        }

        /// <summary>
        /// Reads thirteen positional values, each as a string converted by StringUtils: uid, name,
        /// level, icon, head frame, union flag, hierarchy, union id, vip, strength, in-team flag,
        /// country and title. The order must match the server reply exactly.
        /// </summary>
        public UserData ParseUserData(ErlArray _ErlData)
        {
            UserData data = new UserData();
            int index = 0;
            string uid = _ErlData.Value[index++].GetValueString();
            string name = _ErlData.Value[index++].GetValueString();
            int lv = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            string icon = _ErlData.Value[index++].GetValueString();
            string headFrame = _ErlData.Value[index++].GetValueString();
            // The union flag arrives as one long and is wrapped in IconInfo before it is applied.
            IconInfo _UnionInfo = new IconInfo(StringUtils.Str2Long(_ErlData.Value[index++].GetValueString()));
            int hierarchyId = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            int unionId = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            int _iVip = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            int _iStrength = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            bool isInTeam = StringUtils.Str2Bool(_ErlData.Value[index++].GetValueString());
            int nCountry = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            string title = _ErlData.Value[index++].GetValueString();

            // The arguments follow UpdateData's parameter order, not the read order: vip and the
            // team flag come before icon, and 0 fills the slot before title.
            data.UpdateData(uid, name, lv, _iVip, isInTeam, icon, headFrame, hierarchyId, _iStrength, unionId, 0, title);
            data.UpdateUnionFlag(_UnionInfo);

            data.SetCountryFlag(nCountry);
            return data;
        }

        /// <summary>
        /// 服务端跨服组队过来的数据需要特殊解析
        /// </summary>
        public UserData ParseUserDataForTeam(ErlArray _ErlData)
        {
            // Reads the same first ten values as ParseUserData. The team flag, country and title
            // are not in this reply, and the team flag is set to true.
            int index = 0;
            UserData data = new UserData();
            string uid = _ErlData.Value[index++].GetValueString();
            string name = _ErlData.Value[index++].GetValueString();
            int lv = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            string icon = _ErlData.Value[index++].GetValueString();
            string headFrame = _ErlData.Value[index++].GetValueString();
            IconInfo _UnionInfo = new IconInfo(StringUtils.Str2Long(_ErlData.Value[index++].GetValueString()));
            int hierarchyId = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            int unionId = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            int _iVip = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            int _iStrength = StringUtils.Str2Int(_ErlData.Value[index++].GetValueString());
            bool isInTeam = true;
            // This UpdateData overload takes its values in different positions. The icon is
            // converted to int, the union id is passed as a string, the head frame becomes an
            // empty string, and level and hierarchy go last.
            data.UpdateData(uid, name, StringUtils.Str2Int(icon), _iVip, isInTeam, unionId.ToString(), "", _iStrength, lv, hierarchyId);
            data.UpdateUnionFlag(_UnionInfo);
            
            return data;
        }

        public void ShowSearchPlayerWindow(SearchUserOp op = SearchUserOp.ShowUserData, CallBack<UserData> callBack = null, bool showShieldBtn = false)
        {
            // Only CallBackUserData passes the result callback; other ops get just the shield
            // button flag.
            if (op == SearchUserOp.CallBackUserData)
            {
                SearchUserOpArg arg = new SearchUserOpArg();
                {
                    arg.callBack = callBack;
                    arg.bShowShieldBtn = showShieldBtn;
                }
                // The window gets the op and the argument object as its two positional values.
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SearchUserWindow, ELoadType.Default, new object[] { op, arg });
            }
            else
            {
                SearchUserOpArg arg = new SearchUserOpArg();
                arg.bShowShieldBtn = showShieldBtn;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.SearchUserWindow, ELoadType.Default, new object[] { op, arg });
            }
        }

        public void ShareMsgToChat(ShareType type, params object[] objs)
        {
            // objs is handed on as one nested array in the second slot, not spread out.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.BattleReportShareWindow, ELoadType.Default, new object[] { type, objs });
        }

        public void OpenResBuyUsePanel(ResType type = ResType.Res_Mineral, bool needFastResTitle = true, bool needAdjustMoneyTitlePos = false)
        {
            // The window opens only after the mall's shop info is available. Its second argument
            // is always false.
            ShopModel.Instance.CheckAndGetShopInfo(Def.ShopType.Mall, (ShopData data) =>
            {
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ResBuyUseView, ELoadType.Default, new object[] { type, false, needAdjustMoneyTitlePos });
            });
        }

        /// <summary>
        /// 跨天事件
        /// </summary>
        public void InitAcrossDayEvent()
        {
            // Removing any existing timer first stops repeat calls from stacking several midnight
            // timers.
            TimerManager.RemoveTimer(InitAcrossDayTimer);
            // Seconds until 00:00 of the next day. Each firing re-arms the timer with a fresh
            // gap to the next midnight, and also re-schedules the local pushes.
            int nextTime = TimeUtils.GetSecondsToSpecDay(0, 0, 1);
            TimerManager.AddTimer(nextTime, InitAcrossDayTimer, true, false);
        }

        private void InitAcrossDayTimer()
        {
            // The order is: notify listeners of the day change, arm the next midnight timer, then
            // reschedule the pushes.
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnAcrossDay);

            InitAcrossDayEvent();
            InitAcrossDayLocalPush();
        }

        /// <summary>
        /// 跨天通知
        /// </summary>
        public void InitAcrossDayLocalPush()
        {
            // Both pushes fire at the next midnight. Their ids, 800001 and 800002, come from
            // 800000 + i, so each push type keeps its own slot.
            int nextTime = TimeUtils.GetSecondsToSpecDay(0, 0, 1);
            PushType type = PushType.PUSH_ALL_MAX;
            string strTip = "";
            // 能量祭坛
            for (int i = 1; i < 3; ++i)
            {
                switch (i)
                {
                    case 1:
                        {
                            type = PushType.PUSH_PRAY_CANGET;
                            strTip = Lang.get("SDKPUSHTip_1");
                            LocalPushModel.Inst.SendLocalPush(type, strTip, nextTime, 800000 + i);
                            break;
                        }
                    case 2:
                        {
                            type = PushType.PUSH_KNIGHTGLORY_CANGET;
                            strTip = Lang.get("SDKPUSHTip_2");
                            LocalPushModel.Inst.SendLocalPush(type, strTip, nextTime, 800000 + i);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// 资源不足的通用处理方法
        /// </summary>
        /// <param name="_type">缺少资源的类型</param>
        /// <param name="_notEoughtTip">如果背包没有该资源时，弹出的飘字提示</param>
        /// <param name="needCloseUIEvent">是否需要监听界面关闭事件</param>
        /// <param name="_usePropOverCallBack">回调事件</param>
        public void ResNotEought(ResType _type, string _notEoughtTip, bool needCloseUIEvent = false, System.Action _usePropOverCallBack = null)
        {
            // Kept in fields because the timer lambda below runs one second later and reads them
            // from there.
            usePropOverCallBack = _usePropOverCallBack;
            usePropResType = _type;

            string resName = Lang.get(usePropResType.ToString());
            int index = BagViewModel.Inst.GetResPropBagViewIndex(usePropResType);
            // GetResPropBagViewIndex returns -1 when the bag holds no item that converts into this
            // resource.
            bool IsgetResProp = (index != -1);// 背包里是否有可兑换的资源道具
            Def.ShopType shopType = Def.ShopType.Mall;

            if (IsgetResProp)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("LevelDetailWindow_13", resName), 0.5f, 0.0f, false);

                // Input is switched off while the float tip shows, and the timer switches it back
                // on before the item is used.
                SGGame.Instance.eventSystem.enabled = false;
                TimerManager.AddTimer(1f, () =>
                {
                    SGGame.Instance.eventSystem.enabled = true;
                    List<ItemData> itemList = BagManager.Inst.GetRecoveryItemListWithResType(usePropResType);
                    // Sorting by the negated yield from highest to lowest puts the smallest yield
                    // first. Example: yields 100, 500 and 1000 become -100, -500 and -1000, so the
                    // 100 item is used. itemList[0] assumes at least one item, which the index
                    // check above implies.
                    itemList = itemList.OrderByDescending(v => -StringUtils.Str2Int(v.baseData.useResult[0][1])).ToList();
                    PropUseManager.Inst.UseProp(itemList[0], usePropOverCallBack);
                }, true, true);
            }
            else
            {
                // With no bag item, the mall is tried next: if any goods produce this resource, a
                // confirm popup leads to the mall.
                bool canBuyInShop = ShopModel.Instance.GetGoodsListByuseResult(shopType, usePropResType).Count > 0;
                if (canBuyInShop)
                {
                    string strTip = Lang.get("Tips_ResNotEnough", resName);
                    PopViewManager.Instance.ShowPopView(strTip, "", "", "", (object[] obj) => 
                    {
                        // The close listener is added only after the player confirms, and only
                        // when the caller asked for it.
                        if (needCloseUIEvent) { Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnUIClosed); }
                        FunctionGuide.Instance.GuideShop_Mall();
                    });
                }
                // 既没有对应道具也不能在商城购买时，如果有提示，就弹提示，没有就弹默认
                else if (!string.IsNullOrEmpty(_notEoughtTip))
                {
                    PopViewManager.Instance.ShowFloatView(_notEoughtTip, 0.5f, 0.0f, false);
                }
                else
                {
                    // Default tip, built from the localized resource name when no custom tip is
                    // given.
                    PopViewManager.Instance.ShowFloatView(Lang.get("_Not_Enough", Lang.get(usePropResType.ToString())), 0.5f, 0.0f, false);
                }
            }
        }

        private void OnUIClosed(params object[] args)
        {
            
        }

        public void ShowHeroSummonWindow(RoleConfig config, CallBack call = null, bool backIsBlack = true)
        {
            // The window reads config, call and backIsBlack by position in this order.
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.HeroSummonWindow, ELoadType.Default, new object[] { config, call, backIsBlack });
        }

        public void OnDispose()
        {
        }
    }
}
