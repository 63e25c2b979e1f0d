/*
 * Holds one guild help request raised by the local player and turns it into display text. The
 * queue type picks the text: main building upgrades read BuildingConfig by FunctionSID, technology
 * and city defence read names from their own models, and barracks and the Invalides type use
 * localized Lang strings. IsLVupDesc, GetTitleDesc and the private mDesc each check the main
 * building first and then switch over the remaining BuildingSID values. Upgrade text shows
 * CurLvOrNum as the current level and CurLvOrNum + 1 as the next. Progress pairs the local help
 * count with the shared SociatySupportModel limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using HonorCore.Config;

namespace GameLib
{
    /// <summary>
    /// 求助数据(自己的)..
    /// </summary>
    public class SociatySupportItemMyself
    {
        public int SID;//建筑Sid拥有者是UID,建筑SID. 
        public string AskerUID;//请求者UID.
        public string AskerName;//将城，建筑,名字.
        /// <summary>
        /// 被促进的建筑SID.
        /// </summary>
        public int QueueType;//UpBuilding = 1, UpTech = 32201,//队列类型也是建筑的功能SID.
        
        public int FunctionSID;// 被促进的功能SID.
        /// <summary>
        /// Current level for upgrade types, to which the text adds 1 for the target level; barracks
        /// and the Invalides type pass it raw into their Lang format.
        /// </summary>
        public int CurLvOrNum;
        public int HasHelpCount;//已经帮助了t多少次.
        public bool HasClicked;//我是否点击过.



        public string Progress
        {
            get
            {
                string _result = "";
                // For example, 3 helps against a limit of 10 gives "3/10"; the limit is read on
                // every call, so it follows later changes in the model.
                _result = HasHelpCount + "/"+SociatySupportModel.Inst. TotalCanSupportCount ;
                return _result;   
            }
        }
        /// <summary>
        /// Returns true only when the list holds an upgrade target such as "NameLv.5". Barracks
        /// return false with an empty list, the Invalides type returns false yet adds a localized
        /// line, and unknown types add "Data Error", so callers should check both the result and
        /// the list.
        /// </summary>
        public bool IsLVupDesc(out List<string> _OutString)
        {
            _OutString = new List<string>();
            // Main building is handled before the switch, so the switch never sees it; the
            // returned config is used without a null check, so FunctionSID must name an existing
            // BuildingConfig.
            if (QueueType == (int)BuildingSID.MainBuilding) //主城.
            {
                var _config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID, null);
                // With CurLvOrNum 4 this adds "NameLv.5", with no space between name and level.
                _OutString.Add(_config.Name + "Lv." + (CurLvOrNum+1));
                return true;
            }

            // The cast is not validated, so any value outside the named cases falls to default.
            var _type = (BuildingSID)QueueType ;
            switch (_type)
            {
                case BuildingSID.TechnologyAcademy:
                {//科技学院.                   
                    var _name = TechnologyModel.Instance.GetConfig(FunctionSID).name;
                    var _Lv = CurLvOrNum;
                    _OutString.Add(_name + "Lv." + (_Lv + 1));
                    return true;
                }
                case BuildingSID.Barrack:
                {//兵营.
                    return false;
                }

                case BuildingSID.Invalides:
                {//出征膜拜.   
                    _OutString.Add(Lang.get("QueueSpeed_Title1",CurLvOrNum));
                    return false;
                }


                case BuildingSID.DefensiveWall:
                {// 城防军...
                    var _name = CityDefenceModel.Instance.GetConfig(FunctionSID).name ;
                    var _Lv = CurLvOrNum;
                    _OutString.Add(_name + "Lv." + (_Lv + 1));
                    return true;
                }

                default:
                {
                    _OutString.Add("Data Error");
                    return false;
                }
            }
             
        }

        /// <summary>
        /// Builds a from→to heading, e.g. CurLvOrNum 4 gives "NameLv.4→Lv.5"; barracks and the
        /// Invalides type use Title2 and Title1, and unknown types return an empty string rather
        /// than "Data Error".
        /// </summary>
        public string GetTitleDesc()
        {
            string _val = "";
            if (QueueType == (int)BuildingSID.MainBuilding)//主城.
            {
                var _config = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID, null);
                _val =_config.Name+ "Lv." + (CurLvOrNum ) + "→Lv." + (CurLvOrNum + 1); 
                return _val;
            }

            var _type = (BuildingSID)QueueType;
            switch (_type)
            {
                case BuildingSID.TechnologyAcademy:
                    {//科技学院.                   
                        var _name = TechnologyModel.Instance.GetConfig(FunctionSID).name;
                        var _Lv = CurLvOrNum;
                        _val = _name + "Lv." + (_Lv)+ "→Lv." + (_Lv + 1);
                        return _val;
                    }
                case BuildingSID.Barrack:
                    {//兵营.
                        _val = Lang.get("QueueSpeed_Title2", CurLvOrNum);
                        return _val;
                    }

                case BuildingSID.Invalides:
                    {//教堂,出征膜拜.   
                        _val = Lang.get("QueueSpeed_Title1", CurLvOrNum);
                        return _val;
                    }


                case BuildingSID.DefensiveWall:
                {// 城防军...
                    var _name = CityDefenceModel.Instance.GetConfig(FunctionSID).name;
                    var _Lv = CurLvOrNum;
                    _val = _name + "Lv." + (_Lv) + "→Lv." + (_Lv + 1);
                    return _val;
                }

                default:
                     
                    return _val;
            }
        }



        /// <summary>
        /// Like GetTitleDesc but repeats the name on both sides, e.g. "NameLv.4→NameLv.5"; main
        /// building goes through GetBuildingUpgradeDesc instead.
        /// </summary>
        private string mDesc
        {
            get
            {
                string _des = "";
                if (QueueType == (int)BuildingSID.MainBuilding)//主城.
                {
                    _des = GetBuildingUpgradeDesc();
                    return _des;
                }

                var _type = (BuildingSID)QueueType;
                switch (_type)
                {
                    case BuildingSID.TechnologyAcademy:
                    {//科技学院.                   
                        var _name = TechnologyModel.Instance.GetConfig(FunctionSID).name;
                        var _Lv = CurLvOrNum;
                        _des = _name + "Lv." + (_Lv) + "→"
                               + _name + "Lv." + (_Lv + 1); 
                        return _des;
                    }

                    case BuildingSID.Barrack:
                    {//兵营.
                           _des = Lang.get("QueueSpeed_Title2", CurLvOrNum);
                        return _des;
                    }

                    case BuildingSID.Invalides:
                    {//教堂,出征膜拜.   
                            _des = Lang.get("QueueSpeed_Title1", CurLvOrNum);
                        return _des;
                    }


                    case BuildingSID.DefensiveWall:
                    {// 城防军...
                        var _name = CityDefenceModel.Instance.GetConfig(FunctionSID).name;
                        var _Lv = CurLvOrNum;
                        _des = _name + "Lv." + (_Lv) + "→"
                               + _name + "Lv." + (_Lv + 1);
                        return _des;
                    }

                    default:
                        return _des;
                }
            }
        }
        private string GetBuildingUpgradeDesc()
        {
            BuildingConfig _config = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(this.FunctionSID, null);
            // Only the first name gets a colon: CurLvOrNum 2 gives "Name:Lv.2→NameLv.3".
            return _config.Name + ":Lv." + (CurLvOrNum) + "→" + _config.Name + "Lv." + (CurLvOrNum + 1);
        }

    }
}
