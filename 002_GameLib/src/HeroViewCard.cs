/*
 * Drives a hero detail card. It binds the card's UI nodes by fixed paths, loads the selected
 * hero's 3D model asynchronously under a given parent, and keeps the name, star row and panels in
 * step with that hero. OnShowRole stores the config, starts InitRoleModel and clears m_finished
 * until the load callback runs; the uid overload also reads the role data that UpdateView needs.
 * LeftMove and RightMove swing the model and its camera between two poses and swap the info and
 * other panels through HeroWindow.View, with isInLeft remembering the side for the next hero.
 * Global events subscribed in the constructor refresh the view until OnExit removes them.
 */
using System;
using DG.Tweening;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Graphics;
using HonorCore.Misc;
using HonorCore.Time;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;

namespace GameLib
{
    class HeroViewCard
    {
        private GameObject m_objWgt;
        private GameObject m_objCard;
        private RoleData m_RoleData;
        private RoleConfig m_roleConfig;

        private GameObject m_ModelRoot;

        private Transform mRotate;

        private AorButton mLeftButton;
        private AorButton mRightButton;

        private AorImage mLeftBtnImg;
        private AorImage mRightBtnImg;

        private Camera m_RenderCameraBack;

        private Camera m_RenderCameraRole;

        private Camera m_RoleShadowCamera;

        /// <summary>
        /// Set after the first model load completes; until then OnShowRole routes through
        /// InitRoleModelPrefab.
        /// </summary>
        private bool m_inited = false;

        /// <summary>
        /// False from each OnShowRole call until its model load callback runs, and read through
        /// IsFinished. A null load result or a result discarded as stale does not set it.
        /// </summary>
        private bool m_finished = false;

        private Animation m_Animation;

        private GameObject m_objEffect;

        private Transform mStageRoot;

        private AorText _roleName;
        private Canvas m_kCanvas;

        private AorImage mNameBG;
        /// <summary>
        /// True while the card is in the left pose set by LeftMove; OnShowRole reads it so a newly
        /// shown hero keeps the same panel layout.
        /// </summary>
        private bool isInLeft;

        private CameraShake mShake;
        /// <summary>
        /// Camera found inside the loaded model, if any. It is reset on each load and null-checked
        /// before every tween because a model may have none.
        /// </summary>
        private Camera roleCamera;
        private RoleModelRenderView view;
        public GameObject mRole;
        private ModelView modelView;
        RotateController _RotateController;
        /// <summary>
        /// Voice id last played by InitRoleModel, stopped before the next load and on exit; zero
        /// means there is nothing to stop.
        /// </summary>
        private long audioID;
        /// <summary>
        /// Caches widgets by path under the card root, so the prefab must contain every one of
        /// these nodes. The four event subscriptions stay live until OnExit removes them.
        /// </summary>
        public HeroViewCard(GameObject obj)
        {
            m_objWgt = obj;
            m_objCard = m_objWgt.transform.Find("Root/Card").gameObject;

            mRotate = m_objWgt.transform.Find("Root/Card/RotateController");
            mStageRoot = m_objWgt.transform.Find("Root/Info/NameInfo/StageGrid");

            mLeftButton = m_objWgt.transform.Find("Root/Info/NameInfo/left").GetComponent<AorButton>();
            mLeftBtnImg = m_objWgt.transform.Find("Root/Info/NameInfo/left").GetComponent<AorImage>();

            mRightButton = m_objWgt.transform.Find("Root/Info/NameInfo/right").GetComponent<AorButton>();
            mRightBtnImg = m_objWgt.transform.Find("Root/Info/NameInfo/right").GetComponent<AorImage>();

            _roleName = m_objWgt.transform.Find("Root/Info/NameInfo/name").GetComponent<AorText>();

            mNameBG = m_objWgt.transform.Find("Root/Info/NameInfo/nameBG").GetComponent<AorImage>();

            AppMain.Instance.GlobalEvent.AddEvent(eName.RoleFightingUpdate, UpdateFighting);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStage, UpdateView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RiseStar, UpdateView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.RoleLevelUp, UpdateView);

