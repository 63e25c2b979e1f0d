/*
 * Binds one battle-simulation role to its Unity view. Each fixed update copies the role's position
 * and heading onto the view's transform. Role events (behavior start, effect start and end,
 * damage, healing, dodge, shield break, wall and barrier hits) become animations, particle
 * effects, audio and floating HP tips. OnEnable subscribes a set of handlers chosen by the role's
 * camp and type, and OnDisable removes that same set and disposes the cached continuous effects,
 * so the two must keep matching conditions. Many outputs are delayed through the battle manager's
 * timers, and a death start marks the controller so its view is disabled later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BattleSystem;
using HonorFore.View;
using HonorFore.Asset;

namespace GameLib
{
    public class BattleRoleController : IViewController, IFixedUpdateViewController
    {
        /// <summary>
        /// Simulation-side role whose events drive this controller and whose position, direction
        /// and Data are read every frame.
        /// </summary>
        private BattleRole _battleRole;
        public BattleRole BattleRole { get { return _battleRole; } }
        private RoleView _roleView;
        private BattleManager _bm;
        /// <summary>
        /// Continuous (looping) effect objects keyed by the Effect instance that started them. An
        /// entry is added in OnEffectStart, removed after fade-out in _OnEffectEnd, and any left
        /// over are disposed in OnDisable.
        /// </summary>
        private Dictionary<Effect, GameObject> _effectCache = new Dictionary<Effect, GameObject>();
        private double _deathRotSpeed;
        /// <summary>
        /// Set true when the death behavior starts and reset by OnEnable. OnFixedUpdate disables
        /// the view once this is set and the battle manager reports the end.
        /// </summary>
        private bool _isDispose;

        /// <summary>
        /// 角色特效偏移
        /// </summary>
        private BattleEffectOffset _battleEffectOffset;
        private bool _isPosInit;
        /// <summary>
        /// Vertical offset added on top of the simulated position each fixed update, lifting the
        /// view above the simulation's ground point.
        /// </summary>
        public float posHight;
        public bool updatePhysics = true;
        /// <summary>
        /// Stays -1 unless the constructor finds an Attack behavior. OnBattleBehaviorActivc only
        /// scales the attack animation when this is not -1.
        /// </summary>
        private float normalAniSpeed = -1;
        /// <summary>
        /// Attack speed captured at construction, used later as the baseline in the attack-speed
        /// ratio.
        /// </summary>
        private float normalAttackSpeed = -1;
        /// <summary>
        /// 死亡音效
        /// </summary>
        public static long deathAudio = 100010L;

        /// <summary>
        /// attackTime is the length of the attack animation clip in the same time unit as the
        /// behavior Duration. From it the constructor derives the playback speed that makes the
        /// clip fit the attack behavior.
        /// </summary>
        public BattleRoleController(BattleRole battleRole, BattleManager bm, float attackTime)
        {
            _battleRole = battleRole;
            _bm = bm;
            _battleEffectOffset = new BattleEffectOffset();
            Behavior normalAttack = null;
            // Speed scaling is only set up for roles that have a non-null Attack behavior; all
            // other roles keep the -1 sentinels.
            if (battleRole.behaviors.TryGetValue(EBehaviorType.Attack, out normalAttack) && normalAttack != null)
            {
                // Playback rate that stretches the clip to the behavior's length. For example, a
                // 1.0 clip with a 0.8 Duration gives 1.25, so the clip finishes exactly when the
                // attack does.
                normalAniSpeed = (float)(attackTime / (normalAttack as BattleBehavior).Duration);
                // Baseline attack speed; if Data later reports a higher attack speed, the
                // animation is sped up by the same ratio.
                normalAttackSpeed = (float)battleRole.Data[ERoleProperty.AttackSpeed];
            }
        }
        #region IController interface
        /// <summary>
        /// The setter casts to RoleView, so assigning any other ObjectView throws
        /// InvalidCastException.
        /// </summary>
        public ObjectView View { get { return _roleView; } set { _roleView = (RoleView)value; } }
        #endregion

        #region IFixedUpdateController interface
        /// <summary>
        /// Keeps the view following the simulation, but only while the role is alive, the battle
        /// has not ended, the manager is not paused and the role is not of the Loong type. Loong
        /// roles' transforms are never moved here.
        /// </summary>
        public void OnFixedUpdate()
        {
            Vector3 viewPos = View.cacheTrans.position;
            if (!BattleRole.CheckDeath()
            && !_bm.Battle.IsEnd
            && !_bm.Pause
            && _battleRole.Data.battleRoleType != EBattleRoleType.Loong)
            {
                // The simulated position is converted to a Unity vector and lifted by posHight.
                View.cacheTrans.position = _battleRole.position.ToVector3U() + new Vector3(0, posHight, 0);

                Quaternion rot = View.cacheTrans.rotation;
                Quaternion newRot = Quaternion.LookRotation(_battleRole.Direction.ToVector3U());
                // Eases toward the movement direction instead of snapping. With a 0.02 s delta the
                // factor is 0.4, so each call covers 40% of the remaining angle.
                rot = Quaternion.Slerp(rot, newRot, 20.0f * Time.deltaTime);
                View.cacheTrans.rotation = rot;
            }

            // Deferred disable for dead roles: the death handler sets _isDispose, and the view
            // controller is turned off here as soon as the battle ends.
            if (_isDispose && _bm.IsEnd)
            {
                _roleView.SetControllerDisable();
            }
        }
        #endregion

        #region ViewController interface
        /// <summary>
        /// Unsubscribes exactly what OnEnable subscribed, using the same camp and type conditions,
        /// then releases cached looping effects. Any condition changed in OnEnable must be changed
        /// here too, or handlers stay attached to the role.
        /// </summary>
        public void OnDisable()
        {
            // Loong roles get a separate BehaviorStart handler that only plays audio; all other
            // roles get the full animation handler.
            if (_battleRole.Data.battleRoleType != EBattleRoleType.Loong)
            {
                _battleRole.RemoveEvent(ERoleEvent.BehaviorStart, _OnBehaviorStart);
            }
            else
            {
                _battleRole.RemoveEvent(ERoleEvent.BehaviorStart, _OnLoongBehaviorStart);
            }

            _battleRole.RemoveEvent(ERoleEvent.EffectStart, OnEffectStart);
            _battleRole.RemoveEvent(ERoleEvent.EffectEnd, _OnEffectEnd);
            // Damage tips are only wired for defenders, while dodge and heal tips are only wired
            // for attackers.
            if (_battleRole.Camp == BattleCamps.Deffener)
            {
                _battleRole.RemoveEvent(EBattleRoleEvent.RoleDamaged, _OnDamaged);
            }
            if (_battleRole.Camp == BattleCamps.Attacker)
            {
                _battleRole.RemoveEvent(EBattleRoleEvent.RoleDodge, _OnRoleDodge);
                _battleRole.RemoveEvent(EBattleRoleEvent.RoleHealed, _OnHealed);
            }
            if (_battleRole.Data.battleRoleType == EBattleRoleType.Chief)
            {
                _battleRole.RemoveEvent(EBattleRoleEvent.ShieldBreak, _OnShieldBreak);
                _battleRole.RemoveEvent(ERoleEvent.BehaviorActivity, _OnBehaviorActivity);
            }
            else if (_battleRole.Data.battleRoleType == EBattleRoleType.Chief)
            {
                _battleRole.RemoveEvent(ERoleEvent.OnChiefStartSkill, _OnChiefStartSkill);
            }

            //风格修改5
            if (_battleRole.Data.battleRoleType == EBattleRoleType.Barrier)
            {
                _battleRole.RemoveEvent(EBattleRoleEvent.JumaBeHurt, _OnJumaBeHurt);
            } else if (_battleRole.Data.battleRoleType == EBattleRoleType.Wall)
            {
                _battleRole.RemoveEvent(EBattleRoleEvent.WallBeHurt, _OnWallBeHurt);
            }

            //风格修改6
            //发射兵车魂降低冷却
            if (_battleRole.Data.battleRoleType == EBattleRoleType.Chief
                && _battleRole.Data.armsType == SoldierType.Magic)
            {
                _battleRole.RemoveEvent(EBattleRoleEvent.FirstRun, _OnFirstRun);
                _battleRole.RemoveEvent(ERoleEvent.BehaviorStart, _OnBeginBattleBehavior);
            }



            // Disposes every looping effect still cached; clearing afterwards means a later
            // OnEnable starts with an empty cache.
            foreach (GameObject effect in _effectCache.Values)
            {
                HonorFore.View.ObjectView.DisposeEffect(effect);
            }
            _effectCache.Clear();
        }
        /// <summary>
        /// Subscribes handlers according to the role's type and camp; it mirrors OnDisable, which
        /// must remove the same set.
        /// </summary>
        public void OnEnable()
        {

            if (_battleRole.Data.battleRoleType != EBattleRoleType.Loong)
            {
                _battleRole.AddEvent(ERoleEvent.BehaviorStart, _OnBehaviorStart);
            }
            else
            {
                _battleRole.AddEvent(ERoleEvent.BehaviorStart, _OnLoongBehaviorStart);
            }

            _battleRole.AddEvent(ERoleEvent.EffectStart, OnEffectStart);
            _battleRole.AddEvent(ERoleEvent.EffectEnd, _OnEffectEnd);
            if (_battleRole.Camp == BattleCamps.Deffener)
            {
                _battleRole.AddEvent(EBattleRoleEvent.RoleDamaged, _OnDamaged);
            }
            if (_battleRole.Camp == BattleCamps.Attacker)
            {
                _battleRole.AddEvent(EBattleRoleEvent.RoleDodge, _OnRoleDodge);
                _battleRole.AddEvent(EBattleRoleEvent.RoleHealed, _OnHealed);
            }
            if (_battleRole.Data.battleRoleType == EBattleRoleType.Chief)
            {
                _battleRole.AddEvent(EBattleRoleEvent.ShieldBreak, _OnShieldBreak);
                _battleRole.AddEvent(ERoleEvent.BehaviorActivity, _OnBehaviorActivity);
            }
            else if (_battleRole.Data.battleRoleType == EBattleRoleType.Chief)
            {
                _battleRole.AddEvent(ERoleEvent.OnChiefStartSkill, _OnChiefStartSkill);
            }

            //风格修改5
            if (_battleRole.Data.battleRoleType == EBattleRoleType.Barrier)
            {
                _battleRole.AddEvent(EBattleRoleEvent.JumaBeHurt, _OnJumaBeHurt);
            } else if (_battleRole.Data.battleRoleType == EBattleRoleType.Wall)
            {
                _battleRole.AddEvent(EBattleRoleEvent.WallBeHurt, _OnWallBeHurt);
            }

            //风格修改6
            //发射兵车魂降低冷却
            if (_battleRole.Data.battleRoleType == EBattleRoleType.Chief
                && _battleRole.Data.armsType == SoldierType.Magic)
            {
                _battleRole.AddEvent(EBattleRoleEvent.FirstRun, _OnFirstRun);
                _battleRole.AddEvent(ERoleEvent.BehaviorStart, _OnBeginBattleBehavior);
            }

            // Clears the death mark so a re-enabled controller is not disabled by OnFixedUpdate
            // because of an earlier death.
            _isDispose = false;
        }


        /// <summary>
        /// Plays the "fire" clip once, with no speed scaling.
        /// </summary>
        private void _OnChiefStartSkill(params object[] args)
        {
            View.PlayAnim("fire", WrapMode.Once);
        }
      

        //风格修改六
        //这里需求追加特效

        private GameObject suduEffect = null;
        /// <summary>
        /// Resource path of the speed-line effect created by _OnFirstRun.
        /// </summary>
        private readonly string suduEffectPath = "Effect/effectBuff/continueBuff/Suduxian/Suduxian";
        /// <summary>
        /// Latches true the first time a non-attack battle behavior starts; after that
        /// _OnBeginBattleBehavior ignores every call. Nothing shown resets it.
        /// </summary>
        private bool starBehaviorIsOver = false;
        /// <summary>
        /// 当越过普攻可以显示特效
        /// </summary>
        /// <param name="args"></param>
        private void _OnFirstRun(params object[] args)
        {
            // Loads asynchronously; the callback parents the object under the view with zero
            // position, unit scale and no rotation so it follows the role, and keeps it in
            // suduEffect so it can be destroyed later.
            HonorFore.Asset.ResourceTool.CreatObj(suduEffectPath, (GameObject obj) =>
            {
                Transform parent = View.transform;
                obj.transform.SetParent(parent);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
                suduEffect = obj;
            }, ELoadType.Default,true,null);
        }
        /// <summary>
        /// A dodge shows a Miss tip with value 0, and only when HpTipView allows tips for this
        /// role.
        /// </summary>
        private void _OnRoleDodge(params object[] args)
        {
            if (HpTipView.isCanShowHp(_battleRole))
            {
                _bm.CreateEffectObj("TSUprefabs/FloatingHPTip/FloatingHPTip", (obj) =>
                {
                    HpTipView ht = obj.GetComponent<HpTipView>();

                    ht.tipValue = 0;
                    _ApplyHpTip(ht, EHpTipType.Miss);
                });
            }
        }

        /// <summary>
        /// 开战普攻完结
        /// </summary>
        private void _OnBeginBattleBehavior(params object[] args)
        {
            // After the latch is set, every later behavior start is ignored.
            if (starBehaviorIsOver)
            {
                return;
            }

            // Behavior-start events carry the role in args[0] and the behavior in args[1].
            var behavior = args[1] as Behavior;
            if (behavior is BattleBehavior)
            {//战斗行为处理
                // Compares by reference against the role's registered attack behavior: attacks
                // leave the effect in place, and any other battle behavior removes it and sets the
                // latch.
                if (!(behavior == BattleRole.behaviors[EBehaviorType.Attack]))
                {
                    starBehaviorIsOver = true;
                    if (suduEffect!=null)
                    {
                        suduEffect.SetActive(false);
                        // The object is hidden first because Unity's Destroy only takes effect at
                        // the end of the frame.
                        GameObject.Destroy(suduEffect);
                        suduEffect = null;
                    }
                }
            }
        }

        private void _OnJumaBeHurt(params object[] args)
        {
            BattleRole role = (BattleRole)args[0];

            // This handler is only subscribed for Barrier roles, whose view must be a JumaView, or
            // the cast throws.
            JumaView jv = (JumaView)View;

            // Fraction of health remaining, Hp divided by MaxHp, passed to SetStatus to choose the
            // displayed damage state.
            double jumaHp= role.Data[ERoleProperty.Hp] / role.Data[ERoleProperty.MaxHp];
            GameAudioManager.Inst.PlayAudioByID(106, false);//声音应该优先被创建
            jv.SetStatus(jumaHp);
        }
        //三国 加载墙体动态创建 开始
        private void _OnWallBeHurt(params object[] args)
        {
            // Wall-role handler: it turns the wall's health fraction into the scene's wall
            // destruction state.
            BattleRole role = (BattleRole)args[0];

            WallView jv = (WallView)View;

            double wallHp = role.Data[ERoleProperty.Hp] / role.Data[ERoleProperty.MaxHp];
            if (jv.wallViewEffect == null)
            {
                // On the first hit the WallMode component is looked up in the last loaded scene's
                // root and cached on the view, so later hits skip the search.
                jv.wallViewEffect = HonorFore.App.AppMain.Instance.GetManager<HonorFore.Scene.SceneManager>().LastScene.sceneRoot.GetComponentInChildren<WallMode>();
                if (jv.wallViewEffect != null)
                {
                    // Shares the found wall model with the battle manager.
                    _bm.wallmodel = jv.wallViewEffect;
                    // Callback run by WallMode when a stone is thrown. It sends a global
                    // siege-effect event carrying the position of the first child of toneBoom and
                    // the fireball effect path.
                    jv.wallViewEffect.sToneAction = () =>
                    {
                        if (jv.wallViewEffect.tone != null)
                        {//投掷石头后续以前端配置的形式加园林介入复位特效
                            Main.Inst.GlobalEvent.DispatchEvent(eName.TheSiegeEffectPlayPos,
                                jv.wallViewEffect.toneBoom.transform.GetChild(0).position,
                                1f, 10f,
                                "Effect/scenesEffect/Huoqiu/huo_qiu",
                                "",
                                WallMode.StoneIndex);
                        }
                    };
                }
            }
            // If no WallMode exists in the scene nothing plays, and the lookup is retried on the
            // next hit.
            jv.wallViewEffect?.Play(wallHp);
        }
        //三国 加载墙体动态创建 结束
        private void _OnDamaged(object[] args)
        {
            // Damage event layout: args[1] damage amount, args[2] crit flag, args[4] attack type.
            int damage = (int)args[1];
            bool isCrit = (bool)args[2];
            EAttackType attackType = (EAttackType)args[4];
            //伤害飘字
            if (((attackType == EAttackType.CASTER || attackType == EAttackType.UNDER_BOUND_DAMAGE) || isCrit)
                && BattleManager.isBlood && damage > 0 && HpTipView.isCanShowHp(_battleRole))
            {
                _bm.CreateEffectObj("TSUprefabs/FloatingHPTip/FloatingHPTip", (obj) =>
                {
                    HpTipView ht = obj.GetComponent<HpTipView>();

                    ht.tipValue = damage;
                    // A random value between 0 and 0.25 is passed to ApplyValue so tips from close
                    // hits do not stack exactly.
                    _ApplyHpTip(ht, isCrit ? EHpTipType.Crit : EHpTipType.Normal, UnityEngine.Random.Range(0.0f, 0.25f));
                });
            }
        }

        //风格修改9
        private void _OnHealed(object[] args)
        {
            // Heal event layout: args[1] is the optional source Effect and args[2] the amount.
            int heal = (int)args[2];
            if (args[1] != null)
            {
                Effect e = (Effect)args[1];
                BattleRole casterRole = e.Caster;


                // Heals delivered by a projectile are credited to the role that fired it.
                if (casterRole is Bullet)
                {
                    Bullet bullet = (Bullet)casterRole;
                    casterRole = bullet.RootCaster;
                }
                // Heals from an attacker-side Loong caster are reported to the battle page for
                // strategy statistics.
                if (casterRole.Data.battleRoleType == EBattleRoleType.Loong && casterRole.Camp == BattleCamps.Attacker)
                {//策略 我方
                    ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage, null).GetComponent<BattleController>()
                        .OnStrategyHeal(e, heal);
                }
            }

            // The strategy report above runs even when isBlood is off; only the floating tip
            // depends on it.
            if (!BattleManager.isBlood)
                return;
            if (HpTipView.isCanShowHp(_battleRole))
            {
                _bm.CreateEffectObj("TSUprefabs/FloatingHPTip/FloatingHPTip", (obj) =>
                {
                    HpTipView ht = obj.GetComponent<HpTipView>();

                    ht.tipValue = heal;
                    _ApplyHpTip(ht, EHpTipType.Heal);
                });
            }
        }
       

        /// <summary>
        /// 行为激活表现
        /// </summary>
        private void _OnBehaviorActivity(object[] args)
        {
            // args[0] is the activation count and selects the clip from SkillAudios. Counts past
            // the array's end, and zero ids, play nothing.
            var battleBehavior = (BattleBehavior)args[1];
            var activeTimes = (int)args[0];
            var config = battleBehavior.Config;
            if (config.SkillAudios != null && activeTimes < config.SkillAudios.Length)
            {//神机斩关三种猛男临时声音修复
                var audio = config.SkillAudios[activeTimes];
                if (audio != 0)
                {
                    GameAudioManager.Inst.PlayAudioByID(audio);
                }
            }
        }
        /// <summary>
        /// 护盾破碎表现
        /// </summary>
        private void _OnShieldBreak(params object[] args)
        {
            // args[1] is the ShieldEffect that broke; an empty break-effect path means no visual.
            ShieldEffect effect = (ShieldEffect)args[1];
            if (!String.IsNullOrEmpty(effect.ShieldBreakEffect))
            {
                // Played on the view's root transform, then the configured offset for that effect
                // path is applied.
                GameObject eff = View.PlayEffect(effect.ShieldBreakEffect, transform: View.transform, create: _bm.CreateEffectObj);
                _battleEffectOffset.DisposeOffset(effect.ShieldBreakEffect, eff.transform);
            }
        }

        private void _OnEffectEnd(params object[] args)
        {
            // Uses as, so a non-Effect argument yields null and fails the BattleEffect check
            // without throwing.
            Effect effect = args[1] as Effect;
            if (effect is BattleEffect)
            {
                BattleEffect ef = (BattleEffect)effect;
                //根据配置的翻转方向播不同特效
                if (!String.IsNullOrEmpty(ef.endEffect))
                {
                    // One-shot end effect at the anchor configured by endEffectPos.
                    GameObject eff = View.PlayEffect(ef.endEffect, _roleView.GetPosTran(ef.endEffectPos), create: _bm.CreateEffectObj);
                    _battleEffectOffset.DisposeOffset(ef.endEffect, eff.transform);
                }
                if (!String.IsNullOrEmpty(ef.continuedEffect))
                {
                    GameObject eff;
                    // Only looping effects recorded by OnEffectStart and still alive are released.
                    if (_effectCache.TryGetValue(effect, out eff) && eff != null)
                    {
                        // If the effect has an EffectFadeOut component, cleanup waits for the fade
                        // to finish; otherwise it runs at once. The cache entry stays until
                        // cleanup runs.
                        EffectFadeOut efo = eff.GetComponentInChildren<EffectFadeOut>();
                        Action disposeAct = delegate ()
                        {
                            // Undoes the AddOffset made in OnEffectStart for this path.
                            _battleEffectOffset.RemoveOffset(ef.continuedEffect);

                            ObjectView.DisposeEffect(eff);
                            _effectCache.Remove(effect);
                        };
                        if (efo != null)
                        {
                            efo.PlayFadeOut(disposeAct);
                        }
                        else
                        {
                            disposeAct();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike _OnEffectEnd, this casts directly, so arguments of the wrong type throw.
        /// </summary>
        private void OnEffectStart(object[] args)
        {
            Effect effect = (Effect)args[1];
            BattleRole role = (BattleRole)args[0];
            if (effect is BattleEffect)
            {
                BattleEffect ef = (BattleEffect)effect;
                //根据配置的翻转方向播不同特效
                if (!String.IsNullOrEmpty(ef.startEffect))
                {
                    Transform eff = View.PlayEffect(ef.startEffect, _roleView.GetPosTran(ef.startEffectPos), create: _bm.CreateEffectObj).transform;
                    _battleEffectOffset.DisposeOffset(ef.startEffect, eff);
                }
                if (!String.IsNullOrEmpty(ef.continuedEffect))
                {
                    // The load callback may arrive after the battle is gone. A role from another
                    // battle gets its object destroyed; otherwise SurvivalTime is raised to 999 so
                    // the effect outlives its normal timeout until EffectEnd disposes it.
                    GameObject eff = View.PlayEffect(ef.continuedEffect, _roleView.GetPosTran(ef.continuedEffectPos), (obj) =>
                     {
                         if (obj != null)
                         {
                             if (role.battle != _bm.Battle)
                             {//战场已经被释放，只有需要创建的情况下才会出现
                                 GameObject.Destroy(obj as GameObject);
                             }
                             else
                             {
                                 (obj as GameObject).GetComponent<EffectDescript>().SurvivalTime = 999;
                             }
                         }
                     }, _bm.CreateEffectObj);
                    // Dictionary.Add throws if the same Effect instance starts again before its
                    // end event has removed the entry.
                    _effectCache.Add(effect, eff);
                    _battleEffectOffset.DisposeOffset(ef.continuedEffect, eff.transform);
                    // Registers the offset for this looping path; it is paired with RemoveOffset
                    // in the end handler's cleanup.
                    _battleEffectOffset.AddOffset(ef.continuedEffect);
                }

                // Only reached for BattleEffects, so a camera shake fires only if
                // CameraShakeEffect derives from BattleEffect.
                if (effect is CameraShakeEffect)
                {
                    CameraShakeEffect cshake = (CameraShakeEffect)effect;

                    _bm.ShakeCamera(cshake.duration, cshake.amplitude.ToVector2U(), cshake.shakeInterval);
                }
            }
        }
        
        /// <summary>
        /// Loong roles only get audio from battle behaviors: no animation and no effects.
        /// </summary>
        private void _OnLoongBehaviorStart(params object[] args)
        {
            Behavior behavior = (Behavior)args[1];
            BattleRole role = (BattleRole)args[0];
            if ((behavior is BattleBehavior))
            {
                BattleBehavior battleBehavior = (BattleBehavior)behavior;
                if (battleBehavior.audioId != 0)
                {
                    _bm.AddBattleTimer(battleBehavior.audioDelayTime, () =>
                    {
                        GameAudioManager.Inst.PlayAudioByID(battleBehavior.audioId);
                    }, true);
                }
                // Schedules one timer per skill clip, each at its matching entry in Config.Times.
                if (battleBehavior.SkillAudios != null && battleBehavior.SkillAudios.Length > 0)
                {
                    for (int i = 0; i < battleBehavior.SkillAudios.Length; i++)
                    {//神机斩关技能时间点音效

                        int audioIndex = i;
                        // Config.Times must have at least as many entries as SkillAudios. audioIndex is
                        // copied so each timer plays its own clip.
                        _bm.AddBattleTimer((float)battleBehavior.Config.Times[i], () =>
                        {
                            GameAudioManager.Inst.PlayAudioByID(battleBehavior.SkillAudios[audioIndex]);
                        }, true);
                    }
                }
            }
        }
        /// <summary>
        /// Uses separate if statements rather than else-if, so a behavior that matches several type
        /// checks triggers each matching handler.
        /// </summary>
        private void _OnBehaviorStart(params object[] args)
        {
            Behavior behavior = (Behavior)args[1];
            BattleRole role = (BattleRole)args[0];
            if (behavior is IdleBehavior || behavior is UncontrollableBehavior)
            {
                _OnIdleBehaviorStart();
            }
            if (behavior is MoveBehavior || behavior is MoveToBehavior)
            {
                _OnMoveBehaviorStart();
            }
            if (behavior is DeathBehavior)
            {
                _OnDeathBehaviorStart(role);
            }
            if (behavior is BattleBehavior)
            {//战斗二组表现，攻击，技能
                _OnBattleBehaviorStart(role, behavior);
            }
        }

        private void _OnIdleBehaviorStart()
        {
            // Loong views keep their current animation when idle.
            if (View is LoongView)
                return;
            // Blends into the stand clip over 0.3 seconds instead of cutting.
            View.CrossFadeAnim("stand", 0.3f);
        }
        private void _OnMoveBehaviorStart()
        {
            View.PlayAnim("run", WrapMode.Loop);
        }
        /// <summary>
        /// Death sequence: mark for disposal, play a random death clip, update the UI casualty
        /// count at once, play the chief death sound, fade out, disable the view after a timer, and
        /// drop any speed-line effect.
        /// </summary>
        private void _OnDeathBehaviorStart(BattleRole role)
        {
            _isDispose = true;
            View.PlayAnim(_roleView.config.deathAnim[GetRandomInt(_roleView.config.deathAnim.Length)], WrapMode.Once);
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage, null).GetComponent<BattleController>()//为加速不播死亡动画的兵种，需要立即触发减员操作
                .m_BattleInfoUIComponent.OnRoleDeath(role);
            //风格修改26 声音
            if (role.Data.battleRoleType == EBattleRoleType.Chief)
            {//目前只有部队播放这个声音
                GameAudioManager.Inst.PlayAudioByID(deathAudio);
            }
            //临时修改死亡渐隐不明显问题
            _roleView.Fade(false, _bm.deathTime);
            // Loong views wait 1.5 seconds before disabling, other views 1 second.
            _bm.AddBattleTimer(_roleView is LoongView ? 1.5f : 1f, () =>
            {
                _roleView.SetControllerDisable();
            }, true);
            if (suduEffect != null)
            {
                suduEffect.SetActive(false);
                GameObject.Destroy(suduEffect);
                suduEffect = null;
            }
        }

        /// <summary>
        /// 战斗行为执行
        /// </summary>
        private void _OnBattleBehaviorStart(BattleRole role, Behavior behavior)
        {
            // Only Chief roles of the Assault or Shooter arms type get a random start delay of 0
            // to 0.17 seconds, so a group does not animate in lockstep.
            if (role.Data.battleRoleType == EBattleRoleType.Chief
                && (role.Data.armsType == SoldierType.Assault || role.Data.armsType == SoldierType.Shooter))
            {//首领类型是日冕弓箭兵和日冕吴起时，才进行延时

                var delayTime = UnityEngine.Random.Range(0.0f, 0.17f);
                _bm.AddBattleTimer(delayTime, () =>
                {
                    // The role may die during the delay, in which case nothing is played.
                    if (_battleRole.CheckDeath()) return;
                    OnBattleBehaviorActivc(role, behavior);
                });
            }
            else
            {
                OnBattleBehaviorActivc(role, behavior);
            }
        }

        /// <summary>
        /// Plays one randomly chosen animation, then schedules each configured effect and sound on
        /// battle timers.
        /// </summary>
        private void OnBattleBehaviorActivc(BattleRole role, Behavior behavior)
        {
            var battleBehavior = (BattleBehavior)behavior;
            if (battleBehavior.behaviorAnim != null && battleBehavior.behaviorAnim.Length > 0)
            {
                var aniSpeed = 1.0f;

                if (role.behaviors.ContainsKey(EBehaviorType.Attack))
                {
                    // Only the role's own normal attack is speed-scaled. For example,
                    // normalAniSpeed 1.25 with baseline attack speed 1.0 and current 1.5 gives 1.5
                    // / 1.0 × 1.25 = 1.875.
                    if (battleBehavior == role.behaviors[EBehaviorType.Attack] && normalAniSpeed != -1)
                    {
                        aniSpeed = (float)(role.Data[ERoleProperty.AttackSpeed] / normalAttackSpeed * normalAniSpeed);
                    }
                }

                View.PlayAnim(battleBehavior.behaviorAnim[GetRandomInt(battleBehavior.behaviorAnim.Length)], WrapMode.Once, aniSpeed);
            }
            if (battleBehavior.behaviorEffect != null && battleBehavior.behaviorEffect.Length > 0)
            {
                for (int i = 0; i < battleBehavior.behaviorEffect.Length; ++i)
                {
                    int effectIndex = i;
                    // effectTimes and EffectPoints need at least as many entries as
                    // behaviorEffect, since all three are read with the same index.
                    _bm.AddBattleTimer(battleBehavior.effectTimes[effectIndex], () =>
                    {
                        // Checked when the timer fires, so effects due after death are skipped.
                        if (!BattleRole.CheckDeath())
                        {
                            Transform eff = View.PlayEffect(battleBehavior.behaviorEffect[effectIndex], _roleView.GetPosTran(battleBehavior.EffectPoints[effectIndex]), create: _bm.CreateEffectObj).transform;
                            // The effect's world position and rotation are then set to the view's
                            // own, overriding the placement at the anchor point.
                            eff.position = View.transform.position;
                            eff.rotation = View.transform.rotation;
                        }
                    }, true);
                }
            }
            if (battleBehavior.audioId != 0)
            {
                _bm.AddBattleTimer(battleBehavior.audioDelayTime, () =>
                {
                    GameAudioManager.Inst.PlayAudioByID(battleBehavior.audioId);
                }, true);
            }
            if (battleBehavior.SkillAudios != null && battleBehavior.SkillAudios.Length > 0)
            {
                for (int i = 0; i < battleBehavior.SkillAudios.Length; i++)
                {//神机斩关首领兵技能声音处理
                    int audioIndex = i;
                    _bm.AddBattleTimer((float)battleBehavior.Config.Times[i], () =>
                    {
                        GameAudioManager.Inst.PlayAudioByID(battleBehavior.SkillAudios[audioIndex]);
                    }, true);
                }
            }
        }
        /// <summary>
        /// Created lazily and then reused for every random pick this controller makes.
        /// </summary>
        System.Random random = null;
        private int GetRandomInt(int max, int min = 0)
        {
            if (random == null)
            {
                random = new System.Random();
            }
            // max is exclusive, so GetRandomInt(3) returns 0, 1 or 2, a valid index for an array
            // of length 3.
            return random.Next(min, max);
        }

        /// <summary>
        /// Attaches the tip to the floating UI layer using the battle camera, makes sure it is
        /// active, then lets the tip fill in its value and play its type-specific display.
        /// </summary>
        private void _ApplyHpTip(HpTipView ht, EHpTipType type, float random = 0.0f)
        {
            //飘字层与場景UI攝像机绑定
            Camera floatingLayerCamera = _bm.battleCamera.GetComponent<Camera>();
            // Without a Camera component the tip is not attached to the floating layer, but it is
            // still activated and filled in.
            if (floatingLayerCamera != null)
            {
                HonorFore.App.AppMain.Instance.GetManager<HonorFore.GUI.AorUI.AorUIManager>().
                    AddFloatingUiItemToFloatingLayerT(
                    View.transform,
                    ht.gameObject.GetComponent<RectTransform>(),
                    floatingLayerCamera,
                    Vector2.zero,
                    Vector2.zero,
                    HonorFore.GUI.AorUI.Components.ScaleType.UniformScale,
                    100.0f,
                    HonorFore.GUI.AorUI.ScaleModeType.OnlyScale);
            }
            if (!ht.gameObject.activeInHierarchy)
            {
                ht.gameObject.SetActive(true);
            }
            ht.ApplyValue(_bm, type, random, _battleRole);
        }

        /// <summary>
        /// Empty: this controller does all its per-frame work in OnFixedUpdate.
        /// </summary>
        public void Update()
        {

        }
        /// <summary>
        /// Empty: cleanup happens in OnDisable.
        /// </summary>
        public void OnDestroy()
        {
        }
        #endregion
    }
}
