using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GameLib;
using GameServer;
using HonorCore.Net;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Runs the client as the host does (Main on a GameObject, frames of the Unity stand-in's loop)
    /// against the game-server stand-in, started once in this process on the port of its settings
    /// (the port the server list names, which must be free). Each boot starts from a clean engine.
    /// </summary>
    public static class StartFixture
    {
        private static readonly object _lock = new object();
        private static ReplyServer _server;

        /// <summary>The exit code of the last Play.</summary>
        public static int LastExit;

        /// <summary>
        /// Plays the game as `dotnet run --project Start -- ARGS` does (an account, then the
        /// player's steps) until the last step has settled; returns the host's log.
        /// </summary>
        public static string Play(params string[] args)
        {
            StartServer();
            Shutdown();
            StringWriter log = new StringWriter();
            Start.Program.Log = log;
            try
            {
                LastExit = Start.Program.Play(args, true);
            }
            finally
            {
                Start.Program.Log = Console.Out;
            }
            return log.ToString();
        }

        /// <summary>Starts the game-server stand-in once, on the port of its settings.</summary>
        public static void StartServer()
        {
            lock (_lock)
            {
                if (_server == null)
                {
                    string dir = AppContext.BaseDirectory;
                    _server = ReplyServer.Start(ReplyServer.ReadPort(Path.Combine(dir, "settings.txt")), Path.Combine(dir, "replies.txt"));
                }
            }
        }

        /// <summary>Stops the game-server stand-in (the next StartServer starts it again).</summary>
        public static void StopServer()
        {
            lock (_lock)
            {
                if (_server != null)
                {
                    _server.Stop();
                    _server = null;
                }
            }
        }

        /// <summary>Boots Main (with the saved server history, when given) and waits for the login page.</summary>
        public static void BootToLogin(string serverHistory = null)
        {
            StartServer();
            Shutdown();
            if (serverHistory != null)
            {
                PlayerPrefs.SetString("HistoryServer", serverHistory);
            }
            new GameObject("Main").AddComponent<GameLib.Main>();
            Assert.True(RunUntil(() => LoginController.isThisOpen), "the login page did not open");
        }

        /// <summary>Types the account into the login page's name field and presses its start button.</summary>
        public static void Login(string account)
        {
            LoginPage().Find("root/InputID").GetComponent<AorInputField>().text = account;
            Press(Def.eWindowType.TS_LoginPage, "root/StartGameBtn");
        }

        /// <summary>Presses the button at the path in the window, as a player would.</summary>
        public static void Press(Def.eWindowType window, string button)
        {
            GameObject.Find(window.ToString()).transform.Find(button).GetComponent<AorButton>().OnPointerClick(new PointerEventData(EventSystem.current));
        }

        public static Transform LoginPage()
        {
            return GameObject.Find(Def.eWindowType.TS_LoginPage.ToString()).transform;
        }

        /// <summary>
        /// Runs frames until done() (checked before each), for at most 20 seconds of wall time: the
        /// server's replies come on the connection's own thread.
        /// </summary>
        public static bool RunUntil(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > 20)
                {
                    return false;
                }
                EngineLoop.Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>The window is open and started (its buttons answer).</summary>
        public static bool IsStarted(Def.eWindowType window)
        {
            GameObject go = GameObject.Find(window.ToString());
            return go != null && go.GetComponent<AorWindowBase>().isStarted;
        }

        /// <summary>The text of the pop-up box, once one is open and shown.</summary>
        public static string PopText()
        {
            if (!IsStarted(Def.eWindowType.PopWindow))
            {
                return null;
            }
            return GameObject.Find(Def.eWindowType.PopWindow.ToString()).transform.Find("root/Lbl_Content").GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>
        /// Ends the last run: the game's own logout cleanup (Main.ReleaseData: the models, window
        /// manager, pop-ups, requests, timers and guide that the game keeps in statics), the
        /// connections closed, the Main object destroyed (its windows' and behaviours' OnDestroy
        /// run), and the engine drops every object.
        /// </summary>
        private static void Shutdown()
        {
            if (GameLib.Main.Inst != null && GameLib.Main.Inst.Game != null)
            {
                GameLib.Main.Inst.ReleaseData();
                DataAccess.getInstance().clear();
                ConnectManager.Instance().factory.DisposeAllConnects();
                UnityEngine.Object.Destroy(GameLib.Main.Inst.gameObject);
                EngineLoop.Frame();
                ShowWindowManager.Instance.Dispose();
            }
            EngineLoop.Reset();
        }
    }
}
