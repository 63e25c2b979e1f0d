/*
 * Holds one dragon's runtime state and derives its combat power and attribute bonuses from
 * configuration tables. A MagicDragonData can be built three ways: from a server ErlArray tuple,
 * from already-parsed lists, or from a sid, level and config. Its level follows from total exp
 * through ExperienceUtils, and setting lv or star refreshes cached fight parts that Fight later
 * adds to crest and skill fight. The AddBaseAttributeValueBy* methods add level, star, crest and
 * talent values into a caller-owned PropType dictionary, filtered by tag, add type and percent
 * flag. MagicDragonCrestData turns a crest's attribute IDs into grouped attribute sets, and
 * MagicDragonChatData is a plain message record.
 */
using System;
using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Net.Erl;
using HonorCore;
using UnityEngine;
using System.Linq;

namespace GameLib
{

    public class MagicDragonData
    {
        /// <summary>
        /// Dragon sid; the list-based and ErlArray constructors use it as the MagicDragonConfig
        /// key, and FormationId passes it to FormationManager.
        /// </summary>
        public long mSid;
        /// <summary>
        /// Cached fight parts. lvFight and starFight are refreshed by the lv and star setters,
        /// crestFight whenever current crests are loaded or replaced, and skillFight by
        /// UpdateSkillFight. Fight adds all four.
        /// </summary>
        private int lvFight;
        private int starFight;
        private int crestFight;
        private int skillFight;


        private int m_lv;
        public int lv
        {
            get
            {
                return m_lv;

            }

            set
            {
                m_lv = value;
                // Each level assignment looks up MagicDragonFightConfig keyed by the level value
                // itself and caches its levelFight, so every level the dragon can reach needs a
                // row.
                lvFight = ConfigManager.Instance.GetConfigFromDic<MagicDragonFightConfig>(m_lv).levelFight;
            }
        }
        private int m_star;

        public int star
        {
            get
            {
                return m_star;
            }

            set
            {
                m_star = value;
                // starFight is looked up, with the star as the key, only for a positive star;
                // assigning zero or less leaves starFight unchanged.
                if (m_star > 0)
                {
                    starFight = ConfigManager.Instance.GetConfigFromDic<MagicDragonFightConfig>(m_star).starFight; ;
                }
            }
        }
        public long exp;
        public MagicDragonConfig mBaseConfig;
        private MagicDragonStarConfig m_StarCongfig;
        /// <summary>
        /// Replacement crests waiting to be accepted; ReplaceCrest moves them into mCrestDatas and
        /// then clears this list.
        /// </summary>
        public List<MagicDragonCrestData> newAttributeList = new List<MagicDragonCrestData>();
        public List<MagicDragonCrestData> mCrestDatas = new List<MagicDragonCrestData>();
        public List<int> lockIndex = new List<int>();
        public int state;

        /// <summary>
        /// Maps skill sid to accumulated skill exp. It stays null after the sid/lv/config
        /// constructor, and in that case exp and level lookups return 0.
        /// </summary>
        private Dictionary<long, long> m_SkillExp;
        private List<MagicDragonSkillData> m_SkillList;
        public Dictionary<long, long> SkillExp
        {
            get
            {
                return m_SkillExp;
            }

        }

        public List<MagicDragonSkillData> SkillList
        {
            get
            {
                // Built once on first read, with one entry per sid in mBaseConfig.skills in config
                // order, so mBaseConfig must be set before the first access. After that,
                // SetSkillExp keeps the entries' Exp in step.
                if (m_SkillList == null)
                {
                    m_SkillList = new List<MagicDragonSkillData>();
                    foreach (var item in mBaseConfig.skills)
                    {
                        m_SkillList.Add(new MagicDragonSkillData(this, ConfigManager.Instance.GetConfigFromDic<MagicDragonSkillConfig>(item), GetSkillExpBySid(item)));
                    }
                }
                return m_SkillList;
            }
        }
        private ExperienceUtils m_ExpInfo;

        public ExperienceUtils ExpLvInfo
        {
            get
            {
                if (m_ExpInfo == null)
                {
                    // Built lazily from the shared dragon exp table and reused by isCanUpLevel.
                    m_ExpInfo = new ExperienceUtils(MagicDragonLevelModel.Instance.GetMagicDragonExp());
                }
                return m_ExpInfo;
            }
        }

        public int FormationId
        {
            get
            {
                return FormationManager.Instance.GetMagicDragonInFormationInPvp(mSid);
            }
        }

