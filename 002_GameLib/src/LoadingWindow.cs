/*
 * Drives a loading screen whose progress bar eases toward the ratio of completed steps to total
 * steps. The total comes from the open arguments or the SetAllLoadCount event, and either one
 * starts the StartLoading coroutine. Other events increment or set currentComplete, and a close
 * event forces the target to full. The coroutine advances currentPercent by a speed clamped
 * between baseSpeed and MaxSpeed and moves an effect fragment along the bar. Once a close has been
 * received and the bar reaches 1, it clears IsShowLoading, dispatches LoadingComplete with the
 * scene type and closes the window.
 */
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.layout;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class LoadingWindow : AorWindowBase
    {
        /// <summary>
        /// True from OnEnable until Loaded runs.
        /// </summary>
        public static bool IsShowLoading;
        public static string LoadingImage;
        /// <summary>
        /// Integer Random.Range excludes its upper bound, so the index always falls inside the
        /// array.
        /// </summary>
        public static string GetBgName(bool isBattle)
        {
            if (!isBattle)
            {
                return normalLoading[UnityEngine.Random.Range(0, normalLoading.Length)];
            }
            else
            {
                return battleLoading[UnityEngine.Random.Range(0, battleLoading.Length)];
            }
        }

        AorRawImage bgImage;
        Slider bar;
        private UnityEngine.UI.Text tipsText;

        private static string[] normalLoading = new string[] { "Texture/Loading/bg_loading_01" , "Texture/Loading/bg_loading_02", };
        private static string[] battleLoading = new string[] { "Texture/Loading/bg_loading_01" , "Texture/Loading/bg_loading_02", };
        float baseSpeed = 0.01f;
        /// <summary>
        /// 当前进度是否加载完成
        /// </summary>
        int currentComplete;
        /// <summary>
        /// 总准备加载进度
        /// </summary>
        int allLoadedNum;
        /// <summary>
        /// 单个进度占比
        /// </summary>
        float singleLoadPercentage = 0.0000000001f;
        /// <summary>
        /// 当前速度
        /// </summary>
        float currentSpeed;
        /// <summary>
        /// 当前进度
        /// </summary>
        float currentPercent;
        /// <summary>
        /// 当前进度目标
        /// </summary>
        float targetPercent;

        // 进度条最大速度
        private const float MaxSpeed = 0.05f;
        /// <summary>
        /// The value end means no scene type was passed. InitLoadImage treats any other value as a
        /// battle when it picks the background.
        /// </summary>
        private eSceneType m_eSceneType = eSceneType.end;
        private bool bReceiveClose;

        GameObject effectPaoMa;
        private List<LoadingTipConfig> loadingTipsArr = new List<LoadingTipConfig>();
        /// <summary>
        /// The fragment's x position is startX + bar.value * width. For example, a bar value of 0.5
        /// gives -369.1 + 375.95 = 6.85.
        /// </summary>
        private float startX = -369.1f;
        private float width = 751.9f;
        private Transform Fragment;
        private Transform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            bar = mTran.Find("buttom/ProgressBar").GetComponent<Slider>();
            bgImage = mTran.Find("bgdemo/bg1").GetComponent<AorRawImage>();
            tipsText = mTran.Find("buttom/Text").GetComponent<UnityEngine.UI.Text>();
        }
        protected override void OnStart()
        {
            base.OnStart();
            AorWindowBase ari = GetComponent<AorWindowBase>();
            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.LoadingWindow);
            // A count of zero skips starting the coroutine here, so its ratio never divides by
            // zero on this path. The count can arrive later through SetAllLoadCount.
            if (args != null && args.Length > 0 && (int)args[0] != 0)
            {
                allLoadedNum = (int)args[0];
                targetPercent = (float)currentComplete / (float)allLoadedNum;
                StartCoroutine(StartLoading());
            }
            if (args != null && args.Length > 1)
            {
                m_eSceneType = (eSceneType)args[1];
            }
            //获取提示文字数据
            ConfigManager.Instance.GetConfigDic<LoadingTipConfig>(loadingTipsArr);
            tipsText.text = GetRandomTipsString();

            // The events are hooked in OnEnable, which runs before OnStart. A close that arrives
            // in between is honoured here by filling currentComplete.
            if (bReceiveClose)
            {
                currentComplete = allLoadedNum;
            }
            InitLoadImage();
        }

        void InitLoadImage()
        {
            // An explicitly set LoadingImage overrides the random background.
            if (!string.IsNullOrEmpty(LoadingImage))
            {
                bgImage.LoadImage(LoadingImage, (_ReturnImage) => 
                {
                    if (this == null)
                    {
                        GameObject.Destroy(_ReturnImage);
                        return;
                    }
                    // Full opacity is restored only when an image actually loaded.
                    if (_ReturnImage != null)
                    {
                        bgImage.color = new Color(1,1,1,1);
                    }
                    // The bar effect loads only after the background callback has run.
                    Excution(); 
                });
                return;
            }
            // Any scene type other than end selects from battleLoading.
            bgImage.LoadImage(GetBgName(m_eSceneType != eSceneType.end), (_ReturnImage) => 
            {
                if (this == null)
                {
                    GameObject.Destroy(_ReturnImage);
                    return;
                }
                if (_ReturnImage != null)
                {
                    bgImage.color = new Color(1, 1, 1, 1);
                }
                Excution(); 
            });
        }

        void Excution()
        {
            ResourceTool.CreatObj("Effect/uiEffect/loading_effect/loading", (effectPaoMa) =>
            {
                if (this == null)
                {
                    GameObject.Destroy(effectPaoMa);
                    return;
                }
                if (effectPaoMa == null)
                {
                    return;
                }
                effectPaoMa.transform.SetParent(bar.transform, false);
                // Fragment stays null until this load finishes, and the coroutine checks for null
                // before moving it.
                Fragment = effectPaoMa.transform.Find("suipian");
            });
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            IsShowLoading = true;
            // The bar starts again from zero each time the window is enabled.
            currentPercent = 0;
            // Checking one handler guards all four, so enabling the window again does not register
            // duplicate listeners.
            if (!Main.Inst.GlobalEvent.ContainsEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange))
            {
                Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange);
                Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingCompletePercent, OnCompletePercent);
                Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingCompleteClose, OnCompleteClose);
                Main.Inst.GlobalEvent.AddEvent(eNameUI.SetAllLoadCount, SetAllLoadCount);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (Main.Inst.GlobalEvent.ContainsEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange))
            {
                Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange);
                Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteClose, OnCompleteClose);
                Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompletePercent, OnCompletePercent);
                Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetAllLoadCount, SetAllLoadCount);
            }
        }

        /// <summary>
        /// 获取提示文字
        /// </summary>
        /// <returns></returns>
        private string GetRandomTipsString()
        {
            if (loadingTipsArr.Count <= 0)
            {
                return "";
            }
            int index = Random.Range(0, loadingTipsArr.Count);
            return loadingTipsArr[index].content;
        }

        private void OnCompleteChange(params object[] args)
        {
            // Each event counts exactly one finished step.
            currentComplete++;
        }

        private void OnCompletePercent(params object[] args)
        {
            // Sets an absolute completed-step count instead of incrementing it.
            currentComplete = (int)args[0];
        }
       
        private void OnCompleteClose(params object[] args)
        {
            currentComplete = allLoadedNum;
            // Setting bReceiveClose switches the coroutine to MaxSpeed and allows it to exit once
            // the bar reaches 1.
            targetPercent = 1;
            bReceiveClose = true;
        }

        private void SetAllLoadCount(params object[] args)
        {
            allLoadedNum = (int)args[0];
            StartCoroutine(StartLoading());
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
        }

        protected override void OnDestroy()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteChange, OnCompleteChange);
            AppMain.Instance.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompleteClose, OnCompleteClose);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetLoadingCompletePercent, OnCompletePercent);
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.SetAllLoadCount, SetAllLoadCount);
            base.OnDestroy();
        }

        IEnumerator StartLoading()
        {
            singleLoadPercentage = (float)currentComplete / (float)allLoadedNum * 100;
            //加载完回调之前(是否加载完和是否达到目标进度值)
            while (true == !bReceiveClose || currentPercent < 1)
            {
                targetPercent = (float)currentComplete / (float)allLoadedNum;
                if (bReceiveClose)
                {
                    currentSpeed = MaxSpeed;
                }
                else
                {
                    // Speed scales with the remaining gap. With a target of 0.6 and a current
                    // value of 0.2, 0.4 * 0.01 * 100 = 0.4, which is clamped down to 0.05. A gap
                    // of 0.005 gives 0.005, which is clamped up to 0.01.
                    currentSpeed = (targetPercent - currentPercent) * baseSpeed * 100;
                    currentSpeed = Mathf.Clamp(currentSpeed, baseSpeed, MaxSpeed);
                }

                while (currentPercent < targetPercent)
                {
                    if (bReceiveClose)
                    {
                        currentSpeed = MaxSpeed;
                    }
                    currentPercent += currentSpeed;
                    // 保证进度不超出范围
                    currentPercent = Mathf.Clamp(currentPercent, 0f, targetPercent);
                    bar.value = currentPercent;
                    if (Fragment != null)
                    {
                        Fragment.localPosition = new Vector3((startX + bar.value * width), 0, 0);
                    }
                    yield return new WaitForEndOfFrame();
                }
                // When the target is already reached, this waits a frame before the outer loop
                // checks again, instead of looping within one frame.
                yield return new WaitForEndOfFrame();
            }
            Loaded();
            yield break;
        }

        void Loaded()
        {
            IsShowLoading = false;
            AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.LoadingComplete, m_eSceneType);
            // LoadingComplete is dispatched first, and then SGGame is notified before the window
            // closes itself.
            SGGame.Instance.OnReceiceLoadingFinish();
            //关闭界面
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.LoadingWindow);
        }
    }
}
