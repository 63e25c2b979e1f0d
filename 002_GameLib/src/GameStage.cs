/*
 * Base stage that opens a stage's main UI window, shows and hides a loading window, and runs
 * callbacks once loading finishes. OpenUI loads config.MainUIPath, parents the window by its
 * WindowType, opens it, and then calls the caller's finish before the virtual OnUILoadComplete.
 * OnUILoadComplete runs the static one-shot _stageFinishedCallBack, but only after the loading
 * window closes if one is cached. The static _loadingWindow is shared by all stages. ShowLoading
 * reopens it when it is already cached, and HideLoading closes it but keeps it. OnLeaveStage
 * closes the main UI, or calls the close callback at once if there is none.
 */
using HonorCore.Misc;
using HonorFore.GUI;
 
 
using HonorFore.Scene;
 
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using HonorFore.GUI.AorUI;
using HonorFore.App;
using System;
using HonorFore.Asset;

namespace GameLib
{
    public class GameStage
    {
        /// <summary>
        /// 用于加载的回调
        /// </summary>
        public static CallBack _stageFinishedCallBack;

        //Window 加载界面
        private static AorWindowBase _loadingWindow;
        /// <summary>
        /// Parsed from config.UiSwitchType in the constructor. Enum.Parse throws if the text is not
        /// an EUiSwitchType name.
        /// </summary>
        public EUiSwitchType switchType;
        public StageConfig config;
        public GUIStackComponent guiStackComponent;

        public bool IsInitFinish { get; private set; }

        public GameStage(StageConfig cfg, GUIStackComponent cpt)
        {
            config = cfg;
            switchType = (EUiSwitchType)Enum.Parse(typeof(EUiSwitchType), cfg.UiSwitchType);
            guiStackComponent = cpt;
        }

        public static void OpenWindow(string path, bool isUseOpenAni, bool OnTopLayer, CallBack<AorWindowBase> callback, ELoadType loadType, params object[] args)
        {
            // A null or empty path does nothing, and the callback is never called.
            if (!string.IsNullOrEmpty(path))
            {
                //禁止EventSystem
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.DisableEventSystem);
                //加载窗口
                AppMain.Instance.GetManager<AorUIManager>().GetUI(path,
                    (obj) =>
                    {
                        AorWindowBase window = obj;
                        if (window != null)
                        {
                            AorUIManager uiManager = AppMain.Instance.GetManager<AorUIManager>();
                            window.IsUseOpenAni = isUseOpenAni;
                            window.StartArgs = args;

                            //添加
                            if (OnTopLayer)
                            {
                                // OnTopLayer puts the window under the WindowTop layer; otherwise
                                // it goes under the current page. SetParent with false keeps the
                                // window's local transform values.
                                RectTransform rect = (uiManager.GetLayerById((int)EAorLayerType.WindowTop));
                                window.transform.SetParent(rect.transform, false);
                            }
                            else
                            {
                                window.transform.SetParent(uiManager.CurrentPage.transform, false);
                            }
                            // The callback runs only after the open finishes. If GetUI returns
                            // null, the callback is never called.
                            window.Open(() =>
                            {
                                callback(window);
                            });
                        }
                    }, loadType);
            }
        }

        public void Init()
        {
            OnLoadStage();
            // Set after OnLoadStage returns, so any asynchronous loading started inside
            // OnLoadStage may still be running.
            IsInitFinish = true;
        }

        public virtual void OnLoadStage()
        {

        }

        public virtual void OnLeaveStage(CallBack closeFinish)
        {
            OnLeaveStageAction(closeFinish);
        }

        private void OnLeaveStageAction(CallBack closeFinish)
        {
            // _mainUI is set only when OpenUI loads a new window. Without one, closeFinish is
            // called directly, so in that case it must not be null.
            if (_mainUI != null)
            {
                _mainUI.Close(closeFinish);
            }
            else
            {
                closeFinish();
            }
        }

