/*
 * Spawns and animates the soldier models of the main scene. Init routes each root transform by
 * SolderAniType to one of five setups: looping patrols, barracks training models, soldiers
 * marching to the drill ground, drill ground formations and fixed guards. Each setup stores its
 * root, so the global event handlers registered in OnStart can later rebuild or resize the models;
 * these handle queue changes, formation updates and the go-to-drill-ground event, and they return
 * early until their root is set. Every model is made by _CreatSolder. OnDestroy unsubscribes the
 * handlers and clears the children of the stored roots.
 */
using UnityEngine;
using System.Collections.Generic;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Audio;
using HonorFore.GUI.AorUI.layout;
using HonorFore.View;
using HonorCore.Config;
using DG.Tweening;
using HonorCore.Net;
using HonorCore.Misc;
using HonorCore.Enent;
namespace GameLib
{
    /// <summary>
    /// 主场景NPC管理类
    /// </summary>
    public class MainSceneNpcController : MonoSwitch
    {
        /// <summary>
        /// Holds each view attached by _CreatSolder's callback and is emptied only in OnDestroy.
        /// </summary>
        private List<TroopView> troopViewList = new List<TroopView> ();
        //巡逻
        private List<Transform> solderTrainRootList = new List<Transform>();
        //巡逻配置表
        private List<NpcPatrolConfig> configList;
        private Transform patrolRoot;

        //校场移动配置表
        private NpcPatrolConfig toDrillConfig = MainSceneAniModel.Inst.gatherConfig;
        private Transform toDrillGoundRoot;

        //训练
        private Transform trainRoot;
        private bool isRecruit;
        private bool isInitModel;

