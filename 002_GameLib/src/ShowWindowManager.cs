/*
 * Keeps the game's record of which UI screens are open, grouped by stage, and decides which ones
 * are visible, masked or hidden. Open requests (OpenUI, OpenUIWindow, GotoUI) only start loading
 * through SGGame or GameStage and mark the name in _openningList. The bookkeeping happens later,
 * when the SG_OnUIOpened and SG_OnUIClosed events reach OnUIOpened and _OnUIClosed. Those handlers
 * update three shared structures: _windowDic, the front-to-back _stageAndWindowList, and the
 * per-stage stacks in _stageAndWindowDic. The first access to Instance registers these handlers
 * and loads every StageConfig, and Dispose undoes all of it.
 */
using System;
using System.Collections.Generic;
using GameLib;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Set;
using HonorFore.App;
using HonorFore.Game;
using HonorFore.GUI;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;

namespace GameLib
{
    /* 打开窗口的时候调用OpenUI
     * 关闭窗口的时候调用CloseUI*/

    public class ShowWindowManager
    {
        /// <summary>
        /// Created lazily by Instance and set back to null by Dispose, so the next access builds
        /// and registers a fresh manager.
        /// </summary>
        private static ShowWindowManager _instance;
        //当前阶段窗口（比如主界面、战斗界面等）
        private Def.eWindowType _currentStage;
        //当前显现出的窗口
        private Def.eWindowType _currentWindow;
        /// <summary>
        /// Scene object that HideWindow uses as a parking parent for hidden windows, which takes
        /// them out of the current page. Dispose destroys it.
        /// </summary>
        private GameObject _showWindowManager;
        /// <summary>
        /// True while an open request is in progress. It is cleared on early returns or inside the
        /// load callbacks, and _OnEscClicked ignores Esc while it is set.
        /// </summary>
        public bool isInOpenWindow = false;
        
        /// <summary>
        /// Frontmost entry of _stageAndWindowList, or null when the list is empty. TopWindows are
        /// never added to that list, so they are never returned here.
        /// </summary>
        private WindowInfo _currentWindowInfo
        {
            get
            {
                int length = _stageAndWindowList.Count;
                if (length <= 0)
                    return null;
                return _stageAndWindowList[_stageAndWindowList.Count - 1];
            }
        }
        /// <summary>
        /// GameObjects deactivated by HideWindow. OpenUI and OpenUIWindow reactivate an object
        /// found here instead of loading the window again.
        /// </summary>
        public List<GameObject> hideWindowList = new List<GameObject>();

        /// <summary>
        /// Keyed by ParentComponent, which must also be a Def.eWindowType name. An entry is added
        /// when the open event arrives and removed when the close event arrives.
        /// </summary>
        private Dictionary<string, WindowInfo> _windowDic = new Dictionary<string, WindowInfo>();

        //用于存放阶段及其所包含窗口（类型：Stack<WindowInfo>）
        //例如：主场景里包含了主菜单、宝箱窗口（Window类型）、商店窗口（Window类型）
        private Dictionary<string, Stack<WindowInfo>> _stageAndWindowDic = new Dictionary<string, Stack<WindowInfo>>();
        /// <summary>
        /// Returns the live dictionary itself, so any change a caller makes alters this manager's
        /// state.
        /// </summary>
        public Dictionary<string, Stack<WindowInfo>> StageAndWindowDic
        {
            get { return _stageAndWindowDic; }
        }
        //存放阶段的配置文件
        private Dictionary<string, StageConfig> _stageConfigDic = new Dictionary<string, StageConfig>();

        /// <summary>
        /// Filled by RegisteEvent with one StageConfig per ParentComponent.
        /// </summary>
        public Dictionary<string, StageConfig> StageConfigDic
        {
            get { return _stageConfigDic; }
        }
        
        //存放当前阶段及其所包含的窗口（类型：WindowInfo）
        //例如ShowWindowManager里面存放了场景和界面顺序
        //如（主场景，主菜单，宝箱窗口，商店窗口，这种是越来越靠近前的顺序）
        private List<WindowInfo> _stageAndWindowList = new List<WindowInfo>();

        //正在打开着的窗口
        private List<string> _openningList = new List<string>();

        /// <summary>
        /// A manager built here directly, rather than through Instance, never runs RegisteEvent, so
        /// it receives no open or close events and has no configs.
        /// </summary>
        public ShowWindowManager()
        {
            _showWindowManager = new GameObject("ShowWindowManager");
        }