            mLeftButton.onClick.AddListener(LeftBtnClick);
            mRightButton.onClick.AddListener(RightBtnClick);
        }

        /// <summary>
        /// Fades both arrow images over 0.5 s, but the buttons are switched only when the left fade
        /// completes. When hiding, they stay clickable during the fade; when showing, they become
        /// clickable only once it ends.
        /// </summary>
        public void ChangeBtnAlphaTween(bool isShow)
        {
            mLeftBtnImg.DOFade(isShow ? 1 : 0, 0.5f).OnComplete(() =>
            {
                mLeftButton.enabled = isShow;
                mRightButton.enabled = isShow;
            });

            mRightBtnImg.DOFade(isShow ? 1 : 0, 0.5f).OnComplete(() =>
            {
            });
        }

        private void LeftBtnClick()
        {
            HeroWindow.View.LeftChange();
        }

        private void RightBtnClick()
        {
            HeroWindow.View.RightChange();
        }

        /// <summary>
        /// Swings to the left pose. Running tweens on the model and camera are killed with
        /// completion first, so they snap to their end values and the relative +2.5 camera move
        /// starts from a settled position rather than a mid-tween one.
        /// </summary>
        public void LeftMove()
        {
            AppMain.Instance.GetManager<GraphicsManager>().DoKillCameraShake();
            mRole.transform.DOKill(true);
            if (roleCamera != null)
            {
                roleCamera.transform.DOKill(true);
            }
            // The model is first turned to face the window camera, then tweened from there to a
            // local yaw of 26 degrees.
            mRole.transform.LookAt(HeroWindow.View.mCamera.transform);
            // The other panel appears at once, while the info panel hides only after the 0.5 s
            // turn finishes; RightMove uses the reverse order.
            HeroWindow.View.IsShowOtherPanel(true);

            mRole.transform.DOLocalRotate(new Vector3(0f, 26f, 0f), 0.5f).OnComplete(() => 
            {
                HeroWindow.View.IsShowInfoPanel(false);   
            });

            isInLeft = true;
           if (roleCamera != null)
           {
               roleCamera.transform.DOLocalMove(new Vector3(roleCamera.transform.localPosition.x + 2.5f, roleCamera.transform.localPosition.y, roleCamera.transform.localPosition.z), 0.5f);
           }
            ChangeBtnAlphaTween(false);
        }

