/*
 * Turns the server's Erlang battle terms into plain objects for the battle code, and keeps a
 * legion's magic pool during the fight. GetFormationInfo reads the first tuple of the list and, if
 * it is tagged "battlefield", builds one FightRoleData per "fighter" tuple through Init, then
 * copies the side-wide camp, name, level and power onto each. GetLoongSidByErl reads the legion
 * sid from that same tuple. LoongData holds the pool settings that LoongMagicManager refills
 * through Update once SetEnble is called, and draws from through UseMagic. StratagemsInfo pairs a
 * built BattleBehavior with the legion skill config it refers to.
 */
using System;
using System.Collections.Generic;
using HonorCore.Net.Erl;
using GameLib;

namespace BattleSystem
{
	public class FightRoleData
	{
		/// <summary>
		/// Reads the fighter tuple strictly in wire order from index 1, because index 0 holds the
		/// "fighter" tag. Each read advances erlIndex, so adding, removing or reordering a line
		/// shifts every later field. Most stats arrive multiplied by 10000 and are divided back
		/// here, so 25000 becomes 2.5.
		/// </summary>
		public virtual void Init(ErlArray erlData)
		{
			int erlIndex = 1;
			this.sid = ErlExtension.GetInt(erlData.Value, erlIndex++);
			this.uid = ErlExtension.GetLong(erlData.Value, erlIndex++);
			this.level = ErlExtension.GetInt(erlData.Value, erlIndex++);
			this.stage = ErlExtension.GetInt(erlData.Value, erlIndex++);
			this.starOrder = ErlExtension.GetInt(erlData.Value, erlIndex++);
			this.skillId = long.Parse(erlData.Value[erlIndex++].GetValueString());
			this.buffers = new List<long>();
			// The buff slot is consumed even when it is not a tuple or is empty, and buffers then
			// stays an empty list rather than null.
			ErlArray erlArray = erlData.Value[erlIndex++] as ErlArray;
			if (erlArray != null && erlArray.Value != null && erlArray.Value.Length != 0)
			{
				for (int i = 0; i < erlArray.Value.Length; i++)
				{
					// Each buff id is parsed as an int and then widened, so an id outside int
					// range throws OverflowException.
					this.buffers.Add((long)int.Parse(erlArray.Value[i].GetValueString()));
				}
			}
			this.positionIndex = ErlExtension.GetInt(erlData.Value, erlIndex++);
			this.power = (long)ErlExtension.GetInt(erlData.Value, erlIndex++);
			this.troopCount = int.Parse(erlData.Value[erlIndex++].GetValueString());
			this.maxTroopCount = int.Parse(erlData.Value[erlIndex++].GetValueString());
			this.troopSid = long.Parse(erlData.Value[erlIndex++].GetValueString());
			// The fields from hp through troopAttackRange are parsed from their string form and
			// scaled down by 10000.
			this.hp = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.maxHp = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.attack = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.defence = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.troopAttack = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.troopDefence = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.moveSpeed = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.attackRange = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			this.troopAttackRange = double.Parse(erlData.Value[erlIndex++].GetValueString()) / 10000.0;
			// The anger and rate fields from here on are read as ints and scaled down by 10000.
			this.anger = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.angerSpeed = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			// Unlike the fields around them, hit, dodge, crit and tenacity are kept exactly as
			// sent.
			this.hit = double.Parse(erlData.Value[erlIndex++].GetValueString());
			this.dodge = double.Parse(erlData.Value[erlIndex++].GetValueString());
			this.crit = double.Parse(erlData.Value[erlIndex++].GetValueString());
			this.tenacity = double.Parse(erlData.Value[erlIndex++].GetValueString());
			this.critRate = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.critRateDefence = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.pugongRate = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.pugongReduction = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.skillRate = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.skillReduction = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.healFactor = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.affectedHealFactor = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.Vampire = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
			this.Renxing = (double)ErlExtension.GetInt(erlData.Value, erlIndex++) / 10000.0;
		}