        /// <summary>
        /// The first access needs AppMain.Instance and ConfigManager to be ready, because
        /// RegisteEvent uses both. Main.Inst is optional at that point.
        /// </summary>
        public static ShowWindowManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShowWindowManager();
                    _instance.RegisteEvent();
                }
                return _instance;
            }
        }

        public Def.eWindowType CurrentStage
        {
            get { return _currentStage; }
        }

        public Def.eWindowType CurrentWindow
        {
            get { return _currentWindow; }
        }

        public bool IsWindowExist(Def.eWindowType type)
        {
            return IsWindowExist(type.ToString());
        }

        /// <summary>
        /// Stays true for a window hidden by HideWindow, because only the close event removes the
        /// entry.
        /// </summary>
        public bool IsWindowExist(string windowName)
        {
            return _windowDic.ContainsKey(windowName);
        }

        /// <summary>
        /// args[0] is the window name and args[1] its GameObject. A name that is already recorded
        /// is ignored, so re-sent open events for reshown windows change nothing here.
        /// </summary>
        private void OnUIOpened(params object[] args)
        {
            string ParentComponent = args[0] as string;
            GameObject go = args[1] as GameObject;
            //  m_windowDic根据ParentComponent添加相应UI
            if (!_windowDic.ContainsKey(ParentComponent))
            {
                // Enum.Parse throws unless the name is a member of Def.eWindowType.
                Def.eWindowType type = (Def.eWindowType) Enum.Parse(typeof (Def.eWindowType), ParentComponent);

                StageConfig config = GetStageConfig(ParentComponent);
                // A StageWindow becomes its own parent. Any other window is tied to the stage that
                // is current now, and _OnUIClosed and GotoUI later use this parent to find the
                // right stack.
                WindowInfo info =
                    new WindowInfo(UIViewType.StageWindow.GetHashCode() == config.UIViewType ? type : _currentStage,
                        config, go);

                // Clears the in-progress mark that was set by the open request, so the same window
                // can be requested again later.
                _openningList.Remove(info.config.ParentComponent);

                _windowDic.Add(ParentComponent, info);

                if (config.UIViewType == UIViewType.StageWindow.GetHashCode())
                {
                    // Hides every list entry from index 1 onward before the new stage is added.
                    // The entry at index 0 is left visible.
                    if (config.HideType == UIHideType.HidePreAll.GetHashCode())
                        SetActiveByAllStageAndWindowList(false);

                    _stageAndWindowList.Add(info);
                    //记录窗口的阶段
                    _currentStage = type;

                    // _currentStage was just parsed from ParentComponent, so this key and
                    // _currentStage.ToString() name the same stack.
                    if (_stageAndWindowDic.ContainsKey(ParentComponent))
                    {
                        //如果有同名窗口，需要进行刷新
                        if (!_stageAndWindowDic[ParentComponent].Contains(info))
                        {
                            // A repeated open of a stage already on its stack is not pushed a
                            // second time.
                            _stageAndWindowDic[ParentComponent].Push(info);
                        }
                    }
                    else
                    {
                        _stageAndWindowDic.Add(_currentStage.ToString(), new Stack<WindowInfo>());
                        _stageAndWindowDic[_currentStage.ToString()].Push(info);
                    }
                }
                else
                {
                    //记录当前阶段和打开的窗口的对应关系
                    //进行特殊打开窗口的阶段作用联动
                    if (config.UIViewType == UIViewType.Window.GetHashCode() ||
                        config.UIViewType == UIViewType.TopWindow.GetHashCode())
                    {
                        //如果为新打开的窗口，需要将这个窗口之下的所有窗口设置可见性,易于处理遮挡
                        if (config.UIViewType == UIViewType.Window.GetHashCode())
                        {
                            // Only Window entries join _stageAndWindowList. A TopWindow goes into
                            // the stage stack but is never hidden or reshown through the list.
                            if (config.HideType == UIHideType.HidePreAll.GetHashCode())
                                SetActiveByAllStageAndWindowList(false);

                            _stageAndWindowList.Add(info);
                        }

                        // Creates the stack for the current stage when a window opens before any
                        // stage has been recorded under that name.
                        if (!_stageAndWindowDic.ContainsKey(_currentStage.ToString()))
                        {
                            _stageAndWindowDic.Add(_currentStage.ToString(), new Stack<WindowInfo>());
                        }

                        // Overlay windows neither take the mask from the window below them nor
                        // receive one themselves.
                        var isLucency = IsLucencyWindow(info);

                        // Hands the mask to the new window. Example: with a stack of top Shop over
                        // MainMenu (Count 2), opening Chest disables Shop's background and then
                        // enables Chest's. With only the stage on the stack (Count 1), the stage's
                        // background is left alone.
                        if (_stageAndWindowDic[_currentStage.ToString()].Count > 1 && !isLucency)
                        {
                            WindowInfo _prevWinInfo = _FilterLucencyWindow(_stageAndWindowDic[_currentStage.ToString()]);

                            //UI的opacity的遮罩属性设置
                            _ModifyImageAlpha(_prevWinInfo, false,
                                config.UseBackType == Def.UseBackType.NotUse.GetHashCode());
                        }

                        _stageAndWindowDic[_currentStage.ToString()].Push(info);

                        if (!isLucency)
                            _ModifyImageAlpha(info, true, config.UseBackType == Def.UseBackType.NotUse.GetHashCode());
                    }
                }

                //记录当前所显示的窗口，用于判断窗口间跳转
                _currentWindow = type;
            }
        }

        /// <summary>
        /// Overload that checks the window's ParentComponent name.
        /// </summary>
        private bool IsLucencyWindow(WindowInfo _window)
        {
            return IsLucencyWindow(_window.config.ParentComponent);
        }

        /// <summary>
        /// Fixed set of seven overlay window names. These windows are skipped when masks move
        /// between windows, are not reparented when hidden or reshown, and are not counted by
        /// IsMainUIOnlyAndNoMainSceneMove.
        /// </summary>
        public bool IsLucencyWindow(string name)
        {
            switch (name)
            {
                case "FloatTipWindow":
                case "MaskWindow":
                case "MapLoadingView":
                case "ItemInfoWindow":
                case "TriggerGuideWindow":
                case "CommonPopTipWindow":
                case "TriggerGuideTalkWindow":
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Stack.ToArray lists the top element first, so this returns the topmost non-overlay
        /// window, or the top element if every entry is an overlay. An empty stack would make
        /// _tmp[0] throw, so callers check Count &gt; 1 first.
        /// </summary>
        private WindowInfo _FilterLucencyWindow(Stack<WindowInfo> stack)
        {
            var _tmp = stack.ToArray();
            foreach (var win in _tmp)
            {
                if (!IsLucencyWindow(win))
                {
                    return win;
                }
            }

            return _tmp[0];
        }

        /// <summary>
        /// Removes the entry whose config matches info.config while keeping the others in their
        /// original order. Example, top to bottom [C, B, A], removing B: C is popped and saved, B
        /// is popped and matched, and C is pushed back, giving [C, A].
        /// </summary>
        private void _Remove(Stack<WindowInfo> stack, WindowInfo info)
        {
            if (stack.Count > 0)
            {
                //直接遍历当前的窗口，这里只有5级，所以就这么做了
                //这个"方法"用于通过info.config删除stack内含有的同名WindowInfo
                if (stack.Contains(info))
                {
                    Stack<WindowInfo> stackTmp = new Stack<WindowInfo>();
                    int length = stack.Count;
                    for (int i = 0; i < length; i++)
                    {
                        WindowInfo infoTmp = stack.Pop();
                        if (infoTmp.config == info.config)
                            break;
                        stackTmp.Push(infoTmp);
                    }
                    // The second loop pops the temporary stack, which restores the saved entries
                    // in their original order above the gap.
                    length = stackTmp.Count;
                    for (int i = 0; i < length; i++)
                    {
                        stack.Push(stackTmp.Pop());
                    }
                }
            }
        }

        /// <summary>
        /// Runs on SG_OnUIClosed. The entry is dropped from _windowDic first, so a later OpenUI for
        /// this name loads the window fresh.
        /// </summary>
        private void _OnUIClosed(params object[] args)
        {
            string ParentComponent = args[0] as string;
            GameObject go = args[1] as GameObject;
            //  m_windowDic根据ParentComponent移除相应UI
            if (_windowDic.ContainsKey(ParentComponent))
            {
                //判断关闭窗口之前，所打开状态下的窗口信息，获取当前要关闭的窗口
                WindowInfo info = _windowDic[ParentComponent];
                _windowDic.Remove(ParentComponent);

                StageConfig config = GetStageConfig(ParentComponent);
                // Closing a stage discards its whole stack, including any windows still recorded
                // in it.
                if (config.UIViewType == UIViewType.StageWindow.GetHashCode())
                {
                    if (_stageAndWindowDic.ContainsKey(ParentComponent))
                    {
                        _stageAndWindowDic[ParentComponent] = null;
                        _stageAndWindowDic.Remove(ParentComponent);
                    }
                }
                else if (config.UIViewType == UIViewType.Window.GetHashCode() ||
                         UIViewType.TopWindow.GetHashCode() == config.UIViewType)
                {
                    // Uses the parent recorded at open time, so the window is removed from the
                    // stack it was pushed into even if the current stage has changed since then.
                    string stage = info.Parent.ToString();
                    if (_stageAndWindowDic.ContainsKey(stage))
                    {
                        _Remove(_stageAndWindowDic[stage], info);

                        //以上删除关闭的窗口，删除成功后判断是否还剩余窗口
                        if (_stageAndWindowDic[stage].Count > 1)
                        {
                            // Gives the mask back to the topmost remaining non-overlay window. The
                            // colour choice comes from the closed window's UseBackType, not from
                            // headInfo's own.
                            WindowInfo headInfo = _FilterLucencyWindow(_stageAndWindowDic[stage]);
                            //只激活栈顶窗口，处理栈顶以下的窗口都不能交互的功能
                            _ModifyImageAlpha(headInfo, true,
                                config.UseBackType == Def.UseBackType.NotUse.GetHashCode());

                            //记录当前打开的窗口
                            Def.eWindowType type = (Def.eWindowType) Enum.Parse(typeof (Def.eWindowType),
                                headInfo.config.ParentComponent);

                            _currentWindow = type;
                        }
                        else
                        {
                            // With one or no entries left, only the stage remains, so the stage
                            // becomes the current window.
                            _currentWindow = CurrentStage;
                        }
                    }
                }

                // Has no effect for TopWindows, because they were never added to the list.
                _stageAndWindowList.Remove(info);

                if (_stageAndWindowList.Count > 0)
                {
                    if (config.HideType == UIHideType.HidePreAll.GetHashCode())
                    {
                        // Reshows windows starting at the last remaining HidePreAll entry.
                        // Example: with the list [Stage, A(HidePreAll), B], the index is 1, so A
                        // and B are activated. With no HidePreAll left, the index is -1, which is
                        // clamped to 1.
                        int index = GetHeadHideTypeIndexByStageAndWindowList();
                        SetActiveByStageAndWindowList(index, true);
                    }
                }
            }
        }

        /// <summary>
        /// args[0] maps stack components to flags. For every key flagged true, the current stage is
        /// parsed from the key's ToString, so the last true key visited decides the stage.
        /// </summary>
        private void _OnTreeNodeChange(params object[] args)
        {
            DictionaryExpand<GUIStackComponent, bool> dic = args[0] as DictionaryExpand<GUIStackComponent, bool>;

            dic.Foreach((key, info) =>
                        {
                            if (info == true)
                                _currentStage = (Def.eWindowType)Enum.Parse(typeof (Def.eWindowType), key.ToString());

                            return true;
                        });
        }

        private void _OnEscClicked(params object[] args)
        {
            //新手引导过程中，禁止使用此功能

            if (GameLib.TriggerGuideModel.Instance.IsInGuide) return;

            // The Esc checks run in order: guide active, nothing open, an open still in progress,
            // or a loading view present. Any of these leaves Esc with no effect.
            if(_currentWindowInfo == null)
                return;

            if (isInOpenWindow || IsWindowExist(GameLib.Def.eWindowType.MapLoadingView) || IsWindowExist(GameLib.Def.eWindowType.LoadingWindow))
                return;

            // Esc acts on the frontmost stage or Window from _stageAndWindowList. TopWindows are
            // never the target.
            Def.eWindowType type = (Def.eWindowType)Enum.Parse(typeof(Def.eWindowType), this._currentWindowInfo.config.ParentComponent);

            switch (type)
            {
                //战斗内
                case Def.eWindowType.TS_BattlePage:
                case Def.eWindowType.StoryPlayWindow:
                case Def.eWindowType.StoryPlayWindow_Scene:
                    return;

            }
            //主菜单
            if (type == Def.eWindowType.TS_MainPage || type == 0)
            {
                Main.Inst.QuitApplication();
                return;
            }

            // On the map view, Esc jumps back to the main game scene through FunctionGuide instead
            // of closing the page.
            if (type == Def.eWindowType.MapViewPage)
            {
                FunctionGuide.Instance.JumpFunction(null, SceneType.MainGame, false, ELoadType.Default);
                return;
            }
            

            if (type == Def.eWindowType.BuildingUpgradeWindow)
            {
                // For the upgrade window, Esc first dispatches a building jump with these fixed
                // arguments and then closes the window.
                AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, 10003, BuildingLocateType.Rewind);
                this.CloseUI(type);

                return;
            }

            this.CloseUI(type);
        }

        //注册部分全局事件
        public void RegisteEvent()
        {
            // Handlers are subscribed on AppMain's bus and, when Main.Inst exists, also on Main's
            // bus and on the GUI stack manager. Esc handling is active only in that second case.
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, _OnUIClosed);

            if (null != Main.Inst)
            {
                Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, _OnUIClosed);
                Main.Inst.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
                Main.Inst.Game.GuiStackManager.AddEvent(GameEvent.SGS_TreeNodeChange, _OnTreeNodeChange);
                Main.Inst.GlobalEvent.AddEvent(eName.OnEscClicked, _OnEscClicked);
            }


            //解析配置表
            _stageConfigDic.Clear();

            // The config table is rebuilt from ConfigManager. Dictionary.Add throws if two
            // StageConfig rows share a ParentComponent.
            long[] localConfigs = ConfigManager.Instance.GetConfigSidDic<StageConfig>();
			foreach (var item in localConfigs)
            {
                StageConfig tConfig = ConfigManager.Instance.GetConfigFromDic<StageConfig>(item);
                _stageConfigDic.Add(tConfig.ParentComponent, tConfig);
            }


        }


        //查找相关窗口
        public GameObject FindWindow(Def.eWindowType type, GameObject go = null)
        {
            // The go parameter is ignored. The result is null when the window is not recorded.
            if (!_windowDic.ContainsKey(type.ToString()))
                return null;

            return _windowDic[type.ToString()].go;
        }

        /// <summary>
        /// Hides the window without closing it, so its entries in _windowDic and the stacks remain.
        /// Non-overlay windows are moved under the manager's own object until OpenUI puts them back
        /// on the current page.
        /// </summary>
        public void HideWindow(Def.eWindowType type)
        {
            if (!_windowDic.ContainsKey(type.ToString()))
            {
                return;
            }

            WindowInfo info = _windowDic[type.ToString()];
            GameObject go = info.go;
            go.SetActive(false);
            hideWindowList.Add(go);

            if (!IsLucencyWindow(info))
            {
                go.transform.SetParent(_showWindowManager.transform);
            }
        }

        //打开窗口
        public void OpenUI(Def.eWindowType type, ELoadType loadType = ELoadType.Default, params object[] args)
        {
            // Flags the open at the start. Every return path below clears the flag, except the
            // load path, where the string overload manages it.
            isInOpenWindow = true;

            // A window whose load is still pending is not requested a second time.
            if (_openningList.Contains(type.ToString()))
            {
                isInOpenWindow = false;
                return;
            }

            AorUIManager tForeUIMgr = Main.Inst.GetManager<AorUIManager>();
            Transform pageRoot = tForeUIMgr.CurrentPage.transform;


            //窗口已实例化或者窗口已经缓存在内存中
            if (_windowDic.ContainsKey(type.ToString()))
            {
                WindowInfo info = _windowDic[type.ToString()];
                GameObject go = info.go;
                // A destroyed Unity object compares equal to null here, and its stale entry is
                // dropped so that the window is loaded again.
                if (null != go)
                {
                    // A recorded Window or stage always returns here without loading, and is
                    // reactivated only if HideWindow parked it. A recorded TopWindow falls through
                    // and is loaded again.
                    if (UIViewType.TopWindow.GetHashCode() != info.config.UIViewType)
                    {
                        if (hideWindowList.Contains(go))
                        {
                            //创建遮罩UI属性
                            _ModifyImageAlpha(info, true, info.config.UseBackType == Def.UseBackType.NotUse.GetHashCode());

                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, type.ToString());

                            go.SetActive(true);

                            if (!IsLucencyWindow(info))
                            {
                                go.transform.SetParent(pageRoot);
                            }

                            hideWindowList.Remove(go);
                            // The name is already in _windowDic, so this manager's OnUIOpened
                            // ignores the event, and it only informs other listeners.
                            AppMain.Instance.GlobalEvent.DispatchEvent(GameEvent.SG_OnUIOpened, go.name, go);
                        }

                        isInOpenWindow = false;
                        return;
                    }
				}
				else {
					//不存在实例化后的预制针，移除此item
					_windowDic.Remove (type.ToString());
				}
            }

			this.OpenUI(type.ToString(), false, null, loadType, args);

            isInOpenWindow = false;
        }

		/// <summary>
		/// 打开特殊的UI
		/// </summary>
		/// <param name="parentComponent"></param>
		/// <param name="setRoot"></param>
		/// <param name="callBack"></param>
		/// <param name="loadType"></param>
		/// <param name="args"></param>
		public void OpenUI(string parentComponent,bool setRoot = false,CallBack callBack = null, ELoadType loadType = ELoadType.Default, params object[] args)
        {
            // Opens a window by its config name. The pending mark added here is cleared by
            // OnUIOpened when the window actually arrives.
            isInOpenWindow = true;
            //获取相关打开窗口的资源配置
            StageConfig _config = GetStageConfig(parentComponent);
            if (null == _config)
            {
                isInOpenWindow = false;
                return;
            }

            //如果该界面正在打开过程中，则不允许重复打开
            if (_openningList.Contains(_config.ParentComponent))
            {
                isInOpenWindow = false;
                return;
            }


            // TopWindows are never marked as pending, so repeated requests for them all go
            // through.
            if (UIViewType.TopWindow.GetHashCode() != _config.UIViewType)
            {
                _openningList.Add(_config.ParentComponent);
            }



            if (_config.IsUseLight)
            {
                SetLight(_config);
            }

            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, parentComponent);

            //设置类型处理
            if (_config.UIViewType == UIViewType.StageWindow.GetHashCode())
            {
                // Stage arguments are kept by SGGame under the page name, and GetStartArgs reads
                // them back from there.
                if (null != args && args.Length > 0)
                {
                    SGGame.Instance.SavePassData(parentComponent, args);
                }

                // The flag is cleared only after SGGame reports that the stage transition has
                // finished.
                CallBack fCallBack = new CallBack(()=>
                                    {
                                        if (null != callBack)
                                            callBack();

                                        isInOpenWindow = false;
                                    });
                
                SGGame.Instance.Goto(parentComponent, setRoot, fCallBack);

            }
            else if (_config.UIViewType == UIViewType.Window.GetHashCode())
            {
                // The third argument is false for normal windows and true for TopWindows. In both
                // callbacks the flag is cleared when GameStage reports the window.
                GameStage.OpenWindow(_config.MainUIPath, _config.IsUseOpenAni, false,
                                     (AorWindowBase win) =>
                                     {
                                         isInOpenWindow = false;
                                         if (null != callBack)
                                             callBack();
                                     }, loadType, args);
            }

            //TopUI窗口处理
            else if (_config.UIViewType == UIViewType.TopWindow.GetHashCode())
            {
               // The caller's callBack is not invoked on this TopWindow path.
               GameStage.OpenWindow(_config.MainUIPath, _config.IsUseOpenAni, true, (AorWindowBase win) =>
               {
                   isInOpenWindow = false;
               }, loadType, args);
            }                
        }

        /// <summary>
        /// Works like OpenUI, but only Window and TopWindow configs are loaded, and the callback
        /// receives the opened AorWindowBase. The pending mark is added before the reshow check.
        /// </summary>
        public void OpenUIWindow(Def.eWindowType type, CallBack<AorWindowBase> callBack, ELoadType loadType, params object[] args)
        {
            isInOpenWindow = true;

            StageConfig _config = GetStageConfig(type.ToString());
            if (null == _config)
            {
                isInOpenWindow = false;

                return;
            }

            if (_openningList.Contains(_config.ParentComponent))
            {
                isInOpenWindow = false;
                return;
            }


            if (UIViewType.TopWindow.GetHashCode() != _config.UIViewType)
            {
                _openningList.Add(_config.ParentComponent);
            }

            if (_config.IsUseLight)
            {
                SetLight(_config);
            }

            //窗口已实例化或者窗口已经缓存在内存中
            if (_windowDic.ContainsKey(type.ToString()))
            {
                WindowInfo info = _windowDic[type.ToString()];
                GameObject go = info.go;

                if (null != go)
                {
                    if (UIViewType.TopWindow.GetHashCode() != info.config.UIViewType)
                    {
                        if (hideWindowList.Contains(go))
                        {
                            //创建遮罩UI属性
                            _ModifyImageAlpha(info, true, info.config.UseBackType == Def.UseBackType.NotUse.GetHashCode());

                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, type.ToString());

                            go.SetActive(true);

                            if (!IsLucencyWindow(info))
                            {
                                Transform pageRoot =
                        Main.Inst.GetManager<AorUIManager>().CurrentPage.transform;

                                go.transform.SetParent(pageRoot);
                            }

                            hideWindowList.Remove(go);
                            AppMain.Instance.GlobalEvent.DispatchEvent(GameEvent.SG_OnUIOpened, go.name, go);
                        }

                        // A reshown window produces no new record in OnUIOpened, so the pending
                        // mark has to be cleared here.
                        _openningList.Remove(_config.ParentComponent);
                        isInOpenWindow = false;
                        return;
                    }
					} else {
						//不存在实例化后的预制针，移除此item
						_windowDic.Remove (type.ToString());
					}
            }

			// The load step is wrapped in a callback and run at once, and StartOpenUI is
			// dispatched just before the load starts.
			CallBack _callBack = new CallBack(() => 
                              {
                                  Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartOpenUI, type.ToString());
                                  //设置类型处理
								  if (_config.UIViewType == UIViewType.Window.GetHashCode()) {
                                      GameStage.OpenWindow(_config.MainUIPath, _config.IsUseOpenAni, false,
                                                           (AorWindowBase win) =>
                                                           {
                                                               if (null != callBack)
                                                                   callBack(win);
                                                               isInOpenWindow = false;
                                                           }, loadType, args);
                                  }

                                  //TopUI窗口处理
								  else if (_config.UIViewType == UIViewType.TopWindow.GetHashCode()) {
                                      GameStage.OpenWindow(_config.MainUIPath, _config.IsUseOpenAni, true, (AorWindowBase win) =>
                                      {
                                          if (null != callBack)
                                              callBack(win);

                                          isInOpenWindow = false;
                                      }, loadType, args);
                                  }
                              });
            _callBack();
        }

        //根据特定窗口类型跳转至别的窗口
        public void GotoUI(Def.eWindowType type, bool setRoot = false, CallBack back = null, ELoadType loadType = ELoadType.Default, params object[] args)
        {
            // If the target is already recorded, every window above it on its parent stack is
            // closed. Example, top to bottom [Shop, Chest, MainMenu]: GotoUI(Chest) closes Shop
            // only. If the target is not recorded, it is opened normally.
            isInOpenWindow = true;
            WindowInfo info;

            if (_windowDic.TryGetValue(type.ToString(), out info))
            {
                //先找到下一个要打开的窗口，判断并关闭与当前窗口间的窗口
                Stack<WindowInfo> stack = null;

                if (_stageAndWindowDic.TryGetValue(info.Parent.ToString(), out stack))
                {
                    // Iterates over a snapshot, because the close events raised by CloseUI remove
                    // entries from the live stack.
                    WindowInfo[] streamArray = stack.ToArray();
                    for (int i = 0; i < streamArray.Length; i++)
                    {
                        if(streamArray[i].config.ParentComponent == type.ToString())
                            break;
                        Def.eWindowType _type =
                        (Def.eWindowType)System.Enum.Parse(typeof(Def.eWindowType), streamArray[i].config.ParentComponent);
                        CloseUI(_type);
                    }
                    // The callback runs once the close requests have been issued, without waiting
                    // for the close events to arrive.
                    if (null != back)
                    {
                        back();
                    }
                    isInOpenWindow = false;


                    StageConfig _config = GetStageConfig(type.ToString());
                    if (_config.IsUseLight)
                    {
                        SetLight(_config);
                    }
                }
                else
                {
                    // Reached when the target's parent stage has no stack, for example after that
                    // stage has been closed.
                    HonorCore.Log.Debug("日志 -> Can not find " + info.Parent.ToString() + " in m_StageAndWindowDic. Tip: " + type.ToString());
                    isInOpenWindow = false;
                }
            }
            else
            {
                this.OpenUI(type.ToString(), setRoot, back, loadType, args);
            }
        }

        /// <summary>
        /// The config must supply at least two positions, colours and intensities, because elements
        /// 0 and 1 of each are passed on.
        /// </summary>
        private void SetLight(StageConfig config)
        {
            Vector3[] lightPostion = config.GetLightPostion();

            Color[] lightColor = config.GetLightColor();

            Main.Inst.SetLight(lightPostion[0], lightPostion[1], lightColor[0], lightColor[1],
                                               config.LightIntensity[0], config.LightIntensity[1]);
        }

        //关闭所有窗口
        public void CloseAllWindowImmediate(UIViewType type)
        {
            // Destroys every window of the given view type immediately. No close events are
            // involved, so the records stay in place until Dispose clears them.
            int length = _windowDic.Count;
            WindowInfo[] array = new WindowInfo[length];

            _windowDic.Values.CopyTo(array, 0);

            for (int i = 0; i < length; i++)
            {
                if (array[i].config.UIViewType == type.GetHashCode())
                {
                    GameObject.DestroyImmediate(array[i].go);
                }
            }
        }

        public void CloseAllWindowUIExcept(Def.eWindowType type)
        {
            // Keys are copied first, because CloseUI can lead to close events that remove entries
            // from _windowDic. Only Window types are closed, so stages and TopWindows stay open.
            int length = _windowDic.Count;
            string[] array = new string[length];
            _windowDic.Keys.CopyTo(array, 0);


            for (int i = 0; i < length; i++)
            {
                // The indexer throws if a recorded name has no StageConfig.
                StageConfig _config = _stageConfigDic[array[i]];
                if (_config.UIViewType == UIViewType.Window.GetHashCode())
                {
                    //获取stage类型
                    Def.eWindowType _type = (Def.eWindowType)System.Enum.Parse(typeof(Def.eWindowType), array[i]);
                    if (_type != type)
                        this.CloseUI(_type);
                }
            }
        }

        //关闭特定窗口
        public GameObject CloseUI(Def.eWindowType type, CallBack callBack = null)
        {
            // Only starts the close and returns the window's GameObject. The records are removed
            // later by _OnUIClosed. An unrecorded name returns null and never invokes callBack.
            GameObject go = null;
            string t_ParentComponent = type.ToString();

            if (_windowDic.ContainsKey(t_ParentComponent))
            {
                go = _windowDic[t_ParentComponent].go;
                if (null != go)
                {
                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.StartCloseUI);

                    StageConfig _config = GetStageConfig(t_ParentComponent);
                    if (null == _config)
                    {
                        return go;
                    }

                    //设置类型处理
                    if (_config.UIViewType == UIViewType.StageWindow.GetHashCode())
                    {
                        // Closing a stage means returning to its parent stage through SGGame.
                        SGGame.Instance.GotoParent(callBack);

                    }
                    else if (_config.UIViewType == UIViewType.Window.GetHashCode())
                    {
                        go.GetComponent<AorWindowBase>().Close(callBack);
                    }
                    //TopUI窗口处理
                    else if (_config.UIViewType == UIViewType.TopWindow.GetHashCode())
                    {
                        go.GetComponent<AorWindowBase>().Close(callBack);
                    }

                }
                else
                {
                    // A destroyed window's entry is dropped right away, because its close event
                    // will not remove it.
                    _windowDic.Remove(type.ToString());
                }
            }



            return go;
        }


        //获取Stage中相应的配置
        //如果配置表中未找到类型相同的passType
        //那么该stage将无法完成跳转
        public StageConfig GetStageConfig(string ParentComponent)
        {
            // Logs an error and returns null for unknown names. Callers that read the result
            // without checking it need the name to exist.
            if (!_stageConfigDic.ContainsKey(ParentComponent))
            {
                HonorCore.Log.Error("StageConfig中未找到名为" + ParentComponent + "的界面!!!");
                return null;
            }
            return _stageConfigDic[ParentComponent];
        }
        
        //获取当前阶段窗口信息
        public Stack<WindowInfo> GetCurrentStageWindowInfo(string stageName)
        {
            // Returns the live stack, with the top entry being the frontmost window, or null if
            // the stage has none.
            if(_stageAndWindowDic.ContainsKey(stageName))
                return _stageAndWindowDic[stageName];
            return null; 
        }

        //获取参数
        public object[] GetStartArgs(Def.eWindowType type, GameObject go = null)
        {
            // For Window and TopWindow types the window must currently be recorded, because
            // FindWindow returns null otherwise.
            object[] args = null;
            StageConfig _config = GetStageConfig(type.ToString());
            if (null == _config)
            {
                return args;
            }
            //设置类型处理
            if (_config.UIViewType == UIViewType.StageWindow.GetHashCode())
            {
                args = SGGame.Instance.GetPassData(type.ToString());
            }
            else if (_config.UIViewType == UIViewType.Window.GetHashCode())
            {
                AorWindowBase _models = FindWindow(type, null).GetComponent<AorWindowBase>();
                args = _models.StartArgs;
            }
            //TopUI窗口处理
            else if (_config.UIViewType == UIViewType.TopWindow.GetHashCode())
            {
                AorWindowBase _models = FindWindow(type, null).GetComponent<AorWindowBase>();
                args = _models.StartArgs;
            }

            return args;
        }
        
        //打开窗口设置背景图片
        private void _ModifyImageAlpha(WindowInfo info, bool enable, bool isNoUseBg)
        {
            // The window root's Graphic serves as the dim background behind the window.
            if (null == info.go)
                return;
          
            //判断是否为异形屏，如果是异形屏，当前UI全部采用4000大小的黑色mask,保证黑边效果
            AorUIManager tAor = Main.Inst.GetManager<AorUIManager>();
            //是否是异形屏判定
            if (tAor.IsNotchScreen)
            {
                Graphic _image = info.go.GetComponent<Graphic>();
               
                if (null != _image)
                {
                    _image.enabled = false;
                    _SetIphoneBG(info, enable, isNoUseBg);
                }
            }
            else
            {
                Graphic _image = info.go.GetComponent<Graphic>();
                if (null != _image)
                {
                    // Without a notch, the root Graphic is switched on or off directly.
                    // ColorTools.Mask is used when the window uses a background, and IMG_Mask when
                    // its UseBackType is NotUse.
                    _image.enabled = enable;
                    //isNoUseBg 是ture则使用灰色的bg
                    if (!isNoUseBg)
                        _image.color = ColorTools.Mask;
                    else
                        _image.color = ColorTools.IMG_Mask;
                }
            }
        }

        //处理异形机型，窗口背后的黑色mask处理
        private void _SetIphoneBG(WindowInfo info, bool enable, bool isAddColor)
        {
            // isAddColor receives isNoUseBg. The child is created once and found by name on later
            // calls, and on disabling it is only deactivated.
            if (enable)
            {
                Transform t_BG = info.go.transform.Find("ShowWindowAddBG");
                //如果无黑边，添加黑边坐标
                if (t_BG == null)
                {
                    GameObject t_BGobj = new GameObject("ShowWindowAddBG");
                    RectTransform t_rect = t_BGobj.AddComponent<RectTransform>();
                    // 4000 by 4000 units, so the child extends past the screen edges, including
                    // the notch area.
                    t_rect.sizeDelta = new Vector2(4000, 4000);

                    //当UI为透明窗口时，显示的黑边也为无色过度的横条，当UI为一般遮罩窗口时，黑边也是同样的Mask显示
                    if (isAddColor)
                    { 
                        t_BGobj.AddComponent<AorImage>().color = ColorTools.Mask;
                    }
                    else
                    {
                        t_BGobj.AddComponent<MaskImage>();
                    }

                    t_rect.SetParent(info.go.transform, false);
                    // Placed as the first child, so Unity UI draws it behind the window's other
                    // children.
                    t_rect.SetAsFirstSibling();
                }
                else
                {
                    t_BG.gameObject.SetActive(enable);
                }
                return;
            }

            Transform t_ActiveBG = info.go.transform.Find("ShowWindowAddBG");
            if (t_ActiveBG != null)
            {
                t_ActiveBG.gameObject.SetActive(enable);
            }
        }

        //获得stack中最上层的使用背景遮罩的窗口，或者是处于activeState = HidePreAll的窗口
        public WindowInfo GetHeadUseBackOrHidePreAllWindow(Stack<WindowInfo> stack)
        {
            // Scans the stack top first and returns the first window that uses a background or
            // hides everything below it. Returns null for a null stack or when no entry matches.
            if (null == stack)
            {
                return null;
            }

            int useBackType = Def.UseBackType.NotUse.GetHashCode();
            int hideType = UIHideType.HidePreAll.GetHashCode();

            var _tmpWinInfo = stack.ToArray();

            for (int i = 0; i < _tmpWinInfo.Length; i++)
            {
                if (_tmpWinInfo[i].config.UseBackType != useBackType || _tmpWinInfo[i].config.HideType == hideType)
                    return _tmpWinInfo[i];
            }

            return null;
        }

        /// <summary>
        /// Starts at 1, so the first entry of the list is never hidden. Entries with a window
        /// component go through ShowActive, and the others through SetActive.
        /// </summary>
        public void SetActiveByAllStageAndWindowList(bool isActive)
        {
            for (int i = 1; i < _stageAndWindowList.Count; i++)
            {
                //解决点击界面同时长按会出现的窗口冲突问题
                if (_stageAndWindowList[i].go == null)
                    continue;
                if (_stageAndWindowList[i].window != null)
                {
                    _stageAndWindowList[i].window.ShowActive(isActive);
                }
                else
                {
                    _stageAndWindowList[i].go.SetActive(isActive);
                }
            }
        }

        /// <summary>
        /// The start is clamped to the range 1 to Count, and a start past the end leaves the loop
        /// empty. Unlike SetActiveByAllStageAndWindowList, this calls SetActive even when a window
        /// component exists.
        /// </summary>
        public void SetActiveByStageAndWindowList(int startIndex, bool isActive)
        {
            int length = _stageAndWindowList.Count;
            if (startIndex < 1)
            {
                startIndex = 1;
            }
            if (startIndex > (length - 1))
            {
                startIndex = length;
            }

            for (int i = startIndex; i < length; i++)
            {
                if (_stageAndWindowList[i].go == null)
                    continue;
                _stageAndWindowList[i].go.SetActive(isActive);
            }
        }

        /// <summary>
        /// Returns the index of the last HidePreAll entry, or -1. GetHashCode on an int returns the
        /// int itself, so the comparison is a plain value check.
        /// </summary>
        public int GetHeadHideTypeIndexByStageAndWindowList()
        {
            int hideType = UIHideType.HidePreAll.GetHashCode();
            for (int i = _stageAndWindowList.Count - 1; i > -1; i--)
            {
                if (_stageAndWindowList[i].config.HideType == hideType.GetHashCode())
                {
                    return i;
                }
            }
            return -1;
        }

        //判断主菜单无其他窗口界面显示，而场景发生了移动的情况
        public bool IsMainUIOnlyAndNoMainSceneMove()
        {
            // True only when the main page is the current stage and at most one non-overlay entry
            // remains on its stack, and the camera is not moving, and the scene has loaded.
            // Example: the stack [FloatTipWindow, TS_MainPage] gives a count of 2 - 1 = 1.
            bool result = false;
            if (_stageAndWindowDic.ContainsKey(Def.eWindowType.TS_MainPage.ToString()) && this._currentStage == Def.eWindowType.TS_MainPage)
            {
                int windowCount = _stageAndWindowDic[Def.eWindowType.TS_MainPage.ToString()].Count;
                var _tmpWinInfo = _stageAndWindowDic[Def.eWindowType.TS_MainPage.ToString()].ToArray();
                for (int i = 0; i < _tmpWinInfo.Length; i++)
                {
                    if (IsLucencyWindow(_tmpWinInfo[i]))
                    {
                        windowCount--;
                    }
                }
                result = this._currentStage == Def.eWindowType.TS_MainPage && windowCount <= 1 && !MainSceneView.IsInCameraMove &&
                         MainGameController.IsSceneLoadFinish;
            }
            return result;
        }
        /// <summary>
        /// _uiName为RootUI的ID名称
        /// </summary>
        /// <param name="_uiName"></param>
        /// <returns></returns>
        public bool InShowUI(string _uiName)
        {
            // The indexer throws KeyNotFoundException when the current stage has no stack.
            Stack<WindowInfo> windowStack = _stageAndWindowDic[this.CurrentStage.ToString()];
            var _tmpWinInfo = windowStack.ToArray();

            foreach (var win in _tmpWinInfo)
            {
                // Only the topmost non-overlay entry is compared. Any other name at that position
                // gives false.
                if (!IsLucencyWindow(win))
                {
                    if (win.window.name.Equals(_uiName))
                        return true;
                    return false; 
                }

            }
            return false;
        }

        /// <summary>
        /// 判断主界面是否还在
        /// </summary>
        /// <returns></returns>
        public bool ContainMainUI()
        {
            // True while the main page's stack is recorded. That stack is removed only when the
            // main page's own close event arrives.
            return _stageAndWindowDic.ContainsKey(Def.eWindowType.TS_MainPage.ToString());
        }


        //释放资源
        public void Dispose()
        {
            //删除全局事件
            AppMain.Instance.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            // The handlers are removed before any windows are destroyed, so events raised
            // afterwards no longer reach this instance.
            AppMain.Instance.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, _OnUIClosed);

            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIClosed, _OnUIClosed);
            Main.Inst.GlobalEvent.RemoveEvent(GameEvent.SG_OnUIOpened, OnUIOpened);
            Main.Inst.Game.GuiStackManager.RemoveEvent(GameEvent.SGS_TreeNodeChange, _OnTreeNodeChange);

            Main.Inst.GlobalEvent.RemoveEvent(eName.OnEscClicked, _OnEscClicked);

            // Only TopWindows are destroyed here. Other window objects are left in the scene, and
            // just their records are cleared below.
            CloseAllWindowImmediate(UIViewType.TopWindow);

            _windowDic.Clear();

            _stageConfigDic.Clear();

            _stageAndWindowDic.Clear();

            _openningList.Clear();

            _stageAndWindowList.Clear();

            GameObject.DestroyImmediate(_showWindowManager);

            // The next access to Instance builds a new manager, registers its events and reloads
            // the configs.
            _instance = null;
        }
    }
}
