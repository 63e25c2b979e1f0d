/*
 * Holds the client-side state of one building: its config SID, level, optional linked role and
 * resource-output timer. It derives per-level values from its BuildingConfig, such as model,
 * output, storage, flourish, lord experience and upgrade and dismantle times, and applies
 * attribute and role buffs through AddAttrModel and GameUtils. Upgrade prerequisites are checked
 * by asking BuildingManager for every building of the required type and comparing their levels.
 * Queue states come from MSGQuequeManager. Changing LV dispatches global events. Upgrade and
 * Reduce keep FlourishModel in step, and the timer added by the OutputStartTime setter is removed
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorFore.App;
using HonorCore.XLua;
using HonorCore;
using UnityEngine;

namespace GameLib
{
    [CSLuaType]
    public class BuildingItemData
    {
        /// <summary>
        /// Cached config for the current SID. Null means it is reloaded on the next ConfigData
        /// read; the SID setter resets it to null.
        /// </summary>
        private BuildingConfig mConfig;
        public BuildingConfig ConfigData
        {
            get
            {
                // Lazy load, so an instance created with the empty constructor and given a SID
                // later still resolves its config.
                if (mConfig == null)
                {
                    mConfig = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(SID);
                }

                return mConfig;
            }

            private set
            {
                mConfig = value;
            }
        }

        public BuildingType BuildingType { get { return (BuildingType)ConfigData.Type; } }
        /// <summary>
        /// When true, ReduceFlourish removes no flourish for this building.
        /// </summary>
        public bool IsFake; //是否假数据，所有属性都是配置表上配的
        /// <summary>
        /// Its political power adds a speed bonus in GetOutputSumNum_WithPromotion and
        /// GetLinkRoleAddSpeedPercent.
        /// </summary>
        public RoleData LinkRole; //不为空代表本建筑连接上了角色

        /// <summary>
        /// -1 marks no building; Reduce sets it back to -1.
        /// </summary>
        private long mSID = -1;
        public BuildingItemData()
        {
        }
        public BuildingItemData(long sid)
        {
            SID = sid;
            // SID must be assigned before ConfigData, because the SID setter clears the cached
            // config.
            ConfigData = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(SID);
        }

        public BuildingItemData(long _SID, bool _IsFakeData)
        {
            SID = _SID;
            IsFake = _IsFakeData;
            ConfigData = ConfigManager.Instance.GetConfigFromDic<BuildingConfig>(SID);
        }
        /// <summary>
        /// 建筑SID 在配置表上有对应的sid (之前叫ID)
        /// </summary>
        public long SID
        {
            get
            {
                return mSID;
            }
            set
            {
                // Changing SID drops the cached config, so the next ConfigData read loads the new
                // SID's entry.
                mSID = value;
                //reset
                ConfigData = null;
            }
        }
        protected int mLV = 0;
        public int LV
        {
            get
            {
                return mLV;
            }
            set
            {
                // Every assignment dispatches the level-change events, even one that leaves the
                // value unchanged; Upgrade and Reduce rely on this.
                mLV = value;
                OnLvChange();
            }
        }

        private int mOutputStartTime;
        public int OutputStartTime
        {
            get
            {
                return mOutputStartTime;
            }
            set
            {
                mOutputStartTime = value;
                // Delay until the harvest bubble refresh, computed in GetSecondTime units. For
                // example, start 1000 and now 2500 give 1000 + 3000 + 2 - 2500 = 1502. Each
                // assignment adds another timer; Dispose removes them by callback.
                int _DelayTime = OutputStartTime + 3000 + 2 - HonorCore.Time.TimeKit.GetSecondTime();
                HonorCore.Time.TimerManager.AddTimer(_DelayTime, ResHarvestEventCallBack, true, false);
            }
        }

        /// <summary>
        /// Asks the red-point system to refresh this building's resource bubble.
        /// </summary>
        public void ResHarvestEventCallBack()
        {
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Resource, SID);
        }

        private int mStorageCapacity;
        public int StorageCapacity
        {
            get
            {
                return mStorageCapacity;
            }
            set
            {
                mStorageCapacity = value;
            }
        }

        public int GetMaxLV()
        {
            return ConfigData.MaxLV;
        }

        public string GetName()
        {
            return ConfigData.Name;
        }

        /// <summary>
        /// 获取生产速度
        /// </summary>
        /// <param name="lv">根据某个等级求生产速度</param>
        /// <param name="lv">不传值就以当前LV为默认值</param>
        /// <returns></returns>
        public int GetBuildingSpeed(int lv = -1)
        {
            // -1 (the default) means the current level. Level 0 or below reads entry 0, and level
            // n reads entry n-1 when it exists; a level past the table returns 0. For example, lv
            // 3 with 5 entries returns BuildSpeed[2], and lv 6 returns 0.
            lv = lv < 0 ? mLV : lv;
            if (lv <= 0 && ConfigData.BuildSpeed.Length != 0)
            {
                return ConfigData.BuildSpeed[0];
            }
            else if (ConfigData.BuildSpeed.Length > lv - 1)
            {
                return ConfigData.BuildSpeed[lv - 1];
            }

            return 0;
        }

        /// <summary>
        /// 获取角色加成倍率
        /// </summary>
        /// <returns></returns>
        public double GetLinkRoleAddSpeedPercent()
        {
            // 0 when no role is linked.
            double _AddPercent = 0;
            if (LinkRole != null)
            {
                _AddPercent = GameUtils.LinkRoleSpeedPercent(LinkRole.CurrentPoliticalPower);
            }

            return _AddPercent;
        }

        /// <summary>
        /// 获取描述
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            return ConfigData.Description;
        }

        public string GetIcon()
        {
            return ConfigData.IconAndModel[0];
        }

        public string GetBuildingModel()
        {
            // With several models, level n shows model n-1 and level 0 shows the first. A single
            // model is shared by every level.
            if (ConfigData.BuildingModel.Length > 1)
            {
                if (LV == 0)
                {
                    return ConfigData.BuildingModel[0];
                }
                else
                {
                    return ConfigData.BuildingModel[LV - 1];
                }
            }
            else
            {
                return ConfigData.BuildingModel[0];
            }
        }


        public float[] GetUpgradeViewCameraOffset()
        {
            return ConfigData.UpgradeViewCameraOffset;
        }

        public float[] GetUpgradeEffectOffset()
        {
            return ConfigData.UpgradeEffectOffset;
        }

        public float GetUpgradeViewCameraFov()
        {
            return ConfigData.UpdragdeViewCameraFov;
        }

        public bool IsUnLock()
        {
            return LV > 0;
        }

        /// <summary>
        /// Uses only the first row of LVLimitBuildingType, [building type, required level]. The
        /// building can be unlocked once any building of that type reaches the level. Throws if
        /// BuildingManager lists no building of that type. The reported name comes from the first
        /// listed building's config.
        /// </summary>
        public bool IsCanUnlock(out string _LVLimitName, out int _LVLimitLV)
        {
            //角色升级条件
            int _BuildingType = ConfigData.LVLimitBuildingType[0][0];
            int _LVLimit = ConfigData.LVLimitBuildingType[0][1];
            List<BuildingSID> _LeadBuildingList = BuildingManager.Inst.GetTypeBuildingSIDS(_BuildingType);
            if (_LeadBuildingList.Count == 0)
            {
                throw new Exception("请去BuildingManager GetTypeBuildingSIDS添加对应建筑");
            }
            _LVLimitName = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((long)_LeadBuildingList[0]).Name;
            _LVLimitLV = _LVLimit;
            bool isCan = false;
            for (int i = 0; i < _LeadBuildingList.Count; i++)
            {
                BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_LeadBuildingList[i]);
                if (_Building != null && _Building.LV >= _LVLimit)
                {
                    isCan = true;
                    break;
                }
            }

            return isCan;
        }

        /// <summary>
        /// Same test as the overload above, but an empty list of buildings of the required type
        /// simply returns false.
        /// </summary>
        public bool IsCanUnlock()
        {
            //角色升级条件
            int _BuildingType = ConfigData.LVLimitBuildingType[0][0];
            int _LVLimit = ConfigData.LVLimitBuildingType[0][1];
            List<BuildingSID> _LeadBuildingList = BuildingManager.Inst.GetTypeBuildingSIDS(_BuildingType);

            bool isCan = false;
            for (int i = 0; i < _LeadBuildingList.Count; i++)
            {
                BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_LeadBuildingList[i]);
                if (_Building != null && _Building.LV >= _LVLimit)
                {
                    isCan = true;
                    break;
                }
            }

            return isCan;
        }

        public bool IsInMaxLV()
        {
            return LV >= GetMaxLV();
        }

        /// <summary>
        /// Cost rows for going up from the current LV, looked up in ResourceCostModel by the
        /// config's cost id. BuildingAccountingCenter reads each row as [item id, amount].
        /// </summary>
        public long[][] GetUpgradeResourceCost()
        {
            long tempID = ConfigData.UpgradeResourceCost;
            return ResourceCostModel.Instance.GetResourceCost(tempID, LV);
        }

        //获取升级时间消耗
        public int GetConfigUpgradeTimeCost()
        {
            // Entry LV holds the time to reach the next level. Levels past the table reuse the
            // last entry; for example, LV 12 with 10 entries reads index 9.
            int UpgradeTimeCost = 0;
            if (LV >= ConfigData.UpgradeTimeCost.Length)
            {
                UpgradeTimeCost = ConfigData.UpgradeTimeCost[ConfigData.UpgradeTimeCost.Length - 1];
            }
            else
            {
                UpgradeTimeCost = ConfigData.UpgradeTimeCost[LV];
            }

            return UpgradeTimeCost;
        }

        public int GetConfigBeforeUpgradeTimeCost()
        {
            int UpgradeTimeCost = 0;
            // The step that led to the current level is entry LV-1. A building at level 0 has
            // none, so it returns 0.
            if (LV == 0)
            {
                return 0;
            }
            else
            {
                UpgradeTimeCost = ConfigData.UpgradeTimeCost[LV - 1];
            }

            return UpgradeTimeCost;
        }

        public int GetUpgradeTimeAfterBuff()
        {
            int _UpgradeTime = 0;
            // Applies upgrade-queue speed buffs to the configured time for the next level.
            _UpgradeTime = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.BuildingUpgrade, GetConfigUpgradeTimeCost());
            return _UpgradeTime;
        }
		
        public int GetDismantleTimeAfterBuff()
        {
            int useSecond = 0;
            // Time already spent in a running dismantle queue is subtracted. For example, 600
            // configured with 150 spent leaves 450.
            MSGQueueItemData _queueData = MSGQuequeManager.Inst.GetMSGQueue(SID, MSGQueueType.BuildingDismantle);
            if(_queueData!=null)
            {
                useSecond = _queueData.SpendTime;
            }

            int _DismantleTime = ConfigData.DissTimeCost[LV - 1] - useSecond;
            return _DismantleTime;
        }
        public string GetUpgradeAnimation()
        {
            return ConfigData.UpgradeAnimation;
        }
        /// <summary>
        /// 获取对应LV的繁荣度
        /// </summary>
        public int GetAwardcasfactor(int lv, bool isShowOffset)
        {
            // With isShowOffset false, the value of level lv sits at index lv-1 and level 0 gives
            // 0. With true, index lv is read, which is the next level's value. The index is
            // clamped into the table; for example, lv 3 reads index 2 or 3, and lv 20 with 10
            // entries reads 9.
            if (lv == 0 && !isShowOffset)
            {
                return 0;
            }
            else
            {
                lv = Mathf.Clamp(isShowOffset ? lv : lv - 1, 0, ConfigData.Awardcasfactor.Length - 1);
                return ConfigData.Awardcasfactor[lv];
            }
        }

        /// <summary>
        /// 获取对应LV的领主经验增加量
        /// </summary>
        /// <param name="lv"></param>
        /// <param name="isShowOffset"></param>
        /// <returns></returns>
        public int GetLordAddEXP(int lv, bool isShowOffset)
        {
            // Same indexing rules as GetAwardcasfactor, applied to the lord experience table.
            if (lv == 0 && !isShowOffset)
            {
                return 0;
            }
            else
            {
                lv = Mathf.Clamp(isShowOffset ? lv : lv - 1, 0, ConfigData.LordAddEXP.Length - 1);
                return ConfigData.LordAddEXP[lv];
            }
        }

        /// <summary>
        /// 获取产出类型
        /// 1 金币，2 设计图，3 资材田，4 资材山，5 粮田，6 铁矿，7 石矿，8 木材vv
        /// </summary>
        public int GetOutputType()
        {
            return ConfigData.OutputType;
        }

        /// <summary>
        /// 获取对应LV每小时的产量
        /// </summary>
        public int GetOutputRate(int lv, bool _IsAddPromotion = true)
        {
            // Level 0 yields 0. Other levels are clamped to 1..length and read at lv-1; for
            // example, lv 15 with 10 entries reads OutputRate[9]. The promotion step applies
            // attribute and linked-role bonuses.
            if (lv == 0)
            {
                return 0;
            }
            else
            {
                lv = Mathf.Clamp(lv, 1, ConfigData.OutputRate.Length);
                int rate = ConfigData.OutputRate[lv - 1];
                rate = _IsAddPromotion ? GetOutputSumNum_WithPromotion((BuildingSID)ConfigData.id, rate) : rate;
                return rate;
            }
        }

        /// <summary>
        /// 获取对应LV的存储上限
        /// </summary>
        public int GetStorageLimit(int lv, bool _IsAddPromotion = true)
        {
            if (lv == 0)
            {
                return 0;
            }
            else
            {
                // Same clamping as GetOutputRate. The promotion step applies only the storage
                // attribute buffs for this building category.
                lv = Mathf.Clamp(lv, 1, ConfigData.StorageLimit.Length);
                int rate = ConfigData.StorageLimit[lv - 1];
                if (_IsAddPromotion)
                {
                    rate = GetStorageSumNum_WithPromotion((BuildingSID)ConfigData.id, rate);
                }
                return rate;
            }

        }
        /// <summary>
        /// 获取对应LV资源从 零到满所需时间 
        /// </summary>
        public int GetNullToFullOutputTime()
        {
            // A zero rate means the storage never fills, reported as Int32.MaxValue.
            int _OutputRate = GetOutputRate(LV, true);
            if (_OutputRate == 0)
            {
                return Int32.MaxValue;
            }

            // Storage divided by the hourly rate, scaled by ONE_HOUR_SECOND. The product is taken
            // in long so a large storage cannot overflow int. For example, storage 10000 at 2000
            // per hour gives 5 × ONE_HOUR_SECOND.
            return (int)((long)GetStorageLimit(LV, true) * GameUtils.ONE_HOUR_SECOND / _OutputRate);
        }

        /// <summary>
        /// 获取生产资源
        /// </summary>
        /// <param name="sid">BuildingSID为输入类型</param>
        /// <param name="originAttr">产线或资源点初始资源数量</param>
        /// <param name="isNeedAddLinkRole">是否计算 和属性值</param>
        /// <param name="extralPerc">额外加成属性百分比值 (1 - 100)</param>
        /// <returns></returns>
        public int GetOutputSumNum_WithPromotion(BuildingSID sid, int originAttr, bool isNeedAddLinkRole = true, double extralPerc = 0)
        {
            double tempSum = originAttr;
            List<AddAttrType> attrTypes = new List<AddAttrType>();
            if (BuildingManager.Inst.IsCroplandBuilding(sid))
            {
                attrTypes.Add(AddAttrType.Forage_Output);
                attrTypes.Add(AddAttrType.Benefit_CityResource);
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originAttr, attrTypes);
            }
            else if (BuildingManager.Inst.IsIronMineBuilding(sid))
            {
                attrTypes.Add(AddAttrType.Iron_Output);
                attrTypes.Add(AddAttrType.Benefit_CityResource);
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originAttr, attrTypes);
            }
            else if (BuildingManager.Inst.IsStonePitBuilding(sid))
            {
                attrTypes.Add(AddAttrType.Mineral_Output);
                attrTypes.Add(AddAttrType.Benefit_CityResource);
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originAttr, attrTypes);
            }
            else if (BuildingManager.Inst.IsHouseBuilding(sid))
            {
                // Houses get only the coin output buff, without Benefit_CityResource.
                attrTypes.Add(AddAttrType.Coin_Output);
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originAttr, attrTypes);
            }
            else if (BuildingManager.Inst.IsSawmillBuilding(sid))
            {
                attrTypes.Add(AddAttrType.Wood_Output);
                attrTypes.Add(AddAttrType.Benefit_CityResource);
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originAttr, attrTypes);
            }

            if (isNeedAddLinkRole)
            {
                if (LinkRole != null)
                {
                    tempSum += originAttr * GameUtils.LinkRoleSpeedPercent(LinkRole.CurrentPoliticalPower);
                }
            }

            tempSum += originAttr * extralPerc;
            return (int)tempSum;
        }


        /// <summary>
        /// 获取对应LV每小时的产量 给展示用的
        /// </summary>
        public int GetOutputRateForShow(RoleData _Role = null)
        {
            // Preview rate for display. Without a role, the buffs exclude the currently linked
            // role. With a role, that role's percent is passed as the extra bonus, so the figure
            // shows the candidate role instead of LinkRole.
            if (LV == 0)
            {
                return 0;
            }
            else
            {
                int rate = ConfigData.OutputRate[LV - 1];
                if (_Role == null)
                {
                    rate = GetOutputSumNum_WithPromotion((BuildingSID)ConfigData.id, rate, false);
                }
                else
                {
                    double linkRolePer = GameUtils.LinkRoleSpeedPercent(_Role.CurrentPoliticalPower);
                    rate = GetOutputSumNum_WithPromotion((BuildingSID)ConfigData.id, rate, false, linkRolePer);
                }
                return rate;
            }
        }

        public int GetStorageSumNum_WithPromotion(BuildingSID sid, int originAttr)
        {
            // Picks the storage attribute for this building category. Houses and any other
            // unlisted category keep originAttr.
            double tempSum = originAttr;
            if (BuildingManager.Inst.IsCroplandBuilding(sid))
            {
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(tempSum, AddAttrType.Storage_Maximum_Forage);
            }
            else if (BuildingManager.Inst.IsIronMineBuilding(sid))
            {
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(tempSum, AddAttrType.Storage_Maximum_Iron);
            }
            else if (BuildingManager.Inst.IsStonePitBuilding(sid))
            {
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(tempSum, AddAttrType.Storage_Maximum_Mineral);
            }
            else if (BuildingManager.Inst.IsSawmillBuilding(sid))
            {
                tempSum = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence(tempSum, AddAttrType.Storage_Maximum_Wood);
            }

            return (int)tempSum;
        }

        public int[] GetNameShowOffset()
        {
            return ConfigData.NameShowOffset;
        }

        public int[] GetFunctionShowOffset()
        {
            return ConfigData.FunctionShowOffset;
        }

        public int GetFunctionShowScale()
        {
            return ConfigData.ShowItemScale;
        }



        public string GetFunctionCircleIconPath(int index = 0)
        {
            return ConfigData.FunctionIconPath[index];
        }

        /// <summary>
        /// 获取建筑NPC形象id
        /// </summary>
        public long[] GetNPCID()
        {
            return ConfigData.NPCID;
        }

        public long GetCircleFunctionAudioID()
        {
            return ConfigData.AudioId;
        }

        /// <summary>
        /// 升级
        /// </summary>
        public void Upgrade()
        {
            // Raising LV fires OnLvChange first. The flourish update then uses the new level's
            // factor.
            LV += 1;
            UpdateFlourish();
        }

        /// <summary>
        /// 拆除
        /// </summary>
        public void Reduce()
        {
            // Flourish has to be removed while SID and LV still describe the building, since
            // ReduceFlourish reads both. Afterwards SID is -1, LV is 0 and the level-change events
            // carry SID -1.
            ReduceFlourish();
            SID = -1;
            LV = 0;
            FlourishModel.Instance.UpdateMaxPoint();
        }

        /// <summary>
        /// 能否升级
        /// </summary>
        public bool IsCanPromoteLV(out string _LVLimitName, out int _LVLimitLV)
        {
            // Interactive buildings follow only the unlock rule and can be promoted only from
            // level 0. Other buildings take their requirement from LVLimitBuildingType row LV; for
            // example, LV 2 uses row 2 for going to level 3. At max level the out values are
            // filled through IsCanUnlock and false is returned.
            if (BuildingManager.Inst.IsInteractiveBuilding((BuildingSID)SID))
            {
                bool isCan = IsCanUnlock(out _LVLimitName, out _LVLimitLV);
                if (LV != 0)
                {
                    isCan = false;
                }
                return isCan;
            }
            else
            {
                if (LV >= ConfigData.MaxLV)
                {
                    IsCanUnlock(out _LVLimitName, out _LVLimitLV);
                    return false;
                }

                int _BuildingType = ConfigData.LVLimitBuildingType[LV][0];
                int _LVLimit = ConfigData.LVLimitBuildingType[LV][1];
                List<BuildingSID> _LeadBuildingList = BuildingManager.Inst.GetTypeBuildingSIDS(_BuildingType);
                _LVLimitName = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((long)_LeadBuildingList[0]).Name;
                _LVLimitLV = _LVLimit;
                bool isCan = false;
                for (int i = 0; i < _LeadBuildingList.Count; i++)
                {
                    BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_LeadBuildingList[i]);
                    if (_Building != null && _Building.LV >= _LVLimit)
                    {
                        isCan = true;
                        break;
                    }
                }

                return isCan;
            }
        }

        /// <summary>
        /// Also reports the lead building with the highest level still below the requirement, or -1
        /// when the requirement is met or none is found. Ties with &gt;= go to the later building
        /// in the list.
        /// </summary>
        public bool IsCanPromoteLV(out string _LVLimitName, out int _LVLimitLV, out long _IfCanTMaxLVBuildingSID)
        {
            if (BuildingManager.Inst.IsInteractiveBuilding((BuildingSID)SID))
            {
                bool isCan = IsCanUnlock(out _LVLimitName, out _LVLimitLV);
                _IfCanTMaxLVBuildingSID = -1;
                if (LV != 0)
                {
                    isCan = false;
                }
                return isCan;
            }
            else
            {
                if (LV >= ConfigData.MaxLV)
                {
                    IsCanUnlock(out _LVLimitName, out _LVLimitLV);
                    _IfCanTMaxLVBuildingSID = -1;
                    return false;
                }

                int _BuildingType = ConfigData.LVLimitBuildingType[LV][0];
                int _LVLimit = ConfigData.LVLimitBuildingType[LV][1];
                List<BuildingSID> _LeadBuildingList = BuildingManager.Inst.GetTypeBuildingSIDS(_BuildingType);
                _LVLimitName = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((long)_LeadBuildingList[0]).Name;
                _LVLimitLV = _LVLimit;
                bool isCan = false;
                _IfCanTMaxLVBuildingSID = -1;
                int _MaxLv = 0;
                for (int i = 0; i < _LeadBuildingList.Count; i++)
                {
                    BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_LeadBuildingList[i]);
                    if (_Building != null)
                    {
                        if (_Building.LV >= _LVLimit)
                        {
                            isCan = true;
                            break;
                        }
                        else
                        {
                            if (_Building.LV >= _MaxLv)
                            {
                                _IfCanTMaxLVBuildingSID = (long)_LeadBuildingList[i];
                                _MaxLv = _Building.LV;
                            }

                        }
                    }

                }
                return isCan;
            }
        }

        /// <summary>
        /// Unlike the overloads above, there is no interactive-building case. It also returns the
        /// required building type, 0 at max level. _MaxLv starts at -1 with a strict &gt;, so a
        /// level-0 lead building can be picked and ties keep the earlier one.
        /// </summary>
        public bool IsCanPromoteLV(out string _LVLimitName, out int _LVLimitLV, out long _IfCanTMaxLVBuildingSID, out int _BuildingType)
        {
            if (LV >= ConfigData.MaxLV)
            {
                IsCanUnlock(out _LVLimitName, out _LVLimitLV);
                _IfCanTMaxLVBuildingSID = -1;
                _BuildingType = 0;
                return false;
            }

            int _ConfigBuildingType = ConfigData.LVLimitBuildingType[LV][0];
            int _LVLimit = ConfigData.LVLimitBuildingType[LV][1];
            List<BuildingSID> _LeadBuildingList = BuildingManager.Inst.GetTypeBuildingSIDS(_ConfigBuildingType);
            _LVLimitName = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<BuildingConfig>((long)_LeadBuildingList[0]).Name;
            _LVLimitLV = _LVLimit;
            _BuildingType = _ConfigBuildingType;
            bool isCan = false;
            _IfCanTMaxLVBuildingSID = -1;
            int _MaxLv = -1;
            for (int i = 0; i < _LeadBuildingList.Count; i++)
            {
                BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_LeadBuildingList[i]);
                if (_Building != null)
                {
                    if (_Building.LV >= _LVLimit)
                    {
                        isCan = true;
                        break;
                    }
                    else
                    {
                        if (_Building.LV > _MaxLv)
                        {
                            _IfCanTMaxLVBuildingSID = (long)_LeadBuildingList[i];
                            _MaxLv = _Building.LV;
                        }

                    }
                }

            }
            return isCan;
        }

        /// <summary>
        /// 能否升级
        /// </summary>
        public bool IsCanPromoteLV()
        {
            // Same row-LV requirement check without out values, and with no interactive special
            // case.
            if (LV >= GetMaxLV())
            {
                return false;
            }

            int _BuildingType = ConfigData.LVLimitBuildingType[LV][0];
            int _LVLimit = ConfigData.LVLimitBuildingType[LV][1];
            List<BuildingSID> _LeadBuildingList = BuildingManager.Inst.GetTypeBuildingSIDS(_BuildingType);
            bool isCan = false;
            for (int i = 0; i < _LeadBuildingList.Count; i++)
            {
                BuildingItemData _Building = BuildingManager.Inst.GetMatchBuildingModel(_LeadBuildingList[i]);
                if (_Building != null && _Building.LV >= _LVLimit)
                {
                    isCan = true;
                    break;
                }
            }

            return isCan;
        }

        /// <summary>
        /// Last result of IsInUpgrade. IsTempInUpgrade reads it without querying the queue manager,
        /// so it is only as fresh as the last IsInUpgrade call.
        /// </summary>
        private bool isTempInUpgrade = false;

        public bool IsInUpgrade()
        {
            isTempInUpgrade = (MSGQuequeManager.Inst.GetMSGQueue(this.SID, MSGQueueType.BuildingUpgrade) != null);
            return isTempInUpgrade;
        }
        public bool IsTempInUpgrade { get { return this.isTempInUpgrade; } }

        public bool IsInUnlock()
        {
            // An upgrade queue on a level-0 building means it is being built or unlocked for the
            // first time.
            return IsInUpgrade() && !(LV > 0);
        }

        private bool isTempInDismantle = false;
        public bool IsTempInDismantle { get { return this.isTempInDismantle; } }
        public bool IsInDismantle()
        {
            // Refreshes the cached flag that IsTempInDismantle returns.
            isTempInDismantle = (MSGQuequeManager.Inst.GetMSGQueue(this.SID, MSGQueueType.BuildingDismantle) != null);
            return isTempInDismantle;
        }

        public T GetConfig<T>(int Lv) where T:Config
        {
            // Looks the config up with the level as its key.
            return ConfigManager.Instance.GetConfigFromDic<T>(Lv);
        }

        #region 监听相关
        protected virtual void OnLvChange()
        {
            // Refreshes tasks and broadcasts LVChange with SID and the new LV to listeners.
            AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
            AppMain.Instance.GlobalEvent.DispatchEvent(BuildingStateChange.LVChange, SID, LV);
        }

        #region 繁荣度相关
        public void UpdateFlourish()
        {
            // Reports the flourish factor of the current level (index LV-1) after an upgrade.
            int _MaxFlourish = GetAwardcasfactor(LV, false);
            FlourishModel.Instance.UpdateAtferBuilingUpgrade(_MaxFlourish);
        }

        public void ReduceFlourish()
        {
            // Removes the flourish of every level reached: levels 1..LV summed, so LV 3 with
            // factors 10, 20 and 30 removes 60. An interactive building with a level above 0
            // counts only level 1. A fake building passes 0.
            int _MaxFlourish = 0;
            if (!IsFake)
            {
                if (BuildingManager.Inst.IsInteractiveBuilding((BuildingSID)SID) && LV > 0)
                {
                    _MaxFlourish += GetAwardcasfactor(1, false);
                }
                else
                {
                    for (int i = 0; i < LV; i++)
                    {
                        _MaxFlourish += GetAwardcasfactor(i + 1, false);
                    }
                }
            }
            FlourishModel.Instance.ReduceAtferBuilingUpgrade(_MaxFlourish);
        }
        #endregion

        #endregion

        public void Dispose()
        {
            // Removes the harvest timers added by the OutputStartTime setter.
            HonorCore.Time.TimerManager.RemoveTimer(ResHarvestEventCallBack);
        }

        private BuildingsInfoForLvConfig nowLvConfig;
        public BuildingsInfoForLvConfig NowLvConfig
        {
            get
            {
                // Reloads when LV changes, by comparing the cached config's id with the current
                // level.
                if (nowLvConfig == null || nowLvConfig.id != LV)
                {
                    nowLvConfig = GetConfigByLv(LV);
                }

                return nowLvConfig;
            }
        }

        public BuildingsInfoForLvConfig GetConfigByLv(int lv)
        {
            // The level is clamped to 0..max level before it is used as the config key.
            lv = Mathf.Clamp(lv, 0, GetMaxLV());
            return ConfigManager.Instance.GetConfigFromDic<BuildingsInfoForLvConfig>(lv);
        }
    }
}