		/// <summary>
		/// Only erlList.Value[0] is examined, and the result is an empty list when its tag is not
		/// "battlefield". Side-wide values come from fixed slots: 1 is the camp, 2 the fighter
		/// list, 5 the power, 6 the name and 7 the level. Elements of the fighter list not tagged
		/// "fighter" are ignored.
		/// </summary>
		public static List<FightRoleData> GetFormationInfo(ErlList erlList)
		{
			List<FightRoleData> data = new List<FightRoleData>();
			ErlArray erlData = erlList.Value[0] as ErlArray;
			if (ErlExtension.GetAtom(erlData.Value, 0) == "battlefield")
			{
				int camp = ErlExtension.GetInt(erlData.Value, 1);
				int armyPower = ErlExtension.GetInt(erlData.Value, 5);
				string armyName = ErlExtension.GetString(erlData.Value, 6);
				int armyLv = ErlExtension.GetInt(erlData.Value, 7);
				ErlList fighterList = ErlExtension.GetErlList(erlData.Value, 2);
				for (int i = 0; i < fighterList.Value.Length; i++)
				{
					ErlArray armyData = ErlExtension.GetErlArray(fighterList.Value, i);
					if (ErlExtension.GetAtom(armyData.Value, 0) == "fighter")
					{
						FightRoleData fightRoleData = new FightRoleData();
						fightRoleData.Init(armyData);
						// Fighters whose positionIndex is 16 are parsed but left out of the
						// result, so they never get the side-wide fields.
						if (fightRoleData.positionIndex != 16)
						{
							fightRoleData.camp = camp;
							fightRoleData.armyLv = armyLv;
							fightRoleData.armyName = armyName;
							fightRoleData.armyPower = armyPower;
							data.Add(fightRoleData);
						}
					}
				}
			}
			return data;
		}

		/// <summary>
		/// Returns 0 when the first tuple is not tagged "battlefield" or when slot 10 is not a
		/// tuple. Otherwise it returns the first int of slot 10.
		/// </summary>
		public static long GetLoongSidByErl(ErlList erlList)
		{
			long loongSid = 0L;
			ErlArray cofData = erlList.Value[0] as ErlArray;
			if (ErlExtension.GetAtom(cofData.Value, 0) == "battlefield")
			{
				if (cofData.Value[10] is ErlArray)
				{
					loongSid = ErlExtension.GetInt((cofData.Value[10] as ErlArray).Value, 0);
				}
			}
			return loongSid;
		}

		public string armyName;

		public int armyLv;

		public int armyPower;

		public int camp;

		public int sid;

		public long uid;

		public int level;

		public int stage;

		public int starOrder;

		public long skillId;

		public List<long> buffers;

		public int positionIndex;

		public long power;

		public int troopCount;

		public int maxTroopCount;

		public long troopSid;

		public double hp;

		public double maxHp;

		public double attack;

		public double defence;

		public double troopAttack;

		public double troopDefence;

		public double moveSpeed;

		public double attackRange;

		public double troopAttackRange;

		public double anger;

		public double angerSpeed;

		public double hit;

		public double dodge;

		public double crit;

		public double tenacity;

		public double critRate;

		public double critRateDefence;

		public double pugongRate;

		public double pugongReduction;

		public double skillRate;

		public double skillReduction;

		public double healFactor;

		public double affectedHealFactor;

		public double Vampire;

		public double Renxing;
	}

	/// <summary>
	/// Splits a packed strategy skill id into its behavior id and level.
	/// </summary>
	public class StrategySkillData
	{
		/// <summary>
		/// id is the server's packed id: the behavior id followed by a two-digit level, so 120305
		/// is behavior 1203 at level 5.
		/// </summary>
		public StrategySkillData(int id)
		{
			this.id = id;
			// BattleAPI returns the behavior id and writes the level straight into the field
			// through the out parameter.
			this.behaviorId = BattleAPI.GetSkillBattleBehaviorId(id, out this.level);
		}

		public int behaviorId;

		public int id;

		public int level;
	}

	public class LoongData
	{
		/// <summary>
		/// erlData is the side's legion tuple {sid, level, star}; baseMp is the legion's magic pool
		/// and mpReplySpeed its refill per second, scaled by 10000 like the other server speeds.
		/// </summary>
		public LoongData(ErlArray erlData, int baseMp, int mpReplySpeed)
		{
			this.Id = ErlExtension.GetInt(erlData.Value, 0);
			// A shorter tuple leaves level and star at 0 instead of throwing.
			this.level = erlData.Value.Length > 1 ? ErlExtension.GetInt(erlData.Value, 1) : 0;
			this.star = erlData.Value.Length > 2 ? ErlExtension.GetInt(erlData.Value, 2) : 0;
			this.baseMp = baseMp;
			// The refill speed is scaled down by 10000, so 5000 adds 0.5 magic per refill.
			this.mpReplySpeed = mpReplySpeed / 10000.0;
		}

