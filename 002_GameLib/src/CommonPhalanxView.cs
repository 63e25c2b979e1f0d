/*
 * Plays looping march, attack and star-skill sounds for each battle phalanx, meaning a chief with
 * its troops. PhalanxAudioManager builds one PhalanxAudio per chief. On each Update, up to five
 * phalanxes with a member on camera update their sounds. Any phalanx that held a slot on the
 * previous call but not on this one is stopped. PhalanxAudio tracks troop movement, the
 * uncontrolled troop count and the chief's move behaviour. When those states change, it switches
 * one looping troop sound and a separate hero move loop. The static volume, set from the number of
 * attacking chiefs, is used by every star-skill sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using HonorCore.Misc;
using HonorFore.App;
using HonorCore.Time;
using BattleSystem;
using HonorFore.Asset;
using DG.Tweening;
using HonorCore;
using HonorCore.Enent;
using HonorFore.Graphics;

namespace GameLib
{
    public class PhalanxAudioManager
    {
        /// <summary>
        /// Volume by attacker chief count, indexed 0 to 8: one chief gives 0.4, eight give 1.
        /// </summary>
        private static List<float> starSkillVolume;
        public static float volume;
        static PhalanxAudioManager()
        {
            starSkillVolume = new List<float>();
            starSkillVolume.Add(0);
            starSkillVolume.Add(0.4f);
            starSkillVolume.Add(0.4f);
            starSkillVolume.Add(0.6f);
            starSkillVolume.Add(0.6f);
            starSkillVolume.Add(0.8f);
            starSkillVolume.Add(0.8f);
            starSkillVolume.Add(1);
            starSkillVolume.Add(1);

            volume = 1;
        }
        List<PhalanxAudio> phalanxs = new List<PhalanxAudio>();

        HashSet<PhalanxAudio> inCameras = new HashSet<PhalanxAudio>();

        HashSet<PhalanxAudio> playing = new HashSet<PhalanxAudio>();
        HashSet<PhalanxAudio> lastPlaying = new HashSet<PhalanxAudio>();

        int nowCount;
        /// <summary>
        /// At most this many phalanxes update their audio in one Update call.
        /// </summary>
        readonly int maxACount = 5;


        PhalanxAudio scanPhalanx;

        public PhalanxAudioManager(BattleManager manager)
        {
            List<BattleRole> roles = new List<BattleRole>();
            roles.AddRange(manager.Battle.AttackerChiefs);
            // Sets the shared static volume, so the most recently built manager decides it for
            // every phalanx.
            volume = starSkillVolume[manager.Battle.AttackerChiefs.Count];
            if (!manager.Battle.isNoChief)
            {
                // Only the first defender chief group is included.
                roles.AddRange(manager.Battle.DefenserChiefs[0]);
            }

            // Roles are added in reverse, and Update also walks phalanxs backwards. Update
            // therefore visits roles in their original order, so the attacker chiefs fill the five
            // slots first.
            for (int i = roles.Count - 1; i > -1; --i)
            {
                phalanxs.Add(new PhalanxAudio(roles[i], manager));
            }
        }

        public void Update()
        {
            inCameras.Clear();
            nowCount = 0;
            for (int i = phalanxs.Count-1; i >-1 ; --i)
            {
                if (phalanxs[i].isInCamera)
                {
                    inCameras.Add(phalanxs[i]);
                }
            }
            playing.Clear();
            for (int i = phalanxs.Count-1; i >-1 ; --i)
            {
                scanPhalanx = phalanxs[i];
                if (inCameras.Contains(scanPhalanx))
                {
                    if (nowCount < maxACount)
                    {
                        playing.Add(scanPhalanx);
                        // Removing a still-playing phalanx from lastPlaying leaves only those that
                        // lost their slot, and the loop below stops them.
                        if (lastPlaying.Contains(scanPhalanx))
                        {
                            lastPlaying.Remove(scanPhalanx);
                        }
                        scanPhalanx.Update();
                        ++nowCount;
                        if (nowCount >= maxACount)
                        {
                            break;
                        }
                    }
                }
            }

            foreach (var item in lastPlaying)
            {
                item.Stop();
            }

            // A copy is taken because playing is cleared and refilled on the next call.
            lastPlaying = new HashSet<PhalanxAudio>(playing);
        }

        public void Stop()
        {
            for (int i = phalanxs.Count-1; i >-1 ; --i)
            {
                phalanxs[i].Stop();
                // Stops and releases the cached clips, then empties the list, so later Update
                // calls play nothing.
                phalanxs[i].ReleaseAudio();
            }
            phalanxs.Clear();
        }
    }

    public class PhalanxAudio
    {
        long heroMoveSid = 0;//英雄移动
        long moveSid = 0;//小兵移动
        long starSid = 0;//星级技能音效
        long attackSid = 0;//攻击音效

        long nowSid = 0;//当前播放的英雄，攻击，移动


        /// <summary>
        /// starSkillIsEnd starts false, so Update plays nothing until the chief's RoleStarSkillEnd
        /// event fires.
        /// </summary>
        bool starSkillIsEnd;
        bool oldIsMoving;
        bool isMoving;
        /// <summary>
        /// Number of troops that TroopsIsMoving reports as not under control; only a change between
        /// zero and non-zero switches the sound.
        /// </summary>
        int beNoContrlCount;
        int oldbeNoContrlCount;


        bool oldHeroIsMoving;
        bool heroIsMoving;

        /// <summary>
        /// True only while the hero move loop was started successfully, so Stop and Update only
        /// stop what was actually played.
        /// </summary>
        bool isOK;

        /// <summary>
        /// Starts true so the first unpaused Update starts the troop sound even without a state
        /// change.
        /// </summary>
        bool isPausing = true;

        /// <summary>
        /// Cleared for good once the phalanx dies or the battle ends.
        /// </summary>
        bool enble = true;

        public PhalanxAudio(BattleRole role, BattleManager bm)
        {
            chief = role;
            manager = bm;
            battle = bm.Battle;

            chief.AddEvent(EBattleRoleEvent.RoleStarSkillEnd, OnStarSkillEnd, true);
            // This is a global event, so when it fires every PhalanxAudio plays its star sound and
            // resets starSkillIsEnd.
            AppMain.Instance.GlobalEvent.AddEvent(eName.BattleStarInUnity, _OnChiefStartSkill, true);
            views = new Dictionary<BattleRole, RoleView>();
            views.Add(chief, manager.GetRoleView(chief));
            RoleView smallRole = null;
            // The first troop view found, the last one in mTroops, supplies the troop move, star
            // and attack sound ids. The chief's own config supplies only the hero move id.
            if (chief.mTroops != null && chief.mTroops.Length > 0)
            {
                for (int i = chief.mTroops.Length - 1; i > -1; --i)
                {
                    if (smallRole == null)
                    {
                        smallRole = manager.GetRoleView(chief.mTroops[i]);
                    }
                    views.Add(chief.mTroops[i], manager.GetRoleView(chief.mTroops[i]));
                }
            }

            RoleViewConfig config = manager.GetRoleView(chief).config;
            heroMoveSid = config.moveAudio;

            if (smallRole != null)
            {
                config = smallRole.config;
                moveSid = config.moveAudio;
                starSid = config.starAudio;
                attackSid = config.attackAudio;
            }
            // All four ids are cached up front and released in ReleaseAudio.
            GameAudioManager.Inst.CacheAudioById(heroMoveSid);
            GameAudioManager.Inst.CacheAudioById(moveSid);
            GameAudioManager.Inst.CacheAudioById(starSid);
            GameAudioManager.Inst.CacheAudioById(attackSid);
        }

        public void Stop()
        {
            if (nowSid != 0)
            {
                GameAudioManager.Inst.StopAudioByID(nowSid,true);
                nowSid = 0;
            }
            if (heroMoveSid != 0)
            {
                if (isOK)
                {
                    GameAudioManager.Inst.StopAudioByID(heroMoveSid,true);
                }
            }
            // Resetting the flags with isPausing true forces a full restart of the sounds on the
            // next unpaused Update.
            isOK = false;
            oldHeroIsMoving = false;
            isMoving = false;
            heroIsMoving = false;
            oldIsMoving = false;
            isPausing = true;
        }

        public void ReleaseAudio()
        {
            GameAudioManager.Inst.ReleaseAudioById(heroMoveSid);
            GameAudioManager.Inst.ReleaseAudioById(moveSid);
            GameAudioManager.Inst.ReleaseAudioById(starSid);
            GameAudioManager.Inst.ReleaseAudioById(attackSid);
        }
        Dictionary<BattleRole, RoleView> views;
        public BattleRole chief;
        SLGBattle battle;
        BattleManager manager;
        public bool isInCamera
        {
            get
            {
                // A phalanx counts as visible if any living member's position falls inside the
                // camera's 0 to 1 viewport square; dead members are skipped.
                foreach (var item in views)
                {
                    if (!item.Key.CheckDeath())
                    {
                        var vp = manager.battleCamera.WorldToViewportPoint(item.Value.transform.position);
                        if (vp.x >= 0 && vp.x <= 1 && vp.y >= 0 && vp.y <= 1)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        void _OnChiefStartSkill(params object[] args)
        {
            starSkillIsEnd = false;
            if (starSid != 0)
            {
                GameAudioManager.Inst.PlayAudioByID(starSid,false,PhalanxAudioManager.volume);
            }
        }

        void OnStarSkillEnd(params object[] args)
        {
            starSkillIsEnd = true;
        }

        public void Update()
        {
            if (!enble)
            {
                return;
            }


            if (chief.CheckDeath())//若英雄死亡了,直接停止播放英雄走路的声音
            {
                if (heroMoveSid != 0)
                {
                    GameAudioManager.Inst.StopAudioByID(heroMoveSid,true);
                }
            }
            // Phalanx death or battle end is final: the sounds stop and enble turns this instance
            // off.
            if (chief.CheckPhalanxDeath() || manager.Battle.IsEnd)
            {
                Stop();
                enble = false;
                return;
            }

            if (manager.Pause)
            {
                // Thanks to isPausing, Stop runs only once per pause.
                if (!isPausing)
                {
                    Stop();
                    isPausing = true;
                }
            }
            else
            {
                if (starSkillIsEnd)
                {
                    oldIsMoving = isMoving;
                    oldbeNoContrlCount = beNoContrlCount;
                    isMoving = chief.TroopsIsMoving(out beNoContrlCount);
                    // The count test old + new == max(old, new) holds only when one of the two is
                    // 0. For example, 0 to 3 passes but 2 to 3 does not.
                    if (isMoving != oldIsMoving || isPausing || (oldbeNoContrlCount != beNoContrlCount && oldbeNoContrlCount + beNoContrlCount == Math.Max(oldbeNoContrlCount, beNoContrlCount)))
                    {
                        if (isMoving)//开始移动了
                        {
                            _play(moveSid);
                        }
                        else
                        {
                            // A standing phalanx plays the attack loop only while some troops are
                            // uncontrolled; otherwise sid 0 silences it.
                            _play(beNoContrlCount > 0 ? attackSid : 0);
                        }
                    }
                    isPausing = false;


                    oldHeroIsMoving = heroIsMoving;
                    heroIsMoving = chief.CurrentBehavior is MoveBehavior || chief.CurrentBehavior is MoveToBehavior;
                    if (oldHeroIsMoving != heroIsMoving || isPausing)
                    {
                        if (heroMoveSid != 0)
                        {
                            if (heroIsMoving)
                            {
                                // If the play call fails, heroIsMoving is forced back to false, so
                                // the next frame sees a change again and retries.
                                isOK = GameAudioManager.Inst.PlayAudioByID(heroMoveSid,true);
                                heroIsMoving = isOK;
                            }
                            else
                            {
                                if (isOK)
                                {
                                    GameAudioManager.Inst.StopAudioByID(heroMoveSid,true);
                                    isOK = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the current troop loop before switching; passing 0 leaves silence.
        /// </summary>
        void _play(long sid)
        {
            if (nowSid != 0)
            {
                GameAudioManager.Inst.StopAudioByID(nowSid, true);
            }
            nowSid = sid;
            if (nowSid != 0)
            {
                GameAudioManager.Inst.PlayAudioByID(nowSid, true);
            }
        }
    }
}
