namespace GameLib
{
    /// <summary>
    /// 属性加成类型枚举
    /// </summary>
    public enum AddAttrType
    {
        /// <summary>
        /// 默认值
        /// </summary>
        None,

        /// <summary>
        /// 采集效率
        /// </summary>
        Mineral_Output = 1,

        /// <summary>
        /// 祭祖对采集资源效率
        /// </summary>
        Mineral_Fete_Output,

        /// <summary>
        /// 采集效率
        /// </summary>
        Forage_Output,

        /// <summary>
        /// 祭祖对采集资源效率
        /// </summary>
        Forage_Fete_Output ,

        /// <summary>
        /// 采集效率
        /// </summary>
        Wood_Output ,

        /// <summary>
        ///  祭祖对采集资源效率
        /// </summary>
        Wood_Fete_Output,

        /// <summary>
        /// 采集效率
        /// </summary>
        Iron_Output ,

        /// <summary>
        /// 祭祖对采集资源效率
        /// </summary>
        Iron_Fete_Output ,

        /// <summary>
        /// 铜币万分比产出加成
        /// </summary>
        Coin_Output,

        /// <summary>
        /// 战功万分比产出
        /// </summary>
        Exploits_War = 11,

        /// <summary>
        /// 掠夺功勋万分比产出
        /// </summary>
        Exploits_Snatch  ,
        
        /// <summary>
        /// 玩家英气万分比产出
        /// </summary>
        Exp_Hero_Instance  ,

        /// <summary>
        /// 战斗加成
        /// </summary>
        Benefit_Battle  = 21,

        /// <summary>
        /// 掠夺资源加成
        /// </summary>
        Benefit_Snatch ,

        /// <summary>
        /// 采集加成
        /// </summary>
        Benefit_CityResource ,

        /// <summary>
        /// 祭祖加成
        /// </summary>
        Benefit_Altar ,

        /// <summary>
        /// 副本加成
        /// </summary>
        Benefit_Duplicate ,

        /// <summary>
        /// 建筑加速
        /// </summary>
        UpgradeSpeed_Building = 31,

        /// <summary>
        /// 科技加速
        /// </summary>
        UpgradeSpeed_Technology = 34,

        /// <summary>
        /// 城墙巡逻加速
        /// </summary>
        UpgradeSpeed_CityDefence  ,

        /// <summary>
        /// 打造加速
        /// </summary>
        UpgradeSpeed_WeaponMake = 38,
        /// <summary>
        /// 征兵速率
        /// </summary>
        Summon_Speed = 41,

        /// <summary>
        /// 征兵花费效率
        /// </summary>
        Summon_Cost ,

        /// <summary>
        /// 校兵场战力
        /// </summary>
        DrillGround_MaxNum ,

        /// <summary>
        /// 兵营上限
        /// </summary>
        Barrack_Summon_Max, 

        /// <summary>
        /// 兵营花费
        /// </summary>
        Barrack_Summon_Cost,

        /// <summary>
        /// 兵种减伤
        /// </summary>
        Battle_Damage_Reduce ,

        /// <summary>
        /// 医馆治疗花费效率
        /// </summary>
        WoundedSoilder_Cost  = 48,

        /// <summary>
        /// 医馆治疗上限加成
        /// </summary>
        WoundedSoilder_Recover_MaxNum ,

        /// <summary>
        /// 医馆上限
        /// </summary>
        WoundedSoilder_MaxNum ,

        /// <summary>
        /// 医馆治疗效率
        /// </summary>
        WoundedSoilder_RecoverSpeed ,

        /// <summary>
        /// 医馆治疗上限加成
        /// </summary>
        PVE_MaxNum ,
        
        /// <summary>
        /// 医馆治疗效率
        /// </summary>
        PVE_RecoverSpeed ,


        /// <summary>
        /// 医馆治疗上限加成
        /// </summary>
        PVP_MaxNum,

        /// <summary>
        /// 医馆治疗效率
        /// </summary>
        PVP_RecoverSpeed ,


        /// <summary>
        /// 马棚的保护值
        /// </summary>
        WareHorse_Protect = 61,

        /// <summary>
        /// 马厩数量万分比上限
        /// </summary>
        WareHorse_Storage ,                     

        /// <summary>
        /// 矿井万分比上限
        /// </summary>
        Storage_Maximum_Mineral = 71,

        /// <summary>
        /// 谷物万分比上限
        /// </summary>
        Storage_Maximum_Forage ,