        //校场
        private Transform drillGroundTrans = null;
        private List<Transform> transList = new List<Transform>();
        /// <summary>
        /// Holds the soldier count currently shown in each formation, 0 to 3, which
        /// ResetSingleFormation compares with the new count.
        /// </summary>
        private Dictionary<int, int> infoDic = new Dictionary<int, int>();
        /// <summary>
        /// Drill ground views are keyed by formation * 100 + soldier index, so formation 2, soldier
        /// 5 is 205. Keys stay unique only while a formation has fewer than 100 soldiers.
        /// </summary>
        private Dictionary<int, TroopView> objDic = new Dictionary<int, TroopView>();
        //守卫靶子
        Transform solderGuardTrans = null;
        protected override void OnStart()
        {
            // The three handlers added here are removed in OnDestroy with the same delegates.
            base.OnStart();
            //队列发生变化
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, ListenTraining);
            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, ResetDrillGroundSolder);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.SolderGotoDrillGround, ListenGotoDrillGround);
        }


        public void Init(Transform trans,SolderAniType type)
        {
            switch (type)
            {
                case SolderAniType.Patrol://巡逻
                    InitPatrol(trans);
                    break;
                case SolderAniType.BarracksTrain://兵营
                    InitTrainSolder(trans);
                    break;
                case SolderAniType.GotoDrillGround://前往校场
                    InitSolderToDrillGround(trans);
                    break;
                case SolderAniType.DrillGround://校场
                    InitDrillGroundSolder(trans);
                    break;
                case SolderAniType.SolderGuard:
                    InitSolderGuard(trans);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化巡逻兵
        /// </summary>
        /// <param name="trans"></param>
        public void InitPatrol(Transform trans)
        {
            configList = MainSceneAniModel.Inst.configAniList;
            patrolRoot = trans;
            Dictionary<long, AniQueueItem> dic = MainSceneAniModel.Inst.itemDic;
            int i = 0;
            int nowTime = TimeKit.GetSecondTime();
            foreach (var item in dic)
            {
                
                // Queue keys are 1-based while configList is 0-based, so key 1 uses configList[0].
                // The roots pathRoot0, pathRoot1 and so on are taken in dictionary enumeration
                // order.
                int configIndex = (int)item.Key - 1;
                
                Transform rootTrans = patrolRoot.Find("pathRoot" + i++);
                solderTrainRootList.Add(rootTrans);
                // Elapsed time since the item started, wrapped into one lap: a NeedTime of 60 and
                // 130 elapsed give 10 into the current lap. NeedTime must be non-zero for the
                // modulo.
                int spendTime = nowTime - item.Value.StartTime;
                int spendT = spendTime % item.Value.NeedTime;
                InitPatrolPath(rootTrans, configIndex, item.Value.NeedTime, spendT, configList[configIndex].timeInterval, configList[configIndex].solderId, configList[configIndex].solderNum);
            }
        }

        public void InitPatrolPath(Transform trans,int index,int totalNeedTime,int spendTime,float timeInterval,int solderId,int solderNum)
        {
            //巡逻
            RoleViewConfig solderRole = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(solderId);
            TroopView troopView = null;
            List<Transform> transformList = new List<Transform>();
            AniQueueItem queueItem = MainSceneAniModel.Inst.itemDic[index+1];
            for (int i = 0; i < solderNum; i++)
            {
                int temIndex = i;
                troopView=_CreatSolder(trans, solderRole, temIndex, Vector3.zero, "walk", Vector3.zero);
                transformList.Add(troopView.transform);

                // Each soldier starts timeInterval further along the path than the one before. A
                // spendT of 10 and an interval of 1.5 put soldier 2 at 13, so the squad walks as a
                // spaced column.
                DoPatrolPath(index, transformList[temIndex].transform, totalNeedTime, spendTime + timeInterval * temIndex);
            }
        }

        public void DoPatrolPath(int index,Transform transform,float totalNeedTime,float spendTime,CallBack call=null)
        {
            if (transform == null)
            {
                return;
            }
            // Puts the model on the first waypoint so the path starts from there.
            transform.position=configList[index].PosList[0];
            // The path loops forever with restart and linear easing, and SetLookAt turns the model
            // along it.
            var info = transform?.DOPath(configList[index].PosList.ToArray(), totalNeedTime, PathType.Linear, PathMode.Full3D, 10, null).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear).SetLookAt(0.001f).OnComplete(()=> {
                if (call!=null)
                {
                    call();
                }
            });
            // Goto with andPlay true jumps to the time already elapsed and keeps playing, so the
            // patrol position matches the queue item's start time; near-zero values skip the jump.
            if (spendTime>0.001f)
            {
                info.Goto(spendTime,true);
            }
            info.OnUpdate(() =>
            {
                // Keeps only the yaw, so looking along the path never tilts the model up or down.
                transform.localEulerAngles = new Vector3(0,transform.localEulerAngles.y,0);
            });
        }

        /// <summary>
        /// 随机
        /// </summary>
        private int RandomNum()
        {
            int num = MainSceneAniModel.Inst.solderRandomType.Length;
            // Random.Range with ints excludes its upper bound, giving 0 to num-1, and the clamp
            // keeps the result in that range.
            int j = Mathf.Clamp(Random.Range(0, num), 0, num-1);
            return MainSceneAniModel.Inst.solderRandomType[j];
        }

        /// <summary>
        /// 进入校场
        /// </summary>
        /// <param name="trans"></param>
        public void InitSolderToDrillGround(Transform trans)
        {
            toDrillGoundRoot = trans;
        }

        public void ListenGotoDrillGround(params object[] args)
        {
            if (toDrillGoundRoot == null)
            {
                return;
            }
            // Clears the previous group so that repeated events do not stack soldiers.
            UIUtils.ClearChildren(toDrillGoundRoot);
            // A single random role is used for the whole group.
            int roleID = RandomNum();
            RoleViewConfig solderRole = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(roleID);
            for (int i = 0; i < toDrillConfig.solderNum; i++)
            {
                int temIndex =i;
                TroopView troopView=_CreatSolder(toDrillGoundRoot, solderRole, temIndex, Vector3.zero, "run", Vector3.zero);
                // Soldier i starts timeInterval * i into the path, so soldiers with higher indices
                // lead.
                DoGotoDrillGroundPath(temIndex, troopView.transform, toDrillConfig.needTime, toDrillConfig.timeInterval*temIndex, () => {
                    // When the path ends, the soldier moves to a fixed point over 3 seconds while
                    // its alpha falls as time/oriTime, for example 0.5 after 1.5 seconds. Its
                    // object is then destroyed.
                    float oriTime = 3;
                    float time = oriTime;
                    var info = troopView.transform?.DOMove(new Vector3(9987.4f,-8.2f,25.7f), oriTime).SetEase(Ease.Linear).OnUpdate(()=> {
                        time -= Time.deltaTime;
                        troopView?.SetModelAlphaNum(Mathf.Clamp(time/ oriTime,0,1));
                    }).OnComplete(()=> {
                        Destroy(troopView.gameObject);
                    });
                });
            }
        }

        /// <summary>
        /// 前往校场
        /// </summary>
        /// <param name="index"></param>
        /// <param name="transform"></param>
        /// <param name="totalNeedTime"></param>
        /// <param name="spendTime"></param>
        /// <param name="call"></param>
        public void DoGotoDrillGroundPath(int index, Transform transform, int totalNeedTime, float spendTime, CallBack call = null)
        {
            if (transform == null||this==null)
            {
                return;
            }
            
            transform.position = toDrillConfig.PosList[0];
            // The path plays once without loops, so OnComplete fires and runs the fade-out
            // callback. Rotation on X is locked, so looking along the path does not pitch the
            // model.
            var info = transform?.DOPath(toDrillConfig.PosList.ToArray(), totalNeedTime, PathType.Linear, PathMode.Full3D, 10, null).SetEase(Ease.Linear).SetOptions(false, AxisConstraint.None, AxisConstraint.X).SetLookAt(0.01f).OnComplete(() => {
                if (call != null)
                {
                    call();
                }
            });
            if (spendTime > 0.001f)
            {
                info.Goto(spendTime,true);
            }
        }

        /// <summary>
        /// 训练兵
        /// </summary>
        /// <param name="trans"></param>
        public void InitTrainSolder(Transform trans)
        {
            trainRoot = trans;
            //判断能否训练
            isRecruit = BarracksModel.Inst.IsRecruit;
            // The training root is shown only while BarracksModel reports recruiting.
            trans.gameObject.SetActive(isRecruit);
        }

        public void ListenTraining(params object[] args)
        {
            if (trainRoot==null)
            {
                return;
            }
            // Training models are created once, on the first queue change after InitTrainSolder;
            // later changes only toggle visibility.
            if (!isInitModel)
            {
                Transform point1 = trainRoot.Find("point_1");
                Transform point2 = trainRoot.Find("point_2");
                // point_1 gets role config 3 and point_2 gets role config 4, and both loop the
                // attack animation.
                InitModel(point1, 1, 3);
                InitModel(point2, 2, 4);
                isInitModel = true;
            }
            //判断能否训练
            isRecruit = BarracksModel.Inst.IsRecruit;
            trainRoot.gameObject.SetActive(isRecruit); 
        }

        public void InitModel(Transform trans,int index,int solderId)
        {
            RoleViewConfig solderRole = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(solderId);
            _CreatSolder(trans, solderRole, index, Vector3.zero, AnimName.ATTACK, Vector3.zero);
        }

        /// <summary>
        /// 操练兵
        /// </summary>
        /// <param name="trans"></param>
        public void InitDrillGroundSolder(Transform trans)
        {
            // Clearing allows a repeated Init without duplicate keys.
            transList.Clear();
            infoDic.Clear();
            objDic.Clear();
            drillGroundTrans = trans;
            // Builds four formations from the children point_0 to point_3. A missing child gives a
            // null root, and _CreatSolder then logs and returns null.
            for (int i = 0; i < 4; i++)
            {
                Transform tempTrans = trans.Find("point_"+i);
                transList.Add(tempTrans);
                infoDic.Add(i,0);
                InitSingleFormation(transList[i],i);
            }
        }

        /// <summary>
        /// 每队兵
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="index"></param>
        public void InitSingleFormation(Transform trans ,int index)
        {
            // Soldier i uses solderType[i] for its role and stands 3 units behind the previous
            // soldier along local back.
            int num = (int)MainSceneAniModel.Inst.CalculateShowSolderNum(index);
            infoDic[index] = num;
            for (int i = 0; i < num; i++)
            {
                RoleViewConfig solderRole = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(MainSceneAniModel.Inst.solderType[i]);
                TroopView troopView = _CreatSolder(trans, solderRole, index*100+i, Vector3.back*(i*3), "idle", Vector3.zero);
                objDic.Add(index * 100 + i, troopView);
            }
        }

        public void ResetDrillGroundSolder(params object[] args)
        {
            if (drillGroundTrans==null)
            {
                return;
            }
            for (int i = 0; i < 4; i++)
            {
                ResetSingleFormation(transList[i], i);
            }
        }
        /// <summary>
        /// 每队兵
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="index"></param>
        public void ResetSingleFormation(Transform trans, int index)
        {
            int num = (int)MainSceneAniModel.Inst.CalculateShowSolderNum(index);
            // Grows or shrinks the formation to the new count. With 4 shown and 6 needed, soldiers
            // 4 and 5 are created; with 6 shown and 3 needed, keys index*100+3 to index*100+5 are
            // destroyed.
            if (infoDic[index] < num)
            {
                for (int i = infoDic[index]; i < num; i++)
                {
                    RoleViewConfig solderRole = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(MainSceneAniModel.Inst.solderType[i]);
                    TroopView troopView = _CreatSolder(trans, solderRole, index * 100 + i, Vector3.back*(i*3), "idle", Vector3.zero);
                    objDic.Add(index * 100 + i, troopView);
                }
            }else if (infoDic[index] > num)
            {
                for (int i = num; i < infoDic[index]; i++)
                {
                    if (objDic.ContainsKey(index * 100 + i))
                    {
                        TroopView troopView = objDic[index * 100 + i];
                        objDic.Remove(index * 100 + i);
                        Destroy(troopView.gameObject);
                    }else
                    {
                        // A missing key means the view was never recorded, so it is logged and
                        // skipped.
                        Debug.LogWarning("###Error###");
                    }
                }
            }

            // Stores the new count so the next reset compares against it.
            infoDic[index] = num;
        }

        private void InitSolderGuard(Transform trans)
        {
            solderGuardTrans = trans;
            for (int i = 0; i < MainSceneAniModel.Inst.configGuardList.Count; i++)
            {
                NpcGuardConfig villageConfig = MainSceneAniModel.Inst.configGuardList[i];
                RoleViewConfig solderRole = ConfigManager.Instance.GetConfigFromDic<RoleViewConfig>(villageConfig.solderId);
                // Guards use their configured local position and yaw, with a scale of 2.5 instead
                // of the default 2.
                _CreatSolder(trans, solderRole, i, villageConfig.Pos, "idle", new Vector3(0, villageConfig.rotate, 0),2.5f);
            }
        }

        private TroopView _CreatSolder(Transform root, RoleViewConfig roleCfg, int index, Vector3 offsetPos, string aniStr, Vector3 rotate, float scale=2)
        {
            // this == null uses Unity's check, which is true once the controller is destroyed.
            if (root == null||this==null)
            {
                Debug.LogError("transform == null");
                return null;
            }
            // Callers use the returned view at once, while parenting, naming, placement and
            // animation are applied in the callback.
            return TroopView.CreatInMainScene(roleCfg.name,aniStr, roleCfg, 1.4f,
            (troopView) =>
            {
                // If the root or the controller has been destroyed by the time the callback runs,
                // the new view is destroyed instead of being attached.
                if (root == null || this == null)
                {
                    Destroy(troopView.gameObject);
                    return;
                }
                troopViewList.Add(troopView);
                troopView.transform.SetParent(root);
                troopView.name = "Solder_" + index;
                troopView.transform.localPosition = offsetPos;
                troopView.transform.localEulerAngles = rotate;
                troopView.transform.localScale = Vector3.one*scale;
                troopView.SetMainSceneAni(aniStr);
                troopView.PlayAnim(aniStr, WrapMode.Loop, 1, 0);
            });
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, ListenTraining);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, ResetDrillGroundSolder);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SolderGotoDrillGround, ListenGotoDrillGround);
            // Clears the child models under each patrol path root; the drill ground points, the
            // guard root and the marching root are cleared the same way below.
            for (int i = 0; i < solderTrainRootList.Count; i++)
            {
                UIUtils.ClearChildren(solderTrainRootList[i]);
            }
            for (int i = 0; i < transList.Count; i++)
            {
                UIUtils.ClearChildren(transList[i]);
            }
            UIUtils.ClearChildren(solderGuardTrans);
            UIUtils.ClearChildren(toDrillGoundRoot);
            objDic.Clear();
            transList.Clear();
            troopViewList.Clear();
            solderTrainRootList.Clear();
            
        }
    }
}