        /// <summary>
        /// Mirror of LeftMove: the yaw returns to 0, the camera moves back 2.5 on x and the arrow
        /// buttons fade in. Called after LeftMove, it restores the earlier camera x because both
        /// offsets are relative.
        /// </summary>
        public void RightMove()
        {
            AppMain.Instance.GetManager<GraphicsManager>().DoKillCameraShake();
            mRole.transform.DOKill(true);
            if (roleCamera != null)
            {
                roleCamera.transform.DOKill(true);
            }
            isInLeft = false;
            HeroWindow.View.IsShowInfoPanel(true);
            mRole.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f).OnComplete(() =>
            {
                HeroWindow.View.IsShowOtherPanel(false);
            });
            if (roleCamera != null)
            {
                roleCamera.transform.DOLocalMove(new Vector3(roleCamera.transform.localPosition.x - 2.5f, roleCamera.transform.localPosition.y, roleCamera.transform.localPosition.z), 0.5f);
            }
            ChangeBtnAlphaTween(true);
        }

        /// <summary>
        /// 更新战斗力
        /// </summary>
        public void UpdateFighting(params object[] args)
        {
            // Only guards against a released widget; the refresh itself is the same as UpdateView.
            if (null == m_objWgt)
            {
                return;
            }

            UpdateView();
        }

        public void UpdateView(params object[] args)
        {
            // Returns before any role data is set, which only the uid overload of OnShowRole does,
            // and after OnExit clears the widget.
            if (null == m_objWgt || m_RoleData == null)
            {
                return;
            }

            string spriteName = GameUtils.GetSpriteNameByQuality(m_RoleData.Stage);
            int num = GameUtils.GetColorByQualityToNum(m_RoleData.Stage);

            // Star icons are children named "0", "1", and so on. All are hidden, then the first
            // Star of them are shown; for example, Star 3 shows 0, 1 and 2. Each name up to Star -
            // 1 must exist under the stage grid.
            for (int i = 0; i < mStageRoot.childCount; i++)
            {
                Transform trans = mStageRoot.Find(i.ToString());
                trans.gameObject.SetActive(false);
            }
            for (int i = 0; i < m_RoleData.Star; i++)
            {
                Transform trans = mStageRoot.Find(i.ToString());
                trans.gameObject.SetActive(true);
            }
            //名字
            string name = m_RoleData.name;
            // A positive quality number is appended, so a name with num 2 becomes "Name+2", and
            // the whole string is then coloured by stage.
            if (num > 0)
            {
                name = name + "+" + num;
            }
            _roleName.text = ColorTools.HandlerTextAddColor(GameUtils.GetColorByQuality2(m_RoleData.Stage), name);
            // Names wider than 190 grow the background by their width minus 90, capped at 430.
            // Example: a background preferred width of 200 and a name width of 250 give 200 + 160
            // = 360. With a name width of 320 the sum is 430, which is not below 430, so the width
            // is clamped.
            if (_roleName.preferredWidth > 190)
            {
                float extraWidth = _roleName.preferredWidth - 90;
                if (mNameBG.preferredWidth + extraWidth < 430)
                {
                    RectTransform rect = mNameBG.transform as RectTransform;
                    rect.sizeDelta = new Vector2(mNameBG.preferredWidth + extraWidth, rect.sizeDelta.y);
                }
                else
                {
                    RectTransform rect = mNameBG.transform as RectTransform;
                    rect.sizeDelta = new Vector2(430, rect.sizeDelta.y);
                    // At the cap, the ContentSizeFitter is removed and best fit is turned on, so
                    // the text shrinks to between 18 and 30 to fit the fixed background instead of
                    // growing.
                    ContentSizeFitter _fitter = _roleName.transform.GetComponent<ContentSizeFitter>();
                    if (_fitter != null)
                    {
                        GameObject.Destroy(_fitter);
                    }
                    _roleName.resizeTextForBestFit = true;
                    _roleName.resizeTextMinSize = 18;
                    _roleName.resizeTextMaxSize = 30;
                }
            }
            else
            {
                // Short names get a fixed 300-wide background.
                RectTransform rect = mNameBG.transform as RectTransform;
                rect.sizeDelta = new Vector2(300, rect.sizeDelta.y);
            }
        }

        /// <summary>
        /// Plays a clip once, or with isPlay false only waits its length, and disables the rotate
        /// controller meanwhile. Removing the pending PlayAnimation_2 timer before adding a new one
        /// keeps a single return-to-idle, timed from the latest call.
        /// </summary>
        void PlayAnimation(string animName, bool isPlay = true)
        {
            if (null == modelView)
            {
                return;
            }
            float length = ModelView.GetClipLength(modelView.ModelAnimator, animName);
            if (isPlay)
            {
                modelView.PlayAnim(animName, WrapMode.Once, 1, 0);
            }
            _RotateController.gameObject.SetActive(false);

            TimerManager.RemoveTimer(PlayAnimation_2);
            TimerManager.AddTimer(length, PlayAnimation_2, true);
        }
        /// <summary>
        /// Timer target: cross-fades back to idle and re-enables rotation.
        /// </summary>
        public void PlayAnimation_2()
        {
            modelView.CrossFadeAnim("idle", 0.03f, WrapMode.Once, 1, 0);
            _RotateController.gameObject.SetActive(true);
        }

        /// <summary>
        /// index is 1-based and picks child index - 1 under the star row. RoleUpdateStageOrStar is
        /// sent with 0 before the effects load, and with 1 when the star effect is removed two
        /// seconds after it appears.
        /// </summary>
        public void ShowRiseStarEffect(int index)
        {
            string effectPath = LotteryModel.Instance.GetEffectPath(m_roleConfig.quality);
            if (!string.IsNullOrEmpty(effectPath))
            {
                ResourceTool.CreatObj(effectPath, (go) =>
                {
                    if (null == go)
                    {
                        return;
                    }

                    if (this == null)
                    {
                        GameObject.Destroy(go);
                        return;
                    }

                    go.transform.SetParent(m_objCard.transform);
                    go.transform.localPosition = new Vector3(0, 0, 0);
                    go.transform.localScale = Vector3.one * 2;
                    m_objEffect = go;
                    // Sibling index 0 places the effect first among the card's children.
                    m_objEffect.transform.SetSiblingIndex(0);
                });

                // This timer starts when the load is requested, not when it finishes, and it
                // destroys whatever m_objEffect holds at that moment.
                TimerManager.AddTimer(2, () =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    GameObject.Destroy(m_objEffect);
                    
                }, true);
            }
            AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, new object[] { 0 });

            ResourceTool.CreatObj("Effect/Ui_effect/wujiang_effect/wujiangxing_effect", (effect) =>
            {
                if (this == null && effect != null)
                {
                    GameObject.Destroy(effect);
                    return;
                }
                if (null == effect)
                {
                    return;
                }
                effect.transform.SetParent(m_objWgt.transform.Find("Root/Info/Rank/Star").GetChild(index - 1));
                effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
                effect.transform.localScale = Vector3.one;
                effect.transform.localPosition = Vector2.zero;
                TimerManager.AddTimer(2, () =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    GameObject.Destroy(effect.gameObject);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.RoleUpdateStageOrStar, new object[] { 1 });
                }, true);
            });
        }

        /// <summary>
        /// Loads the given config's model. Both branches end in InitRoleModel; the first-time
        /// branch also sets m_inited.
        /// </summary>
        public void OnShowRole(Transform tra, RoleConfig config)
        {
            m_finished = false;
            m_roleConfig = config;

            if (!m_inited)
            {
                InitRoleModelPrefab(tra, config, () =>
                {
                    m_inited = true;
                    m_finished = true;
                });
            }
            else
            {
                InitRoleModel(tra, config, () =>
                {
                    m_finished = true;
                });
            }
            // Panels follow the remembered side, so switching hero keeps a left pose instead of
            // resetting it.
            if (isInLeft)
            {
                HeroWindow.View.IsShowInfoPanel(false);
                HeroWindow.View.IsShowOtherPanel(true);
            }
            else
            {
                HeroWindow.View.IsShowInfoPanel(true);
                HeroWindow.View.IsShowOtherPanel(false);
            }
        }
        public void OnShowRole(Transform roleRoot, long sid, string uid)
        {
            // Looks the role up by uid; the role data and its base config become the card's state
            // before the model is loaded and the view refreshed.
            m_RoleData = BagManager.Inst.GetRoleDataByUid(uid);
            m_roleConfig = m_RoleData.baseConfig;
            OnShowRole(roleRoot, m_roleConfig);
            UpdateView();
        }

       public void DesRoleModel()
       {
           if (mRole!=null)
           {
               GameObject.Destroy(mRole);
           }
       }

        private void InitRoleModelPrefab(Transform tra, RoleConfig config, CallBack callBack)
        {
            InitRoleModel(tra, config, callBack);
        }

        /// <summary>
        /// 创建模型
        /// </summary>
        public void InitRoleModel(Transform tra, RoleConfig roleConfig, CallBack callBack)
        {
            // Destroys the previous model, stops its voice and starts an async load of the
            // config's "ui" model. Later requests change m_roleConfig, which is why the callback
            // compares its own captured path with the current one.
            if (mRole != null)
            {
                GameObject.Destroy(mRole); 
            }


            string _rolemodelPath = roleConfig.GetModel("ui");

            if (audioID != 0)
            {
                GameAudioManager.Inst.StopAudioByID(audioID);
            }
            ResourceTool.CreatObj(_rolemodelPath, (obj) =>
            {
                if (null == obj)
                {
                    return;
                }

                // A later request may have changed the current config's model path; a stale result is
                // destroyed so only the newest model stays.
                bool stale = m_roleConfig != null && _rolemodelPath != m_roleConfig.GetModel("ui");
                if (this == null || stale)
                {
                    if (callBack != null && !stale)
                    {
                        callBack();
                    }
                    GameObject.Destroy(obj);
                    return;
                }

                // Everything already under the parent is removed before the new model is attached.
                // roleCamera is cleared so a model without a camera does not keep the old one.
                UIUtils.ClearChildren(tra);
                roleCamera = null;

                AppMain.Instance.GetManager<GraphicsManager>().AddShadow(obj.gameObject);

                obj.transform.SetParent(tra);
                // size_x_y_z holds the uniform scale at index 0 and the local x, y, z at indexes 1
                // to 3, so it needs at least four entries.
                obj.transform.localPosition = new Vector3(roleConfig.size_x_y_z[1], roleConfig.size_x_y_z[2], roleConfig.size_x_y_z[3]);
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0, roleConfig.RotationY, 0));
                float scaleNum = roleConfig.size_x_y_z[0];
                obj.transform.localScale = new Vector3(scaleNum, scaleNum, scaleNum);

                mRole = obj;

                modelView = obj.GetComponent<ModelView>();
                if (modelView == null)
                {
                    modelView = obj.AddComponent<ModelView>();
                }
                Animator anim = obj.GetComponentInChildren<Animator>();
                modelView.ModelAnimator = anim;

                // A zero Voice plays nothing and leaves audioID at its previous value.
                if (roleConfig.Voice != 0)
                {
                    audioID = roleConfig.Voice;
                    GameAudioManager.Inst.PlayAudioByID(audioID);
                }

                roleCamera = obj.GetComponentInChildren<Camera>();

                // Removes the "(Clone)" suffix Unity adds to instantiated objects.
                string name = obj.name.Replace("(Clone)", "");
                obj.name = name;

                _RotateController = mRotate.GetComponent<RotateController>();
                if (null == _RotateController)
                {
                    _RotateController = mRotate.gameObject.AddComponent<RotateController>();
                }

                // The opening clip is not played here, but rotation stays disabled for its length
                // before idle starts; the rotate controller's callback plays the show clip.
                PlayAnimation(EAnimName.opening.ToString(), false);
                _RotateController.Inite(obj.transform, true, () =>
                {
                    PlayAnimation(EAnimName.show.ToString(), true);
                });
                _RotateController.ResetQuaternion();

                // Reached only for a non-null, current load result.
                if (callBack != null)
                {
                    callBack();
                }

            }, ELoadType.Async, true, null);
        }

        public void HideRole()
        {
            m_ModelRoot.SetActive(false);
        }

        public void ShowRole()
        {
            m_ModelRoot.SetActive(true);
            PlayAnimation(EAnimName.opening.ToString(), true);
        }

        public void ShowWgt()
        {
            m_objWgt.SetActive(true);
        }

        public void HideWgt()
        {
            m_objWgt.SetActive(false);
        }

        public bool IsFinished()
        {
            return m_finished;
        }

        public void OnExit()
        {
            // Clearing m_objWgt turns later UpdateView and UpdateFighting calls into no-ops. The
            // pending idle timer is dropped and the constructor's event subscriptions are removed.
            m_RenderCameraBack = null;
            m_RenderCameraRole = null;
            m_objWgt = null;

            TimerManager.RemoveTimer(PlayAnimation_2);

            if (audioID != 0)
            {
                GameAudioManager.Inst.StopAudioByID(audioID);
            }
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleFightingUpdate, UpdateFighting);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStage, UpdateView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RiseStar, UpdateView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.RoleLevelUp, UpdateView);
        }
    }
}
