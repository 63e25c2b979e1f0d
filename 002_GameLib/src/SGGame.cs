using System.Collections.Generic;
using BattleSystem;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net.Erl;
using HonorCore.Set;
using HonorFore.App;
using HonorFore.Game;
using HonorFore.GUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLib
{
    /// <summary>
    /// The game that Main creates: it keeps the path of stage windows from the root view to the one
    /// shown, switches stages through the StageManager one switch at a time, holds the data passed
    /// to a stage when it opens, and the state of the battle being shown.
    /// </summary>
    public class SGGame
    {
        public static SGGame Instance { get; private set; }

        /// <summary>
        /// Raw battle data from the server; the battle stage builds _battleData from it.
        /// </summary>
        public static ErlArray battleDataErlArray;
        public static BattleData _battleData;
        /// <summary>
        /// Debug orders replayed by the battle when it starts; null for a normal battle.
        /// </summary>
        public static List<string> battleDebugCmd;
        /// <summary>
        /// True while a recorded battle is replayed instead of fought.
        /// </summary>
        public static bool isBattleReport;
        /// <summary>
        /// Result of the replayed battle: 0 won, 1 lost.
        /// </summary>
        public static int ReportBattleRet;
        /// <summary>
        /// Where the result windows go after a battle, and the mail uid for NewSpaperType.Mail.
        /// </summary>
        public static NewSpaperType jumpType = NewSpaperType.None;
        public static long jumpArgs;

        /// <summary>
        /// Events of the stage path: SGS_TreeNodeChange and OpenStageWindwos with the
        /// DictionaryExpand of the nodes that open (true) and close (false), from the root down,
        /// OnResetRoot with the new root, GUI_CLOSED with the name of a stage that left the path.
        /// </summary>
        public EventListeners GuiStackManager { get; private set; }

        public EventSystem eventSystem { get; private set; }

        private List<GUIStackComponent> _path = new List<GUIStackComponent>();
        private Dictionary<string, GUIStackComponent> _nodes = new Dictionary<string, GUIStackComponent>();
        private Dictionary<string, object[]> _passData = new Dictionary<string, object[]>();
        private Queue<CallBack> _pendingSwitch = new Queue<CallBack>();
        private CallBack _switchFinish;
        private bool _isSwitching;

        public SGGame()
        {
            Instance = this;
            GuiStackManager = new EventListeners();
            GameObject go = GameObject.Find("EventSystem");
            if (go == null)
            {
                go = new GameObject("EventSystem");
            }
            eventSystem = go.GetComponent<EventSystem>();
            if (eventSystem == null)
            {
                eventSystem = go.AddComponent<EventSystem>();
            }
        }

        /// <summary>
        /// Called once the client has set up: the login page becomes the root view, and the net
        /// tips (the waiting mask, reconnects and error replies) go on top.
        /// </summary>
        public void Start()
        {
            CreateRootView(Def.eWindowType.TS_LoginPage.ToString(), true);
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.GameNetTips);
            AppMain.Instance.GlobalEvent.DispatchEvent(GameEvent.GAME_INIT);
        }

        /// <summary>
        /// A requested switch waits until the running one has finished; one starts per tick.
        /// </summary>
        public void Update()
        {
            if (!_isSwitching && _pendingSwitch.Count > 0)
            {
                _pendingSwitch.Dequeue()();
            }
        }

        /// <summary>
        /// Makes the stage the only one on the path. With closeOthers the stages on the old path
        /// close; otherwise they stay as they are.
        /// </summary>
        public void CreateRootView(string rootName, bool closeOthers, CallBack callBack = null)
        {
            Switch(() =>
            {
                GUIStackComponent root = GetNode(rootName);
                List<GUIStackComponent> path = new List<GUIStackComponent>();
                path.Add(root);
                SwitchPath(path, closeOthers, callBack);
                GuiStackManager.DispatchEvent(GameEvent.OnResetRoot, root);
            });
        }

        /// <summary>
        /// Opens a stage. With setRoot it becomes the root of a new path; a stage already on the
        /// path is gone back to, closing the ones above it; any other is opened above the current
        /// one. callBack runs when the stages have switched.
        /// </summary>
        public void Goto(string parentComponent, bool setRoot, CallBack callBack = null)
        {
            if (setRoot)
            {
                CreateRootView(parentComponent, true, callBack);
                return;
            }
            Switch(() =>
            {
                GUIStackComponent node = GetNode(parentComponent);
                List<GUIStackComponent> path = new List<GUIStackComponent>(_path);
                int index = path.IndexOf(node);
                if (index >= 0)
                {
                    path.RemoveRange(index + 1, path.Count - index - 1);
                }
                else
                {
                    path.Add(node);
                }
                SwitchPath(path, true, callBack);
            });
        }

        /// <summary>
        /// Closes the shown stage and goes back to the one below it. The root is never closed; the
        /// callback then runs at once.
        /// </summary>
        public void GotoParent(CallBack callBack = null)
        {
            Switch(() =>
            {
                if (_path.Count < 2)
                {
                    _isSwitching = false;
                    if (callBack != null)
                    {
                        callBack();
                    }
                    return;
                }
                List<GUIStackComponent> path = new List<GUIStackComponent>(_path);
                path.RemoveAt(path.Count - 1);
                SwitchPath(path, true, callBack);
            });
        }

        public void SavePassData(string parentComponent, object[] args)
        {
            _passData[parentComponent] = args;
        }

        /// <summary>
        /// The arguments given when the stage was last opened, or null.
        /// </summary>
        public object[] GetPassData(string parentComponent)
        {
            object[] args;
            _passData.TryGetValue(parentComponent, out args);
            return args;
        }

        /// <summary>
        /// The StageManager reports that every stage of the switch has opened and closed.
        /// </summary>
        public void OnStageSwitchFinish()
        {
            _isSwitching = false;
            CallBack finish = _switchFinish;
            _switchFinish = null;
            if (finish != null)
            {
                finish();
            }
        }

        /// <summary>
        /// A loading window has closed: the callbacks waiting for it run.
        /// </summary>
        public void OnReceiceLoadingFinish()
        {
            StageManager stageManager = AppMain.Instance.GetManager<StageManager>();
            if (stageManager != null)
            {
                stageManager.OnReceiveLoadingComplete();
            }
        }

        /// <summary>
        /// Logout: the session's data goes. The stage path stays, so the next root view closes
        /// the stages still open.
        /// </summary>
        public void OnDispose()
        {
            _passData.Clear();
            _pendingSwitch.Clear();
            _switchFinish = null;
            _isSwitching = false;
            isBattleReport = false;
            battleDataErlArray = null;
            _battleData = null;
            battleDebugCmd = null;
            jumpType = NewSpaperType.None;
        }

        private void Switch(CallBack start)
        {
            if (_isSwitching)
            {
                _pendingSwitch.Enqueue(start);
                return;
            }
            _isSwitching = true;
            start();
        }

        private GUIStackComponent GetNode(string name)
        {
            GUIStackComponent node;
            if (!_nodes.TryGetValue(name, out node))
            {
                node = new GUIStackComponent(name);
                _nodes.Add(name, node);
            }
            return node;
        }

        /// <summary>
        /// Sends the nodes of the new path (open, from the root down) followed by the nodes that
        /// left the old one (closed when closeOld), then makes the new path current.
        /// </summary>
        private void SwitchPath(List<GUIStackComponent> path, bool closeOld, CallBack callBack)
        {
            DictionaryExpand<GUIStackComponent, bool> change = new DictionaryExpand<GUIStackComponent, bool>();
            for (int i = 0; i < path.Count; i++)
            {
                change.Add(path[i], true);
            }
            List<GUIStackComponent> left = new List<GUIStackComponent>();
            for (int i = _path.Count - 1; i >= 0; i--)
            {
                if (!path.Contains(_path[i]))
                {
                    left.Add(_path[i]);
                    if (closeOld)
                    {
                        change.Add(_path[i], false);
                    }
                }
            }
            _path = path;
            _switchFinish = callBack;
            GuiStackManager.DispatchEvent(GameEvent.SGS_TreeNodeChange, change);
            GuiStackManager.DispatchEvent(GameEvent.OpenStageWindwos, change);
            for (int i = 0; i < left.Count; i++)
            {
                GuiStackManager.DispatchEvent(GameEvent.GUI_CLOSED, left[i].Name);
            }
        }
    }
}
