/*
 * Holds one help request from another guild member, with the asker's icon style, for display in
 * SociatySupportOtherItem. It formats text only for main building and technology queue types,
 * using BuildingConfig by FunctionSID or TechnologyModel names, and shows CurLvOrNum + 1 as the
 * target level.
 */
using UnityEngine;
using System;
using HonorCore.Config;


namespace GameLib
{
    /// <summary>
    /// 其他人的建筑，和出征，期望.  
    /// </summary>
    public class SociatySupportOtherItemData  
    {
        public int SID;//建筑Sid拥有者是UID,建筑SID.  
        public string AskerUID;//请求者UID.  
        public string AskerName;//名字.  
        /// <summary>
        /// Passed to UserIconModel.Inst.GetIcon to get the image the row loads.
        /// </summary>
        public long  IconStyle;//头像.  
        public int QueueType;//UpBuilding = 1, UpTech = 32201,//  
        //队列类型也是建筑的功能SID.  
        public int FunctionSID; // 被促进的功能SID.  
        public int CurLvOrNum;
        public int HasHelpCount;
        /// <summary>
        /// Set to true when the row's button is clicked; the row passes it to
        /// SetGrayWithInteractable.
        /// </summary>
        public bool HasClicked;//我是否点击过. 



        public bool IsTec//是否是科技.  
        {
            get
            {
                return QueueType == (int)BuildingSID.TechnologyAcademy;
            }
        }


        public string Progress
        {
            get
            {
                string _result = ""; 
                _result = HasHelpCount + "/" + SociatySupportModel.Inst.TotalCanSupportCount;
                return _result;

            }
        }
        /// <summary>
        /// 获取是建筑，还是科技.  
        /// </summary>
        /// <returns></returns>
        public bool IsLVupDesc(out string _OutString)
        {

            #region
            if (QueueType == (int)BuildingSID.MainBuilding)
            {
                var _config = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID,null) ;
                _OutString = _config.Name + "Lv." + (CurLvOrNum + 1);
                return true;
            }

            if (QueueType == (int)BuildingSID.TechnologyAcademy)
            {
                var _name = TechnologyModel.Instance.GetConfig(FunctionSID).name;
                var _Lv = CurLvOrNum ;
                _OutString = _name + "Lv." + (_Lv + 1);
                return true;
            }
            #endregion


            _OutString = "Data Error";
            return false;
        }
        /// <summary>
        /// Types other than main building and technology return an empty string; otherwise
        /// CurLvOrNum 4 gives e.g. "NameLv.4→Lv.5".
        /// </summary>
        public string GetTitleDesc()
        {
            string _val = "";

            if (QueueType == (int)BuildingSID.MainBuilding)
            {
                var _config = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID, null);
                _val = _config.Name + "Lv." + (CurLvOrNum) + "→Lv." + (CurLvOrNum + 1);
                return _val;
            }
            if (QueueType == (int)BuildingSID.TechnologyAcademy)
            {
                var _name = TechnologyModel.Instance.GetConfig(FunctionSID).name;
                var _Lv = CurLvOrNum;
                _val = _name + "Lv." + (_Lv) + "→Lv." + (_Lv + 1);
                return _val;
            }

            return _val;
        }


    }
}
