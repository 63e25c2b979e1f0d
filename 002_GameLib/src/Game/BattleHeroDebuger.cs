/*
 * Shows live statistics for one battle hero on a debug panel row. Set must run before Start: it
 * binds the child text fields and the battle manager. Start then picks the hero from this object's
 * name and subscribes to its attack-start and death events. Update refreshes total damage,
 * normal-attack damage, elapsed time and damage per second while the battle runs.
 */
using BattleSystem;
using GameLib;
using HonorCore.Enent;
using HonorFore.App;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    class BattleHeroDebuger : MonoSwitch
    {
        BattleManager bm;
        BattleRole role;
        AorText Name, allHurt, normalHurt,miaoHurt, lifeTime;
        float starTime;
        public void Set(BattleManager bm)
        {
            // Children named name, allhurt, normalhurt, miaohurt and time must exist, or the
            // GetComponent call on Find's null result throws.
            Name = this.transform.Find("name").GetComponent<AorText>();
            allHurt = this.transform.Find("allhurt").GetComponent<AorText>();
            normalHurt = this.transform.Find("normalhurt").GetComponent<AorText>();
            miaoHurt = this.transform.Find("miaohurt").GetComponent<AorText>();
            lifeTime = this.transform.Find("time").GetComponent<AorText>();
            this.bm = bm;
            Name.text = "";
            allHurt.text = "";
            normalHurt.text = "";
            miaoHurt.text = "";
            lifeTime.text = "";
        }
        int roleDeathFrame = -1;
        float roleDeathTime = -1;
        protected void Start()
        {
            int index = -1; role = null;
            roleDeathFrame = -1;
            roleDeathTime = -1;
            // A name like "my3" selects attacker chief 3 and "enemy2" chief 2 of the first
            // defender group; an out-of-range index or a name with neither prefix leaves role null
            // and hides the row, and a non-numeric suffix makes int.Parse throw.
            if (gameObject.name.StartsWith("my"))
            {
                index = int.Parse(gameObject.name.Replace("my", ""));
                role = index < bm.Battle.AttackerChiefs.Count ? bm.Battle.AttackerChiefs[index] : null;
            }
            else if (gameObject.name.StartsWith("enemy"))
            {
                index = int.Parse(gameObject.name.Replace("enemy", ""));
                role = index < bm.Battle.DefenserChiefs[0].Count ? bm.Battle.DefenserChiefs[0][index] : null;
            }
            if (role != null)
            {
                Name.text = role.name;
                role.AddEvent(ERoleEvent.BehaviorStart, BattleHeroDebugerOnBehaviorStart);
                role.AddEvent(EBattleRoleEvent.RoleDead, _OnRoleDeath);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }

        private void BattleHeroDebugerOnBehaviorStart(params object[] args)
        {
            // args carries the role first and the behavior second; only this row's role starting
            // its own Attack behavior stamps starTime, and the handler then unsubscribes so later
            // attacks leave the start unchanged.
            Behavior behavior = (Behavior)args[1];
            BattleRole eventRole = (BattleRole)args[0];
            if (behavior == eventRole.behaviors[EBehaviorType.Attack] && eventRole==role)
            {
                starTime = Time.time;
                eventRole.RemoveEvent(ERoleEvent.BehaviorStart, BattleHeroDebugerOnBehaviorStart);
            }
        }


        private void _OnRoleDeath(params object[] args)
        {
            // Records the battle frame and real time of death once, then unsubscribes.
            BattleRole eventRole = (BattleRole)args[0];
            if (eventRole==role)
            {
                roleDeathFrame = role.battle.Frame;
                roleDeathTime = Time.time;
                role.RemoveEvent(EBattleRoleEvent.RoleDead, _OnRoleDeath);
            }

        }

        protected void Update()
        {
            if (role != null && !bm.Battle.IsEnd && !role.CheckPhalanxDeath())
            {
                SLGBattle.RoleBattleRecord record = bm.Battle.BattleRecord[role];
                allHurt.text = record.attackDamage.ToString();
                normalHurt.text = record.normalAttackDamage.ToString();
                // Frames are converted at 30 per second and rounded to one decimal: frame 450
                // shows 15 followed by the seconds suffix.
                lifeTime.text = Math.Round(roleDeathFrame==-1? (double)bm.Battle.Frame *(1/30.0): roleDeathFrame * (1 / 30.0), 1).ToString()+ "秒";
                // starTime stays 0 until the first attack, so "--" is shown instead of a rate;
                // after death the rate divides by the time from that attack to the death rather
                // than to now.
                if (starTime != 0)
                {
                    miaoHurt.text = Math.Round((double)(record.attackDamage / ((roleDeathTime==-1? Time.time: roleDeathTime) - starTime)), 1).ToString();
                }
                else
                {
                    miaoHurt.text = "--";
                }
            }
        }
    }

}