		public long Id;

		public int level;

		public int star;

		public int baseMp;

		public double mpReplySpeed;
	}

	public class LoongMagicManager
	{
		/// <summary>
		/// The pool starts empty and refills by the legion's speed once a second, up to its base
		/// magic.
		/// </summary>
		public LoongMagicManager(LoongData data)
		{
			this.MaxMagic = data.baseMp;
			this.replySpeed = data.mpReplySpeed;
			this.replayTime = 1.0;
		}

		/// <summary>
		/// Nothing happens until SetEnble has been called. A refill happens once at least
		/// replayTime has passed since the last one. lastReplayTime is then set to the current time
		/// rather than advanced by one interval, so missed ticks are not made up. With the last
		/// refill at 0, calls at 0.9 and 2.5 give one refill at 2.5, and the next cannot come
		/// before 3.5.
		/// </summary>
		public void Update(double time)
		{
			if (this.enble)
			{
				if (time - this.lastReplayTime >= this.replayTime)
				{
					this.lastReplayTime = time;
					// The pool is capped at the base magic.
					this.nowMagic = Math.Min(this.nowMagic + this.replySpeed, (double)this.MaxMagic);
				}
			}
		}

		public void SetEnble()
		{
			this.enble = true;
		}

		public void SetDisble()
		{
			this.enble = false;
		}

		/// <summary>
		/// The pool is fractional, so the reported value is floored. A pool of 2.7 shows 2, and
		/// UseMagic(3) fails on it.
		/// </summary>
		public int GetMagic()
		{
			return (int)Math.Floor(this.nowMagic);
		}

		/// <summary>
		/// All or nothing: on failure the pool is left unchanged and false is returned.
		/// </summary>
		public bool UseMagic(int mp)
		{
			bool result;
			if (this.nowMagic >= (double)mp)
			{
				this.nowMagic -= (double)mp;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// This works even while refilling is disabled, and it is capped like Update.
		/// </summary>
		public void AddMagic(int mp)
		{
			this.nowMagic = Math.Min(this.nowMagic + (double)mp, (double)this.MaxMagic);
		}

		private int MaxMagic;

		private double replySpeed;

		private double replayTime;

		/// <summary>
		/// Starts at 0, so a fight begins with an empty pool.
		/// </summary>
		private double nowMagic;

		private double lastReplayTime;

		/// <summary>
		/// A public field, so callers can also switch refilling by setting it directly, without the
		/// two setters.
		/// </summary>
		public bool enble = false;
	}

	public class LoongSkillConfig : HonorCore.Config.Config
	{
		public readonly int MagicCost;

		public readonly SoldierType[] SoldierOrder;

		public readonly ESortStyleType[] SortStyle;

		public readonly ESortOrderType[] SortOrder;

		public readonly ERoleProperty Property;

		public readonly ERoleRelationType RelationType;

		public readonly ERolePosType[] TargetPosLimit;

		/// <summary>
		/// StratagemsInfo compares this with BattleDefine.LoongSkillMain to decide whether the
		/// skill is the legion's main skill.
		/// </summary>
		public readonly int SkillPower;

		public readonly ELoongCastType castType;

		public readonly double AttackRange;
	}

	public class StratagemsInfo
	{
		/// <summary>
		/// A strategy skill of a legion: its behavior built from the skill's config, with the
		/// legion skill settings that config refers to. Skills of power LoongSkillMain or more are
		/// the legion's main skill.
		/// </summary>
		public StratagemsInfo(BattleBehavior behavior, StrategySkillData data)
		{
			this.behaviorid = data.behaviorId;
			this.level = data.level;
			this.behavior = behavior;
			// The behavior's config must carry a legion skill entry, because the next line reads
			// SkillPower from it.
			this.Config = behavior.Config.loongSkill;
			this.SkillPower = this.Config.SkillPower;
			this.isMain = this.SkillPower >= BattleDefine.LoongSkillMain;
		}

		public int behaviorid;

		public int level;

		public BattleBehavior behavior;

		/// <summary>
		/// Not set by the constructor, so it starts false.
		/// </summary>
		public bool isCanCast;

		public LoongSkillConfig Config;

		public int SkillPower;

		public bool isMain;
	}
}