        /// <summary>
        /// 场景加载完毕时调用
        /// </summary>
        protected void CallFinishCallBack()
        {
            if (_stageFinishedCallBack != null)
            {
                _stageFinishedCallBack();
                // Cleared after the call so the static callback runs once and does not fire again
                // for a later stage.
                _stageFinishedCallBack = null;
            }
        }

        /// <summary>
        /// 场景UI加载时调用
        /// </summary>
        public virtual void OnUILoadComplete()
        {
            OnUILoadCompleteAction();
        }

        
        private void OnUILoadCompleteAction()
        {
            if (_loadingWindow != null)
            {
                // With a loading window cached, the finish callback is deferred until that window
                // closes. Assigning closeCallBack replaces any earlier one.
                _loadingWindow.closeCallBack = () =>
                {
                    CallFinishCallBack();
                };
            }
            else
            {
                CallFinishCallBack();
            }
        }

        private void _LoadedUICall(CallBack finish)
        {
            if (finish != null)
            {
                finish();
            }
            // The caller's finish runs before the virtual OnUILoadComplete, so subclass overrides,
            // such as BattleStage's load counter, see the stage UI as ready.
            OnUILoadComplete();
        }

        public virtual void OpenUI(CallBack finish, ELoadType loadType)
        {
            OpenUIAction(finish, loadType);
        }


