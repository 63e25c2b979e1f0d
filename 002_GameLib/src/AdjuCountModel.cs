/*
 * Keeps the settings for one count-selection window in a single shared instance. OpenPanel stores
 * the shown item, a maximum count, a button label, a confirm callback, an optional cost item and
 * an optional cost function, then asks ShowWindowManager to open AdjuCountWindow.
 */
using HonorCore;
using System;

namespace GameLib {
    public class AdjuCountModel{
        public static AdjuCountModel Inst {
            get {
                if (instance == null) {
                    instance = new AdjuCountModel();
                }
                return instance;
            }
        }
        static AdjuCountModel instance; 
        // 显示的物品信息
        ItemData showdata;
        public ItemData ShowData {
            get {
                return showdata;
            }
        }
        //最大数量
        int maxCount;
        public int MaxCount {
            get {
                return maxCount;
            }
        }
        //消耗物品
        ItemData costData;
        public ItemData CostData {
            get {
                return costData;
            }
        }
        //按钮名字
        public string btnName;
        public Func<int, int> CostFunc;
        public Action<ItemData,int> sureClick;
        public int nowChooseCount;


        /// <summary>
        /// Arguments are positional: [0] shown item, [1] max count, [2] button label, [3] confirm
        /// callback, [4] cost item, [5] cost function. Slots that are not passed keep their earlier
        /// values. nowChooseCount goes back to 1 even when no arguments are given.
        /// </summary>
        public void InitData(params object[] arg) {
            nowChooseCount = 1;
            if (arg == null || arg.Length == 0) {
                return;
            }
            if (!(arg[0] is ItemData)) {
                Log.Warning("传入参数错误");
            }

            showdata = arg[0] as ItemData;
            if (arg.Length > 1) {
                // Unboxing needs a boxed int here; any other type throws InvalidCastException.
                maxCount = (int)arg[1];
            }
            if (arg.Length > 2) {
                btnName = arg[2] as string;
            }
            if (arg.Length > 3) {
                sureClick = arg[3] as Action<ItemData,int>;
            }
            if (arg.Length > 4) {
                costData = arg[4] as ItemData;
            }
            if (arg.Length > 5) {
                CostFunc = arg[5] as Func<int, int>;
            }
        }
        /// <summary>
        /// Leaves btnName and nowChooseCount as they are.
        /// </summary>
        public void ClearData() {
            showdata = null;
            maxCount = 0;
            costData = null;
            CostFunc = null;
            sureClick = null;
        }

        public void OpenPanel(ItemData data, int count, string btnName,Action<ItemData,int> sureBtn,ItemData ShowItem=null,Func<int,int> calcCost=null) {

            // ShowItem fills the cost-item slot and calcCost fills the cost-function slot,
            // matching InitData's positions.
            InitData(data, count, btnName,sureBtn,ShowItem,calcCost);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.AdjuCountWindow);
        }

    }
}
