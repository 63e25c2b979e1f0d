/*
 * Holds one battle behaviour's table data, turns it into a runtime BattleBehavior, and applies
 * effect-driven changes to it. BehaviorConfigChange first swaps the caller's reference for a
 * private copy made by the copy constructor. It then finds the target skill or effect in ConfigRef
 * by id, deep-copies it, changes its fields by reflection, and writes the copy back into the field
 * of whichever config holds it and into ConfigRef. GetOwnHolder, ReplaceHeld and IsHeld make
 * private copies along the chain of holders, so no edit lands in a config shared with other roles.
 * Changes must run before GetObject, which reads Times, BattleSkills and the other fields as they
 * stand at that moment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore;
using HonorCore.Config;
using UnityEngine;

namespace BattleSystem
{
    /// <summary>
    /// 战斗行为配置表，通过效果改变战斗行为时，请只修改Behavior对象，不要对Config进行修改，不然会影响到其他角色
    /// </summary>
    [Serializable]
    public partial class BattleBehaviorConfig : Config, IParsableConfig<BattleBehavior>, IConfigRef, IVaryingExtensionRef
    {
        /// <summary>
        /// 行为动画表
        /// </summary>
        public readonly string[] BehaviorAnim;

        /// <summary>
        /// 行为触发后经过时间触发特效
        /// </summary>
        public readonly float[] EffectTimes;
 
        /// <summary>
        /// 特效挂点类型，面向行为
        /// </summary>
        public readonly EffectPosType[] EffectPoints;

        /// <summary>
        /// 特效表
        /// </summary>
        [ConfigAsset]
        public readonly string[] BehaviorEffect;

        /// <summary>
        /// 行为持续时间
        /// </summary>
        public readonly double Duration;

        /// <summary>
        /// 第一次触发CD
        /// </summary>
        public readonly double firstCd;
        
        /// <summary>
        /// CD，为0时无CD
        /// </summary>
        public readonly double Cd;

        /// <summary>
        /// 行为播放的配音
        /// </summary>
        public readonly long AudioId;

        /// <summary>
        /// 配音延时播放时间
        /// </summary>
        public readonly float AudioDelayTime;
        
        /// <summary>
        /// 行为触发技能时间表
        /// </summary>
        public readonly List<double> Times;
        /// <summary>
        /// 行为触发技能列表
        /// </summary>
        public readonly List<BattleSkillConfig> BattleSkills;
        
        /// <summary>
        /// 行为触发技能配音
        /// </summary>
        public readonly long[] SkillAudios;

        /// <summary>
        /// 爆发技行为需要用到的技能数据
        /// </summary>
        public readonly LoongSkillConfig loongSkill;

        /// <summary>
        /// 技能类型
        /// </summary>
        public readonly ESkillType SkillType;

        /// <summary>
        /// 指挥力消耗，并非技能类型独占
        /// </summary>
        public readonly int RageCost;

        /// <summary>
        /// 是否是从别的地方取到的配表，配表改变时不修改基础数据，只影响引用方的数值
        /// </summary>
        public bool isCopy;

        /// <summary>
        /// 变体扩展字段
        /// </summary>
        private VaryingExtension ch;

        /// <summary>
        /// 引用的基础 Config对象
        /// </summary>
        private List<Config> _configRef = new List<Config>();

        /// <summary>
        /// Leaves every readonly field at its default; only _configRef starts as a new empty list.
        /// </summary>
        public BattleBehaviorConfig()
        {
        }

        /// <summary>
        /// A private copy for effect-driven changes (isCopy is set): the lists that changes edit
        /// (Times, BattleSkills, ConfigRef) are new lists; everything else is shared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BattleBehaviorConfig(BattleBehaviorConfig config)
        {
            // The arrays, loongSkill and ch are shared by reference with the source, so changing
            // one of their elements in place would reach the source config too.
            id = config.id;
            BehaviorAnim = config.BehaviorAnim;
            EffectTimes = config.EffectTimes;
            EffectPoints = config.EffectPoints;
            BehaviorEffect = config.BehaviorEffect;
            Duration = config.Duration;
            firstCd = config.firstCd;
            Cd = config.Cd;
            AudioId = config.AudioId;
            AudioDelayTime = config.AudioDelayTime;
            // A null Times or BattleSkills becomes an empty list, so a copy always has both lists
            // and can be appended to.
            Times = config.Times == null ? new List<double>() : new List<double>(config.Times);
            BattleSkills = config.BattleSkills == null ? new List<BattleSkillConfig>() : new List<BattleSkillConfig>(config.BattleSkills);
            SkillAudios = config.SkillAudios;
            loongSkill = config.loongSkill;
            SkillType = config.SkillType;
            RageCost = config.RageCost;
            ch = config.ch;
            // A new list holding the same configs: replacing or removing entries leaves the
            // source's ConfigRef as it was, but the entries themselves are still shared until
            // replaced.
            _configRef = config._configRef == null ? new List<Config>() : new List<Config>(config._configRef);
            // Marks the copy so BehaviorConfigChange never copies it again; later changes pile up
            // on this one object.
            isCopy = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BattleBehavior GetObject()
        {
            // SetConfig comes first so the behaviour is linked to this config, possibly a private
            // copy, before anything else is filled in.
            BattleBehavior battleBehavior = new BattleBehavior();
            battleBehavior.SetConfig(this);
            battleBehavior.id = id;
            battleBehavior.behaviorAnim = BehaviorAnim;
            battleBehavior.effectTimes = EffectTimes;
            battleBehavior.behaviorEffect = BehaviorEffect;
            battleBehavior.EffectPoints = EffectPoints;
            battleBehavior.SkillAudios = SkillAudios;
            // EffectTimes and BehaviorEffect are paired by index (effect i starts after
            // EffectTimes[i]), so any length mismatch stops the build with an exception naming the
            // id.
            if(EffectTimes.Length != BehaviorEffect.Length)
            {
                throw new System.Exception("特效延迟触发时间数量(EffectTimes)与行为特效数量(BehaviorEffect)不一致！ id : " + id);
            }

            battleBehavior.audioId = AudioId;
            battleBehavior.audioDelayTime = AudioDelayTime;
            battleBehavior.Duration = Duration;
            battleBehavior.cd = Cd;
            battleBehavior.firstCd = firstCd;
            // Times and BattleSkills are parallel lists, and skill i fires at Times[i].
            // BehaviorConfigChange keeps this rule by adding to both together.
            if (Times.Count != BattleSkills.Count)
            {
                throw new System.Exception("触发技能时间数量(times)与触发技能数量(battleSkills)不一致！ id : " + id);
            }

            for (int i = 0; i < Times.Count; i++)
            {
                // A repeated time only logs a warning. Its text says the later skill will not
                // fire, yet that skill is still handed to AddActionEvent below.
                if (battleBehavior.AwakeTimes.Contains(Times[i]))
                {
                    Log.Warning("BattleBehaviorConfig id:" + id + " 存在触发时间相同的技能，后解析的技能将不会被触发! time:" + Times[i] + "  skill: " + BattleSkills[i].id);
                }

                // Each skill config builds its own runtime skill, which SetBehavior ties back to
                // this behaviour. For Times {0.5, 1.2} and skills {A, B}, A is registered at 0.5
                // and B at 1.2.
                battleBehavior.AddActionEvent(Times[i], BattleSkills[i].GetObject().SetBehavior(battleBehavior));

                //对大于持续时间的行为时间做提醒
                if (Times[i] > Duration)
                {
                    Log.Warning("BattleBehaviorConfig id:" + id + " 存在触发技能时间大于持续时间，该时间对应的技能不会被触发。Duration:" + Duration + "  time:" + Times[i] + "  skill:" + BattleSkills[i].id);
                }
            }

            // The enum is stored as its underlying number cast to uint.
            battleBehavior.skillType = (uint) SkillType;
            battleBehavior.rageCost = this.RageCost;
            return battleBehavior;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BattleBehaviorConfig Copy()
        {
            // Always makes a new copy, even when this object is already one. BehaviorConfigChange
            // calls it only when isCopy is false.
            return new BattleBehaviorConfig(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BehaviorConfigChange(BattleEffectConfig config, EBattleRoleType roleType, EBehaviorType eType, ref BattleBehaviorConfig mainConfig)
        {
            // Two kinds of change are handled. EffectPropertyChangeEffectConfig either adds an
            // effect to a skill or edits an effect's fields. SkillPropertyChangeEffectConfig
            // either adds timed skills or edits a skill's fields. Any other config type does
            // nothing.
            if (config is EffectPropertyChangeEffectConfig)
            {
                EffectPropertyChangeEffectConfig effectChange = config as EffectPropertyChangeEffectConfig;
                // A default eType acts as a wildcard; any other value must match the change's
                // effectType exactly.
                if (eType != default(EBehaviorType) && eType != effectChange.effectType)
                {
                    return;
                }

                if (effectChange.roleType != roleType)
                {
                    return;
                }

                // Because mainConfig is passed by ref, the caller's reference now points at the
                // private copy. The shared table entry stays untouched for other roles. The copy
                // is made even when a later check returns early.
                if (!mainConfig.isCopy)
                {
                    mainConfig = mainConfig.Copy();
                }

                // skillIdAndPro is split on '+'. Parts 0 to 2 are read on both paths and parts 3
                // to 5 only when adding. For example, "1001+2+F+500+0+G" means skill 1001, type 2,
                // field F, holder 500, holder type 0, holder field G. Part 1 must parse as an int
                // even on the edit path, which does not use it.
                string[] tempChanges = effectChange.skillIdAndPro.Split('+');
                long sid = long.Parse(tempChanges[0]);
                int rType = int.Parse(tempChanges[1]);
                string pName = tempChanges[2];

                if (effectChange.isAdd)
                {
                    // rType follows GetConfigByIdandType: 0 means this config, 1 an effect in
                    // ConfigRef, and 2 a skill. Any lookup that does not give a skill ends the
                    // change here.
                    Config skillConfig = mainConfig.GetConfigByIdandType(sid, rType);//需要替换的技能
                    if (!(skillConfig is BattleSkillConfig))
                    {
                        return;
                    }

                    BattleSkillConfig oldSkill = (BattleSkillConfig) skillConfig;
                    // The skill is deep-copied so the shared original keeps its effect list. The
                    // new effect comes from ConfigManager by TargetEffectId, using the change's
                    // own VaryingExtension.
                    BattleSkillConfig newSkill = ConfigUtils.DeepCopy<BattleSkillConfig>(oldSkill);
                    BattleEffectConfig addEffect = ConfigManager.Instance.GetConfigFromDic<BattleEffectConfig>(effectChange.TargetEffectId, effectChange.VaryingExtension);

                    // pName must name a public field of the skill, because GetField finds only
                    // public members.
                    object oldValue = newSkill.GetType().GetField(pName).GetValue(newSkill);
                    if (oldValue is IList<BattleEffectConfig>)
                    {
                        var originEffects = (IList<BattleEffectConfig>) oldValue;

                        // The field gets a new list instead of the shared one being mutated.
                        // Insert(0) makes the added effect the first entry.
                        var newEffects = GetNewIList<BattleEffectConfig>(originEffects);

                        newEffects.Insert(0, addEffect);

                        ConfigUtils.SetConfigValue(newSkill, pName, newEffects);

                        // The new skill's ConfigRef records the added effect and everything it
                        // references, so the ConfigRef refresh further down picks them up.
                        newSkill.ConfigRef.Add(addEffect);
                        newSkill.ConfigRef.AddRange(addEffect.ConfigRef);
                    }
                    else
                    {
                        Log.Error(oldSkill.id + " 中无法添加新效果");
                    }

                    // Parts 3 and 4 locate the config that holds the old skill in field part 5.
                    // With holder type 0 this is mainConfig itself, which GetOwnHolder returns
                    // unchanged.
                    long cid = long.Parse(tempChanges[3]);
                    int ctype = int.Parse(tempChanges[4]);

                    Config inAttriConfig = GetOwnHolder(mainConfig, mainConfig.GetConfigByIdandType(cid, ctype));

                    string fieldName = tempChanges[5];

                    object refValue = inAttriConfig.GetType().GetField(fieldName).GetValue(inAttriConfig);
                    if (refValue is IList<BattleSkillConfig>)
                    {
                        // Only the first entry whose id matches is swapped; any later duplicates
                        // keep the old skill.
                        var newSkills = GetNewIList<BattleSkillConfig>((IList<BattleSkillConfig>) refValue);

                        for (int j = 0; j < newSkills.Count; j++)
                        {
                            if (newSkills[j].id == oldSkill.id)
                            {
                                newSkills[j] = newSkill;
                                break;
                            }
                        }

                        ConfigUtils.SetConfigValue(inAttriConfig, fieldName, newSkills);
                    }
                    else if (refValue is BattleSkillConfig && ((BattleSkillConfig) refValue).id == oldSkill.id)
                    {
                        ConfigUtils.SetConfigValue(inAttriConfig, fieldName, newSkill);
                    }
                    else
                    {
                        Log.Error(effectChange.id + " 字段配置错误，ID为 " + cid + " 的配置表不是引用BattleSkillConfig的类型");
                    }

                    // The holder's ConfigRef drops the old skill and everything it referenced,
                    // then adds the new skill and its references. Removing before adding keeps an
                    // entry that both share.
                    if (inAttriConfig is BattleSkillConfig)
                    {
                        BattleSkillConfig InAttriSkillConfig = inAttriConfig as BattleSkillConfig;
                        InAttriSkillConfig.ConfigRef.Remove(oldSkill);
                        InAttriSkillConfig.ConfigRef.RemoveAll(cfg => oldSkill.ConfigRef.Contains(cfg));
                        InAttriSkillConfig.ConfigRef.Add(newSkill);
                        InAttriSkillConfig.ConfigRef.AddRange(newSkill.ConfigRef);
                    }
                    else if (inAttriConfig is BattleEffectConfig)
                    {
                        BattleEffectConfig InAttriEffectConfig = inAttriConfig as BattleEffectConfig;
                        InAttriEffectConfig.ConfigRef.Remove(oldSkill);
                        InAttriEffectConfig.ConfigRef.RemoveAll(cfg => oldSkill.ConfigRef.Contains(cfg));
                        InAttriEffectConfig.ConfigRef.Add(newSkill);
                        InAttriEffectConfig.ConfigRef.AddRange(newSkill.ConfigRef);
                    }

                    // The same refresh on the behaviour itself, so later lookups by id find the
                    // new skill rather than the old one.
                    mainConfig.ConfigRef.Remove(oldSkill);
                    mainConfig.ConfigRef.RemoveAll(cfg => oldSkill.ConfigRef.Contains(cfg));
                    mainConfig.ConfigRef.Add(newSkill);
                    mainConfig.ConfigRef.AddRange(newSkill.ConfigRef);
                }
                else
                {
                    // On this path sid names the config that holds the effect, of any type, and
                    // pName is its field. Find returns the first entry with that id.
                    Config skillConfig = GetOwnHolder(mainConfig, mainConfig.ConfigRef.Find(c => c.id == sid));

                    // The walk runs backwards over ConfigRef and rewrites every effect entry whose
                    // id is TargetEffectId, not just the first, each with its own deep copy.
                    var index = mainConfig.ConfigRef.Count - 1;
                    while (index > -1)
                    {
                        if (mainConfig.ConfigRef[index] is BattleEffectConfig && mainConfig.ConfigRef[index].id == effectChange.TargetEffectId)
                        {
                            BattleEffectConfig newEffect = ConfigUtils.DeepCopy<BattleEffectConfig>(
                                (BattleEffectConfig) mainConfig.ConfigRef[index]);

                            // EffectProperties, ChangeValues and Operators are '^'-separated lists
                            // paired by index. For example, "A^B", "10^2" and two operator names
                            // change field A by 10 and field B by 2. Each operator must be the
                            // name of an OperatorCode member, since Enum.Parse throws otherwise.
                            string[] pNames = effectChange.EffectProperties.Split('^');

                            string[] pValues = effectChange.ChangeValues.Split('^');

                            string[] oprators = effectChange.Operators.Split('^');

                            for (int i = 0; i < pNames.Length; i++)
                            {
                                object oldValue = newEffect.GetType().GetField(pNames[i]).GetValue(newEffect);

                                // The text value is parsed into the old value's runtime type, so
                                // the operator gets two values of the same type.
                                object changeValue = ConfigManager.ParseConfigField(newEffect, pValues[i],
                                    oldValue.GetType(), effectChange.VaryingExtension);

                                object _operator = Enum.Parse(typeof(HonorCore.Misc.OperatorUtils.OperatorCode), oprators[i]);

                                if (_operator is HonorCore.Misc.OperatorUtils.OperatorCode)
                                {
                                    object newValue = ConfigUtils.ConfigOperator(oldValue, changeValue, (HonorCore.Misc.OperatorUtils.OperatorCode) _operator);

                                    ConfigUtils.SetConfigValue(newEffect, pNames[i], newValue);
                                }
                            }

                            // The holder's pName field gets a new list with the matching entry
                            // swapped, or the single effect replaced when its id matches. Ids are
                            // compared against the ConfigRef entry being replaced.
                            object refValue = skillConfig.GetType().GetField(pName).GetValue(skillConfig);
                            if (refValue is IList<BattleEffectConfig>)
                            {
                                var newEffects = GetNewIList<BattleEffectConfig>(refValue as IList<BattleEffectConfig>);

                                for (int j = 0; j < newEffects.Count; j++)
                                {
                                    if (mainConfig.ConfigRef[index].id == newEffects[j].id)
                                    {
                                        newEffects[j] = newEffect;
                                        break;
                                    }
                                }

                                ConfigUtils.SetConfigValue(skillConfig, pName, newEffects);
                            }
                            else if (refValue is BattleEffectConfig)
                            {
                                if (((BattleEffectConfig) refValue).id == newEffect.id)
                                {
                                    ConfigUtils.SetConfigValue(skillConfig, pName, newEffect);
                                }
                            }
                            else
                            {
                                Log.Error("该类型无法转换 EffectPropertyChangeEffectConfig.id === ： " + effectChange.id);
                            }

                            // Writing the copy into ConfigRef in place keeps the backwards walk's
                            // index valid and makes later changes see the edited effect.
                            mainConfig.ConfigRef[index] = newEffect;
                        }

                        index--;
                    }
                }
            }
            else if (config is SkillPropertyChangeEffectConfig)
            {
                var skillChange = config as SkillPropertyChangeEffectConfig;

                // The same wildcard rule as above, checked against skillType.
                if (eType != default(EBehaviorType) && eType != skillChange.skillType)
                {
                    return;
                }

                if (skillChange.roleType != roleType)
                {
                    return;
                }

                if (!mainConfig.isCopy)
                {
                    mainConfig = mainConfig.Copy();
                }

                // A non-empty addTime switches to adding skills. addSkills and addTime are read by
                // the same index, so addTime needs at least as many entries as addSkills.
                if (skillChange.addTime != null && skillChange.addTime.Length != 0)
                {
                    for (int i = 0; i < skillChange.addSkills.Length; i++)
                    {
                        // A time already present is refused with an error and its skill skipped,
                        // which keeps each time unique in Times.
                        if (mainConfig.Times.Contains(skillChange.addTime[i]))
                        {
                            Log.Error("不能替换技能 ======================================= 效果ID = " + skillChange.id);
                        }
                        else
                        {
                            // Times and BattleSkills grow together, keeping the equal counts
                            // GetObject requires. They are the copy's own lists, so the table
                            // config is unaffected.
                            mainConfig.Times.Add(skillChange.addTime[i]);
                            BattleSkillConfig addSkill = ConfigManager.Instance.GetConfigFromDic<BattleSkillConfig>(skillChange.addSkills[i], skillChange.VaryingExtension);
                            mainConfig.BattleSkills.Add(addSkill);
                            // The added skill's references and the skill itself go into ConfigRef,
                            // so later changes can find them by id.
                            mainConfig.ConfigRef.AddRange(addSkill.ConfigRef);
                            mainConfig.ConfigRef.Add(addSkill);
                        }
                    }

                    // Adding skills ends the change; changeMsg is not read on this path.
                    return;
                }

                // changeMsg is "id+field": the id of the holder and the name of its field that
                // holds the target skill.
                string[] tempChanges = skillChange.changeMsg.Split('+');
                long sid = long.Parse(tempChanges[0]);

                string fieldName = tempChanges[1];

                // When no ConfigRef entry has that id, the holder is mainConfig itself. Then
                // "x+BattleSkills", for example, edits the behaviour's own BattleSkills field.
                Config inAttriConfig = GetOwnHolder(mainConfig, mainConfig.ConfigRef.Find(c => c.id == sid) ?? mainConfig);

                var index = mainConfig.ConfigRef.Count - 1;
                while (index > -1)
                {
                    if (mainConfig.ConfigRef[index] is BattleSkillConfig && mainConfig.ConfigRef[index].id == skillChange.TargetSkillId)
                    {
                        BattleSkillConfig newSkill = ConfigUtils.DeepCopy<BattleSkillConfig>(
                            (BattleSkillConfig) mainConfig.ConfigRef[index]);

                        // Here pValues holds the field names from SkillProperties and pNames the
                        // values from ChangeValues, and each is used in that role below.
                        string[] pValues = skillChange.SkillProperties.Split('^');

                        string[] pNames = skillChange.ChangeValues.Split('^');

                        string[] oprators = skillChange.Operators.Split('^');

                        for (int i = 0; i < pValues.Length; i++)
                        {
                            object oldValue = newSkill.GetType().GetField(pValues[i]).GetValue(newSkill);

                            object changeValue = ConfigManager.ParseConfigField(newSkill, pNames[i],
                                oldValue.GetType(), skillChange.VaryingExtension);

                            object _operator = Enum.Parse(typeof(HonorCore.Misc.OperatorUtils.OperatorCode), oprators[i]);

                            if (_operator is HonorCore.Misc.OperatorUtils.OperatorCode)
                            {
                                object newValue = ConfigUtils.ConfigOperator(oldValue, changeValue, (HonorCore.Misc.OperatorUtils.OperatorCode) _operator);

                                ConfigUtils.SetConfigValue(newSkill, pValues[i], newValue);
                            }
                        }

                        // fieldName must be a public field of the holder. A list gets a new copy
                        // with the first id match swapped, and a single skill is replaced only on
                        // an id match.
                        object refValue = inAttriConfig.GetType().GetField(fieldName).GetValue(inAttriConfig);
                        if (refValue is IList<BattleSkillConfig>)
                        {
                            var newSkills = GetNewIList<BattleSkillConfig>(refValue as IList<BattleSkillConfig>);

                            for (int j = 0, jlen = newSkills.Count; j < jlen; j++)
                            {
                                if (mainConfig.ConfigRef[index].id == newSkills[j].id)
                                {
                                    newSkills[j] = newSkill;
                                    break;
                                }
                            }

                            ConfigUtils.SetConfigValue(inAttriConfig, fieldName, newSkills);
                        }
                        else if (refValue is BattleSkillConfig)
                        {
                            if (((BattleSkillConfig) refValue).id == newSkill.id)
                            {
                                ConfigUtils.SetConfigValue(inAttriConfig, fieldName, newSkill);
                            }
                        }
                        else
                        {
                            Log.Error("该类型无法转换 SkillPropertyChangeEffectConfig.id === ： " + skillChange.id);
                        }

                        // As on the effect path, the ConfigRef entry becomes the changed copy so
                        // later changes build on it.
                        mainConfig.ConfigRef[index] = newSkill;
                    }

                    index--;
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IList<T> GetNewIList<T>(IList<T> old) where T : Config
        {
            // Builds a List<T> by reflection. Only the list is new; its elements are the same
            // config objects.
            IList<T> newList = (IList<T>) Activator.CreateInstance(typeof(List<>).MakeGenericType(typeof(T)));

            // Walking backwards and inserting at index 0 keeps the original order. For [a, b, c],
            // c goes in first, then b, then a.
            for (int i = old.Count - 1; i > -1; i--)
            {
                newList.Insert(0, old[i]);
            }

            return newList;
        }

        /// <summary>
        /// Puts a private copy of a referenced skill or effect holder into mainConfig's ConfigRef
        /// and BattleSkills and returns it. Every referenced skill or effect that holds it in a
        /// field gets its own copy too, pointing at the new one, so the behaviour built from
        /// mainConfig reaches it. Any other holder, or null, is returned as it is.
        /// </summary>
        private static Config GetOwnHolder(BattleBehaviorConfig mainConfig, Config holder)
        {
            Config copy;
            // Only skills and effects are copied; mainConfig, any other type or null comes back as
            // given.
            if (holder is BattleSkillConfig)
            {
                copy = ConfigUtils.DeepCopy<BattleSkillConfig>((BattleSkillConfig) holder);
            }
            else if (holder is BattleEffectConfig)
            {
                copy = ConfigUtils.DeepCopy<BattleEffectConfig>((BattleEffectConfig) holder);
            }
            else
            {
                return holder;
            }

            // Entries are matched by reference, not id, so only the exact shared object is swapped
            // for the copy.
            for (int i = 0; i < mainConfig.ConfigRef.Count; i++)
            {
                if (ReferenceEquals(mainConfig.ConfigRef[i], holder))
                {
                    mainConfig.ConfigRef[i] = copy;
                }
            }

            for (int i = 0; i < mainConfig.BattleSkills.Count; i++)
            {
                if (ReferenceEquals(mainConfig.BattleSkills[i], holder))
                {
                    mainConfig.BattleSkills[i] = (BattleSkillConfig) copy;
                }
            }

            // Each ConfigRef parent whose fields hold the original is first found with a test-only
            // ReplaceHeld call, using a null replacement. It is then made private by recursion and
            // pointed at the copy. For a chain S → E → K, copying K copies E to hold the new K,
            // and then S to hold the new E.
            for (int i = 0; i < mainConfig.ConfigRef.Count; i++)
            {
                Config parent = mainConfig.ConfigRef[i];
                if (ReferenceEquals(parent, copy) || !ReplaceHeld(parent, holder, null))
                {
                    continue;
                }

                ReplaceHeld(GetOwnHolder(mainConfig, parent), holder, copy);
            }

            return copy;
        }

        /// <summary>
        /// Whether a public field of parent holds held, directly or in a list or array. With a
        /// replacement given, those places get the replacement instead; parent is then a fresh
        /// copy, which may hold its own copy of held, so a config of held's type and id counts too.
        /// </summary>
        private static bool ReplaceHeld(Config parent, Config held, Config replacement)
        {
            bool found = false;
            // Only public instance fields are examined. Arrays count as lists, so their elements
            // are replaced in place.
            foreach (var field in parent.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                object value = field.GetValue(parent);
                if (IsHeld(value, held, replacement))
                {
                    found = true;
                    if (replacement != null)
                    {
                        // A directly held config is set through ConfigUtils.SetConfigValue; list
                        // elements are assigned straight into the list.
                        ConfigUtils.SetConfigValue(parent, field.Name, replacement);
                    }
                }
                else if (value is System.Collections.IList)
                {
                    var list = (System.Collections.IList) value;
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (IsHeld(list[j], held, replacement))
                        {
                            found = true;
                            if (replacement != null)
                            {
                                list[j] = replacement;
                            }
                        }
                    }
                }
            }

            return found;
        }

        private static bool IsHeld(object value, Config held, Config replacement)
        {
            // Without a replacement only the very same object counts, so the test pass in
            // GetOwnHolder matches by reference alone.
            if (ReferenceEquals(value, held))
            {
                return true;
            }

            // With a replacement, a config of the same type and id also counts. For example, a
            // copied parent whose field holds its own copy of skill 7 still has that field pointed
            // at the new skill 7.
            return replacement != null && value != null && value.GetType() == held.GetType() && ((Config) value).id == held.id;
        }

        /// <summary>
        /// Returns the live list. BehaviorConfigChange adds, removes and replaces entries through
        /// it directly.
        /// </summary>
        public List<Config> ConfigRef
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _configRef; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Config GetConfigByIdandType(long sid, int type)
        {
            // Type 0 ignores sid and returns this config. Type 1 searches for effects and type 2
            // for skills. Any other type, or no match, gives null.
            if (type == 0)
            {
                return this;
            }
            else if (type == 1)
            {
                long id = sid;
                // The search runs from the end, so when several entries share an id the last one
                // is returned.
                var index = ConfigRef.Count - 1;
                while (index > -1)
                {
                    if (ConfigRef[index] is BattleEffectConfig)
                    {
                        if (ConfigRef[index].id == id)
                        {
                            return ConfigRef[index];
                        }
                    }

                    index--;
                }
            }
            else if (type == 2)
            {
                long id = sid;
                var index = ConfigRef.Count - 1;
                while (index > -1)
                {
                    if (ConfigRef[index] is BattleSkillConfig)
                    {
                        if (ConfigRef[index].id == id)
                        {
                            return ConfigRef[index];
                        }
                    }

                    index--;
                }
            }

            return null;
        }

        /// <summary>
        /// The asset paths the behaviour shows, for preloading: the [ConfigAsset] fields of this
        /// config and of every config it references, each path once, empty ones left out.
        /// </summary>
        public List<string> Assets
        {
            get
            {
                // This config's own paths come first, then those of each ConfigRef entry in list
                // order.
                List<string> assets = new List<string>();
                AddAssets(this, assets);
                for (int i = 0; i < ConfigRef.Count; i++)
                {
                    AddAssets(ConfigRef[i], assets);
                }
                return assets;
            }
        }

        private static void AddAssets(Config config, List<string> assets)
        {
            // GetFields() returns public fields, static and instance. The attribute check also
            // accepts an inherited ConfigAsset attribute.
            foreach (System.Reflection.FieldInfo field in config.GetType().GetFields())
            {
                if (!field.IsDefined(typeof(ConfigAssetAttribute), true))
                {
                    continue;
                }
                object value = field.GetValue(config);
                // A string is checked first because a string is IEnumerable<char>, not
                // IEnumerable<string>. A string array or list passes as IEnumerable<string>, and
                // any other type is skipped.
                IEnumerable<string> paths = value is string ? new string[] { (string) value } : value as IEnumerable<string>;
                if (paths == null)
                {
                    continue;
                }
                foreach (string path in paths)
                {
                    // assets.Contains is a linear search, so each new path costs a pass over those
                    // already gathered.
                    if (!string.IsNullOrEmpty(path) && !assets.Contains(path))
                    {
                        assets.Add(path);
                    }
                }
            }
        }

        /// <summary>
        /// Backed by ch, which a copy shares with its source, so setting it on either one does not
        /// change the other's field.
        /// </summary>
        public VaryingExtension VaryingExtension
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ch; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ch = value; }
        }
    }
}