        /// <summary>
        /// 伐木万分比上限
        /// </summary>
        Storage_Maximum_Wood ,

        /// <summary>
        /// 铁匠万分比上限
        /// </summary>
        Storage_Maximum_Iron ,

              /// <summary>
        /// 每小时恢复繁荣度
        /// </summary>
        Flourish_RecoverSpeed = 81,

        /// <summary>
        /// 重复资源点万分比增加真实繁荣度
        /// </summary>
        ColBenefit_Mineral = 91 ,

      
        /// <summary>
        /// 重复资源点万分比增加真实繁荣度
        /// </summary>
        ColBenefit_Forage,

        /// <summary>
        /// 重复资源点万分比增加真实繁荣度
        /// </summary>
        ColBenefit_Wood ,
        /// <summary>
        /// 重复资源点万分比增加真实繁荣度
        /// </summary>
        ColBenefit_Iron ,

        /// <summary>
        /// 重复资源点万分比增加真实繁荣度
        /// </summary>
        ColBenefit_Coin ,

        

        /// <summary>
        /// 重复资源点万分比增加真实繁荣度
        /// </summary>
        ColBenefit_All = 96,

        /// <summary>
        /// 采集资源返还情况
        /// </summary>
        ColBenefit_Country_Resorce ,

        /// <summary>
        ///  防御者对防御者
        /// </summary>
        SoliderAttr_Def_Defence = 101 ,

        /// <summary>
        /// 防御者对攻击者
        /// </summary>
        SoliderAttr_Def_Attack ,

        /// <summary>
        /// 防御者对突击者
        /// </summary>
        SoliderAttr_Def_Assault ,

        /// <summary>
        /// 防御者对弓手
        /// </summary>
        SoliderAttr_Def_Shooter ,

        /// <summary>
        /// 防御者对术士
        /// </summary>
        SoliderAttr_Def_Magic ,

        /// <summary>
        ///  攻击者对防御者
        /// </summary>
        SoliderAttr_Attack_Defence = 106 ,

        /// <summary>
        ///  攻击者对攻击者
        /// </summary>
        SoliderAttr_Attack_Attack ,

        /// <summary>
        ///  攻击者对突击者
        /// </summary>
        SoliderAttr_Attack_Assault ,

        /// <summary>
        ///  攻击者对弓手
        /// </summary>
        SoliderAttr_Attack_Shooter ,

        /// <summary>
        ///  攻击者对术士
        /// </summary>
        SoliderAttr_Attack_Magic ,

        /// <summary>
        ///  当触发兵克兵时 攻击方英雄对防御者加成 
        /// </summary>
        Hero_Attack_Defence ,

        /// <summary>
        ///  当触发兵克兵时 攻击方英雄对攻击者加成 
        /// </summary>
        Hero_Attack_Attack ,

        /// <summary>
        ///  当触发兵克兵时 攻击方英雄对突击者加成 
        /// </summary>
        Hero_Attack_Assault ,

        /// <summary>
        ///  当触发兵克兵时 攻击方英雄对弓手加成 
        /// </summary>
        Hero_Attack_Shooter ,

        /// <summary>
        ///  当触发兵克兵时 攻击方英雄对术士加成 
        /// </summary>
        Hero_Attack_Maigc ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对防御者加成 
        /// </summary>
        Hero_Def_Defence ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对攻击者加成 
        /// </summary>
        Hero_Def_Attack ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对突击者加成 
        /// </summary>
        Hero_Def_Assault ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对弓手加成 
        /// </summary>
        Hero_Def_Shooter ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对术士加成 
        /// </summary>
        Hero_Def_Magic ,


        /// <summary>
        ///  当触发兵克兵时 防御方英雄对防御者加成 
        /// </summary>
        Hero_Hp_Defence ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对攻击者加成 
        /// </summary>
        Hero_Hp_Attack ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对突击者加成 
        /// </summary>
        Hero_Hp_Assault ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对弓手加成 
        /// </summary>
        Hero_Hp_Shooter ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对术士加成 
        /// </summary>
        Hero_Hp_Magic,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对防御者加成 
        /// </summary>
        Hero_SoilderNum_Defence ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对攻击者加成 
        /// </summary>
        Hero_SoilderNum_Attack ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对突击者加成 
        /// </summary>
        Hero_SoilderNum_Assault ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对弓手加成 
        /// </summary>
        Hero_SoilderNum_Shooter ,

