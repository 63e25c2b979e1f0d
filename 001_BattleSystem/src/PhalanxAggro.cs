/*
 * Picks which enemy phalanx, identified by its chief, the phalanx led by chief should attack, and
 * stores the pick in targetChief. GetPhalanx is the entry point. It also reads chooseOrder and
 * targetChief from the aggro objects of enemy chiefs, to decide whether to wait for an earlier
 * chooser and whether an enemy has already picked this phalanx. Until a pick exists, it works in
 * first-pick mode: it tries lane and distance rules and then waits for lower-order enemies. After
 * that, it re-picks by arms type and wakes sleeping troops. The private helpers search the enemy
 * chief list by lane, distance or role type.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Mathlib;
using GameLib;

namespace BattleSystem {
    /// <summary>
    /// 方阵仇恨
    /// </summary>
    public class PhalanxAggro {
        //统领
        public BattleRole chief;
        //目标统领
        public BattleRole targetChief;
        //区分右方，左方第一个部队
        public bool isFirst;
        //带头大哥
        public int chooseOrder;
        
        /// <summary>
        /// Null until the first GetPhalanx call, which caches the battle's isNoChief flag here.
        /// </summary>
        private bool? isNoCheif;

        /// <summary>
        /// The aggro of the phalanx led by chief. It starts in first-pick mode, and phalanxes
        /// further forward in the formation (lower position index) choose first.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public PhalanxAggro(BattleRole chief) {
            this.chief = chief;
            this.isFirst = true;
            this.chooseOrder = chief.Data.positionIndex;
        }
        
        [MethodImpl (MethodImplOptions.NoInlining)]
        public BattleRole GetPhalanx() {
            if (!isNoCheif.HasValue) {
                isNoCheif = chief.battle.isNoChief;
            }

            // First-pick mode ends on the call after a target has been recorded, so the call that
            // makes the first pick still runs in that mode.
            if (isFirst && targetChief != null) {
                isFirst = false;
            }

            List<BattleRole> rList;
            // Attackers pick from the defender chief list for the current BattleIndex; defenders
            // pick from the single attacker list.
            if (chief.Camp == BattleCamps.Attacker) {
                rList = chief.battle.DefenserChiefs[chief.battle.BattleIndex];
            } else {
                rList = chief.battle.AttackerChiefs;
            }

            SoldierType chiefArmsType;
            if (!isFirst) {
                // Each re-pick clears sleepFrame on every sleeping troop of this phalanx.
                for (var i = 0; i < chief.mTroops.Length; i++) {
                    if (chief.mTroops[i].IsSleep()) {
                        chief.mTroops[i].sleepFrame = 0;
                    }
                }

                // With no chiefs, or past the first battle index, the pick is the nearest Juma,
                // with a Wall as the fallback.
                if (isNoCheif.Value || chief.battle.BattleIndex > 0) {
                    targetChief = GetJumaOrJianta(rList);
                    return targetChief;
                }

                chiefArmsType = chief.Data.armsType;
                // Arms types not listed here leave targetChief as it was, so the previous pick is
                // returned.
                switch (chiefArmsType) {
                    case SoldierType.Attack:
                    case SoldierType.Defense:
                    case SoldierType.Shooter:
                    case SoldierType.Magic:
                        targetChief = NearestTarget(rList);
                        break;
                    case SoldierType.Assault:
                        targetChief = FirstFayThenNear(rList);
                        break;
                }
                return targetChief;
            }

            // Ranged phalanxes take the nearest enemy at once; a null result falls through to the
            // later rules.
            if (chief.Data.armsType == SoldierType.Shooter || chief.Data.armsType == SoldierType.Magic) {
                targetChief = NearestTarget(rList);
                if (targetChief != null) {
                    return targetChief;
                }
            }

            if (chief.Data.armsType == SoldierType.Defense || chief.Data.armsType == SoldierType.Attack
                || chief.Data.armsType == SoldierType.Assault) {
                targetChief = GetLineTarget(rList, EBattleRoleType.None);
                if (targetChief != null) {
                    return targetChief;
                }
            }

            // Waits while any enemy with a lower chooseOrder has not picked yet. Returning null
            // keeps isFirst true, so the next call retries. For example, with chooseOrder 5 and an
            // enemy at order 2 still without a target, this returns null.
            if (!isChooseOverOrderMoreThanMe (rList)) {
                targetChief = null;
                return targetChief;
            }

            if (isNoCheif.Value) {
                targetChief = GetJumaOrJianta(rList);
                return targetChief;
            }

            //谁先出手选择谁
            var chooser = GetEnemyChooseMe(rList);
            // If an enemy has already picked this phalanx, it is picked back; when several have,
            // the nearest one is chosen.
            if (chooser != null) {
                targetChief = chooser;
                return targetChief;
            }

            chiefArmsType = chief.Data.armsType;
            // As the last resort, melee types try their lane target first and then fall back to
            // the nearest enemy or to far-type first; ranged types take the nearest enemy.
            switch (chiefArmsType) {
                case SoldierType.Attack:
                case SoldierType.Defense:
                    targetChief = GetLineTarget (rList, EBattleRoleType.None) ?? NearestTarget (rList);
                    break;
                case SoldierType.Assault:
                    targetChief = GetLineTarget (rList, EBattleRoleType.None) ?? FirstFayThenNear (rList);
                    break;
                case SoldierType.Shooter:
                    targetChief = NearestTarget (rList);
                    break;
                case SoldierType.Magic:
                    targetChief = NearestTarget (rList);
                    break;
            }

            return targetChief;
        }
        
        [MethodImpl (MethodImplOptions.NoInlining)]
        private BattleRole GetJumaOrJianta(List<BattleRole> roles) {
            
            BattleRole target = null;

            // NearestTargetRole measures to each Juma's own position, not to its phalanx centre.
            // The Wall fallback is the first living Wall in list order, not the nearest one.
            target = NearestTargetRole(roles, EBattleRoleType.Juma);
            if (target == null) {
                target = roles.Find((p) => { return p.Data.battleRoleType == EBattleRoleType.Wall && !p.CheckDeath(); });
            }

            return target;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        private bool isChooseOverOrderMoreThanMe (List<BattleRole> roles) {
            // Only enemies with a strictly lower chooseOrder and no pick block the choice; an
            // equal order or a null pAggro does not.
            for (var i = 0; i < roles.Count; i++) {
                if (roles[i].pAggro != null && roles[i].pAggro.chooseOrder < chooseOrder 
                    && roles[i].pAggro.targetChief == null) {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        private BattleRole GetEnemyChooseMe (List<BattleRole> roles) {
            var enemys = new List<BattleRole> ();
            //来找我的敌方单位
            for (var i = 0; i < roles.Count; i++) {
                if (roles[i].pAggro != null && roles[i].pAggro.chooseOrder < chooseOrder
                                            && roles[i].pAggro.targetChief == chief) {
                    enemys.Add (roles[i]);
                }
            }
            //取最近的
            BattleRole nearest = null;
            var nearDis = double.MaxValue;
            var phalaPos = GetPhalaxPos (chief);
            // The strict < keeps the earlier entry on ties; with no such enemies the result is
            // null.
            for (var i = 0; i < enemys.Count; i++) {
                var d = phalaPos.DistanceSquared (GetPhalaxPos (enemys[i]));
                if (d < nearDis) {
                    nearDis = d;
                    nearest = enemys[i];
                }
            }
            return nearest;
        }

        /// <summary>
        /// 选择有线相连的target
        /// </summary>
        /// <returns>The line target.</returns>
        /// <param name="rList">R list.</param>
        [MethodImpl (MethodImplOptions.NoInlining)]
        private BattleRole GetLineTarget(List<BattleRole> rList, EBattleRoleType tType = EBattleRoleType.None) {
            BattleRole target;

            // Lanes repeat every 4 position indices. For positionIndex 6 the lane is 2, and the
            // loop checks enemy positions 2, 6, 10 and 14 in that order, returning the first whose
            // type matches and whose phalanx is alive.
            var laneIndex = chief.Data.positionIndex % 4;

            target = null;

            for (var i = 0; i < 4; i++) {
                // Find returns only the first role at that index; if its phalanx is dead, the
                // search moves to the next row, not to another role at the same index.
                target = rList.Find (p => {
                    return p.Data.positionIndex == laneIndex + i * 4 && p.Camp != chief.Camp && p.Data.battleRoleType != EBattleRoleType.Loong;
                });
                if (target != null) {
                    if (tType == EBattleRoleType.None || target.Data.battleRoleType == tType) {
                        if (!target.CheckPhalanxDeath ()) {
                            return target;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 选择最近的行军
        /// </summary>
        /// <returns>The nearest army.</returns>
        [MethodImpl (MethodImplOptions.NoInlining)]
        private BattleRole NearestTargetRole(List<BattleRole> rList,  EBattleRoleType tType = EBattleRoleType.None) {
            var nearDis = double.MaxValue;
            var index = -1;

            var phalaPos = GetPhalaxPos (chief);

            // Loong roles, dead phalanxes and, when tType is set, other role types are skipped.
            // Comparing squared distances keeps the same order as true distances without taking a
            // square root.
            for (var i = 0; i < rList.Count; i++) {
                if (rList[i].Data.battleRoleType == EBattleRoleType.Loong) {
                    continue;
                }
                if (rList[i].CheckPhalanxDeath ()) {
                    continue;
                }
                if(tType != EBattleRoleType.None && rList[i].Data.battleRoleType != tType){
                    continue;
                }
                var dis = phalaPos.DistanceSquared(rList[i].position);
                if (dis < nearDis) {
                    nearDis = dis;
                    index = i;
                }
            }
            if (index != -1) {
                return rList[index];
            }
            return null;
        }

        /// <summary>
        /// 通过方阵选择阵型最近的行军，不排除特殊兵种
        /// </summary>
        /// <returns>The nearest.</returns>
        [MethodImpl (MethodImplOptions.NoInlining)]
        private BattleRole NearestTarget(List<BattleRole> rList) {
            var nearDis = double.MaxValue;
            var index = -1;

            var phalaPos = GetPhalaxPos (chief);

            for (var i = 0; i < rList.Count; i++) {
                if (rList[i].Data.battleRoleType == EBattleRoleType.Loong) {
                    continue;
                }
                if (rList[i].CheckPhalanxDeath ()) {
                    continue;
                }
                // Both ends are phalanx positions, so an enemy whose chief has died is measured at
                // the centre of its living troops.
                var dis = phalaPos.DistanceSquared(GetPhalaxPos (rList[i]));
                if (dis < nearDis) {
                    nearDis = dis;
                    index = i;
                }
            }
            if (index != -1) {
                return rList[index];
            }
            return null;
        }

        /// <summary>
        /// 获取方阵的位置，活着部队的中心点
        /// </summary>
        /// <returns>The phalax position.</returns>
        /// <param name="role">Role.</param>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Vector2d GetPhalaxPos (BattleRole role) {
            // A living role stands for its own phalanx; once it is dead, the centre of the
            // bounding box around its living troops is used instead.
            if (!role.CheckDeath ()) {
                return role.position;
            }
            var aabb2d = new AABB2d ().Reset ();
            for (var i = 0; i < role.mTroops.Length; i++) {
                if (role.mTroops[i].CheckDeath ()) {
                    continue;
                }
                aabb2d.AddPoint (role.mTroops[i].position);
            }
            return aabb2d.Center;
        }

        /// <summary>
        /// 先远程目标，再近战目标
        /// </summary>
        /// <returns>The fay then near.</returns>
        [MethodImpl (MethodImplOptions.NoInlining)]
        private BattleRole FirstFayThenNear(List<BattleRole> rList) {
            BattleRole result = null;
            var nearDis = double.MaxValue;

            var phalaPos = GetPhalaxPos (chief);

            // A far-type enemy wins over any near-type one, whatever the distance.
            for (var i = 0; i < rList.Count; i++) {
                if (rList[i].Data.battleRoleType == EBattleRoleType.Loong) {
                    continue;
                }
                if (!rList[i].IsFarType ()) {
                    continue;
                }
                if (rList[i].CheckPhalanxDeath ()) {
                    continue;
                }
                var dis = phalaPos.DistanceSquared(GetPhalaxPos (rList[i]));
                if (dis < nearDis) {
                    nearDis = dis;
                    result = rList[i];
                }
            }

            // The near-type search runs only when no living far-type enemy exists, and a role that
            // is neither far nor near type is never chosen.
            if (result != null) {
                return result;
            }

            nearDis = double.MaxValue;
            for (var i = 0; i < rList.Count; i++) {
                if (rList[i].Data.battleRoleType == EBattleRoleType.Loong) {
                    continue;
                }
                if (!rList[i].IsNearType ()) {
                    continue;
                }
                if (rList[i].CheckPhalanxDeath ()) {
                    continue;
                }
                var dis = phalaPos.DistanceSquared(GetPhalaxPos (rList[i]));
                if (dis < nearDis) {
                    nearDis = dis;
                    result = rList[i];
                }
            }
            return result;
        }
    }
}
