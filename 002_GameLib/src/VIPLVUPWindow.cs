/*
 * Shows the VIP level-up popup. OnAwake caches widgets from the window hierarchy, and OnStart
 * records the player's VIP level and the close callback passed as the first start argument. It
 * then calls RefreshView, which builds one row per description of that level. Each row compares
 * the new value with the previous level's value, and rows that did not exist before are
 * highlighted and placed on top. Closing runs the caller's callback first, then closes the window
 * and clears PlayerModel's VipLvUpdate flag.
 */
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorConfig = HonorCore.Config.ConfigManager;
using  HonorCore.Time;
using UnityEngine.Events;
using HonorCore.Misc;
using HonorCore.Config;
using HonorFore.App;
namespace GameLib {
    public class VIPLVUPWindow : AorWindowBase
    {
        /// <summary>
        /// Read from this same transform in OnAwake; only its StartArgs are used, in OnStart.
        /// </summary>
        private AorWindowBase mThisWindowBase;
        // 当前等级
        private Text mOldLV;
        // 目标等级
        private Text mNewLV;
        //Vip描述等级根节点
        private Transform mContent;
        //Vip描述等级预制体
        private GameObject mItemPref;
        //关闭按钮
        private AorButton mCloseBtn;
        //当前的vip等级
        private int mCurrentVIPLV;
        //关闭按钮回调
        private CallBack mCloseCallBack;

        private Transform cacheTras;

        public override void OnAwake()
        {
            base.OnAwake();
            cacheTras = transform;
            mThisWindowBase = cacheTras.GetComponent<AorWindowBase>();
            // Find returns null for a missing path, so every lookup below depends on this exact
            // window prefab layout.
            Transform ContentTras = cacheTras.Find("root/Content");
            mOldLV= ContentTras.Find("VIPChange/Arrow/CurrentVIPLV").GetComponent<Text>();
            mNewLV = ContentTras.Find("VIPChange/Arrow/NextVIPLV").GetComponent<Text>();
            mContent= ContentTras.Find("ScrollRect/Content");
            mItemPref = ContentTras.Find("ScrollRect/ItemPref").gameObject;
            mCloseBtn= cacheTras.Find("root/CloseBtn").GetComponent<AorButton>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            mCloseBtn.onClick.AddListener(OnCloseBtn);
            mCurrentVIPLV = PlayerModel.Inst.VipLv;
            // StartArgs[0] is expected to be a CallBack; the as-cast yields null for any other
            // type, and OnCloseBtn invokes whatever is stored here.
            mCloseCallBack = mThisWindowBase.StartArgs[0] as CallBack;
            RefreshView();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void OnCloseBtn()
        {
            // The callback runs before the window is closed; if it destroys this window, Unity's
            // overloaded equality makes this compare equal to null and the rest is skipped.
            mCloseCallBack();
            if (this == null)
            {
                return;
            }

            ShowWindowManager.Instance.CloseUI(Def.eWindowType.VIPLVUPWindow);
            PlayerModel.Inst.VipLvUpdate = false;
        }
        /// <summary>
        /// 展示VIP升级页面
        /// </summary>
        public void RefreshView(){
            // The new level is the one captured in OnStart, while the old label reads
            // PlayerModel.cacheLv.
            mNewLV.text= Lang.get("Vip_Lv", mCurrentVIPLV);            //状态显示
            mOldLV.text = Lang.get("Vip_Lv", PlayerModel.Inst.cacheLv);            //状态显示

            Dictionary<int, string> CachevipDescDes = new Dictionary<int, string>();//上一等级的描述
            VipConfig ConfigCuData =VIPModel.Inst.GetBaseConfigBy(mCurrentVIPLV);
            // The previous level's rows are keyed by ID, so a level repeating an ID would make
            // Dictionary.Add throw.
            VipConfig ConfigPreData = VIPModel.Inst.GetBaseConfigBy(mCurrentVIPLV-1);
            string[][] VIPDesCur = ConfigCuData.VIPDes;
            string[][] VIPDesPre = ConfigPreData.VIPDes;
            for (int i = 0; i < VIPDesPre.Length; i++)
            {
                string[] desStr = VIPDesPre[i];
                int desSID = StringUtils.ToInt(desStr[0]);
                string desString = desStr[1];
                CachevipDescDes.Add(desSID, desString);
            }
            for (int i = 0; i < VIPDesCur.Length; i++)
            {
                string[] desStr = VIPDesCur[i];
                int desSID = StringUtils.ToInt(desStr[0]);
                var color = Lang.get("SociatyColor_Green", desStr[1]);
                // The row label comes from VIP_LvDesc_Tips plus the ID, and the right-hand value
                // is the new value wrapped in green.
                string strDes = Lang.get("VIP_LvDesc_Tips" + desSID);
                string cacheLv = "0";
                bool isnew = true;
                // An ID absent from the previous level is new, so its label turns green and its
                // left value stays "0". Example: if the previous level lacks ID 7, row 7 shows 0
                // beside the green new value.
                if (!CachevipDescDes.ContainsKey(desSID))
                {
                    strDes = Lang.get("SociatyColor_Green", strDes);
                }                
                else
                {
                    cacheLv = CachevipDescDes[desSID].ToString();
                    isnew = false;
                }
                AddOneDesc(strDes, cacheLv, color, isnew);   
            }
        }
        /// <summary>
        /// 添加 vip等级描述
        /// </summary>
        void AddOneDesc(string des, string _LeftString, string _RightString,bool isNew)
        {
            // Clones the hidden mItemPref row under mContent through the AddChild helper.
            GameObject tempItemObj = mItemPref.AddChild(mContent,true);  
            //新加的条目放在前面
            if (isNew)
            {
                // Moving each new row to the front reverses new rows among themselves: new IDs A
                // then B end up as B, A, followed by the carried-over rows in config order.
                tempItemObj.transform.SetAsFirstSibling();
            }
            Text msgContent = tempItemObj.transform.Find("Arrow/Des").GetComponent<AorText>();   //描述
            Text leftString = tempItemObj.transform.Find("Arrow/LeftWord").GetComponent<AorText>();   //描述
            Text rightString = tempItemObj.transform.Find("Arrow/RightWord").GetComponent<AorText>();   //描述
            msgContent.text = des;
            leftString.text = _LeftString;
            rightString.text = _RightString;
        }
    }
}
