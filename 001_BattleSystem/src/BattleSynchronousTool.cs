/*
 * Keeps a text trace of a battle as a list of strings. The constructor subscribes to the scene's
 * BattleStart and BattleOver events. On start, when the battle's isRecordLog is set, the tool
 * attaches nine handlers to every attacker and to every role in every defender group. Each handler
 * appends one entry: the event line, the role's position and direction, then a full BuildLog
 * snapshot. On end it appends a final snapshot and detaches the same handlers, and ExtandAddLog
 * lets outside code add snapshots, using _currentSeed to pick between the full and short forms.
 */
using System;
using System.Collections.Generic;
using System.Text;
using HonorCore.Enent;
using UnityEngine;

namespace BattleSystem
{
    public class BattleSynchronousTool
    {
        /// <summary>
        /// The battle whose roles, frame, random source and defender index are read for every
        /// entry; it is set once in the constructor.
        /// </summary>
        private SLGBattle _battle;

        /// <summary>
        /// The random seed seen at the last ExtandAddLog call. It starts at 0, so the first call
        /// writes a full snapshot unless the seed really is 0.
        /// </summary>
        private int _currentSeed = 0;

        /// <summary>
        /// Every entry in the order it was added; nothing in this class removes or clears entries.
        /// </summary>
        private List<string> _logs;


        /// <summary>
        /// Hands out the same list object the handlers keep appending to, so a caller holding it
        /// sees later entries, and any change a caller makes lands in the tool's own log.
        /// </summary>
        public List<string> Logs { get { return this._logs; } }

        /// <summary>
        /// Follows the battle's start and end through its scene events.
        /// </summary>
        public BattleSynchronousTool(SLGBattle battle)
        {
            this._battle = battle;
            this._logs = new List<string>();
            // Because subscription happens here, the tool must be built before the scene raises
            // BattleStart; built later, no role handlers are ever attached and only ExtandAddLog
            // and the end snapshot can add entries.
            battle.Scene.AddEvent(EBattleEvent.BattleStart, _OnBattleStart);
            battle.Scene.AddEvent(EBattleEvent.BattleOver, _OnBattleEnd);
        }


        /// <summary>
        /// Appends one snapshot on demand and is not tied to any event. It writes the full BuildLog
        /// when the random seed has changed since the previous call, otherwise only frame,
        /// positions and directions. For example, with 5 stored and a current seed of 7, a full
        /// entry is added and 7 is stored; a second call while the seed is still 7 adds the short
        /// form.
        /// </summary>
        public void ExtandAddLog()
        {
            // The do/while(false) runs its body exactly once and has no break, so it acts as a
            // plain block.
            do
            {
                if (this._currentSeed != this._battle.Random.getSeed())
                {
                    this._logs.Add(BuildLog());
                }
                else
                {
                    this._logs.Add(this.BuildLogPosition());
                }
                // The seed is stored after the entry is added, so the next call compares against
                // the seed read here and not against the older one.
                this._currentSeed = this._battle.Random.getSeed();
            } while (false);
        }

