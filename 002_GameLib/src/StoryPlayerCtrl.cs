using System.Collections;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// The scene of the story playing: its root, its cameras, and the NPCs, objects and effects the
    /// actions create, by instance id. It lives while the story plays.
    /// </summary>
    public class StoryPlayerCtrl : MonoSwitch
    {
        public static StoryPlayerCtrl Instance { get; private set; }

        /// <summary>
        /// The camera that films the story.
        /// </summary>
        public Camera StoryPlayCamera { get; private set; }

        /// <summary>
        /// The camera of the roles outside the story, whose clear settings the story copies.
        /// </summary>
        public Camera RoleCamera { get; private set; }

        private Transform mStoryRoot;
        private Dictionary<string, GameObject> mNpcs = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> mObjs = new Dictionary<string, GameObject>();

        public override void OnAwake()
        {
            base.OnAwake();
            Instance = this;
            mStoryRoot = new GameObject("StoryRoot").transform;
            mStoryRoot.SetParent(transform, false);
            StoryPlayCamera = new GameObject("StoryPlayCamera").AddComponent<Camera>();
            StoryPlayCamera.transform.SetParent(transform, false);
            RoleCamera = Camera.main != null ? Camera.main : StoryPlayCamera;
        }

        /// <summary>
        /// Whether the story camera films.
        /// </summary>
        public bool StorCameraState
        {
            get { return StoryPlayCamera.gameObject.activeSelf; }
            set { StoryPlayCamera.gameObject.SetActive(value); }
        }

        /// <summary>
        /// A point given in the story root's space, in the world.
        /// </summary>
        public Vector3 StoryRootToWorldPos(Vector3 pos)
        {
            return mStoryRoot.TransformPoint(pos);
        }

        public void CreatNpc(string instId, string path, int npcType, CallBack<RoleView> callBack, Transform parent = null)
        {
            ModelView view = null;
            view = ModelView.Create(path, () =>
            {
                if (this == null)
                {
                    return;
                }
                view.transform.SetParent(parent != null ? parent : mStoryRoot, false);
                mNpcs[instId] = view.gameObject;
                callBack(view);
            });
        }

        public void CreatGameObj(string instId, string path, CallBack<GameObject> callBack, Transform parent = null)
        {
            ResourceTool.CreatObj(path, obj =>
            {
                if (this == null || obj == null)
                {
                    return;
                }
                obj.transform.SetParent(parent != null ? parent : mStoryRoot, false);
                mObjs[instId] = obj;
                callBack(obj);
            });
        }

        public void CreateSceneModel(string path, CallBack<GameObject> callBack)
        {
            CreatGameObj(path, path, callBack);
        }

        public GameObject CreatEffect(string instId, string path)
        {
            GameObject effect = CreateAtOnce(instId, path);
            effect.transform.SetParent(mStoryRoot, false);
            return effect;
        }

        /// <summary>
        /// An effect over the whole screen, put on the story window.
        /// </summary>
        public GameObject CreatFullScreenEffect(string instId, string path)
        {
            GameObject effect = CreateAtOnce(instId, path);
            effect.transform.SetParent(StoryPlayWindow.Instance != null ? StoryPlayWindow.Instance.transform : mStoryRoot, false);
            return effect;
        }

        private GameObject CreateAtOnce(string instId, string path)
        {
            GameObject obj = null;
            ResourceTool.CreatObj(path, o => obj = o, ELoadType.Sync);
            if (obj == null)
            {
                obj = new GameObject(instId);
            }
            mObjs[instId] = obj;
            return obj;
        }

        public GameObject GetGameObj(string instId)
        {
            GameObject obj;
            return mObjs.TryGetValue(instId, out obj) ? obj : null;
        }

        public GameObject GetNpc(string instId)
        {
            GameObject npc;
            return mNpcs.TryGetValue(instId, out npc) ? npc : null;
        }

        public void PlayBgMusic(int audioId)
        {
            GameAudioManager.Inst.StopAllMusic();
            GameAudioManager.Inst.PlayAudioByID(audioId, true);
        }

        public void PlayAudio(int audioId)
        {
            GameAudioManager.Inst.PlayAudioByID(audioId);
        }

        public void StopAudio(int audioId)
        {
            GameAudioManager.Inst.StopAudioByID(audioId);
        }

        /// <summary>
        /// Plays the camera animation of the animator prefab from startTime seconds in (held
        /// there when not isPlay); finishCall runs when the clip ends.
        /// </summary>
        public void PlayCameraAnimat(string animatorPath, string animName, float startTime, bool isPlay, CallBack finishCall)
        {
            ResourceTool.CreatObj(animatorPath, obj =>
            {
                if (this == null || obj == null)
                {
                    return;
                }
                obj.transform.SetParent(transform, false);
                StoryPlayCamera.transform.SetParent(obj.transform, false);
                Animator animator = obj.GetComponent<Animator>();
                float length = 0;
                if (animator != null)
                {
                    animator.Play(animName, 0, 0);
                    length = animator.GetCurrentAnimatorStateInfo(0).length;
                    animator.speed = isPlay ? 1 : 0;
                }
                StartCoroutine(UIUtils.DelayRun(finishCall, Mathf.Max(length - startTime, 0)));
            });
        }

        /// <summary>
        /// Fades the screen cover of the story window from From to To in Time seconds.
        /// </summary>
        public void ChangeScreen(ScreenChangeAlphaStorySample sample, CallBack finishCall)
        {
            if (StoryPlayWindow.Instance == null)
            {
                finishCall();
                return;
            }
            StartCoroutine(FadeScreen(StoryPlayWindow.Instance.ScreenCover, sample, finishCall));
        }

        private IEnumerator FadeScreen(AorImage cover, ScreenChangeAlphaStorySample sample, CallBack finishCall)
        {
            Color color = sample.getColor();
            cover.gameObject.SetActive(true);
            for (float time = 0; time < sample.Time; time += Time.deltaTime)
            {
                color.a = Mathf.Lerp(sample.From, sample.To, time / sample.Time);
                cover.color = color;
                yield return null;
            }
            color.a = sample.To;
            cover.color = color;
            cover.gameObject.SetActive(sample.To > 0);
            finishCall();
        }

        /// <summary>
        /// Shows the captions one after another on the story window; finishCall runs when the
        /// last has stayed its time.
        /// </summary>
        public void ShowCamptions(CamptionShowStorySample sample, CallBack finishCall)
        {
            if (StoryPlayWindow.Instance == null)
            {
                finishCall();
                return;
            }
            StoryPlayWindow.Instance.ShowCamptions(sample.CamptionList, 0, () =>
            {
                StartCoroutine(UIUtils.DelayRun(() =>
                {
                    if (StoryPlayWindow.Instance != null)
                    {
                        StoryPlayWindow.Instance.ClearCamptions();
                    }
                    finishCall();
                }, sample.stayTime));
            });
        }

        protected override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }
    }
}