        /// <summary>
        ///  当触发兵克兵时 防御方英雄对术士加成 
        /// </summary>
        Hero_SoilderNum_Magic,

        /// <summary>
        /// 英雄攻击综合收益
        /// </summary>
        HeroAttr_Attack_All = 204,
        
        /// <summary>
        /// 英雄防御综合收益
        /// </summary>
        HeroAttr_Defence_All,

        /// <summary>
        /// 英雄增加物理伤害综合收益
        /// </summary>
        HeroAttr_AddPhysicHarm_All,

        /// <summary>
        /// 英雄降低物理伤害综合收益
        /// </summary>
        HeroAttr_SubPhysicHarm_All = 208,

        /// <summary>
        /// 英雄带兵数量
        /// </summary>
        HeroAttr_SoilderNum = 210,
        
        /// <summary>
        /// 英雄增加伤害综合收益
        /// </summary>
        HeroAttr_AddAllHarm,

        /// <summary>
        /// 英雄降低伤害综合收益
        /// </summary>
        HeroAttr_SubAllHarm,

        /// <summary>
        /// 英雄暴击收益
        /// </summary>
        HeroAttr_Crit,

        /// <summary>
        /// 英雄抗暴击收益
        /// </summary>
        HeroAttr_Tough,

        /// <summary>
        /// 英雄速度收益
        /// </summary>
        HeroAttr_Speed,

        /// <summary>
        /// 英雄前排武将属性提升收益 属性攻击
        /// </summary>
        HeroAttr_Attack_FrontRow,

        /// <summary>
        /// 英雄前排武将属性提升收益 属性防御
        /// </summary>
        HeroAttr_Defence_FrontRow,

        /// <summary>
        /// 英雄后排武将属性提升收益 属性攻击
        /// </summary>
        HeroAttr_Attack_BackRow,

        /// <summary>
        /// 英雄后排武将属性提升收益 属性防御
        /// </summary>
        HeroAttr_Defence_BackRow,
        
        /// <summary>
        /// 军团负重
        /// </summary>
        ArmyAttr_Burden = 301,

        /// <summary>
        /// 军团速度
        /// </summary>
        ArmyAttr_Speed,

        /// <summary>
        /// 军团攻击
        /// </summary>
        ArmyAttr_Attack,

        /// <summary>
        /// 军团防御
        /// </summary>
        ArmyAttr_Defence,

        /// <summary>
        /// 繁荣度上限
        /// </summary>
        Flourish_Max = 401,

        /// <summary>
        /// 繁荣度降低
        /// </summary>
        Flourish_Damage_Reduce,
        
        /// <summary>
        /// 城防尖塔攻击
        /// </summary>
        CityDefence_Attack_WatchTower = 501,

        /// <summary>
        /// 栅栏防御
        /// </summary>
        CityDefence_Def_Wall,

        /// <summary>
        /// 栅栏血量
        /// </summary>
        CityDefence_Hp_Wall,
        
        /// <summary>
        /// 栅栏减少受到魔法伤害百万分比
        /// </summary>
        CityDefence_SubMagHarm_Wall,

        /// <summary>
        /// 城市增加的开场士气
        /// </summary>
        Garrison_OpeningMorale = 601,

        /// <summary>
        /// 守军 我方所有武将的属性加成
        /// </summary>
        Garrison_Attack,

        /// <summary>
        /// 守军 我方所有武将的属性加成
        /// </summary>
        Garrison_Def,
        
        /// <summary>
        /// 守军 我方所有武将的属性加成
        /// </summary>
        Garrison_SubPhyHurt,

        /// <summary>
        /// 守军 我方所有武将的属性加成
        /// </summary>
        Garrison_SubMagHurt,

        /// <summary>
        /// 联盟成员数量
        /// </summary>
        Sociaty_Member_Num = 701,
        
        /// <summary>
        /// 联盟捐献科技上限
        /// </summary>
        Sociaty_Donate_TecLimit,

        /// <summary>
        /// 联盟捐献经验上限
        /// </summary>
        Sociaty_Donate_ExpLimit,
                
        /// <summary>
        /// 联盟占领城市上限
        /// </summary>
        Sociaty_Occupy_CityNum,
        
        /// <summary>
        /// 联盟出征人数
        /// </summary>
        Sociaty_ArmyMember_Num,
        
        /// <summary>
        /// 联盟城市资源采集效率
        /// </summary>
        Sociaty_City_Collection_Efficiency,