        private int m_fighting =-1;
        public int Fight
        {
            get
            {
                // Recomputed on every read: skill fight is refreshed first, then the cached crest,
                // star, level and skill parts are added up.
                UpdateSkillFight();
                m_fighting = crestFight + starFight + lvFight + skillFight;
                return m_fighting;
            }

            set
            {
                m_fighting = value;
            }
        }

        public void UpdateSkillFight()
        {
            skillFight = 0;
            List<MagicDragonSkillData> skillInfo = SkillList;
            for (int i = 0; i < skillInfo.Count; i++)
            {
                // Only skills that are both unlocked and at level 1 or higher contribute their
                // fight.
                if(skillInfo[i].Lv>0 &&skillInfo[i].IsUnlock)
                {
                    skillFight += skillInfo[i].fight;
                }
            }
        }

        public MagicDragonStarConfig StarCongfig
        {
            get
            {
                if (m_StarCongfig == null)
                {
                    // The star config is keyed by the base config id and cached after the first
                    // lookup.
                    m_StarCongfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonStarConfig>(mBaseConfig.id);
                }
                return m_StarCongfig;
            }
        }

        public MagicDragonData(long sid, int lv,MagicDragonConfig config)
        {
            mSid = sid;
            // Goes through the lv setter so that lvFight is filled; skill exp, crests and star
            // stay at their defaults.
            this.lv = lv;
            mBaseConfig = config;
        }
        public MagicDragonData(long _exp, int mStar, long sid, Dictionary<long, long> mSkillExp, List<MagicDragonCrestData> mNewAttributeList, List<MagicDragonCrestData> mNowCrestDatas, List<int> mLockIndex, int mState)
        {
            exp = _exp;
            ExperienceUtils expUtils = new ExperienceUtils(MagicDragonLevelModel.Instance.GetMagicDragonExp());
            // Level is derived from total exp through the shared exp table rather than passed in;
            // the setter also fills lvFight.
            lv = expUtils.GetLvByExp(_exp);
            star = mStar;
            // mBaseConfig must be assigned before UpdateSkillFight at the end, because the first
            // SkillList read enumerates mBaseConfig.skills.
            mBaseConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(sid);
            mSid = sid;
            // The lists and the skill exp dictionary are stored as the given references, so later
            // changes by the caller show up here.
            newAttributeList = mNewAttributeList;
            mCrestDatas = mNowCrestDatas;
            lockIndex = mLockIndex;
            m_SkillExp = mSkillExp;
            state = mState;
            for (int i = 0; i < mCrestDatas.Count; i++)
            {
                crestFight += mCrestDatas[i].CrestFight;
            }

            UpdateSkillFight();
        }



        /// <summary>
        /// Parses a server tuple with these slots: 0 sid, 1 total exp, 2 star, 3 skill exps, 4
        /// current crests, 5 replacement crests, 6 locked indices, 7 state. Slots 4 to 6 must be
        /// arrays. skillFight is not computed here; it is filled on the first Fight read.
        /// </summary>
        public MagicDragonData(ErlArray infoData)
        {
            mSid = StringUtils.Str2Long(infoData.Value[0].GetValueString());
            // The base config is resolved right after the sid because the skill exp loop below
            // indexes mBaseConfig.skills.
            mBaseConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(mSid);
            exp = StringUtils.Str2Int(infoData.Value[1].GetValueString());
            ExperienceUtils expUtils = new ExperienceUtils(MagicDragonLevelModel.Instance.GetMagicDragonExp());
            lv = expUtils.GetLvByExp(exp);

            star = StringUtils.Str2Int(infoData.Value[2].GetValueString());
            //技能经验
            m_SkillExp = new Dictionary<long, long>();
            ErlArray skillExpArray = infoData.Value[3] as ErlArray;
            // If slot 3 is not an ErlArray, the dictionary stays empty and every skill reads 0
            // exp.
            if (skillExpArray != null )
            {
                for (int i = 0; i < mBaseConfig.skills.Length; i++)
                {
                    // Skill exps are positional: entry i belongs to mBaseConfig.skills[i]. Missing
                    // trailing entries and negative values get no key. E.g. with three skills and
                    // values [10, -1], only the first skill gets an entry, holding 10.
                    if (skillExpArray.Value.Length > i &&StringUtils.Str2Long(skillExpArray.Value[i].GetValueString()) >=0)
                    {
                        m_SkillExp.Add(mBaseConfig.skills[i], StringUtils.Str2Long(skillExpArray.Value[i].GetValueString()));
                    }

                }
            }


            //当前纹章属性
            mCrestDatas = new List<MagicDragonCrestData>();
            ErlArray nowCrestDataArray = infoData.Value[4] as ErlArray;
            for (int i = 0; i < nowCrestDataArray.Value.Length; i++)
            {
                ErlArray nowCrestData = nowCrestDataArray.Value[i] as ErlArray;
                MagicDragonCrestData crestData = ReadCrestAttribute(nowCrestData);
                mCrestDatas.Add(crestData);
            }

            //替换纹章属性
            ErlArray newCrestDataArray = infoData.Value[5] as ErlArray;
            newAttributeList = new List<MagicDragonCrestData>();
            for (int i = 0; i < newCrestDataArray.Value.Length; i++)
            {
                ErlArray newCrestData = newCrestDataArray.Value[i] as ErlArray;
                MagicDragonCrestData crestData = ReadCrestAttribute(newCrestData);
                newAttributeList.Add(crestData);
            }

            ErlArray lockCrestDataArray = infoData.Value[6] as ErlArray;
            lockIndex = new List<int>();
            for (int i = 0; i < lockCrestDataArray.Value.Length; i++)
            {
                int lockCrestData = StringUtils.Str2Int(lockCrestDataArray.Value[i].GetValueString());
                lockIndex.Add(lockCrestData);
            }

            // Like the list-based constructor, this one sums crestFight from the current crests.
            for (int i = 0; i < mCrestDatas.Count; i++)
            {
                crestFight += mCrestDatas[i].CrestFight;
            }
            state = StringUtils.Str2Int(infoData.Value[7].GetValueString());
        }

