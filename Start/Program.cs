// The host's part of the game (what the Unity player does): makes the GameObject with GameLib.Main
// and runs its frames at the game's frame rate until the game quits, logging the windows that
// open and close, the pop-up texts and the requests to the game server. An account name given as
// the first argument is typed into the login page's name field and its start button pressed, as a
// player would; for an account without a role, the role shown on the role-select page is taken.
using System;
using System.Diagnostics;
using System.Threading;
using GameLib;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.Game;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string account = args.Length > 0 ? args[0] : null;
            bool chooseRole = false;
            string popText = null;
            Console.WriteLine("Start: creating the GameObject with Main");
            new GameObject("Main").AddComponent<GameLib.Main>();
            bool listening = false;
            Stopwatch clock = Stopwatch.StartNew();
            double due = 0;
            while (!EngineLoop.QuitRequested)
            {
                EngineLoop.Frame();
                if (!listening && AppMain.IsInited)
                {
                    listening = true;
                    Listen();
                }
                if (account != null && LoginController.isThisOpen)
                {
                    Login(account);
                    account = null;
                    chooseRole = true;
                }
                if (chooseRole && IsStarted(Def.eWindowType.RoleSelectPage))
                {
                    Press(Def.eWindowType.RoleSelectPage, "Btn_Sure");
                    chooseRole = false;
                }
                string text = PopText();
                if (text != popText && text != null)
                {
                    Console.WriteLine("Start: pop-up: " + text);
                }
                popText = text;
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                due += 1000.0 / rate;
                int wait = (int)(due - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            }
            Console.WriteLine("Start: the game quit");
            return 0;
        }

        /// <summary>Logs the windows that open and close, the requests, their replies and a lost connection.</summary>
        private static void Listen()
        {
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, (object[] e) => Console.WriteLine("Start: window open: " + e[0]));
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, (object[] e) => Console.WriteLine("Start: window closed: " + e[0]));
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Access, (object[] e) => Console.WriteLine("Start: request " + ((ErlKVMessage)e[0]).Cmd));
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Receive, (object[] e) => Console.WriteLine("Start: reply to " + ((ErlKVMessage)e[0]).Cmd));
            ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.OnDisconnected, (object[] e) => Console.WriteLine("Start: disconnected"));
        }

        /// <summary>Types the account name into the login page and presses its start button.</summary>
        private static void Login(string account)
        {
            GameObject.Find(Def.eWindowType.TS_LoginPage.ToString()).transform.Find("root/InputID").GetComponent<AorInputField>().text = account;
            Console.WriteLine("Start: account " + account + " typed");
            Press(Def.eWindowType.TS_LoginPage, "root/StartGameBtn");
        }

        /// <summary>The window is open and started (its buttons answer).</summary>
        private static bool IsStarted(Def.eWindowType window)
        {
            GameObject go = GameObject.Find(window.ToString());
            return go != null && go.GetComponent<AorWindowBase>().isStarted;
        }

        /// <summary>The text of the pop-up box, once one is shown.</summary>
        private static string PopText()
        {
            if (!IsStarted(Def.eWindowType.PopWindow))
            {
                return null;
            }
            return GameObject.Find(Def.eWindowType.PopWindow.ToString()).transform.Find("root/Lbl_Content").GetComponent<Text>().text;
        }

        /// <summary>Presses the button at the path in the window, as a player would.</summary>
        private static void Press(Def.eWindowType window, string button)
        {
            Console.WriteLine("Start: " + window + ": " + button + " pressed");
            GameObject.Find(window.ToString()).transform.Find(button).GetComponent<AorButton>().OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }
}
