/*
 * Runs a camp's strategy skills in battle through a hidden caster role. The constructor builds
 * that role, and AddStrategems registers each skill in _infos (cast index order), in SortInfos
 * (ascending SkillPower) and in a parallel list of cooldowns that apply after a cast. Update sets
 * the first cooldowns at one fixed frame, recomputes each skill's isCanCast flag and, for the
 * defending camp or in auto-fight, runs AutoCaster. Manual casts through CastStratagems and auto
 * casts both spend magic before calling DoCastStratagems, which settles the position, raises the
 * cast event and defers the behavior and its cooldown to the battle trigger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using UnityEngine;
using HonorCore.Mathlib;
using GameLib;

namespace BattleSystem {
	/// <summary>
	/// 策略（大招）类，一个核心管理类，依赖于配置，依赖于mBattle
	/// </summary>
	public class StratagemsCaster {

		public const string NAME_TYPE = "StratagemsCaster";

		private SLGBattle _battle;				// 关联战场

		/// <summary>
		/// Order here defines the index used by CastStratagems, _infoMaxCd and the
		/// StrategySkillCast event.
		/// </summary>
		private List<StratagemsInfo> _infos;	// 激活的流派化

		/// <summary>
		/// Parallel to _infos: entry i becomes autoCd after skill i is cast.
		/// </summary>
		private List<int> _infoMaxCd;

		public StratagemsInfo[] Infos {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// ToArray returns a new array, so callers cannot add to or remove from the
				// internal list.
				return _infos.ToArray ();
			}
		}
		private StratagemsInfo mainInfo;        // 主流派

		private List<StratagemsInfo> SortInfos; // 已经排序的流派

		/// <summary>
		/// Holds the candidate being tried in AutoCaster's loop; the FindIndex lambda there reads
		/// this field.
		/// </summary>
		private StratagemsInfo info;

		/// <summary>
		/// Reused target buffer for SkillAutoChooseByOrder, cleared at the start of each call.
		/// </summary>
		private List<BattleRole> cache;

		private AABB2d aabb;


		private BattleRole _caster;				// 流派释放者

		public BattleRole Caster {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return _caster;
			}
		}

		public bool enable = false;

		/// <summary>
		/// Makes the legion's caster role for camp at point: it has no AI, never dies and keeps
		/// the strategy cooldowns. The caster is enabled at once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StratagemsCaster(SLGBattle battle, int camp, Vector2d point, LoongData data) {
			_battle = battle;
			_infos = new List<StratagemsInfo>();
			_infoMaxCd = new List<int>();
			SortInfos = new List<StratagemsInfo>();
			cache = new List<BattleRole>();
			aabb = new AABB2d();

			BattleRoleData attribute = new BattleRoleData();
			attribute.sid = data.Id;
			attribute.level = data.level;
			attribute.starOrder = data.star;
			attribute.battleRoleType = EBattleRoleType.Loong;
			attribute.armsType = SoldierType.None;
			attribute.raceType = ERaceType.None;
			attribute.posType = ERolePosType.None;
			attribute.SetBaseProperty(ERoleProperty.Hp, 1);
			attribute.SetBaseProperty(ERoleProperty.MaxHp, 1);
			attribute.SetBaseProperty(ERoleProperty.Level, data.level);
			attribute.realMaxHp = 1;

			_caster = new BattleRole(battle.Scene);
			_caster.name = NAME_TYPE;
			_caster.Camp = camp;
			_caster.position = point;
			// Creates the cooldown manager that SetLoongCd, Update, AutoCaster and
			// DoCastStratagems all read and write.
			_caster.CreatCdManager();
			_caster.Init(_caster.behaviors[EBehaviorType.Idle], attribute);
			enable = true;
		}

		// 添加大招
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStrategems(params StratagemsInfo[] strategems) {
			// Each skill goes into both lists with no duplicate check, keeping _infos and
			// _infoMaxCd the same length.
			for (int i = 0; i < strategems.Length; i++) {
				SortInfos.Add(strategems[i]);
				_infos.Add(strategems[i]);

				List<double> awakeTimes = strategems[i].behavior.AwakeTimes;
				double maxAwakeTime = 0;

				for (int k = 0; k < awakeTimes.Count; k++) {
					if (awakeTimes[k] > maxAwakeTime) {
						maxAwakeTime = awakeTimes[k];
					}
				}

				// Auto cooldown is the longest awake time in frames plus 3, truncated, with a
				// floor of 20; a skill with no awake times gets (int)(0 + 3) = 3, so 20 applies.
				_infoMaxCd.Add(Math.Max((int)(maxAwakeTime * BattleDefine.Frame + 3), 20));

				//自动施法时要用
				if (strategems[i].isMain) {
					// If several skills are marked main, the last one added wins.
					mainInfo = strategems[i];
				}
			}

			//自动施法时用
			SortInfos.Sort((StratagemsInfo left, StratagemsInfo right) => {
				// Ascending by SkillPower; AutoCaster walks from the end, so powers 5, 2, 9 sort
				// to 2, 5, 9 and 9 is tried first.
				return left.SkillPower - right.SkillPower;
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLoongCd() {
			for (int i = 0; i < SortInfos.Count; ++i) {
				_caster.CdManager.SetCd(SortInfos[i].behaviorid, SortInfos[i].behavior.firstCd);
			}
		}

		//每帧要调用，更新流派释放，流派自动释放
		int LastFrame = 0;
		int autoCd = 150;//流派释放后的自动施法CD

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Update() {
			// First cooldowns are applied once, on the frame equal to LOONGCDAWAIT, not at
			// construction.
			if (_caster.battle.Frame == BattleDefine.LOONGCDAWAIT)
            {
				SetLoongCd();
			}
			for (int i = 0; i < _infos.Count; ++i) {
				// Manual casting needs the gap since the last cast to exceed autoCd, while
				// AutoCaster only stops when the gap is below it; with LastFrame 100 and autoCd
				// 150, auto casting may run from frame 250 and the flag turns true from 251.
				_infos[i].isCanCast = enable && _caster.CdManager.GetCd(_infos[i].behaviorid, _infos[i].behavior.cd) <= 0 && _battle.GetMagicValue(_caster.Camp) >= _infos[i].Config.MagicCost && (_caster.battle.Frame - LastFrame) > autoCd;
			}
			// The defending camp always auto-casts; the attacking camp does so only in auto-fight.
			if (_caster.Camp == BattleCamps.Deffener || _battle._autoFight)
			{
				AutoCaster();
			}
		}

		//自动释放流派主要流程
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AutoCaster() {
			if (_caster.battle.Frame - LastFrame < autoCd) {
				return;
			}
			BattleRole target = null;
			// The main skill has priority: while it is off cooldown this path returns even when
			// magic or a target is missing, so other skills are tried only while the main one is
			// cooling down.
			if (mainInfo != null && enable && _caster.CdManager.GetCd(mainInfo.behaviorid, mainInfo.behavior.cd) <= 0) {
				if (_battle.GetMagicValue(_caster.Camp) < mainInfo.Config.MagicCost) {
					return;
				}
				// Magic is spent only once a target is chosen, so a cast without a target costs
				// nothing.
				target = autoChoose(mainInfo.Config);
				if (target == null) {
					return;
				}
				if (_battle.CostMagic(mainInfo.Config.MagicCost, _caster.Camp) == false) return;
				// The flag passed is the negation of needReallyPosition, so Drag skills pass false
				// and all other types pass true.
				DoCastStratagems(_infos.FindIndex(p => p.behaviorid == mainInfo.behaviorid), BattleRole.GetPhalaxPos(target, needReallyPosition(mainInfo.Config.castType) == false));
				return;
			}
			for (int i = SortInfos.Count - 1; i > -1; i--) {
				info = SortInfos[i];
				// As on the main-skill path, a target is found first and magic is spent only once
				// one exists.
				info.isCanCast = enable && _caster.CdManager.GetCd(info.behaviorid, info.behavior.cd) <= 0 && _battle.GetMagicValue(_caster.Camp) >= info.Config.MagicCost;
				if (info.isCanCast == false) continue;
				target = autoChoose(info.Config);
				if (target == null) continue;
				// If magic cannot be spent, the next lower-power skill is tried.
				if (_battle.CostMagic(info.Config.MagicCost, _caster.Camp) == false) continue;
				DoCastStratagems(_infos.FindIndex(p => p.behaviorid == info.behaviorid), BattleRole.GetPhalaxPos(target, needReallyPosition(info.Config.castType) == false));
				return;
			}
		}

		//是否施法者移动后再施法
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool needReallyPosition(ELoongCastType type) {
			// Only Drag returns true; FirstMiddle and every other type return false.
			switch (type) {
				case ELoongCastType.Drag:
					return true;
				case ELoongCastType.FirstMiddle:
					return false;
			}
			return false;
		}

		/// <summary>
		/// 按兵种选目标
		/// typs : param
		/// type: Enemy or Allies,选敌人还是己方的Role
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BattleRole SkillAutoChooseBySoldierType(SoldierType[] typs, ERoleRelationType type) {
			// Enemies of an attacker are the defender chiefs of the current BattleIndex; any other
			// camp gets the attacker chiefs. Allies mirror this.
			List<BattleRole> choose = null;
			if (type == ERoleRelationType.Enemy) {
				if (Caster.Camp == BattleCamps.Attacker) {
					choose = Caster.battle.DefenserChiefs[Caster.battle.BattleIndex];
				} else {
					choose = Caster.battle.AttackerChiefs;
				}
			} else if (type == ERoleRelationType.Allies) {
				if (Caster.Camp == BattleCamps.Deffener) {
					choose = Caster.battle.DefenserChiefs[Caster.battle.BattleIndex];
				} else {
					choose = Caster.battle.AttackerChiefs;
				}
			} else {
				HonorCore.Log.Error("魔龙技能LoongSkillConfig, RelationType 字段配置错误！（只能填）Enemy 或者 Allies");
			}

			// Types are tried in configured order; the first type with at least one living phalanx
			// wins, and one of its chiefs is picked by battle random modulo the match count.
			for (int i = 0; i < typs.Length; ++i) {
				List<BattleRole> matches = choose.FindAll((p) => {
					return p.Data.armsType == typs[i] && p.CheckPhalanxDeath() == false;
				});

				if (matches.Count <= 0) continue;

				return matches[Caster.battle.Random.randomInt() % matches.Count];
			}

			return null;
		}

		//打排序选目标
		/// <summary>
		/// 按选敌选择选择目标排序
		/// </summary>
		/// <returns></returns>
		/// <param name="mRole">M role.</param>
		/// <param name="SortStyle">Sort style.</param>
		/// <param name="Property">Property.</param>
		/// <param name="SortOrder">Sort order.</param>
		/// <param name="RelationType">Relation type.</param>
		/// <param name="PosType">Position type.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BattleRole SkillAutoChooseByOrder(BattleRole mRole, ESortStyleType[] SortStyle, ERoleProperty Property, ESortOrderType[] SortOrder, ERoleRelationType RelationType, uint PosType) {
			cache.Clear();

			mRole.GetInteractiveRolesAndStatusCheck(RelationType, cache, null, null);

			//按target 限制位置过滤目标
			BattleUtils.BattleTargetFilter(Caster, cache, PosType);

			// The last argument is true unless the primary sort is PhalanxTroopsCount, because ==
			// binds left to right.
			BattleUtils.BattleTargetSort(mRole, cache, SortStyle[0], SortOrder[0], Property, SortStyle[0] == ESortStyleType.PhalanxTroopsCount == false);

			// 兵种数量特殊处理
			if (SortStyle.Length > 1 && SortStyle[0] == ESortStyleType.PhalanxTroopsCount && cache.Count > 0) {
				int maxCount = cache[0].troopLifeCount;

				List<BattleRole> spCache = new List<BattleRole>();

				for (int i = 0; i < cache.Count; ++i) {
					if (cache[i].troopLifeCount != maxCount) {
						break;
					}

					spCache.Add(cache[i]);
				}

				BattleUtils.BattleTargetSort(mRole, spCache, SortStyle[1], SortOrder[1], Property, SortStyle[1] == ESortStyleType.PhalanxTroopsCount == false);

				if (spCache.Count > 0) {
					return spCache[0];
				}

				return null;
			}

			if (cache.Count <= 0) {
				return null;
			}

			return cache[0];
		}


		//这是主流程
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DoCastStratagems(int index, Vector2d position) {
			// Only FirstMiddle skills have their position replaced; other types keep the given
			// position.
			position = getSkillPosition(_infos[index].Config, position);
			_infos[index].isCanCast = false;
			_battle.Scene.DispatchEvent(EBattleEvent.StrategySkillCast, index, _caster.Camp, position);
			// autoCd from AddStrategems is at least 20, so Update's gap check blocks any other
			// cast until this one's window passes.
			autoCd = _infoMaxCd[index];//每次施法后更新自动施法CD上限
			LastFrame = _caster.battle.Frame;
			_caster.position = position;
			// Behavior and cooldown run later through the trigger, so between the event and the
			// callback the skill's cooldown is not yet set.
			_battle.Trigger.WaitForTrigger(1, (() => {
				_caster.DoBehavior(_infos[index].behavior, true);
				_caster.CdManager.SetCd(_infos[index].behaviorid, _infos[index].behavior.cd);
			}
			));
		}


		/// <summary>
		/// 流派施放，不需要坐标的情况
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CastStratagems(int index) {
			if (index > _infos.Count - 1) {
				return false;
			}
			if (!_infos[index].isCanCast) {
				return false;
			}
			// Magic is spent here, before DoCastStratagems; isCanCast must already have been set
			// true by Update.
			if (!_battle.CostMagic(_infos[index].Config.MagicCost, _caster.Camp)) {
				return false;
			}
			// Vector2d.Zero serves only skills whose position getSkillPosition ignores or
			// replaces.
			DoCastStratagems(index, Vector2d.Zero);
			return true;
		}

		//要坐标的情况
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CastStratagems(int index, double xPos, double yPos) {
			if (index > _infos.Count - 1) {
				return false;
			}
			if (!_infos[index].isCanCast) {
				return false;
			}
			if (!_battle.CostMagic(_infos[index].Config.MagicCost, _caster.Camp)) {
				return false;
			}
			DoCastStratagems(index, new Vector2d(xPos, yPos));
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Vector2d getSkillPosition(LoongSkillConfig config, Vector2d position) {
			ELoongCastType loongCastType = config.castType;
			if (loongCastType != ELoongCastType.FirstMiddle) {
				return position;
			}

			List<BattleRole> list;
			if (Caster.Camp == BattleCamps.Deffener) {
				list = _battle.Attackers;
			} else {
				list = _battle.DefensersBeChoose[_battle.BattleIndex];
			}

			// aabb is reused across calls and bounds only living roles of the opposing side.
			aabb.Reset();
			for (int index = list.Count - 1; index > -1; --index) {
				if (list[index].CheckDeath()) {
					continue;
				}
				aabb.AddPoint(list[index].position);
			}

			// x is the battle center; y is the top edge of living defenders for an attacker and
			// the bottom edge of living attackers for a defender.
			return new Vector2d(_battle.battleCenter.x, Caster.Camp == BattleCamps.Attacker ? aabb.max.y : aabb.min.y);
		}

		//default auto select 
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BattleRole autoChoose(LoongSkillConfig config) {
			ELoongCastType castType = config.castType;

			// At the enum's default value, a non-empty SoldierOrder selects by soldier type;
			// otherwise sort rules are used, with TargetPosLimit combined into one mask.
			if (castType == default(ELoongCastType)) {
				if (config.SoldierOrder == null || config.SoldierOrder.Length == 0) {
					return SkillAutoChooseByOrder(Caster, config.SortStyle, config.Property, config.SortOrder, config.RelationType, BattleUtils.CombineMask(config.TargetPosLimit));
				}

				return SkillAutoChooseBySoldierType(config.SoldierOrder, config.RelationType);
			}

			// FirstMiddle takes the first entry of the opposing list; getSkillPosition then
			// decides the actual cast point.
			if (castType == ELoongCastType.FirstMiddle) {
				if (Caster.Camp == BattleCamps.Attacker) {
					return _battle.DefensersBeChoose[0][0];
				}

				return _battle.Attackers[0];
			}

			// Other cast types give no target, so AutoCaster skips those skills.
			return null;
		}
	}

}