        private void OpenUIAction(CallBack finish, ELoadType loadType)
        {
            // An empty MainUIPath skips everything: finish is never called and OnUILoadComplete
            // never fires.
            if (!string.IsNullOrEmpty(config.MainUIPath))
            {
                AorWindowBase existWindow = AppMain.Instance.GetManager<AorUIManager>().IsUiExist(config.MainUIPath);
                // An existing window is reused without parenting or opening it again, and _mainUI
                // is left unchanged.
                if (existWindow != null)
                {
                    _LoadedUICall(finish);
                }
                else
                {
                    AppMain.Instance.GetManager<AorUIManager>().GetUI(config.MainUIPath,
                    (UI) =>
                    {
                        AorWindowBase _window = UI;
                        if (_window != null)
                        {
                            var window = _window.GetComponent<AorWindowBase>();
                            if (window != null)
                            {
                                _mainUI = window;
                                switch (window.WindowType)
                                {
                                    // SceneLayer windows go under the Scene layer and become the
                                    // current page only after their open finishes. Only then are
                                    // the callbacks run.
                                    case WindowType.SceneLayer:
                                        RectTransform sceneLayer = (AppMain.Instance.GetManager<AorUIManager>().GetLayerById((int)EAorLayerType.Scene));
                                        window.transform.SetParent(sceneLayer.transform, false);
                                        window.Open(() =>
                                        {
                                            //Close上一个场景，如果有的话
                                            AppMain.Instance.GetManager<AorUIManager>().SetCurrentPage(window.Path);
                                            _LoadedUICall(finish);
                                        });
                                        break;
                                    // Only SceneLayer and ChildLayer are handled. Any other
                                    // WindowType leaves the window unparented and unopened, and
                                    // finish is never called.
                                    case WindowType.ChildLayer:
                                        AorUIManager uiManager = AppMain.Instance.GetManager<AorUIManager>();
                                        AorWindowBase topWindow = uiManager.CurrentPage;
                                        if (topWindow != null)
                                        {
                                            window.transform.SetParent(topWindow.transform, false);
                                            // A window that has not started yet waits for its
                                            // OnEventInit hook before opening, so Open runs only
                                            // after the window's own initialisation.
                                            if (!window.isStarted)
                                            {
                                                window.OnEventInit = () =>
                                                {
                                                    window.Open(() =>
                                                    {
                                                        _LoadedUICall(finish);
                                                    });
                                                };
                                            }
                                            else
                                            {
                                                window.Open(() =>
                                                {
                                                    _LoadedUICall(finish);
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // When there is no current page, the child window
                                            // falls back to the Scene layer.
                                            RectTransform rect = (uiManager.GetLayerById((int)EAorLayerType.Scene));
                                            window.transform.SetParent(rect.transform, false);
                                            window.Open(() =>
                                            {
                                                _LoadedUICall(finish);
                                            });
                                        }
                                        break;
                                }
                            }
                        }
                    }, loadType);
                }
            }
        }

        public void ShowLoading(string loadingWindowPath, CallBack openDoFun, ELoadType loadType, params object[] args)
        {
            // The first call opens the window on the top layer and caches it. Later calls reuse
            // the cached window with the new args.
            if (_loadingWindow == null)
            {
                OpenWindow(loadingWindowPath, false, true,
                   (AorWindowBase window) =>
                   {
                       _loadingWindow = window;
                       openDoFun();
                   }, loadType, args);
             }
             else
             {
                _loadingWindow.StartArgs = args;
                _loadingWindow.Open(openDoFun);
             }
            // Sound stops at once and does not wait for the window to load.
            GameAudioManager.Inst.StopAllSound();
        }

        public void ShowLoading(CallBack openDoFun, ELoadType loadType, params object[] args)
        {
            if (_loadingWindow == null)
            {
                // Same caching rule as the path overload, but the window comes from
                // ShowWindowManager's LoadingWindow type, and music stops instead of all sound.
                ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.LoadingWindow,
                   (AorWindowBase window) =>
                   {
                       _loadingWindow = window;
                       openDoFun();
                   }, loadType, args);
            }
            else
            {
                _loadingWindow.StartArgs = args;
                _loadingWindow.Open(openDoFun);
            }
            GameAudioManager.Inst.StopAllMusic();
        }

        public void ShowLoading(CallBack openDoFun, CallBack closeDoFun, ELoadType loadType, params object[] args)
        {
            // closeDoFun is handed to StageManager before the fixed loading window is shown.
            Main.Inst.GetManager<StageManager>().SetLoadingCompleteEvent(closeDoFun);
            ShowLoading("TSUprefabs/LoadingView/LoadingWindow", openDoFun, loadType, args);
        }
        
        /// <summary>
        /// Holds ShowMapLoading's openDoFun until OnLoadingMapInited fires. A second ShowMapLoading
        /// before then overwrites it.
        /// </summary>
        private CallBack m_CallBack;
        /// <summary>
        /// 地图加载动画
        /// </summary>
        public void ShowMapLoading(CallBack openDoFun, CallBack closeDoFun = null, ELoadType loadType = ELoadType.Default, bool isStop=true)
        {
            m_CallBack = openDoFun;
            Main.Inst.GetManager<StageManager>().SetLoadingCompleteEvent(closeDoFun);
            Main.Inst.GlobalEvent.AddEvent(eNameUI.OnLoadingMapInited, OnMapLoadingInited);

            // Unlike ShowLoading, this always opens a new MapLoadingView and replaces the cached
            // _loadingWindow. openDoFun waits for the map-inited event, not for the window's open
            // callback.
            ShowWindowManager.Instance.OpenUIWindow(Def.eWindowType.MapLoadingView,
              (AorWindowBase win) =>
              {
                 _loadingWindow = win;
              }, loadType); 
            if (isStop)
            {
                GameAudioManager.Inst.StopAllMusic();
            }
        }
        private void OnMapLoadingInited(params object[] args)
        {
            // The handler removes itself and clears m_CallBack, so each ShowMapLoading runs
            // openDoFun at most once.
            Main.Inst.GlobalEvent.RemoveEvent(eNameUI.OnLoadingMapInited, OnMapLoadingInited);
            if (m_CallBack != null)
            {
                m_CallBack();
                m_CallBack = null;
            }   
        }

        public void HideLoading()
        {
            // The window is closed but stays cached, so the next ShowLoading reopens the same
            // instance.
            if (_loadingWindow != null)
            {
                _loadingWindow.Close();
            }
        }

        #region MainUI 技术城邦基础界面（类似主界面）

        /// <summary>
        /// Set by OpenUI when it loads a new main window. OnLeaveStage closes it.
        /// </summary>
        private AorWindowBase _mainUI;

        #endregion
    }
}
