/*
 * Lazily created singleton for the war hall building, which stores soldiers and limits how many
 * can be sent out or received each day. Data is fetched fresh from BuildingManager on every
 * access, and a day-change event zeroes the daily counters. CurTransportMaxNum caps a transport by
 * the idle soldiers, today's remaining allowance and a weight formula parsed from a global
 * definition. WarToDrill asks the server to move stored soldiers into the barracks and updates
 * local counts only in the success callback. Dispose unsubscribes and clears the singleton.
 */
using HonorFore.Asset;
using HonorFore.Graphics;
using System;
using System.Collections.Generic;
using UnityEngine;

using HonorFore.App;
using HonorCore.Misc;
using HonorCore.Time;
using HonorCore.Net;
using HonorFore.Utils;
using DG.Tweening;
using BattleSystem;

namespace GameLib
{
    class WarHallModel: ModelBase
    {
        private static WarHallModel instance;
        public static WarHallModel Inst{
            get{
                if(instance==null){
                    instance = new WarHallModel();
                }
                return instance;
            }
        }
        float x = 1;//运输指数
        float y = 1;//提升指数
        private WarHallModel()
        {
            Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay,ResetEvent);
            // The global definition is split on '+'. Its first number becomes the exponent x and
            // its second the multiplier y used by _fuzhongNum.
            string[] strss = GameUtils.GetGlobalDef (GlobalDef.TransportSolderLoad).Split(new char[]{'+'});
            x = StringUtils.ToFloat(strss[0]);
            y = StringUtils.ToFloat(strss[1]);
        }
		
        //跨天需要重置今天的接收和运输值
        private void ResetEvent(params object[] _Args){
            Data.CurRecieveNum = 0;
            Data.CurTransportNum = 0;
        }
		
		//用于操作的数据层
        public WarHallData Data {
            get{
                return BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WarHall) as WarHallData;
            }
        }
		
        //享用操作层
        public bool IsOpenAssembly {
            get {
                if (Data != null) {
                    if( Data.LV > 0 ){
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
		//今天还可以被运送的数量
        public int TransportLeftNum { get{
                return Data.SolderTransportLimit - Data.CurTransportNum;
            } }
		//今天可以领取的数量
        public int RecieveLeftNum { get{
                return Data.SolderRecieveLimit - Data.CurRecieveNum;
            } }
		//兵营新生成的人数 
        public int SelectNum { get; set; }
        
        public int _fuzhongNum( int freeweightNum =0)
        {
            // The result is freeweightNum raised to the power x, times y, truncated toward zero.
            // For example, x 0.5, y 10 and a weight of 16 give 4 * 10 = 40.
            return (int)(Math.Pow(freeweightNum*1.0,x)*y);
        }
        
        public int CurTransportMaxNum(int freeWeight){
            int ownNum = DrillGroundModel.Inst.Data.IdleSoldierCount;
            int lefts = TransportLeftNum;
            int tempNum = _fuzhongNum(freeWeight);
            // The branches return the smallest of the idle soldiers, the remaining daily allowance
            // and the weight-based amount. For example, 100 idle, 50 left and 70 by weight give
            // 50.
            if (ownNum > lefts) {
                if (lefts >= tempNum) {
                    return tempNum;
                } else {
                    return lefts;
                }
            } else {
                if (ownNum >= tempNum) {
                    return tempNum;
                } else {
                    return ownNum;
                }
            }
        }
		
        public void WarToDrill(){
            int barDrillLeft = DrillGroundModel.Inst.Data.BarracksSurplusCapacity;//兵营剩余的容量
            // With no free barracks space, a message is shown and no request is sent.
            if (barDrillLeft <= 0) {
                PopViewManager.Instance.ShowFloatView(Lang.get("WarHall_1"), 0.5f);
                return;
            }
            int recieveNum = 0;
            // Receives the smaller of the stored soldiers and the free barracks space.
            if (Data.SolderDepostiNum <= barDrillLeft) {
                recieveNum = Data.SolderDepostiNum;
            } else {
                recieveNum = barDrillLeft;
            }
            GameNetBase.getNet<BuildingNet>().WarHallReceive(
                recieveNum,
                ()=>{
                    // Local counts change only after the server confirms. Stored soldiers drop,
                    // idle barracks soldiers and today's received count rise, and then the red
                    // point is refreshed.
                    Data.SolderDepostiNum -= recieveNum;
                    DrillGroundModel.Inst.Data.IdleSoldierCount += recieveNum;
                    Inst.Data.CurRecieveNum += recieveNum;
                    PopViewManager.Instance.ShowFloatView(
                        Lang.get("WarHall_2",
                            new object[] {
                            ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, recieveNum.ToString()),
                            ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, RecieveLeftNum.ToString())
                        }), 0.5f);
                    Main.Inst.GlobalEvent.DispatchEvent(
                        eNameUI.RedPoint_Update,
                        RedPointType.BuildingBubble_WarHall);
                }
                );
        }

        public void OpenPanel(){
            // The not-active message is shown at level 0, and window 1 opens in both cases.
            if (Data.LV == 0) {
                PopViewManager.Instance.ShowFloatView(Lang.get("Common_UnActive"), 0.5f);
            }
            TeamHallWindow.OpenWindow(1);
        }
        
        public List<KeyValuePair<string, string>> GetPromotion(int curlv, bool isShowOffset = true)
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            WarHallData data = BuildingManager.Inst.GetMatchBuildingModel(BuildingSID.WarHall) as WarHallData;

            // When isShowOffset is true, each row shows the gain from curlv to curlv + 1 as '+n'.
            // Otherwise it shows the value at curlv from the getter called with false.
            list.Add(new KeyValuePair<string,string>(Lang.get("BuildingUpgrade_WarHall_1"),isShowOffset?(string.Format("+{0}", data.GetSolderAdditNum(curlv + 1) - data.GetSolderAdditNum(curlv))):data.GetSolderAdditNum(curlv, false).ToString()));
            list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_WarHall_2"), isShowOffset?(string.Format("+{0}", data.GetSolderTransportLimit(curlv + 1) - data.GetSolderTransportLimit(curlv))):data.GetSolderTransportLimit(curlv,false).ToString()));
            list.Add(new KeyValuePair<string, string>(Lang.get("BuildingUpgrade_WarHall_3"), isShowOffset?(string.Format("+{0}", data.GetSolderRecieveLimit(curlv + 1) - data.GetSolderRecieveLimit(curlv))):data.GetSolderRecieveLimit(curlv, false).ToString()));
            return list;
        }
        public override void Dispose()
        {
            base.Dispose();
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnAcrossDay, ResetEvent);
            // Clearing the instance lets the next Inst access build a fresh model that subscribes
            // again.
            instance = null;
        }
    }

}
