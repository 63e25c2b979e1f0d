/*
 * Holds one help request for a list row and formats it. Only main building and technology queue
 * types produce text: main building reads BuildingConfig by FunctionSID and technology reads its
 * name from TechnologyModel. Every other type gives "Data Error" from IsLVupDesc and an empty
 * string from GetTitleDesc. IsTec lets the row tell technology apart from the other request types.
 */
using UnityEngine;
using System;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 自己的求助数据,用于被求助者界面显示个列表项.
    /// </summary>
    public class SociatySupportMyselfItemData  
    {
        public int SID;//建筑Sid拥有者是UID,建筑SID. 
        public string AskerUID;//请求者UID.
        public string AskerName;//名字.
        public int QueueType;//被促进的建筑SID.
        public int FunctionSID;// 被促进的功能SID.
        public int CurLvOrNum;
        public int HasHelpCount;
        public bool HasClicked;
         

        public bool IsTec //是否是科技.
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
                // Reads the guild-wide limit from SociatySupportModel on each call, e.g. "2/10".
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
            if (QueueType == (int)BuildingSID.MainBuilding)
            {
                // The config is used without a null check, so FunctionSID must name an existing
                // BuildingConfig.
                var _config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID, null);
                _OutString = _config.Name + "(Lv." + (CurLvOrNum + 1) + ")";
                return true;

            }
            if (QueueType == (int)BuildingSID.TechnologyAcademy)
            {
                var _name = TechnologyModel.Instance.GetConfig(FunctionSID).name;
                var _Lv = CurLvOrNum ;
                _OutString = _name + "(Lv." + (_Lv + 1)+")";
                return true;
            }


            _OutString = "Data Error";
            return false;
        }
        /// <summary>
        /// Shows current and next level, e.g. "NameLv.4→Lv.5"; types other than main building and
        /// technology return an empty string.
        /// </summary>
        public string GetTitleDesc()
        {
            string _val = "";

            if (QueueType == (int)BuildingSID.MainBuilding)
            {
                var _config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID, null);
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