        /// <summary>
        /// The role lists are read once, at battle start, so a role added to Attackers or Defensers
        /// later gets no handlers. When isRecordLog is false, nothing is attached and no event
        /// entries appear at all.
        /// </summary>
        private void _OnBattleStart(params object[] args)
        {
            if (this._battle.isRecordLog)
            {
                // Attackers is a flat list, while Defensers is a list of groups, so each event
                // needs one single loop plus one nested loop over every group.
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    // Each of the nine event kinds is attached in its own pair of loops; the order
                    // of the pairs only decides the order in which handlers are added, not which
                    // events are logged.
                    this._battle.Attackers[i].AddEvent(EActionEvent.Kill, _OnRoleKill);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(EActionEvent.Kill, _OnRoleKill);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleDamaged, _OnRoleDamaged);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(EBattleRoleEvent.RoleDamaged, _OnRoleDamaged);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleSkillCast, _OnRoleSkillCast);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(EBattleRoleEvent.RoleSkillCast, _OnRoleSkillCast);
                    }
                }

                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleHealed, _OnRoleHealed);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(EBattleRoleEvent.RoleHealed, _OnRoleHealed);
                    }
                }
                // Behavior start and end come from ERoleEvent, unlike the damage, skill, heal and
                // dodge events from EBattleRoleEvent and the kill event from EActionEvent; the
                // remove calls in _OnBattleEnd must use the same enum and handler for each pair to
                // detach it.
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(ERoleEvent.BehaviorEnd, _OnBehaviorEnd);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(ERoleEvent.BehaviorEnd, _OnBehaviorEnd);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(ERoleEvent.BehaviorStart, _OnBehaviorStart);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(ERoleEvent.BehaviorStart, _OnBehaviorStart);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(ERoleEvent.EffectStart, _OnEffectStart);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(ERoleEvent.EffectStart, _OnEffectStart);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(ERoleEvent.EffectEnd, _OnEffectEnd);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(ERoleEvent.EffectEnd, _OnEffectEnd);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].AddEvent(EBattleRoleEvent.RoleDodge, _OnRoleDodge);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].AddEvent(EBattleRoleEvent.RoleDodge, _OnRoleDodge);
                    }
                }

            }
        }

        /// <summary>
        /// isRecordLog is read again here rather than remembered from start, so the final snapshot
        /// and the detaching of handlers happen only when the flag is set at the moment the battle
        /// ends.
        /// </summary>
        private void _OnBattleEnd(params object[] args)
        {
            if (this._battle.isRecordLog)
            {
                // The final entry is a label line followed by a full snapshot, added before the
                // handlers are detached.
                this._logs.Add("战斗结束：\r\n" + BuildLog());

                // Each remove loop mirrors one add loop in _OnBattleStart, walking the same
                // Attackers list and every defender group with the same handler.
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(EActionEvent.Kill, _OnRoleKill);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(EActionEvent.Kill, _OnRoleKill);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleDamaged, _OnRoleDamaged);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(EBattleRoleEvent.RoleDamaged, _OnRoleDamaged);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleSkillCast, _OnRoleSkillCast);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(EBattleRoleEvent.RoleSkillCast, _OnRoleSkillCast);
                    }
                }

                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleHealed, _OnRoleHealed);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(EBattleRoleEvent.RoleHealed, _OnRoleHealed);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(ERoleEvent.BehaviorEnd, _OnBehaviorEnd);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(ERoleEvent.BehaviorEnd, _OnBehaviorEnd);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(ERoleEvent.BehaviorStart, _OnBehaviorStart);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(ERoleEvent.BehaviorStart, _OnBehaviorStart);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(ERoleEvent.EffectStart, _OnEffectStart);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(ERoleEvent.EffectStart, _OnEffectStart);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(ERoleEvent.EffectEnd, _OnEffectEnd);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(ERoleEvent.EffectEnd, _OnEffectEnd);
                    }
                }
                for (int i = 0; i < this._battle.Attackers.Count; i++)
                {
                    this._battle.Attackers[i].RemoveEvent(EBattleRoleEvent.RoleDodge, _OnRoleDodge);
                }
                for (int i = 0; i < this._battle.Defensers.Count; i++)
                {
                    for (int k = 0; k < this._battle.Defensers[i].Count; k++)
                    {
                        this._battle.Defensers[i][k].RemoveEvent(EBattleRoleEvent.RoleDodge, _OnRoleDodge);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a full snapshot: battle type, frame, random seed, then one line per attacker and
        /// per defender with name, position and direction. This method returns the text and does
        /// not add it to Logs.
        /// </summary>
        internal string BuildLog()
        {
            // Field values are appended through StringBuilder.Append, so each value is written
            // with its type's ToString, and every line ends in CRLF.
            StringBuilder s = new StringBuilder();
            s.Append("战斗类型: ").Append(this._battle.battleType).Append("\r\n");
            s.Append("当前帧: ").Append(this._battle.Frame).Append("\r\n");
            s.Append("随机数种子: ").Append(this._battle.Random.getSeed()).Append("\r\n");

            // Every attacker is listed, in list order, whatever its state.
            for (int i = 0; i < this._battle.Attackers.Count; i++)
            {
                s.Append("Attacker name: ").Append(this._battle.Attackers[i].name);
                s.Append(" 位置: ").Append(this._battle.Attackers[i].position);
                s.Append(" 方向: ").Append(this._battle.Attackers[i].Direction).Append("\r\n");
            } 
            // Only the defender group at BattleIndex is written, although handlers are attached to
            // every group; BattleIndex must be a valid index into Defensers or the indexer throws
            // and no entry is produced.
            for (int i = 0; i < this._battle.Defensers[this._battle.BattleIndex].Count; i++)
            {
                s.Append("Defender name: ").Append(this._battle.Defensers[this._battle.BattleIndex][i].name);
                s.Append(" 位置: ").Append(this._battle.Defensers[this._battle.BattleIndex][i].position);
                s.Append(" 方向: ").Append(this._battle.Defensers[this._battle.BattleIndex][i].Direction).Append("\r\n");
            }
            return s.ToString();
        }
        /// <summary>
        /// Same layout as BuildLog without the battle type and seed lines. It is used when the seed
        /// has not changed, so entries stay shorter while positions are still compared.
        /// </summary>
        private string BuildLogPosition()
        {
            // Starts with the frame line alone, leaving out battle type and seed, so a short entry
            // can still be placed in time.
            StringBuilder s = new StringBuilder();
            s.Append("当前帧: ").Append(this._battle.Frame).Append("\r\n");
            for (int i = 0; i < this._battle.Attackers.Count; i++)
            {
                s.Append("Attacker name: ").Append(this._battle.Attackers[i].name);
                s.Append(" 位置: ").Append(this._battle.Attackers[i].position);
                s.Append(" 方向: ").Append(this._battle.Attackers[i].Direction).Append("\r\n");
            }
            // The same BattleIndex rule as in BuildLog applies here.
            for (int i = 0; i < this._battle.Defensers[this._battle.BattleIndex].Count; i++)
            {
                s.Append("Defender name: ").Append(this._battle.Defensers[this._battle.BattleIndex][i].name);
                s.Append(" 位置: ").Append(this._battle.Defensers[this._battle.BattleIndex][i].position);
                s.Append(" 方向: ").Append(this._battle.Defensers[this._battle.BattleIndex][i].Direction).Append("\r\n");
            }
            return s.ToString();
        }

        /// <summary>
        /// Reads args[0] as the acting role and args[1] as the behavior; an argument of another
        /// type makes the cast throw and the entry is lost.
        /// </summary>
        private void _OnBehaviorStart(params object[] args)
        {
            // The do/while(false) runs once; it has no break in this handler, so it changes
            // nothing about control flow.
            do
            {

                StringBuilder _stringBuilder = new StringBuilder();
                {
                    BattleRole role = (BattleRole)args[0];
                    Behavior behavior = (Behavior)args[1];

                    // Behaviors that are not BattleBehavior are still logged, identified by the
                    // behavior's ToString text instead of an id.
                    if (!(behavior is BattleBehavior))
                    {
                        // The Camp check picks the label, so any camp other than Attacker is
                        // written as a defender.
                        _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " DoBehavior Type:" + behavior + "\r\n");
                    }
                    else
                    {
                        BattleBehavior _behavior = (BattleBehavior)behavior;
                        _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " DoBehavior id:" + _behavior.id + "\r\n");
                    }
                    // The acting role's own position and direction are written before the
                    // snapshot, which lists them again among all roles.
                    _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");
                }

                // Each event entry is the event text followed by a full BuildLog snapshot, so one
                // event produces one list element.
                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }

        /// <summary>
        /// Mirrors _OnBehaviorStart with End in the text, so the two entries for one behavior can
        /// be paired by role name and type or id.
        /// </summary>
        private void _OnBehaviorEnd(params object[] args)
        {
            do
            {
                BattleRole role = (BattleRole)args[0];
                Behavior behavior = (Behavior)args[1];
                StringBuilder _stringBuilder = new StringBuilder();
                if (!(behavior is BattleBehavior))
                {
                    _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " Behavior End Type:" + behavior + "\r\n");
                }
                else
                {
                    BattleBehavior _behavior = (BattleBehavior)behavior;
                    _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " Behavior End id:" + _behavior.id + "\r\n");
                }
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");

                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }
        /// <summary>
        /// Unlike the behavior handlers, this one writes nothing for effects that are not
        /// BattleEffect: the break leaves the do/while before any entry is built.
        /// </summary>
        private void _OnEffectStart(params object[] args)
        {
            do
            {
                BattleRole role = (BattleRole)args[0];
                Effect effect = (Effect)args[1];
                StringBuilder _stringBuilder = new StringBuilder();
                if (!(effect is BattleEffect))
                {
                    break;
                }
                // The id comes from BattleEffect.ID, read through a second cast that the is check
                // above guarantees will succeed.
                _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " Effect Start id:" + ((BattleEffect)effect).ID + "\r\n");
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");

                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }
        /// <summary>
        /// Same rules as _OnEffectStart: non-BattleEffect effects are skipped, and BattleEffect
        /// ones are logged with their ID.
        /// </summary>
        private void _OnEffectEnd(params object[] args)
        {
            do
            {
                BattleRole role = (BattleRole)args[0];
                Effect effect = (Effect)args[1];
                StringBuilder _stringBuilder = new StringBuilder();
                if (!(effect is BattleEffect))
                {
                    break;
                }
                _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " Effect End id:" + ((BattleEffect)effect).ID + "\r\n");
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");

                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }

        /// <summary>
        /// Reads the role from args[0] and the damage amount from args[1], unboxed as an int, so a
        /// boxed value of any other numeric type makes the cast throw.
        /// </summary>
        private void _OnRoleDamaged(params object[] args)
        {
            // The loop condition i==0 and the break both end the loop after one pass, so the body
            // runs exactly once.
            for (int i=0;i==0; i++ )
            {
                StringBuilder _stringBuilder = new StringBuilder();
                BattleRole role = (BattleRole)args[0];
                int value = (int)args[1];
                _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " is Damaged value:" + value + "\r\n");
            
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");
                this._logs.Add(_stringBuilder + BuildLog());
                break;
            } 
        }

        /// <summary>
        /// Only the role is read from the arguments; the entry records that this role dodged, with
        /// no amount.
        /// </summary>
        private void _OnRoleDodge(params object[] args)
        {
            for (int i = 0; i == 0; i++)
            {
                StringBuilder _stringBuilder = new StringBuilder();
                BattleRole role = (BattleRole)args[0];
                _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " is Dodged\r\n");
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");
                this._logs.Add(_stringBuilder + BuildLog());
                break;
            } 
        }

        /// <summary>
        /// Only BattleBehavior casts are logged; any other behavior type hits the break and adds
        /// nothing, unlike _OnBehaviorStart, which logs every type.
        /// </summary>
        private void _OnRoleSkillCast(params object[] args)
        {
            do
            {
                StringBuilder _stringBuilder = new StringBuilder();
                BattleRole role = (BattleRole)args[0];
                Behavior behavior = (Behavior)args[1];
                if (!(behavior is BattleBehavior))
                {
                    break;
                }
                BattleBehavior _behavior = (BattleBehavior)behavior;
                _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " Cast Skill id:" + _behavior.id + "\r\n");
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");
                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }
        /// <summary>
        /// The heal amount is read from args[2], not args[1], so this handler expects at least
        /// three arguments, with an int in the third.
        /// </summary>
        private void _OnRoleHealed(params object[] args)
        {
            do
            {
                StringBuilder _stringBuilder = new StringBuilder();
                var role = (BattleRole)args[0];
                var value = (int)args[2];
                _stringBuilder.Append((role.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + role.name + " is Healed value:" + value + "\r\n");
                _stringBuilder.Append("位置:" + role.position + " 方向:" + role.Direction + "\r\n");
                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }

        /// <summary>
        /// Reads args[0] and args[1] as two roles and writes the first role's label and name, then
        /// the kill text, then the second role's, followed by the first role's position and
        /// direction.
        /// </summary>
        private void _OnRoleKill(params object[] args)
        {
            do
            {
                StringBuilder _stringBuilder = new StringBuilder();
                var myRole = (BattleRole)args[0];
                var killerRole = (BattleRole)args[1];
                _stringBuilder.Append((myRole.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + myRole.name + "击杀" + (killerRole.Camp == BattleCamps.Attacker ? "Attacker:" : "Defender:") + killerRole.name + "\r\n");
                _stringBuilder.Append("位置:" + myRole.position + " 方向:" + myRole.Direction + "\r\n");
                this._logs.Add(_stringBuilder + BuildLog());
            } while (false);
        }
    }
}