        private MagicDragonCrestData ReadCrestAttribute(ErlArray nowCrestData)
        {
            // A crest tuple holds the sid first, then an ErlList of attribute IDs; the
            // MagicDragonCrestData constructor resolves configs and attribute sets from these IDs.
            long sid = StringUtils.Str2Long(nowCrestData.Value[0].GetValueString());
            ErlList attributeIDList = nowCrestData.Value[1] as ErlList;
            List<long> attr = new List<long>();
            string str = sid.ToString() + "===";
            for (int i = 0; i < attributeIDList.Value.Length; i++)
            {
                long id = StringUtils.Str2Long(attributeIDList.Value[i].GetValueString());
                attr.Add(id);
                str += id + "===";
            }
            return new MagicDragonCrestData(sid, attr);
        }
        /// <summary>
        /// 更换纹章
        /// </summary>
        public void ReplaceCrest()
        {
            // crestFight is rebuilt from the accepted crests before the replacement list is
            // cleared.
            mCrestDatas = newAttributeList.clone();
            crestFight = 0;
            for (int i = 0; i < mCrestDatas.Count; i++)
            {
                crestFight += mCrestDatas[i].CrestFight;
            }
            ClearNewCrest();
        }


        public void ClearNewCrest()
        {
            newAttributeList.Clear();
        }
        /// <summary>
        /// 根据等级获取魔龙自身属性加成
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public AttributeClass GetMagicDragonSelfAttributeByLv(int lv)
        {
            // Level is 1-based while AttributeID is 0-based. The index is clamped, so level 0
            // reads the first entry and a level past the table reads the last; e.g. with 50
            // entries, level 60 uses index 49.
            lv--;
            lv=Mathf.Clamp(lv,0,mBaseConfig.AttributeID.Length-1);
            long attrID = mBaseConfig.AttributeID[lv];
            MagicDragonAllAttributeConfig attributeConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attrID);
            AttributeClass attribute = new AttributeClass();
            attribute.AddAttribute(attributeConfig.attribute);
            return attribute;
        }
        /// <summary>
        /// 根据等级获取魔龙战斗属性加成
        /// </summary>
        /// <param name="lv"></param>
        /// <returns></returns>
        public AttributeClass GetMagicDragonBattleAttributeByLv(int lv)
        {
            // Uses the same level-to-index mapping as GetMagicDragonSelfAttributeByLv but reads
            // battleAttribute instead.
            AttributeClass attribute = new AttributeClass();
            lv--;
            lv = Mathf.Clamp(lv, 0, mBaseConfig.AttributeID.Length - 1);
            long attrID = mBaseConfig.AttributeID[lv];
            MagicDragonAllAttributeConfig attributeConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attrID);
            string[][] battleAttribute = attributeConfig.battleAttribute;
            attribute.AddAttribute(battleAttribute);
            return attribute;
        }


        /// <summary>
        /// 获取魔龙技能提供自身属性加成
        /// </summary>
        public AttributeClass GetMagicDragonSelfAttributeByKeji()
        {
            // Returns a new empty set, so skills add no self attributes through this call.
            return new AttributeClass();
        }

        /// <summary>
        /// 获取纹章提供自身属性加成
        /// </summary>
        /// <returns></returns>
        public AttributeClass GetMagicDragonSelfAttributeByWenZhang()
        {
            AttributeClass attribute = new AttributeClass();
            Dictionary<string, int> hashTable = new Dictionary<string, int>();
            // Adds up the selfAttr collected by each current crest with the AttributeClass +
            // operator; with no crests the result is an empty set.
            for (int i = 0; i < mCrestDatas.Count; i++)
            {
                MagicDragonCrestData crestData = mCrestDatas[i];
                attribute += crestData.selfAttr;
            }
            return attribute;
        }
        /// <summary>
        /// 获取魔龙天赋属性
        /// </summary>
        /// <returns></returns>
        public AttributeClass GetMagicDragonTalentAttribute()
        {
            AttributeClass attribute = new AttributeClass();
            // Uses the talent for the current star and its single AttributeID; a talent config
            // must be returned for that star.
            MagicDragonTalentEffectConfig talentConfig = GetTalent(star);
            long attrID = talentConfig.AttributeID;
            MagicDragonAllAttributeConfig attributeConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attrID);
            attribute.AddAttribute(attributeConfig.attribute);
            return attribute;
        }

        public bool IsMaxLv
        {
            get
            {
                // True once lv reaches the base config's maxLevel.
                return lv >= mBaseConfig.maxLevel;
            }
        }

        public bool IsExceedPlayerLv
        {
            get
            {
                // True once the dragon's level equals or passes the player's level, which is the
                // cap AddExp enforces.
                return lv >= PlayerModel.Inst.Lv;
            }
        }

        /// <summary>
        /// 获取升星后加成
        /// </summary>
        /// <param name="starLv"></param>
        /// <returns></returns>
        public AttributeClass GetStarGlobalAttributeByStarLv( int starLv)
        {
            // Delegates to MagicDragonStarModel with this dragon's star config; starLv does not
            // have to be the current star.
            return MagicDragonStarModel.Instance.GetDragonAttr(StarCongfig, starLv);
        }

        /// <summary>
        /// 获取升星的消耗
        /// </summary>
        /// <returns></returns>
        public List<CostInfo> GetUpStarCost()
        {
            return MagicDragonStarModel.Instance.GetUpStarCostByStar( StarCongfig,star);
        }

        /// <summary>
        /// 获取当前星级的天赋效果（未激活时则无）
        /// </summary>
        /// <param name="starLv"></param>
        /// <returns></returns>
        public MagicDragonTalentEffectConfig GetTalent(int starLv)
        {
            return MagicDragonStarModel.Instance.GetTalentByStar(StarCongfig,starLv);
        }
        /// <summary>
        /// 是否满星
        /// </summary>
        public bool IsMaxStar
        {
            get
            {
                return star >= StarCongfig.MaxStar;
            }
        }
        public bool IsUpStarCostEnough
        {
            get
            {
                // Every cost entry must be covered by its held item count; an empty cost list
                // counts as enough.
                var cost = GetUpStarCost();
                for (int i = 0; i < cost.Count; i++)
                {
                    if (cost[i].ItemInfo.count < cost[i].NeedCount)
                    {
                        return false;
                    }
                }
                return true;
            }
        }


        public long GetSkillExpBySid(long skillSid)
        {

            // Returns 0 when the dictionary is missing or the skill has no entry.
            if (SkillExp == null || !SkillExp.ContainsKey(skillSid))
            {
                return 0;
            }
            return SkillExp[skillSid];
        }


        public int GetSkillLvBySid(long Sid)
        {
            if (SkillExp == null ||!SkillExp.ContainsKey(Sid))
            {
                return 0;
            }
            // Skill level is derived from the skill's exp through the exp table named by its
            // config's SkillExpSid; skills without an exp entry report level 0.
            long[] skillExps = MagicDragonSkillModel.Instance.GetSkillExpBySid(ConfigManager.Instance.GetConfigFromDic<MagicDragonSkillConfig>(Sid).SkillExpSid);
           
            ExperienceUtils skillUtils = new ExperienceUtils(skillExps);
            return skillUtils.GetLvByExp(SkillExp[Sid]);
        }

        /// <summary>
        /// 设置经验
        /// </summary>
        /// <param name="_exp"></param>
        public void SetExp(long _exp)
        {
            exp = _exp;
            // Overwrites total exp and re-derives level, which also refreshes lvFight through the
            // setter. Unlike AddExp, no player-level cap is applied here.
            lv = (new ExperienceUtils(MagicDragonLevelModel.Instance.GetMagicDragonExp())).GetLvByExp(exp);
        }

        /// <summary>
        /// 添加经验
        /// </summary>
        /// <param name="_exp"></param>
        public void AddExp(long _exp)
        {
            exp += _exp;
            ExperienceUtils expUtils = new ExperienceUtils(MagicDragonLevelModel.Instance.GetMagicDragonExp());
            lv = expUtils.GetLvByExp(exp);
            // Caps the dragon at the player's level by setting exp to one below GetExpByLv of the
            // next level. E.g. with player level 10 and GetExpByLv(11) returning 5000, exp becomes
            // 4999 and lv becomes 10.
            if (lv > PlayerModel.Inst.Lv)
            {
                exp = expUtils.GetExpByLv(PlayerModel.Inst.Lv + 1) - 1;
                lv = PlayerModel.Inst.Lv;
            }
        }

        public void SetStar(int _star)
        {
            star = _star;
        }

        /// <summary>
        /// 设置技能经验
        /// </summary>
        /// <param name="_sid"></param>
        /// <param name="_exp"></param>
        public void SetSkillExp(long _sid, long _exp)
        {
            // Inserts or overwrites the exp for the sid; the dictionary must exist, as it does
            // after the list-based and ErlArray constructors.
            if (m_SkillExp.ContainsKey(_sid))
            {
                m_SkillExp[_sid] = _exp;
            }
            else
            {
                m_SkillExp.Add(_sid, _exp);
            }
            // If the skill list is already built, the matching entry's Exp is updated too. An
            // unbuilt list picks up the new value when it is first created.
            if (m_SkillList != null)
            {
                int index = m_SkillList.FindIndex((p) => { return p.ConfigData.id == _sid; });
                if (index != -1)
                {
                    m_SkillList[index].Exp = _exp;
                }
            }
        }

        /// <summary>
        /// 是否可以免费洗纹章
        /// </summary>
        /// <returns></returns>
        public bool isCanFreeCrest()
        {
            // Requires the crest function to be open and the model's mFreeCrestCount to be exactly
            // zero.
            if (FunctionModel.Instance.IsOpen(FUNCTION_ID.MagicDragonCrest, false) && MagicDragonModel.Instance.mFreeCrestCount==0)
            {
                return true;
            }
            return false;
        }

        public bool isCanUpStar()
        {
            bool canUpStar = true;

            // Max star is checked first, so the cost is never queried for a fully starred dragon.
            if (IsMaxStar)
            {
                canUpStar = false;
                return canUpStar;
            }
            if (!IsUpStarCostEnough)
            {
                canUpStar = false;
            }
            return canUpStar;
        }

        public bool isCanUpLevel()
        {
            // Leveling is blocked at the player's level or the config maximum. Otherwise, the exp
            // still missing for the next level must not exceed the dragon exp pool balance.
            if(lv >= PlayerModel.Inst.Lv||IsMaxLv)
            {
                return false;
            }
            if( ExpLvInfo.GetUpLvNeedExpByExp(exp)> PlayerModel.Inst.GetCoinCount(ResType.Res_MagicDragonExpPool))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否可升级技能
        /// </summary>
        public bool IsCanUpSkill
        {
            get
            {
                // SkillList builds itself on demand, so this reports whether any skill has IsUp
                // set.
                if(SkillList != null)
                {
                    for (int i = 0; i < SkillList.Count; i++)
                    {
                        if (SkillList[i].IsUp)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// 添加龙的一阶属性
        /// </summary>
        /// <param name="m_propMagicDragonDic"></param>
        /// <param name="addTag"></param>
        /// <param name="Addtype">添加的类型(1加成到魔龙属性 2 加成到阵位上)</param>
        /// <param name="isPercent"></param>
        public void AddBaseAttributeValueByLevel(Dictionary<PropType, double> m_propMagicDragonDic, string[] addTag, int Addtype, bool isPercent)
        {
            // Maps the 1-based level to a 0-based AttributeID index, with level 0 reading the
            // first entry. Unlike GetMagicDragonSelfAttributeByLv, there is no upper clamp here.
            int levelIndex = lv > 0 ? lv - 1 : 0;
            MagicDragonAllAttributeConfig dragonLevelAll = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(mBaseConfig.AttributeID[levelIndex]);
            // In the tag-filtered part, Addtype 1 reads globalAttribute and any other value reads
            // battleAttribute. Battle values are skipped while the dragon's state is Leave.
            if (IsCanCalculate(dragonLevelAll.addTag, addTag))
            {
                var levelData = Addtype == 1 ? dragonLevelAll.globalAttribute : dragonLevelAll.battleAttribute;
                if ((Addtype != 1 && state != (int)MagicDragonState.Leave) || Addtype == 1)
                {
                    //等级属性加成
                    for (int i = 0; i < levelData.Length; i++)
                    {
                        string[] cc = levelData[i];
                        // Only rows whose value string matches the requested percent flag are
                        // added, so callers make a flat pass and a percent pass separately. These
                        // rows use the indexer's +=, so each PropType must already be a key in the
                        // caller's dictionary.
                        if (GameUtils.CheckIsPercentAttr(cc[1]) == isPercent)
                        {
                            // Column 0 of a row must be a PropType enum name, since Enum.Parse
                            // throws on any other string.
                            PropType attrtype = (PropType)Enum.Parse(typeof(PropType), cc[0]);
                            m_propMagicDragonDic[attrtype] +=  GameUtils.GetValue(cc[1]);
                        }
                    }
                }
            }

            //龙的全局属性
            if (!isPercent && Addtype == 1)
            {
                // dragonAtt is added only on the flat global pass, and outside the tag check, so
                // it applies whatever addTag is. Missing keys are inserted here rather than
                // required.
                foreach (var item in dragonLevelAll.dragonAtt)
                {
                    PropType dragonType = (PropType)Enum.Parse(typeof(PropType), item[0]);
                    double value = GameUtils.GetValue(item[1]);
                    if (m_propMagicDragonDic.ContainsKey(dragonType))
                    {
                        m_propMagicDragonDic[dragonType] += value;
                    }
                    else
                    {
                        m_propMagicDragonDic.Add(dragonType, value);
                    }
                }
            }
        }

        /// <summary>
        /// 添加龙升星的属性
        /// </summary>
        /// <param name="m_propMagicDragonDic"></param>
        /// <param name="data"></param>
        public void AddBaseAttributeValueByStar(Dictionary<PropType, double> m_propMagicDragonDic, MagicDragonData data)
        {
            // Uses the star of the passed data, not this instance's star. Every star attribute is
            // added or inserted, with no tag, add type or percent filtering.
            List<AttributeEntity> allstarAttribute = data.GetStarGlobalAttributeByStarLv(data.star).getAllAttribute();
            for (int i = 0; i < allstarAttribute.Count; i++)
            {
                if (m_propMagicDragonDic.ContainsKey(allstarAttribute[i].AttrType))
                {
                    m_propMagicDragonDic[allstarAttribute[i].AttrType] += allstarAttribute[i].GetValue();
                }
                else
                {
                    m_propMagicDragonDic.Add(allstarAttribute[i].AttrType, allstarAttribute[i].GetValue());
                }
            }
        }

        /// <summary>
        /// 添加纹章属性
        /// </summary>
        /// <param name="m_propMagicDragonDic"></param>
        /// <param name="addTag"></param>
        /// <param name="Addtype"></param>
        /// <param name="isPercent"></param>
        public void AddBaseAttributeValueByCrest(Dictionary<PropType, double> m_propMagicDragonDic, string[] addTag, int Addtype, bool isPercent)
        {
            // Applies the same rules as the level method to each attribute ID of each current
            // crest, so a crest with several IDs contributes once per ID.
            for (int i = 0; i < mCrestDatas.Count; i++)
            {
                MagicDragonCrestData crestdata = mCrestDatas[i];
                for (int j = 0; j < crestdata.mAttributeIDList.Count; j++)
                {
                    long attrid = crestdata.mAttributeIDList[j];
                    MagicDragonAllAttributeConfig dragonLevelAll = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attrid);
                    if (IsCanCalculate(dragonLevelAll.addTag, addTag))
                    {
                        var levelData = Addtype == 1 ? dragonLevelAll.globalAttribute : dragonLevelAll.battleAttribute;
                        if ((Addtype != 1 && state != (int)MagicDragonState.Leave) || Addtype == 1)
                        {
                            //纹章属性加成
                            for (int n = 0; n < levelData.Length; n++)
                            {
                                string[] cc = levelData[n];
                                if (GameUtils.CheckIsPercentAttr(cc[1]) == isPercent)
                                {
                                    PropType attrtype = (PropType)Enum.Parse(typeof(PropType), cc[0]);
                                    m_propMagicDragonDic[attrtype] += GameUtils.GetValue(cc[1]);
                                }
                            }
                        }
                    }

                    //龙的全局属性
                    if (!isPercent && Addtype == 1)
                    {
                        // As with level attributes, dragonAtt is added on the flat global pass
                        // without the tag check.
                        foreach (var item in dragonLevelAll.dragonAtt)
                        {
                            PropType dragonType = (PropType)Enum.Parse(typeof(PropType), item[0]);
                            double value = GameUtils.GetValue(item[1]);
                            if (m_propMagicDragonDic.ContainsKey(dragonType))
                            {
                                m_propMagicDragonDic[dragonType] += value;
                            }
                            else
                            {
                                m_propMagicDragonDic.Add(dragonType, value);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// 添加魔龙天赋属性
        /// </summary>
        /// <param name="m_propMagicDragonDic"></param>
        /// <param name="addTag"></param>
        /// <param name="addType"></param>
        /// <param name="isPercent"></param>
        public void AddBaseAttributeValueByTalent(Dictionary<PropType, double> m_propMagicDragonDic, string[] addTag, int addType, bool isPercent)
        {
            // Walks the talent configs in the order GetConfigSidDic returns them.
            long[] sidArray = ConfigManager.Instance.GetConfigSidDic<MagicDragonTalentEffectConfig>();
            MagicDragonTalentEffectConfig talentConfig;
            for (int i = 0; i < sidArray.Length; i++)
            {
                talentConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonTalentEffectConfig>(sidArray[i]);
                // Stops at the first talent whose openStar exceeds the current star, so later
                // talents are never visited; this relies on the sid order following openStar. E.g.
                // with openStar 1, 3, 5 and star 4, the first two talents apply.
                if (star < talentConfig.openStar)
                {
                    break;
                }
                // Talents with AttributeID 0 carry no attributes and are skipped.
                if (talentConfig.AttributeID != 0)
                {
                    MagicDragonAllAttributeConfig dragonLevelAll = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(talentConfig.AttributeID);
                    if (IsCanCalculate(dragonLevelAll.addTag, addTag))
                    {
                        if ((addType != 1 && state != (int)MagicDragonState.Leave) || addType == 1)
                        {
                            var levelData = addType == 1 ? dragonLevelAll.globalAttribute : dragonLevelAll.battleAttribute;
                            //天赋属性加成
                            for (int n = 0; n < levelData.Length; n++)
                            {
                                string[] cc = levelData[n];
                                if (GameUtils.CheckIsPercentAttr(cc[1]) == isPercent)
                                {
                                    PropType attrtype = (PropType)Enum.Parse(typeof(PropType), cc[0]);
                                    m_propMagicDragonDic[attrtype] += GameUtils.GetValue(cc[1]);
                                }
                            }
                        }
                    }
                    if (!isPercent && addType == 1)
                    {
                        //龙的全局属性
                        foreach (var item in dragonLevelAll.dragonAtt)
                        {
                            PropType dragonType = (PropType)Enum.Parse(typeof(PropType), item[0]);
                            double value = GameUtils.GetValue(item[1]);
                            if (m_propMagicDragonDic.ContainsKey(dragonType))
                            {
                                m_propMagicDragonDic[dragonType] += value;
                            }
                            else
                            {
                                m_propMagicDragonDic.Add(dragonType, value);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Matches when any row of the config's addTag contains "all", or when a row's first two
        /// entries equal the first two entries of the requested tag. An empty addTag never matches,
        /// and the compared rows need at least two entries.
        /// </summary>
        private bool IsCanCalculate(string[][] addTag, string[] tag)
        {
            for (int i = 0; i < addTag.Length; i++)
            {
                string[] myTag = addTag[i];
                if (myTag.Contains("all"))
                {
                    return true;
                }
                if (myTag[0] == tag[0] && myTag[1] == tag[1])
                {
                    return true;
                }

            }
            return false;
        }

    }
    /// <summary>
    /// Describes one crest: its config, quality and fight, plus its attribute IDs resolved into
    /// grouped AttributeClass sets and a flat AttributeEntity list.
    /// </summary>
    public class MagicDragonCrestData
    {
        public long sid;
        public MagicDragonCrestConfig mConfig;
        public int quality;

        /// <summary>
        /// Returns the fight value from the crest config, or 0 if the config lookup gave null.
        /// </summary>
        public int CrestFight {
            get
            {
                if(mConfig ==null)
                {
                    return 0;
                }
                return mConfig.fight;
            }
        }
        
        public List<AttributeEntity> attribute = new List<AttributeEntity>();

        public AttributeClass battleAttr = new AttributeClass();
        public AttributeClass globalAttr = new AttributeClass();

        public AttributeClass selfAttr = new AttributeClass();

        public AttributeClass dragonAttr = new AttributeClass();

        public bool isDragonAttOrGlobalAtt;

        /// <summary>
        /// Holds the attribute IDs the crest was built from; it is null for crests built from an
        /// AttributeEntity list.
        /// </summary>
        public List<long> mAttributeIDList;
        public MagicDragonCrestData(long id, List<long> attributeIDList)
        {
            sid = id;
            mAttributeIDList = attributeIDList;
            mConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonCrestConfig>(sid);
            quality = mConfig.stage;
            // Each ID adds its battle, global, self and dragon rows to the matching set and to the
            // flat list. isDragonAttOrGlobalAtt is overwritten on every pass, so after the loop it
            // reflects only the last ID.
            for (int i = 0; i < attributeIDList.Count; i++)
            {
                MagicDragonAllAttributeConfig config = ConfigManager.Instance.GetConfigFromDic<MagicDragonAllAttributeConfig>(attributeIDList[i]);
                string[][] battleAttribute = config.battleAttribute;
                string[][] globalAttribute = config.globalAttribute;
                string[][] attitude = config.attribute;
                string[][] dragonAttribute = config.dragonAtt;
                battleAttr.AddAttribute(battleAttribute);
                globalAttr.AddAttribute(globalAttribute);
                selfAttr.AddAttribute(attitude);
                dragonAttr.AddAttribute(dragonAttribute);
                isDragonAttOrGlobalAtt = globalAttribute.Length > 0 || dragonAttribute.Length > 0;
                for (int j = 0; j < battleAttribute.Length; j++)
                {
                    attribute.Add(new AttributeEntity(battleAttribute[j], (int)AttribiuteType.BattleAttribute));
                }
                for (int j = 0; j < globalAttribute.Length; j++)
                {
                    attribute.Add(new AttributeEntity(globalAttribute[j], (int)AttribiuteType.GlobalAttribute));
                }
                for (int j = 0; j < attitude.Length; j++)
                {
                    attribute.Add(new AttributeEntity(attitude[j], (int)AttribiuteType.SelfAttribute));
                }
                for (int j = 0; j < dragonAttribute.Length; j++)
                {
                    attribute.Add(new AttributeEntity(dragonAttribute[j], (int)AttribiuteType.BattleAttribute));
                }
            }
        }

        public int GetSelftAttributeByType(string type)
        {
            int value = 0;
            for (int i = 0; i < attribute.Count; i++)
            {
                // Sums Value over flat entries whose AttributeType string equals the given type;
                // the result is 0 if none match.
                if (type == attribute[i].AttributeType)
                {
                    value += attribute[i].Value;
                }
            }
            return value;
        }

        /// <summary>
        /// Uses the prebuilt entities as the flat list; the grouped sets stay empty and
        /// mAttributeIDList stays null.
        /// </summary>
        public MagicDragonCrestData(long id, List<AttributeEntity> mAttribute)
        {
            sid = id;
            mConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonCrestConfig>(sid);
            quality = mConfig.stage;
            attribute = mAttribute;
        }

        public Color GetQualityBgName()
        {
            return GetQualityBgName(quality);
        }
        public static Color  GetQualityBgName(int qua)
        {
            Color color = Color.white;
            // Quality 1 to 6 map to the white-through-red tool colors; any other value keeps
            // Color.white.
            switch (qua)
            {
                case 1:
                    color = ColorTools.Color_White;
                    break;
                case 2:
                    color = ColorTools.Qulity_Green;
                    break;
                case 3:
                    color = ColorTools.Qulity_Blue;
                    break;
                case 4:
                    color = ColorTools.Qulity_Purple;
                    break;
                case 5:
                    color = ColorTools.Qulity_Orange;
                    break;
                case 6:
                    color = ColorTools.Qulity_red;
                    break;
                default:
                    break;
            }
            return color;
        }

    }

    /// <summary>
    /// Plain record for one chat message: id, send time, sender name, text and support count.
    /// </summary>
    public class MagicDragonChatData
    {
        public long mID;
        public long mSendTime;
        public string mName;
        public string mContent;
        public int mSupportCount;

        public MagicDragonChatData(long id, long sendTime, string name, string content, int supportCount)
        {
            mID = id;
            mSendTime = sendTime;
            mName = name;
            mContent = content;
            mSupportCount = supportCount;
        }
    }


}