        /// <summary>
        /// /联盟城市负责守城的武将攻击百万分比加成
        /// </summary>
        Sociaty_City_Garrison_HeroAtk = 709,

        /// <summary>
        /// 联盟城市负责守城的武将防御百万分比加成
        /// </summary>
        Sociaty_City_Garrison_HeroDef,

        /// <summary>
        /// 联盟城市负责守城的武将带兵攻击百万分比加成
        /// </summary>
        Sociaty_City_Garrison_SolderAtk = 712,

        /// <summary>
        /// 联盟城市负责守城的武将带兵防御百万分比加成
        /// </summary>
        Sociaty_City_Garrison_SolderDef,

        /// <summary>
        /// 联盟城市负责守城驻军防御上限
        /// </summary>
        Sociaty_City_Garrison_ArmyNum,
                
        /// <summary>
        /// 陷阱布置和激活的时间
        /// </summary>
        Sociaty_City_TrapTime,
        
        /// <summary>
        /// 陷阱布置和激活的花费百万分比
        /// </summary>
        Sociaty_City_TrapCost,
        
        /// <summary>
        /// 联盟城市守城节点攻击百万分比加成
        /// </summary>
        Sociaty_City_TowerAtk,

        /// <summary>
        /// 联盟城市保护仓闲置容量提升
        /// </summary>
        Sociaty_City_Warehouse_Capacity,

        /// <summary>
        /// 防守获得的联盟仓库物资，仅限于联盟城市仓库
        /// </summary>
        Sociaty_City_Warehouse_GetNum,

        /// <summary>
        /// 每日联盟成员可请求援助的次数
        /// </summary>
        Sociaty_HelpNum,

        /// <summary>
        /// 盟军增加的捐献次数
        /// </summary>
        Sociaty_Donate_Times = 721,

        /// <summary>
        /// 玩家自己的军队攻击的时候 进攻城外战力相对加成百分比
        /// </summary>
        Sociaty_City_Health_out = 750,

        /// <summary>
        /// 玩家自己的军队守城的时候 守城方战力相对加成千分比
        /// </summary>
        Sociaty_City_Health_in,

        /// <summary>
        /// 联盟城市栅栏耐久度提升
        /// </summary>
        Sociaty_City_fence_hp,

        /// <summary>
        /// 联盟城市弓手攻击力度提升
        /// </summary>
        Sociaty_City_archer_atk,

        /// <summary>
        /// 联盟城市哨塔防御力度提升
        /// </summary>
        Sociaty_City_TowerDef,

        /// <summary>
        /// 联盟城市每次巡城获得的经验值加成
        /// </summary>
        Sociaty_City_PatrolExp,

        /// <summary>
        /// 联盟城市栅栏防御力度提升
        /// </summary>
        Sociaty_City_fence_Def,

        /// <summary>
        /// 联盟城市弓手耐久度提升
        /// </summary>
        Sociaty_City_archer_hp,

        /// <summary>
        /// 联盟城市军队负重增加
        /// </summary>
        SociatyArmy_Player_Warehouse = 760,

        /// <summary>
        /// 联盟城市军队征兵速率加成
        /// </summary>
        SociatyArmy_Solder_RecruitSpeed,

        /// <summary>
        /// 联盟城市军队医馆治疗速率加成
        /// </summary>
        SociatyArmy_Solder_TreatSpeed,

        /// <summary>
        /// 联盟城市军队兵营兵力提升
        /// </summary>
        SociatyArmy_Solder_Storage,

        /// <summary>
        /// 联盟城市军队医馆兵力提升
        /// </summary>
        SociatyArmy_Solder_WoundedStorge,

        /// <summary>
        /// 联盟城市军队运兵剩余负重提升
        /// </summary>
        SociatyArmy_Freeweight,

        /// <summary>
        /// 联盟城市军队pvp速度提升
        /// </summary>
        SociatyArmy_Pvp_MoveSpeed,

        /// <summary>
        /// 联盟城市军队pve速度提升
        /// </summary>
        SociatyArmy_Pve_MoveSpeed,

        /// <summary>
        /// Explicit values in the 800 and 900 ranges. The last three follow each other as 900, 901
        /// and 902.
        /// </summary>
        Feats_Num = 801,
        /// <summary>
        /// The values are fixed, so new members can be added elsewhere without changing these.
        /// </summary>
        CityDefence_fence_MaxNum = 900,
        CityDefence_archer_Maxum = 901,
        CityDefence_trap_Maxum = 902









    }
}
