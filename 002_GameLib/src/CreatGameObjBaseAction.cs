/*
 * Creates the objects a story step lists once its delay has passed, one at a time, and then
 * finishes entering the step. setData keeps the typed sample. Enter waits the delay, shortened by
 * any SetGoto offset, and then starts StartCreat. StartCreat creates each entry by ModelType, adds
 * it to TargetObj, activates it and moves to the next index from the load callback. After the last
 * entry, StoryAction.Enter applies the camera state and raises onEnterComplete.
 */
using System.Collections.Generic;
using HonorCore.Misc;
using UnityEngine;

namespace GameLib
{
    public class CreatGameObjBaseAction<T> : StoryAction where T : MoveStorySample
    {
        /// <summary>
        /// Null when the sample passed to setData is not a T, since the cast uses as.
        /// </summary>
        protected T cmx;
        /// <summary>
        /// Holds the most recently created NPC when it is a ModelView; each new NPC overwrites it.
        /// </summary>
        protected ModelView cmy;
        /// <summary>
        /// Objects made in the current run; cleared right before each creation chain starts.
        /// </summary>
        protected List<GameObject> TargetObj = new List<GameObject>();

        public override void setData(StorySample sample)
        {
            base.setData(sample);
            cmx = sample as T;
        }

        public override void Enter(){
            // base.Enter is not called here; StartCreat calls it once every entry exists, so
            // onEnterComplete waits for creation.
            Creat();
        }

        private void Creat()
        {
            if (IsGoto)
            {
                // The jump point is at or past the delay, so creation happens at once; for
                // example, Delay 2 with GotoLength 3 skips the wait entirely.
                if (GotoLength >= cmx.Delay)
                {
                    TargetObj.Clear();
                    StartCreat(0);
                }
                else
                {
                    // Returning here also skips the reset below, so IsGoto stays true for the next
                    // Enter.
                    if(!IsPlay)
                        return;
                    //延时创建
                    StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                    {
                        // Waits only the rest of the delay: Delay 3 with GotoLength 1 creates
                        // after 2.
                        TargetObj.Clear();
                        StartCreat(0);
                    }, cmx.Delay-GotoLength));
                }
                // The offset applies to one Enter only; later entries into this step use the full
                // delay.
                IsGoto = false;
            }
            else
            {
                //延时创建
                StoryPlayerCtrl.Instance.StartCoroutine(UIUtils.DelayRun(() =>
                {
                    // No jump was set, so the whole cmx.Delay passes before creating.
                    TargetObj.Clear();
                    StartCreat(0);
                }, cmx.Delay));
            }
        }

        /// <summary>
        /// Each call creates entry index_i and continues from that creation's callback, so entries
        /// load strictly in order.
        /// </summary>
        private void StartCreat(int index_i, bool isPlay = true)
        {
            //所有依次完毕开始播放动作
            if (index_i >= cmx.InstId.Length) 
            {
                // The count comes from InstId even for SCENE, whose creation reads only GetPath;
                // an empty InstId enters the step immediately.
                base.Enter();
                return;
            }
            // A ModelType matching no case below creates nothing, and the chain stops without
            // reaching base.Enter.
            var type = (ModelTypeEnum)cmx.ModelType;
            //根据类型 npc,gameobject,scene,effect
            switch (type)
            {
                case ModelTypeEnum.NPC:
                    // NPC loading reports back through this callback, and the next entry starts
                    // inside it.
                    StoryPlayerCtrl.Instance.CreatNpc(cmx.InstId[index_i], cmx.GetPath(index_i), cmx.NpcType, (RoleView npcGo) =>
                    {
                        TargetObj.Add(npcGo.gameObject);
                        cmy = npcGo as ModelView;
                        if (cmy != null)
                        {
                            if (cmy.ModelAnimation != null)
                            {
                                cmy.ModelAnimation.enabled = true;
                            }
                            if (cmy.ModelAnimator != null)
                            {
                                cmy.ModelAnimator.enabled = true;
                            }
                        }

                        npcGo.gameObject.SetActive(true);
                        index_i++;
                        StartCreat(index_i);
                    }, null);
                    break;
                case ModelTypeEnum.GAMEOBJ:
                    StoryPlayerCtrl.Instance.CreatGameObj(cmx.InstId[index_i], cmx.GetPath(index_i), (GameObject npcGo) =>
                    {
                        TargetObj.Add(npcGo.gameObject);
                        npcGo.gameObject.SetActive(true);
                        index_i++;
                        StartCreat(index_i, true);
                    }, null);
                    break;
                case ModelTypeEnum.SCENE:
                    StoryPlayerCtrl.Instance.CreateSceneModel(cmx.GetPath(index_i), (GameObject scene) =>
                    {
                        TargetObj.Add(scene);
                        scene.SetActive(true);
                        index_i++;
                        StartCreat(index_i, true);
                    });
                    break;
                case ModelTypeEnum.EFFECT:
                    // Effects are returned directly, so the recursion continues in the same call
                    // stack.
                    var effect = StoryPlayerCtrl.Instance.CreatEffect(cmx.InstId[index_i], cmx.GetPath(index_i));
                    TargetObj.Add(effect);
                    effect.SetActive(true);
                    index_i++;
                    StartCreat(index_i, true);
                    break;
                case ModelTypeEnum.FULLSCREEN_EFFECT:
                    var FullScreenEffect = StoryPlayerCtrl.Instance.CreatFullScreenEffect(cmx.InstId[index_i], cmx.GetPath(index_i));
                    TargetObj.Add(FullScreenEffect);
                    FullScreenEffect.SetActive(true);
                    index_i += 1;
                    StartCreat(index_i, true);
                    break;
            }
        }

        //设置镜头状态
        protected override void SetStoryCameraState()
        {
            base.SetStoryCameraState();
            //镜头状态 0关 1开 -1不设置
            if (cmx.StoryCameraState == -1)
                return;
            if (StoryPlayerCtrl.Instance != null)
            {
                // 1 turns the story camera on; 0, and any other value besides -1, turns it off.
                StoryPlayerCtrl.Instance.StorCameraState = cmx.StoryCameraState == 1;
            }
        }

        public override string[] getScenceCaChePath()
        {
            // Scene paths go to scene preloading and every other type to object preloading, so
            // each Path list is returned by exactly one of these two methods.
            if (cmx.ModelType == (int)ModelTypeEnum.SCENE)
            {
                return cmx.Path;
            }
            return null;
        }

        public override string[] getGameObjCaChePath()
        {
            if (cmx.ModelType == (int)ModelTypeEnum.SCENE)
            {
                return null;
            }
            return cmx.Path;
        }

        public override float Length
        {
            get
            {
                // The step lasts only its delay; the load time of the created objects is not
                // counted.
                return cmx.Delay;
            }
        }
    }
}
