/*
 * Simulates one battle unit per tick on top of RoleObject. While the role is alive, Update runs in
 * a fixed order: behavior timing, effect ticking, target selection, chief rage regeneration,
 * periodic AI decisions, and death or uncontrollable handling. Roles form phalanxes: a chief holds
 * mTroops and each troop links back through chiefRole, so phalanx-wide queries start from
 * chiefRole ?? this. Effects are first queued by AddEffect and only merged into the effects map
 * when UpdateEffects next drains the queue. The status masks that confusion, control and death
 * checks read are rebuilt from whatever effects remain after that pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Mathlib;
using HonorCore.Misc;
using GameLib;

namespace BattleSystem
{
	public class BattleRole : RoleObject
	{
		public int awaken;
		public double value0;
		public double value1;
		public double value2;

		/// <summary>
		/// Bit masks built once in the constructor; CONTROLLERSTATUS ORs five control statuses so a
		/// single AND tests for any of them, as TroopsIsMoving and the Toughness reduction in
		/// AddEffects do.
		/// </summary>
		public readonly uint CONFUSESTATUS;
		public readonly uint NORAGE;
		public readonly uint CONTROLLERSTATUS;

		public bool isLogDebug = false;

		/// <summary>
		/// Supplies the per-camp role lists, frame counter and BattleIndex; Update dereferences it
		/// through the aggro, death and sleep checks, so it must be set before the first tick.
		/// </summary>
		public SLGBattle battle;

		public string name;
		public AI AI;
		/// <summary>
		/// The constructor fills the Idle, Death and UncontrollableBehavior keys, and
		/// _UpdateAutoStatus indexes the last two directly, so those entries must stay present.
		/// </summary>
		public Dictionary<EBehaviorType, Behavior> behaviors = new Dictionary<EBehaviorType, Behavior>();
		private HonorCore.Set.ArrayList<ShieldEffect>	_allShield;
		/// <summary>
		/// Keyed by effect ID and read from the caster's side: when this role casts an effect with
		/// a listed ID, AddEffects on the receiving role swaps it for one built from the config.
		/// </summary>
		public Dictionary<long, BattleEffectConfig> ReplaceEffectsConfigs { get { return _replaceEffectConfigs; } }

		private CdManager cdManager;
		public CdManager CdManager
		{
			get{
				return cdManager;
			}
		}

		/// <summary>
		/// Starts at double.MaxValue so the first _UpdataAI tick, and the first after
		/// ResetAiTriggerPassed, already exceeds the interval and runs the AI at once.
		/// </summary>
		protected double aiTriggerPassed = double.MaxValue;
		// The AI decides again every 5 frames (in seconds, like the other timers here).
		protected double aiTriggerInterval = 5 * BattleDefine.FRAME_DELTA;
		protected double rageReplySpeed = 0.05f;
		protected double rageReplySpeedTimePass = 0;

		/// <summary>
		/// Read on a chief: _UpdateAutoStatus decrements it when one of its troops dies, and
		/// CheckPhalanxDeath treats the phalanx as gone once the chief is dead and this is below 1.
		/// </summary>
		public int troopLifeCount;
		/// <summary>
		/// Null until the first AddEffectFilter; an incoming effect is kept only if every
		/// registered filter returns true.
		/// </summary>
		private List<Func<Effect, bool>> _addEffectFilterFunc;
		private Dictionary<long, BattleEffectConfig> _replaceEffectConfigs;
		/// <summary>
		/// While set, AddEffects returns without adding anything; AddEffect does not read it.
		/// </summary>
		internal bool _isNoGetNewEffect;

		/// <summary>
		/// Reused reference to effects.Values for the reverse walk in UpdateEffects;
		/// modifyEffectNum counts queued plus removed effects that tick, and a non-zero count
		/// triggers the status mask rebuild.
		/// </summary>
		private HonorCore.Set.ArrayList<HonorCore.Set.ArrayList<Effect>> items;
		private int modifyEffectNum;

		public BattleRole()
		{
			CONFUSESTATUS = (uint)ERoleStatus.Confuse;
			NORAGE = (uint)ERoleStatus.NoAddRage;
			CONTROLLERSTATUS = (uint)(ERoleStatus.Stun | ERoleStatus.Freeze | ERoleStatus.Fear | ERoleStatus.Confuse | ERoleStatus.Silence);
			_replaceEffectConfigs = new Dictionary<long, BattleEffectConfig>();
			InitCommBehaviors();
		}

		public BattleRole(BattleScene scene) : this()
		{
			Scene = scene;
		}

		/// <summary>
		/// Reflects only _isDead, which _UpdateAutoStatus sets, so a role whose Hp already reached
		/// 0 still reads as alive until its next Update; CheckWillDeath covers that window.
		/// </summary>
		public bool CheckDeath()
		{
			return _isDead;
		}

		/// <summary>
		/// The InDeath mask excludes roles that _UpdateAutoStatus will hold at 1 Hp instead of
		/// killing.
		/// </summary>
		public bool CheckWillDeath()
		{
			return Data[ERoleProperty.Hp] <= 0 && !StatusCheck((uint)EBehaviorDisableMask.InDeath);
		}

		public bool IsTroop()
		{
			return Data.battleRoleType == EBattleRoleType.Troop;
		}

		public bool CheckPhalanxDeath()
		{
			return _isDead && troopLifeCount < 1;
		}

		private bool _isDead;
		public BattleRole[] mTroops;
		public BattleRole chiefRole;

		public bool isRight;

		public PhalanxAggro pAggro;

		private BattleRole _target;
		private double TroopArrAddvalue;
		/// <summary>
		/// Every assignment, including null or the same role, dispatches ChangeTarget and
		/// re-applies BattleUtils.ApplyTroopArr, passing the previously returned value back in and
		/// storing the new one.
		/// </summary>
		public BattleRole Target
		{
			get { return _target; }
			set
			{
				_target = value;

				DispatchEvent(EBattleRoleEvent.ChangeTarget, this, Target);

				TroopArrAddvalue = BattleUtils.ApplyTroopArr(this, Target, TroopArrAddvalue);
			}
		}

		public bool aggroLock;

		public bool AiEnble = true;

		public int sleepFrame = 0;
		
		/// <summary>
		/// Reference cast of AI: a null AI yields null, while an AI of another type throws
		/// InvalidCastException.
		/// </summary>
		public BattleAI bAI { get { return (BattleAI)AI; } }
		public HonorCore.Set.ArrayList<ShieldEffect> Shields()
		{
			if(_allShield == null)
			{
				_allShield = new HonorCore.Set.ArrayList<ShieldEffect>(8);
			}
			return _allShield;
		}
		/// <summary>
		/// cdManager stays null, and so does the CdManager property, until this is called.
		/// </summary>
		public void CreatCdManager()
		{
			cdManager = new CdManager();
		}
		public void InitCommBehaviors()
		{
			behaviors[EBehaviorType.Idle] = new IdleBehavior();
			behaviors[EBehaviorType.Death] = new DeathBehavior();
			behaviors[EBehaviorType.UncontrollableBehavior] = new UncontrollableBehavior();
		}
		/// <summary>
		/// Dead roles skip everything. Later steps depend on earlier ones: aggro and status
		/// handling read the status mask that UpdateEffects has just rebuilt, and _UpdateAutoStatus
		/// runs last so that Hp lost during this tick leads to death in the same tick.
		/// </summary>
		public override void Update()
		{
			if (_isDead) return;

			// The 2D position's y maps to the sphere's z, so worldSphere lies on the x/z ground
			// plane that Collision and ModifySpeed test against.
			worldSphere.center.x = sphere.center.x + position.x;
			worldSphere.center.z = sphere.center.z + position.y;

			UpdateBehavior();

			UpdateEffects();

			_UpdateAggro();

			_UpdateRage();

			_UpdataAI();

			_UpdateAutoStatus();
		}

		/// <summary>
		/// A null role re-targets toward pAggro.targetChief, so pAggro must be non-null then;
		/// non-null roles that are not chiefs are ignored, and ChoosePhalanx may pick a troop of
		/// the given chief instead of the chief itself.
		/// </summary>
		public void SetLockTarget(BattleRole role)
		{
			if (role == null)
			{
				Target = ChoosePhalanx(pAggro.targetChief);
				return;
			}
			if (role.Data.battleRoleType == EBattleRoleType.Chief)
			{
				Target = ChoosePhalanx(role);
			}
		}

		/// <summary>
		/// Sums the chief's Hp and every troop's Hp with no death check, so dead or negative values
		/// count as they are. Example: chief 100, troops 50 and 0 gives 150. The chief's mTroops
		/// must be non-null.
		/// </summary>
		public double GetPhalanxHp()
		{
			double hp = 0;
			var phalanx = chiefRole ?? this;
			hp += phalanx.Data[ERoleProperty.Hp];
			for (int i = 0; i < phalanx.mTroops.Length; i++)
			{
				hp += phalanx.mTroops[i].Data[ERoleProperty.Hp];
			}
			return hp;
		}

		public double GetMaxPhalanxHp()
		{
			double maxHp = 0;
			var phalanx = chiefRole ?? this;
			maxHp += phalanx.Data[ERoleProperty.MaxHp];
			for (int i = 0; i < phalanx.mTroops.Length; i++)
			{
				maxHp += phalanx.mTroops[i].Data[ERoleProperty.MaxHp];
			}
			return maxHp;
		}
		
		/// <summary>
		/// aggroLock freezes targeting entirely. Under confusion a target is valid only if it is a
		/// living role of the same camp; otherwise the nearest living ally is chosen. Without
		/// confusion a same-camp target is dropped. A valid living target is kept; failing that,
		/// phalanx aggro chooses one, and the wall/bowman scan is the last fallback.
		/// </summary>
		private void _UpdateAggro()
		{
			if (aggroLock)
				return;

			if (StatusCheckMore(CONFUSESTATUS))
			{
				if (Target == null
				    || Target.Camp != Camp
				    || Target.CheckDeath())
				{
					ChooseOnConfuse();
					return;
				}
			}
			else if (Target != null && Target.Camp == Camp)
			{
				Target = null;
			}

			if (Target != null && !Target.CheckDeath())
				return;

			Target = null;

			if (pAggro != null)
			{
				// Prefers the aggro's target chief while any part of that phalanx survives,
				// otherwise asks pAggro for another phalanx.
				Target = pAggro.targetChief != null && !pAggro.targetChief.CheckPhalanxDeath()
					? ChoosePhalanx(pAggro.targetChief)
					: ChoosePhalanx(pAggro.GetPhalanx());
				return;
			}

			// Without pAggro a fallback exists only in no-chief battles or after the first
			// defender wave; otherwise Target stays null.
			if (battle.isNoChief || battle.BattleIndex > 0)
			{
				WallBowManChoose();
			}
		}

		/// <summary>
		/// Only chiefs regenerate rage. The timer gains 1/30 s per tick and fires once it exceeds
		/// rageReplySpeed. It resets to 0, so with the 0.05 default rage regenerates every second
		/// tick.
		/// </summary>
		private void _UpdateRage()
		{
			if (Data.battleRoleType != EBattleRoleType.Chief)
				return;
			rageReplySpeedTimePass += BattleDefine.FRAME_DELTA;
			if (!(rageReplySpeedTimePass > rageReplySpeed))
				return;
			rageReplySpeedTimePass = 0;
			if(StatusCheckMore(NORAGE))
				return;
			Data.ReplyRage(0);
			DispatchEvent(EActionEvent.RageChange, this);
		}

		public void ResetAiTriggerPassed()
		{
			aiTriggerPassed = double.MaxValue;
		}

		/// <summary>
		/// The timer advances even while AI is null or disabled, so re-enabling can fire on the
		/// very next tick. DoDecisionInfo runs only when the current behavior has Duration 0, which
		/// UpdateBehavior treats as untimed.
		/// </summary>
		private void _UpdataAI()
		{
			aiTriggerPassed += BattleDefine.FRAME_DELTA;
			if (AI == null || !AiEnble)
				return;
			if (!(aiTriggerPassed > aiTriggerInterval))
				return;
			aiTriggerPassed = 0;
			AI.Update();
			if (currentBehavior.Duration == 0)
			{
				AI.DoDecisionInfo();
			}
		}

		/// <summary>
		/// On Hp at or below 0, the InDeath mask holds the role at 1 Hp instead. Otherwise effects
		/// are cleared, RoleDead and the Death behavior fire once only if not already dying, and
		/// the role is flagged dead, reported to the battle, removed from the scene and subtracted
		/// from its chief's troopLifeCount. After this, Update returns at its first line on every
		/// tick.
		/// </summary>
		private void _UpdateAutoStatus()
		{
			if (Data[ERoleProperty.Hp] <= 0 && !_isDead)
			{
				if (StatusCheck((uint)EBehaviorDisableMask.InDeath))
				{
					Data.SetBaseProperty(ERoleProperty.Hp, 1);
				}
				else
				{
					ClearEffect();
					if (!(currentBehavior is DeathBehavior))
					{
						battle.Scene.DispatchEvent(EBattleRoleEvent.RoleDead, this);
						DoBehavior(behaviors[EBehaviorType.Death], true);
						base.Update();
					}
					_isDead = true;
					battle.RoleDeath(Camp, Data.battleRoleType == EBattleRoleType.Troop);
					Scene.RemoveObject(this);
					if (chiefRole != null)
					{
						chiefRole.troopLifeCount--;
					}
					return;
				}
			}

			// Death and revive transition masks force UncontrollableBehavior and skip the
			// confusion check below.
			if (StatusCheck((uint)EBehaviorDisableMask.WaitingRevive)
			    || StatusCheck((uint)EBehaviorDisableMask.BeginDeath)
			    || StatusCheck((uint)EBehaviorDisableMask.BeginRevive))
			{
				if (!(currentBehavior is UncontrollableBehavior))
				{
					DoBehavior(behaviors[EBehaviorType.UncontrollableBehavior], true);
				}
				return;
			}

			// A confused role left with no target (ChooseOnConfuse found no living ally) is
			// switched to UncontrollableBehavior.
			if (StatusCheckMore(CONFUSESTATUS)
			    && Target == null
			    && !(currentBehavior is UncontrollableBehavior))
			{
				DoBehavior(behaviors[EBehaviorType.UncontrollableBehavior], true);
			}
		}

		/// <summary>
		/// Mirrors the conditions under which _UpdateAutoStatus forces UncontrollableBehavior,
		/// without changing any state.
		/// </summary>
		public bool CheckIsUncontrollable()
		{
			if (StatusCheck((uint)EBehaviorDisableMask.WaitingRevive)
			    || StatusCheck((uint)EBehaviorDisableMask.BeginDeath)
			    || StatusCheck((uint)EBehaviorDisableMask.BeginRevive))
				return true;
			return StatusCheckMore(CONFUSESTATUS) && Target == null;
		}

		/// <summary>
		/// True only if the chief and every troop, dead ones included, are in a move behavior; with
		/// an empty mTroops the chief alone decides.
		/// </summary>
		public bool PhalanxIsMoving()
		{
			var r = chiefRole ?? this;
			var res = r.IsMoveBehavioring();
			if (!res)
				return false;
			foreach( var t in r.mTroops)
			{
				if (!t.IsMoveBehavioring())
					return false;
			}
			return res;
		}

		/// <summary>
		/// Dead troops are skipped and the chief is not checked; the result is true when every
		/// living troop is moving, and also when none is alive. notBeControlCount counts living
		/// troops that carry none of the CONTROLLERSTATUS bits.
		/// </summary>
		public bool TroopsIsMoving(out int notBeControlCount)
		{
			var phalanx = chiefRole ?? this;
			var res = true;
			notBeControlCount = 0;
			foreach (var t in phalanx.mTroops)
			{
				if (t.CheckDeath())
					continue;

				if (!t.StatusCheckMore(CONTROLLERSTATUS))
				{
					notBeControlCount++;
				}
				
				if (!t.IsMoveBehavioring())
					res = false;
			}
			return res;
		}
		
		/// <summary>
		/// sleepFrame is a frame number: with sleepFrame 120 the role sleeps at Frame 100 and wakes
		/// at Frame 120.
		/// </summary>
		public bool IsSleep()
		{
			return sleepFrame > battle.Frame;
		}

		/// <summary>
		/// Each troop's Hp is truncated to long and negatives are clamped to 0: Hp 12.7 and -3 give
		/// 12. A null or empty mTroops gives 0.
		/// </summary>
		public long GetTroopCount()
		{
			long count = 0;
			if (mTroops != null && mTroops.Length != 0)
			{
				for (int i = 0; i < mTroops.Length; i++)
				{
					count += System.Math.Max((long)mTroops[i].Data[ERoleProperty.Hp], 0L);
				}
			}
			return count;
		}

		/// <summary>
		/// A soldier type outside both lists makes IsFarType and IsNearType both false.
		/// </summary>
		public bool IsFarType()
		{
			return (Data.armsType == SoldierType.Magic || Data.armsType == SoldierType.Shooter);
		}
		
		public bool IsNearType()
		{
			return (Data.armsType == SoldierType.
				Defense || Data.armsType == SoldierType.Attack || Data.armsType == SoldierType.Assault);
		}
		

		/// <summary>
		/// Only sets isDisperse; the effect ends and is removed by UpdateAndRemoveEffectCall on the
		/// next UpdateEffects. With idDisper false, all effects are marked only when both masks are
		/// 0, and non-zero masks mark nothing. With idDisper true, only BattleEffect instances
		/// whose status or type bits overlap a non-zero mask are marked, so two zero masks mark
		/// nothing.
		/// </summary>
		public void ClearEffects(bool idDisper = false, uint disperMask = 0, uint disperEffectTypeMask = 0)
		{
			effects.Foreach(delegate(long key, HonorCore.Set.ArrayList<Effect> item)
			{
				Effect effect;
				for (int i = item.Size - 1; i > -1; i--)
				{
					effect = item[i];
					if (!idDisper)
					{
						if (disperMask == 0 && disperEffectTypeMask == 0)
						{
							effect.isDisperse = true;
						}
					}
					else
					{
						if (effect is BattleEffect)
						{
							if (disperMask != 0 && (effect.EffectStatusMask & disperMask) != 0)
							{
								effect.isDisperse = true;
							}
							if (disperEffectTypeMask != 0 && (((BattleEffect)effect).EffectTypeMask & disperEffectTypeMask) != 0)
							{
								effect.isDisperse = true;
							} 
						}
					}
				}
				return true;
			});
		}
		/// <summary>
		/// Marks every effect with this ID for removal on the next UpdateEffects; unlike
		/// RemoveEffect, nothing ends immediately.
		/// </summary>
		public void ClearEffect(long id)
		{
			effects.Foreach(delegate(long key, HonorCore.Set.ArrayList<Effect> item)
			{
				for (int i = item.Size - 1; i > -1; i--)
				{
					if (item[i].ID == id)
					{
						item[i].isDisperse = true;
					}
				}
				return true;
			});
		}
		/// <summary>
		/// Under confusion, ally relations map to enemy ones and enemy relations map to
		/// ally-except-self ones, so a confused role turns on its own side but never selects
		/// itself. All other types pass through unchanged.
		/// </summary>
		public ERoleRelationType GetERoleRelationType(ERoleRelationType type)
		{
			if (StatusCheckMore(CONFUSESTATUS))
			{
				switch(type)
				{
					case ERoleRelationType.Allies:type = ERoleRelationType.Enemy;break;
					case ERoleRelationType.AlliesExceptSelf:type = ERoleRelationType.Enemy;break;
				   
					case ERoleRelationType.AlliesPhalanx:type = ERoleRelationType.EnemyPhalanx;break;
					case ERoleRelationType.AlliesExceptSelfPhalanx:type = ERoleRelationType.EnemyPhalanx;break;
					
					case ERoleRelationType.AlliesChief:type = ERoleRelationType.EnemyChief;break;
					case ERoleRelationType.AlliesExceptSelfChief:type = ERoleRelationType.EnemyChief;break;
					
					case ERoleRelationType.EnemyChief:type = ERoleRelationType.AlliesExceptSelfChief;break;
					case ERoleRelationType.EnemyPhalanx:type = ERoleRelationType.AlliesExceptSelfPhalanx;break;
					case ERoleRelationType.Enemy:type = ERoleRelationType.AlliesExceptSelf;break;
				}
			}
			return type;
		}
		public List<BattleRole> GetInteractiveRolesAndStatusCheck(ERoleRelationType type, List<BattleRole> buffer,
			ERaceType[] raceMask = null, SoldierType[] soldierLimit = null)
		{
			type = GetERoleRelationType(type);
			return GetInteractiveRoles(type, buffer, raceMask, soldierLimit);
		}
		/// <summary>
		/// Appends to the caller's buffer without clearing it and returns that same buffer.
		/// Defender-side lists are indexed by battle.BattleIndex, so only the current defender wave
		/// is considered. Types not handled here add nothing.
		/// </summary>
		public List<BattleRole> GetInteractiveRoles(ERoleRelationType type, List<BattleRole> buffer,
			ERaceType[] raceMask = null, SoldierType[] soldierLimit = null)
		{
			List<BattleRole> src = null;
			switch(type)
			{
				// Added even if the current target is dead.
				case ERoleRelationType.Target:
					if (Target != null)
					{
						buffer.Add(Target);
					}
					break;
				// The phalanx is derived from Target's chief, but pAggro.targetChief overrides it.
				// The leader is added if alive, and its living troops are added when it is a
				// chief.
				case ERoleRelationType.TargetPhalanx:
                    BattleRole TargetPhalanx= Target == null? null : Target.chiefRole == null ? Target : Target.chiefRole;
					if (pAggro != null && pAggro.targetChief != null)
					{
						TargetPhalanx = pAggro.targetChief;
					}
					if (TargetPhalanx != null)
					{
						if (!TargetPhalanx.CheckDeath())
						{
							buffer.Add(TargetPhalanx);
						}
						if (TargetPhalanx.Data.battleRoleType == EBattleRoleType.Chief)
						{
							for (int i = 0; i < TargetPhalanx.mTroops.Length; i++)
							{
								if (!TargetPhalanx.mTroops[i].CheckDeath())
								{
									buffer.Add(TargetPhalanx.mTroops[i]);
								}
							}
						}
					}
					break;
				case ERoleRelationType.Self:
					if (!CheckDeath())
					{
						buffer.Add(this);
					}
					break;
				case ERoleRelationType.SelfChief:
					if (chiefRole != null && !chiefRole.CheckDeath())
					{
						buffer.Add(chiefRole);
					}
					break;
				case ERoleRelationType.SelfPhalanx:
					var phalanx = chiefRole == null ? this : chiefRole;
					if (!phalanx.CheckDeath())
					{
						buffer.Add(phalanx);
					}
					if (phalanx.Data.battleRoleType == EBattleRoleType.Chief)
					{
						for (int i = 0; i < phalanx.mTroops.Length; i++)
						{
							if (!phalanx.mTroops[i].CheckDeath())
							{
								buffer.Add(phalanx.mTroops[i]);
							}
						}
					}
					break;
				case ERoleRelationType.Enemy:
					src = (Camp == BattleCamps.Deffener ? battle.Attackers : battle.DefensersBeChoose[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					break;
				case ERoleRelationType.AllExceptSelf:
					BattleUtils.Query(this, battle.Attackers, buffer, BattleUtils.QueryFuncAllExceptSelf);
					BattleUtils.Query(this, battle.DefensersBeChoose[battle.BattleIndex], buffer, BattleUtils.QueryFuncAllExceptSelf);
					break;
				case ERoleRelationType.Allies:
					src = (Camp == BattleCamps.Attacker ? battle.Attackers : battle.DefensersBeChoose[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					break;
				case ERoleRelationType.AlliesExceptSelf:
					src = (Camp == BattleCamps.Attacker ? battle.Attackers : battle.DefensersBeChoose[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAlliesExceptSelf);
					break;
				// The camp's Loong role is added as is, without the death filter the single-role
				// cases above apply.
				case ERoleRelationType.SelfLoong:
					var  selfRole = Camp == BattleCamps.Attacker ? battle.AttackerLoong : battle.DefenserLoong[battle.BattleIndex];
					buffer.Add(selfRole);
					
					break;
				case ERoleRelationType.EnemyLoong:
					var enemyRole = Camp == BattleCamps.Deffener ? battle.AttackerLoong : battle.DefenserLoong[battle.BattleIndex];
					buffer.Add(enemyRole);
					break;
				case ERoleRelationType.EnemyChief:
					src = (Camp == BattleCamps.Deffener ? battle.AttackerChiefs : battle.DefenserChiefs[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					break;
				case ERoleRelationType.AllChief:
					BattleUtils.Query(this, battle.AttackerChiefs, buffer, BattleUtils.QueryFuncAllies);
					BattleUtils.Query(this, battle.DefenserChiefs[battle.BattleIndex], buffer, BattleUtils.QueryFuncAllies);
					break;
				case ERoleRelationType.AllExceptSelfChief:
					BattleUtils.Query(this, battle.AttackerChiefs, buffer, BattleUtils.QueryFuncAllExceptSelf);
					BattleUtils.Query(this, battle.DefenserChiefs[battle.BattleIndex], buffer, BattleUtils.QueryFuncAllExceptSelf);
					break;
				case ERoleRelationType.AlliesChief:
					src = (Camp == BattleCamps.Attacker ? battle.AttackerChiefs : battle.DefenserChiefs[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					break;
				case ERoleRelationType.AlliesExceptSelfChief:
					src = (Camp == BattleCamps.Attacker ? battle.AttackerChiefs : battle.DefenserChiefs[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAlliesExceptSelf);
					break;
				case ERoleRelationType.AlliesPhalanx:
					src = (Camp == BattleCamps.Attacker ? battle.AttackerChiefs : battle.DefenserChiefs[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.PhalanxQueryFuncAllies);
					break;
				case ERoleRelationType.AlliesExceptSelfPhalanx:
					src = (Camp == BattleCamps.Attacker ? battle.AttackerChiefs : battle.DefenserChiefs[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.PhalanxQueryFuncAlliesExceptSelf);
					break;
				case ERoleRelationType.AllPhalanx:
					BattleUtils.Query(this, battle.AttackerChiefs, buffer, BattleUtils.PhalanxQueryFuncAllies);
					BattleUtils.Query(this, battle.DefenserChiefs[battle.BattleIndex], buffer, BattleUtils.PhalanxQueryFuncAllies);
					break;
				case ERoleRelationType.AllExceptSelfPhalanx:
					BattleUtils.Query(this, battle.AttackerChiefs, buffer, BattleUtils.PhalanxQueryFuncAllExceptSelf);
					BattleUtils.Query(this, battle.DefenserChiefs[battle.BattleIndex], buffer, BattleUtils.PhalanxQueryFuncAllExceptSelf);
					break;
				case ERoleRelationType.EnemyPhalanx:
					src = (Camp == BattleCamps.Deffener ? battle.AttackerChiefs : battle.DefenserChiefs[battle.BattleIndex]);
					BattleUtils.Query(this, src, buffer, BattleUtils.PhalanxQueryFuncAllies);
					break;
				// src concatenates the per-race lists in reverse mask order, so a role filed under
				// several listed races can appear more than once. A null raceMask returns the
				// buffer unchanged; an empty one queries an empty list.
				case ERoleRelationType.AlliesRaceType:
					if (Camp == BattleCamps.Attacker)
					{
						if (raceMask != null)
						{
							src = new List<BattleRole>();
							for (int i = raceMask.Length - 1; i > -1; i--)
							{
								if (battle.AttackerRaceDir.ContainsKey(raceMask[i]))
								{
									src.AddRange(battle.AttackerRaceDir[raceMask[i]]);
								}
							}
						}
					}
					else
					{
						if (raceMask != null)
						{
							src = new List<BattleRole>();
							for (int i = raceMask.Length - 1; i > -1; i--)
							{
								if (battle.DefenserRaceDir[battle.BattleIndex].ContainsKey(raceMask[i]))
								{
									src.AddRange(battle.DefenserRaceDir[battle.BattleIndex][raceMask[i]]);
								}
							}
						}
					}


					if (src != null)
					{
					BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					}
					else
					{
						return buffer;
					}
					break;
				case ERoleRelationType.EnemyRaceType:
					if (Camp == BattleCamps.Deffener)
					{
						if (raceMask != null)
						{
							src = new List<BattleRole>();
							for (int i = raceMask.Length - 1; i > -1; i--)
							{
								if (battle.AttackerRaceDir.ContainsKey(raceMask[i]))
								{
									src.AddRange(battle.AttackerRaceDir[raceMask[i]]);
								}
							}
						}
					}
					else
					{
						if (raceMask != null)
						{
							src = new List<BattleRole>();
							for (int i = raceMask.Length - 1; i > -1; i--)
							{
								if (battle.DefenserRaceDir[battle.BattleIndex].ContainsKey(raceMask[i]))
								{
									src.AddRange(battle.DefenserRaceDir[battle.BattleIndex][raceMask[i]]);
								}
							}
						}
					}
					if (src != null)
					{
						BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					}
					else
					{
						return buffer;
					}
					break;
				// Same pattern as the race cases, keyed by soldier type; a null soldierLimit
				// returns the buffer unchanged.
				case ERoleRelationType.AlliesSoldierType:
					if (Camp == BattleCamps.Attacker)
					{
						if (soldierLimit != null)
						{
							src = new List<BattleRole>();
							for (int i = soldierLimit.Length - 1; i > -1; i--)
							{
								if (battle.AttackerSoldierDir.ContainsKey(soldierLimit[i]))
								{
									src.AddRange(battle.AttackerSoldierDir[soldierLimit[i]]);
								}
							}
						}
					}
					else
					{
						if (soldierLimit != null)
						{
							src = new List<BattleRole>();
							for (int i = soldierLimit.Length - 1; i > -1; i--)
							{
								if (battle.DefenserSoldierDir[battle.BattleIndex].ContainsKey(soldierLimit[i]))
								{
									src.AddRange(battle.DefenserSoldierDir[battle.BattleIndex][soldierLimit[i]]);
								}
							}
						}
					}
					
					
					if (src != null)
					{
						BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					}
					else
					{
						return buffer;
					}
					break;
				case ERoleRelationType.EnemySoldierType:
					if (Camp == BattleCamps.Deffener)
					{
						if (soldierLimit != null)
						{
							src = new List<BattleRole>();
							for (int i = soldierLimit.Length - 1; i > -1; i--)
							{
								if (battle.AttackerSoldierDir.ContainsKey(soldierLimit[i]))
								{
									src.AddRange(battle.AttackerSoldierDir[soldierLimit[i]]);
								}
							}
						}
					}
					else
					{
						if (soldierLimit != null)
						{
							src = new List<BattleRole>();
							for (int i = soldierLimit.Length - 1; i > -1; i--)
							{
								if (battle.DefenserSoldierDir[battle.BattleIndex].ContainsKey(soldierLimit[i]))
								{
									src.AddRange(battle.DefenserSoldierDir[battle.BattleIndex][soldierLimit[i]]);
								}
							}
						}
					}
					if (src != null)
					{
						BattleUtils.Query(this, src, buffer, BattleUtils.QueryFuncAllies);
					}
					else
					{
						return buffer;
					}
					break;
			}
			return buffer;
		}
		/// <summary>
		/// Checks nearby roles from the map zone, skipping itself, dead roles and any role lighter
		/// than this one, so only equal or heavier roles push it. Each overlapping neighbor adjusts
		/// v2dSpeed in turn, and later neighbors see the already adjusted speed.
		/// </summary>
		public override bool Collision(ref Vector2d v2dSpeed)
		{
			var mapZone = battle.mapZone.SelectRound(this, 2);
			var size = mapZone.Size;
			bool isCollision = false;
			for (int i = 0; i < size; i++)
			{
				var role = mapZone[i];
				if (this == role)
				{
					continue;
				}

				if (Data.collisionWeight > role.Data.collisionWeight)
				{
					continue;
				}

				if (role.CheckDeath())
				{
					continue;
				}

				if (!ModifySpeed(worldSphere, role.worldSphere, ref v2dSpeed))
				{
					continue;
				}
				isCollision = true;
			}
			return isCollision;
		}

		/// <summary>
		/// Tests the predicted position (center plus speed) against the target circle, with cheap
		/// per-axis rejections before the squared-distance test. On overlap it pushes the speed
		/// outward along the offset by the overlap depth. Example: radii 1 and 1, offset (1.2, 0):
		/// speed gains (0.8, 0), leaving the predicted circles just touching. Every path returns,
		/// so the loop body runs once.
		/// </summary>
		public bool ModifySpeed(Sphere3d sphere, Sphere3d targetSphere, ref Vector2d v2dSpeed)
		{
			double radiusNotVelocity = sphere.radius + targetSphere.radius;
			while (true)
			{
				Vector2d v2dDirection = new Vector2d();
				v2dDirection.x = sphere.center.x + v2dSpeed.x - targetSphere.center.x;
				v2dDirection.y = sphere.center.z + v2dSpeed.y - targetSphere.center.z;

				double length;
				length = v2dDirection.x * v2dDirection.x + v2dDirection.y * v2dDirection.y;
				
				if (Math.Abs(v2dDirection.x) > radiusNotVelocity + 0.001)
				{
					return false;
				}
				if (Math.Abs(v2dDirection.y) > radiusNotVelocity + 0.001)
				{
					return false;
				}
				if (length > radiusNotVelocity * radiusNotVelocity)
				{
					return false;
				}
				length = Math.Sqrt(length);
				v2dSpeed += v2dDirection.Normalized * (radiusNotVelocity - length);
				return true;
			}
		}
		/// <summary>
		/// Counts BattleEffect instances whose type mask overlaps mark, including dispersed ones
		/// not yet removed; a mark of 0 counts nothing.
		/// </summary>
		public int GetEffectMarkCout(uint mark)
		{
			int count = 0;
			effects.Foreach(delegate(long key, HonorCore.Set.ArrayList<Effect> item)
			{
				for (int i = item.Size - 1; i > -1; i--)
				{
					if (item[i] is BattleEffect)
					{
						if (mark != 0 && (((BattleEffect)item[i]).EffectTypeMask & mark) != 0)
						{
							count++;
						}
					}
				}
				return true;
			});
			return count;
		}
		/// <summary>
		/// statusTypeMask is rebuilt only by _RefreshStatusMask, so effects still queued are not
		/// reflected.
		/// </summary>
		public bool CheckEffectMark(uint mark)
		{
			return (statusTypeMask & mark) != 0;
		}

		/// <summary>
		/// Each effect goes through the filters, then caster-side replacement, then Toughness
		/// shortening, before base.AddEffects. Replacements are written back into the effects
		/// array, which is the caller's own array when one is passed directly.
		/// </summary>
		public override void AddEffects(params Effect[] effects)
		{
			if (_isNoGetNewEffect)
			{
				return;
			}

			for (int i = 0; i < effects.Length; i++)
			{
				if (_addEffectFilterFunc != null)
				{
					bool isadd = true;
					for (int j = 0; j < _addEffectFilterFunc.Count; j++)
					{
						// &= runs every filter even after one has rejected the effect.
						isadd &= _addEffectFilterFunc[j](effects[i]);
					}
					if (!isadd)
					{
						continue;
					}
				}

				if (effects[i].Caster != null)
				{
					BattleRole role = effects[i].Caster;
					// The replacement map is read from the caster, not this role; the new effect
					// keeps the original behavior, caster and ProcessData.
					if (role._replaceEffectConfigs.ContainsKey(effects[i].ID))
					{
						Effect effect = Effect.CreateEffect<Effect>(role._replaceEffectConfigs[effects[i].ID].GetObject(), effects[i].behavior);
						effect.Init(effects[i].Caster, effects[i].ProcessData);
						effects[i] = effect;
					}
				}

				// Controller-status effects are shortened by Toughness. Example: duration 4 with
				// Toughness 0.25 becomes 3. Toughness at or above 1 leaves no time: since a duration
				// of 0 means no time limit in UpdateAndRemoveEffectCall, a timed effect shortened to
				// 0 gets a negative duration and ends on its first tick. A duration of 0 stays as is.
				if ((effects[i].EffectStatusMask & CONTROLLERSTATUS) != 0
				    && Data[ERoleProperty.Toughness] != 0 && effects[i].duration != 0)
				{
					effects[i].duration = effects[i].duration * (1 - Data[ERoleProperty.Toughness]);
					if (effects[i].duration == 0)
					{
						effects[i].duration = -BattleDefine.FRAME_DELTA;
					}
				}
				base.AddEffects(effects[i]);
			}
		}

		public void AddEffectFilter(Func<Effect, bool> func)
		{
			if (_addEffectFilterFunc == null)
			{
				_addEffectFilterFunc = new List<Func<Effect, bool>>();
			}
			_addEffectFilterFunc.Add(func);
		}

		/// <summary>
		/// List.Remove drops only the first matching delegate and does nothing if it is absent.
		/// </summary>
		public void RemoveEffectFilter(Func<Effect, bool> func)
		{
			if (_addEffectFilterFunc == null)
				return;
			_addEffectFilterFunc.Remove(func);
		}

		/// <summary>
		/// Own value plus each living troop's value, with dead troops added too when andDeath is
		/// set. Example: own 10, troops 5 (alive) and 7 (dead) gives 15, or 22 with andDeath.
		/// </summary>
		public double GetPhalanxArr(ERoleProperty type, bool andDeath=false)
		{
			double addValue = Data[type];

			for (int i = 0; i < mTroops.Length; i++)
			{
				addValue += mTroops[i].CheckDeath() ? (andDeath ? mTroops[i].Data[type] : 0) : mTroops[i].Data[type];
			}
			
			return addValue;
		}

		/// <summary>
		/// Only the troops change; the chief's own AiEnble is left as is.
		/// </summary>
		public void SetAllTroopAIEnble(bool enble)
		{
			for (int i = 0; i < mTroops.Length; i++)
			{
				mTroops[i].AiEnble = enble;
			}
		}

		/// <summary>
		/// Searches the role's own camp list for the nearest living role other than itself by
		/// squared distance. Walking backward with strict &lt; keeps the higher index on ties. If
		/// none is found, Target becomes null, which _UpdateAutoStatus turns into
		/// UncontrollableBehavior.
		/// </summary>
		private void ChooseOnConfuse()
		{
			var roles = Camp == BattleCamps.Deffener ? battle.DefensersBeChoose[battle.BattleIndex] : battle.Attackers;
			int nearestIndex = -1;
			double dis = double.MaxValue;
			for (int i = roles.Count - 1; i > -1; i--)
			{
			    var curDis = roles[i].position.DistanceSquared(position);
				if (roles[i] == this || roles[i].CheckDeath() || !(curDis < dis))
					continue;
				dis = curDis;
				nearestIndex = i;
			}
			Target = nearestIndex == -1 ? null : roles[nearestIndex];
		}
		/// <summary>
		/// Produces "id(count)," for each non-empty list in key order, with a trailing comma: 101
		/// with 2 effects and 205 with 1 gives "101(2),205(1),". With no effects it returns an
		/// empty string.
		/// </summary>
		public string GetEffectIdStr()
		{
			string ret = "";
			for (int i = 0; i < effects.Keys.Size; i++)
			{
				if (effects.Values[i].Size == 0) continue;
				ret += effects.Keys[i] + "(" +  effects.Values[i].Size + "),";
			}

			return ret;
		}

		/// <summary>
		/// Round-robin scan shared by the whole battle: it starts at battle.LastChooseIndex, wraps
		/// with modulo, takes the first living enemy within AttackRange, and moves the index past
		/// it. Example: 4 roles and LastChooseIndex 3 checks 3, 0, 1, 2; choosing 0 sets the index
		/// to 1. Near-type roles are scanned only if no far one qualifies. An empty list skips its
		/// loop, so the modulo never divides by zero.
		/// </summary>
		private void WallBowManChoose()
		{
			var roles = Camp == BattleCamps.Attacker ? battle.DefenserFars[battle.BattleIndex] : battle.AttackerFars;
			int startIndex = battle.LastChooseIndex;
			for (int i = startIndex; i < roles.Count + battle.LastChooseIndex; i++)
			{
				int chooseIndex = i % roles.Count;
				if (!roles[chooseIndex].CheckDeath() && roles[chooseIndex].position.DistanceSquared(position) < Data[ERoleProperty.AttackRange] * Data[ERoleProperty.AttackRange]) {
					battle.LastChooseIndex = chooseIndex + 1;
					Target = roles[chooseIndex];
					break;
				}
			}

			if (Target != null)
			{
				return;
			}

			roles = Camp == BattleCamps.Attacker ? battle.DefenserNears[battle.BattleIndex] : battle.AttackerNears;

			startIndex = battle.LastChooseIndex;
			for (int i = startIndex; i < roles.Count + battle.LastChooseIndex; i++)
			{
				int chooseIndex = i % roles.Count;
				if (!roles[chooseIndex].CheckDeath() && roles[chooseIndex].position.DistanceSquared(position) < Data[ERoleProperty.AttackRange] * Data[ERoleProperty.AttackRange]) {
					battle.LastChooseIndex = chooseIndex + 1;
					Target = roles[chooseIndex];
					return;
				}
			}
		}
		
		/***
		 * 睡眠后改变目标
		 */
		public bool ChangeTargetWhenSleep()
		{
			if (StatusCheck((uint)EBehaviorDisableMask.CanDerivativeDeath))
			{
				return false;
			}
			if (pAggro == null || pAggro.targetChief == null)
			{
				return false;
			}
			if (pAggro.targetChief.CheckPhalanxDeath())
			{
				return false;
			}
			double range = bAI.GetAttackRange();
			if (pAggro.targetChief.Data.battleRoleType == EBattleRoleType.Wall)
			{
				Target = pAggro.targetChief;
				return true;
			}
			for (int i = 0; i < pAggro.targetChief.mTroops.Length; i++)
			{
				if (!pAggro.targetChief.mTroops[i].CheckDeath() && position.DistanceSquared(pAggro.targetChief.mTroops[i].position) <= range)
				{
					Target = pAggro.targetChief.mTroops[i];
					return true;
				}
			}
			if (pAggro.targetChief.CheckDeath())
			{
				return false;
			}
			if (position.DistanceSquared(pAggro.targetChief.position) <= range)
			{
				Target = pAggro.targetChief;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Juma and Wall roles are targeted directly if alive, and a chief facing a living chief
		/// targets that chief. Otherwise the target's troops are scanned from this role's
		/// phalanxIndex with wrap-around: 3 troops and index 2 gives 2, 0, 1. A troop takes the
		/// first living troop not already targeted by its chief or a living sibling, which spreads
		/// attackers out; failing that, the nearest living troop, then the role itself if alive,
		/// else null.
		/// </summary>
		private BattleRole ChoosePhalanx(BattleRole role)
		{
			if (role == null) return null;
			if (role.Data.battleRoleType == EBattleRoleType.Juma || role.Data.battleRoleType == EBattleRoleType.Wall)
			{
				return role.CheckDeath() ? null : role;
			}

			bool withTroop = Data.battleRoleType == EBattleRoleType.Chief;
			if (withTroop && role.Data.battleRoleType == EBattleRoleType.Chief && !role.CheckDeath())
			{
				return role;
			}

			BattleRole[] roles = role.mTroops;
			// A troop uses its chief's troop list, so chiefRole must be set; any other role type
			// gets null and targets the role directly.
			BattleRole[] selfTroops = withTroop ? mTroops : (Data.battleRoleType == EBattleRoleType.Troop ? chiefRole.mTroops : null);
			if (selfTroops == null || roles == null)
			{
				return role.CheckDeath() ? null : role;
			}

			BattleRole nearestTroop = null;
			double minDis = double.MaxValue;
			int startIndex = Data.phalanxIndex;
			int endIndex = roles.Length + startIndex;
			for (int index = startIndex; index < endIndex; index++)
			{
				int roleIndex = index % roles.Length;
				if (roles[roleIndex].CheckDeath()) continue;
				if (!withTroop)
				{
					// The chief's own target counts as taken only while the enemy leader is alive.
					bool isTargeted = !role.CheckDeath() && chiefRole.Target == roles[roleIndex];
					if (!isTargeted)
					{
						for (int j = 0; j < selfTroops.Length; j++)
						{
							if (!selfTroops[j].CheckDeath() && selfTroops[j].Target == roles[roleIndex])
							{
								isTargeted = true;
								break;
							}
						}
					}
					if (!isTargeted)
					{
						return roles[roleIndex];
					}
				}
				double dis = position.DistanceSquared(roles[roleIndex].position);
				if (dis < minDis) {
					minDis = dis;
					nearestTroop = roles[roleIndex];
				}
			}

			if (nearestTroop != null)
			{
				return nearestTroop;
			}

			return role.CheckDeath() ? null : role;
		}
		
		/// <summary>
		/// A living role, or any role when justPosition is set, returns its own position. A dead
		/// leader returns the center of the bounding box of its living troops.
		/// </summary>
		public static Vector2d GetPhalaxPos(BattleRole role, bool justPosition = false)
		{
			if (!role.CheckDeath() || justPosition)
			{
				return role.position;
			}

			AABB2d aabb2D = new AABB2d().Reset();
			for (int i = 0; i < role.mTroops.Length; i++)
			{
				if (!role.mTroops[i].CheckDeath())
				{
					aabb2D.AddPoint(role.mTroops[i].position);
				}
			}

			return aabb2D.Center;
		}
		
		/// <summary>
		/// Fails if behavior.Check fails or the role is dying, which makes death final. Otherwise
		/// the new behavior starts if there is none, or replaces the current one when forced or
		/// when the current one allows interruption. Each switch ends the old behavior, resets both
		/// timers to 0 and dispatches BehaviorEnd then BehaviorStart.
		/// </summary>
		public override bool DoBehavior(Behavior behavior, bool forceInterrupt)
		{
			if (!behavior.Check(this))
			{
				return false;
			}

			// 不能设置死亡behavior 
			if (currentBehavior is DeathBehavior)
			{
				return false;
			}

			// 设置默认行为
			if (currentBehavior == null)
			{
				currentBehavior = behavior;
                currentBehavior.TimePassed = 0;
                currentBehavior.LastTriggerPassed = 0;
                currentBehavior.OnStart(this);
                
                DispatchEvent(ERoleEvent.BehaviorStart, this, currentBehavior);
				return true;
			}

			// Same type: the current behavior is refreshed and keeps running unless forced.
			// Passing the same instance again, as with the shared entries in behaviors, ends and
			// restarts that one object.
			if (currentBehavior.GetType() == behavior.GetType())
			{
				currentBehavior.OnRefresh(this, behavior);
				if (forceInterrupt)
				{
					currentBehavior.OnEnd(this);
					DispatchEvent(ERoleEvent.BehaviorEnd, this, currentBehavior);

					currentBehavior = behavior;
					currentBehavior.TimePassed = 0;
					currentBehavior.LastTriggerPassed = 0;
					currentBehavior.OnStart(this);
					DispatchEvent(ERoleEvent.BehaviorStart, this, currentBehavior);
				}
				return true;
			}
			
			// 强制停止
			if (forceInterrupt)
			{
				// 结束之前的行为
				currentBehavior.OnEnd(this);
				DispatchEvent(ERoleEvent.BehaviorEnd, this, currentBehavior);

				currentBehavior = behavior;
                currentBehavior.TimePassed = 0;
                currentBehavior.LastTriggerPassed = 0;
                currentBehavior.OnStart(this);
                DispatchEvent(ERoleEvent.BehaviorStart, this, currentBehavior);
                
                return true;
			}

			// 检测当前行为是否能被中断
			if (currentBehavior.OnInterrupt(behavior, this))
			{
				// 结束之前的行为
				currentBehavior.OnEnd(this);
				DispatchEvent(ERoleEvent.BehaviorEnd, this, currentBehavior);

				currentBehavior = behavior;
				currentBehavior.TimePassed = 0;
				currentBehavior.LastTriggerPassed = 0;
                currentBehavior.OnStart(this);
                DispatchEvent(ERoleEvent.BehaviorStart, this, currentBehavior);
                
                return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Only queues the effect; it becomes active when the next UpdateEffects drains the queue.
		/// The EffectBeAdd and EffectAdd events fire now.
		/// </summary>
		public override void AddEffect(Effect effect)
		{
			_effectQueue.Enqueue(effect);
			DispatchEvent(ERoleEvent.EffectBeAdd, this, effect);
			if (effect.Caster != null)
				effect.Caster.DispatchEvent(ERoleEvent.EffectAdd, this, effect);
		}
		
		/// <summary>
		/// Removes the whole list for this ID at once and calls OnEnd on each member, bypassing the
		/// isDisperse path. statusMask is not rebuilt here; that happens the next time
		/// UpdateEffects sees a queued or removed effect.
		/// </summary>
		public void RemoveEffect(long id)
		{
			HonorCore.Set.ArrayList<Effect> effectlist;
			if (!effects.TryGetValue(id, out effectlist))
			{
				return;
			}
			effects.Remove(id);
			int count = effectlist.Size;
			for (int i = 0; i < count; i++)
			{
				effectlist[i].OnEnd(this);
			}
		}
		/// <summary>
		/// The queue is drained first so new effects already tick this frame. Each list is then
		/// filtered by UpdateAndRemoveEffectCall, and the removed count is added so the masks are
		/// rebuilt only when something changed.
		/// </summary>
		protected void UpdateEffects()
		{
			modifyEffectNum = _effectQueue.Count;
			if (modifyEffectNum > 0)
			{
				_FreshEffectQueue();
			}

			items = effects.Values;
			for (int i = effects.Keys.Size - 1; i > -1; i--)
			{
				modifyEffectNum += ListExtension.RemoveAllAtFast<Effect>(items[i], UpdateAndRemoveEffectCall, this);
			}
			
			if (modifyEffectNum > 0)
			{
				_RefreshStatusMask();
			}
		}
		/// <summary>
		/// Returning true removes the effect from its list. Dispersed effects end at once; the
		/// others advance TimePassed by one frame, trigger once per elapsed interval, and end when
		/// OnTrigger returns false or their duration is exceeded. A duration of 0 never expires on
		/// time.
		/// </summary>
		private static bool UpdateAndRemoveEffectCall(object effect, object obj)
		{
			if (((Effect) effect).isDisperse)
			{
				((Effect)effect).OnEnd((BattleRole)obj);
				return true;
			}

			((BattleTimer)effect).TimePassed += BattleDefine.FRAME_DELTA;

			uint passedCount;
			// Interval 0 triggers every tick, with LastTriggerPassed stepping by one frame
			// instead.
			if (((Effect)effect).interval == 0)
			{
				passedCount = 1;
			}
			else
			{
				// Whole intervals since the last trigger. A fresh effect starts with
				// LastTriggerPassed at -interval, so its first tick yields 1 and it triggers
				// immediately. Example: interval 1, duration 2.5 triggers at about 0, 1 and 2,
				// then the final check ends it once TimePassed passes 2.5.
				passedCount = (uint)Math.Floor((((BattleTimer)effect).TimePassed - ((BattleTimer)effect).LastTriggerPassed) / ((Effect)effect).interval);
			}
			((BattleTimer)effect).LastTriggerPassed += ((Effect) effect).interval == 0 ? BattleDefine.FRAME_DELTA : 0;

			for (uint i = 0; i < passedCount; i++)
			{
				((BattleTimer)effect).LastTriggerPassed += ((Effect)effect).interval;
				// Ends the effect once the next trigger time would fall past its duration;
				// OnTrigger still runs first only while LastTriggerPassed is negative.
				if (((Effect)effect).duration != 0 && ((BattleTimer)effect).LastTriggerPassed > ((Effect)effect).duration)
				{
					if (((BattleTimer)effect).LastTriggerPassed < 0)
					{
						((Effect)effect).OnTrigger((BattleRole)obj);
					}
					((Effect)effect).OnEnd((BattleRole)obj);
					return true;
				}
				if (!((Effect) effect).OnTrigger((BattleRole) obj))
				{
					((Effect)effect).OnEnd((BattleRole)obj);
					return true;
				}
			}

			if (((Effect)effect).duration != 0 && ((BattleTimer)effect).TimePassed > ((Effect)effect).duration)
			{
				((Effect)effect).OnEnd((BattleRole)obj);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Both masks are rebuilt from scratch over the remaining effects; StatusChanged fires only
		/// when statusMask itself changes, not statusTypeMask.
		/// </summary>
		private void _RefreshStatusMask()
		{
			uint oldMask = statusMask;
			statusMask = 0;
			statusTypeMask = 0;
			effects.Foreach(CollectStatusMask);
			if (oldMask != statusMask)
			{
				DispatchEvent(ERoleEvent.StatusChanged, this, statusMask);
			}
		}
		private bool CollectStatusMask(long key, HonorCore.Set.ArrayList<Effect> item)
		{
			for (int i = item.Size - 1; i > -1; i--)
			{
				statusMask |= item[i].EffectStatusMask;
				statusTypeMask |= item[i].EffectTypeMask;
			}
			return true;
		}
		/// <summary>
		/// Drains the queue into per-ID lists. A non-covering effect, or the first of its ID, is
		/// appended and started. A covering effect lets the existing first entry decide through
		/// OnCover: on true the old one ends and is replaced in place, on false the new effect is
		/// dropped without OnStart or OnEnd.
		/// </summary>
		public void _FreshEffectQueue()
		{
			HonorCore.Set.ArrayList<Effect> sameIdEffects;
			Effect effect;

			while (_effectQueue.Count != 0)
			{
				effect = _effectQueue.Dequeue();
				effect.TimePassed = 0;
				// A negative LastTriggerPassed of one interval makes the first update trigger at
				// once.
				effect.LastTriggerPassed = -effect.interval;
				if (!effects.TryGetValue(effect.ID, out sameIdEffects))
				{
					sameIdEffects = new HonorCore.Set.ArrayList<Effect>(16);
					effects.Add(effect.ID, sameIdEffects);
				}

				if (!effect.Cover || sameIdEffects.Size == 0)
				{
					sameIdEffects.Add(effect);
					effect.OnStart(this);
				}
				else if (sameIdEffects[0].OnCover(effect))
				{
					sameIdEffects[0].OnEnd(this);
					sameIdEffects[0] = effect;
					effect.OnStart(this);
				}
			}
		}
		/// <summary>
		/// Counts effects already merged under this ID, dispersed ones included; queued effects are
		/// not counted.
		/// </summary>
		public int GetEffectCountBySid(long sid)
		{
			if (!effects.ContainsKey(sid))
			{
				return 0;
			}
			return effects[sid].Size;
		}
		/// <summary>
		/// currentBehavior must already be set by DoBehavior. Each awake time, scaled by timeScale,
		/// fires OnActivity once when TimePassed reaches it and it is later than the last one
		/// fired; OnActivity receives the unscaled time. Example: times 0.2 and 0.5 with timeScale
		/// 2 fire at 0.4 and 1.0. An earlier time listed after a later one that already fired is
		/// skipped.
		/// </summary>
		protected void UpdateBehavior()
		{
			double startTime;

			currentBehavior.TimePassed += BattleDefine.FRAME_DELTA;

			int awakeCount = currentBehavior.AwakeTimes.Count;
			for (int i = 0; i < awakeCount; i++)
			{	// 判断当前时间是否需要继续执行行为轮询
				startTime = currentBehavior.AwakeTimes[i] * currentBehavior.timeScale;
				if (startTime <= currentBehavior.LastTriggerPassed)
					continue;
				if (startTime > currentBehavior.TimePassed)
				    continue;

				currentBehavior.LastTriggerPassed = startTime;
				currentBehavior.OnActivity(this, currentBehavior.AwakeTimes[i]);
			}

			// The behavior continues while OnUpdate returns true and it is untimed or still within
			// Duration; otherwise control reverts to defaultBehavior.
			if (currentBehavior.OnUpdate(this))
			{
				if (currentBehavior.Duration == 0 || currentBehavior.TimePassed < currentBehavior.Duration)
				{
					return;
				}
			}

			// 恢复默认行为
			currentBehavior.OnEnd(this);
			DispatchEvent(ERoleEvent.BehaviorEnd, this, currentBehavior);
			// The overshoot carries into the default behavior: Duration 1.0 and TimePassed 1.02
			// start it at 0.02.
			defaultBehavior.TimePassed = currentBehavior.TimePassed - currentBehavior.Duration;
			defaultBehavior.LastTriggerPassed = 0;
			currentBehavior = defaultBehavior;
			currentBehavior.OnStart(this);
			DispatchEvent(ERoleEvent.BehaviorStart, this, currentBehavior);
		}
	}
}
