// The host's part of the game (what the Unity player does): makes the GameObject with GameLib.Main
// and runs its frames at the game's frame rate until the game quits, logging the windows that
// open and close, the pop-up and tip texts, the requests to the game server, its replies and
// pushes. An account name given as the first argument is typed into the login page's name field
// and its start button pressed, as a player would; for an account without a role, the role shown
// on the role-select page is taken. Each further argument is a step the player takes, once the
// step before has settled (see Step); so is each line typed while the game runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GameLib;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.Game;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    public static class Program
    {
        /// <summary>Frames in a row with the step's window started and no waiting request before the step is taken.</summary>
        private const int QuietFrames = 5;

        /// <summary>Seconds a step waits for its window (and the requests before it) at most.</summary>
        private const double StepWaitSeconds = 30;

        /// <summary>Until when (the game's real time) the last wait step holds the next step back.</summary>
        private static double waitUntil;

        /// <summary>Frames a drag takes from its start to its drop.</summary>
        private const int DragFrames = 10;

        /// <summary>The player's input for each frame of a drag under way.</summary>
        private static readonly Queue<Action> dragging = new Queue<Action>();

        /// <summary>Where the host writes its log (the console; a test may read it).</summary>
        public static TextWriter Log = Console.Out;

        /// <summary>The pop-up and tip windows (their names begin with Pop or hold Tip).</summary>
        private static readonly string[] TipWindows = Array.FindAll(Enum.GetNames(typeof(Def.eWindowType)), w => w.StartsWith("Pop") || w.Contains("Tip"));

        /// <summary>The steps typed on the standard input while the game runs.</summary>
        private static readonly ConcurrentQueue<string> Typed = new ConcurrentQueue<string>();

        private static int waiting;
        private static readonly Dictionary<Component, string> shownTips = new Dictionary<Component, string>();

        /// <summary>Plays the arguments' steps, then each step typed on the standard input, one a line.</summary>
        public static int Main(string[] args)
        {
            new Thread(() =>
            {
                for (string line = Console.ReadLine(); line != null; line = Console.ReadLine())
                {
                    if (line.Trim().Length > 0)
                    {
                        Typed.Enqueue(line.Trim());
                    }
                }
            }) { IsBackground = true }.Start();
            return Play(args, false);
        }

        /// <summary>
        /// Runs the game with the account and steps of the arguments (after --teach, when the game
        /// teaches). With endAfterSteps it
        /// returns once the last step has settled; otherwise it runs until the game quits.
        /// Returns 1 when a step's window or path isn't there.
        /// </summary>
        public static int Play(string[] args, bool endAfterSteps)
        {
            // --teach first: the game teaches (Main's IsShowTeach, which Unity's scene sets): a role's newbie guide runs.
            bool teach = args.Length > 0 && args[0] == "--teach";
            args = teach ? args.Skip(1).ToArray() : args;
            string account = args.Length > 0 && !IsStep(args[0]) ? args[0] : null;
            Queue<string> steps = new Queue<string>(args);
            if (account != null)
            {
                steps.Dequeue();
            }
            bool chooseRole = false;
            bool loggingIn = false;
            bool listening = false;
            int quiet = 0;
            Stopwatch stepClock = Stopwatch.StartNew();
            waiting = 0;
            shownTips.Clear();
            waitUntil = 0;
            dragging.Clear();
            Say("Start: creating the GameObject with Main");
            new GameObject("Main").AddComponent<GameLib.Main>().SetIsShowTeach(teach);
            Stopwatch clock = Stopwatch.StartNew();
            double due = 0;
            try
            {
                // The player's input of a loop goes into the next frame, as Unity hands it on in its Update.
                Action input = null;
                bool stepFailed = false;
                while (!EngineLoop.QuitRequested)
                {
                    EngineLoop.Frame(input);
                    input = dragging.Count > 0 ? dragging.Dequeue() : null;
                    if (stepFailed)
                    {
                        return 1;
                    }
                    if (!listening && AppMain.IsInited)
                    {
                        listening = true;
                        Listen(true);
                    }
                    // The game's logout (Main.ReleaseData) drops the requests still waiting and clears
                    // the app-wide events, Start's among them.
                    if (listening && !AppMain.Instance.GlobalEvent.ContainsEvent(GameEvent.SG_OnUIOpened, OnOpened))
                    {
                        waiting = 0;
                        ListenApp();
                    }
                    if (account != null && LoginController.isThisOpen)
                    {
                        string name = account;
                        input += () => Login(name);
                        account = null;
                        chooseRole = true;
                        loggingIn = true;
                        stepClock.Restart();
                    }
                    if (chooseRole && IsStarted(Def.eWindowType.RoleSelectPage.ToString()))
                    {
                        input += () => Press(Def.eWindowType.RoleSelectPage.ToString(), "Btn_Sure");
                        chooseRole = false;
                    }
                    // The login has settled once the main page is up, or a pop-up answers it.
                    loggingIn = loggingIn && !IsStarted(Def.eWindowType.TS_MainPage.ToString()) && !IsStarted(Def.eWindowType.PopWindow.ToString());
                    LogTips();
                    string typed;
                    if (steps.Count == 0 && !endAfterSteps && Typed.TryDequeue(out typed))
                    {
                        steps.Enqueue(typed);
                        stepClock.Restart();
                    }
                    // A pop-up shown while a request waits (a lost connection) is for the player to answer.
                    quiet = (waiting > 0 && !IsStarted(Def.eWindowType.PopWindow.ToString())) || (steps.Count > 0 && !Ready(steps.Peek())) || Time.realtimeSinceStartup < waitUntil || dragging.Count > 0 ? 0 : quiet + 1;
                    if (steps.Count > 0 && account == null && !loggingIn && quiet >= QuietFrames)
                    {
                        string step = steps.Dequeue();
                        input += () => stepFailed = !Step(step);
                        quiet = 0;
                        stepClock.Restart();
                    }
                    else if ((steps.Count > 0 || endAfterSteps) && stepClock.Elapsed.TotalSeconds > StepWaitSeconds)
                    {
                        string step = steps.Count > 0 ? steps.Peek() : "(the last)";
                        Say("Start: step " + step + ": " + (account != null || loggingIn ? "the login did not settle" : waiting > 0 ? "a request is still waiting for its reply" : "the window " + WindowOf(step) + " is not open"));
                        return 1;
                    }
                    else if (endAfterSteps && steps.Count == 0 && account == null && !loggingIn && quiet >= QuietFrames)
                    {
                        return 0;
                    }
                    int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                    due += 1000.0 / rate;
                    int wait = (int)(due - clock.ElapsedMilliseconds);
                    if (wait > 0)
                    {
                        Thread.Sleep(wait);
                    }
                }
            }
            finally
            {
                if (listening)
                {
                    Listen(false);
                }
            }
            Say("Start: the game quit");
            return 0;
        }

        private static void Say(string line)
        {
            Log.WriteLine(line);
        }

        /// <summary>An argument that is a step, not an account name.</summary>
        private static bool IsStep(string arg)
        {
            return arg.Contains("/") || arg.EndsWith("?") || arg.StartsWith("key:") || arg.StartsWith("wait:");
        }

        /// <summary>The window a step acts in (none for a key or a wait).</summary>
        private static string WindowOf(string step)
        {
            if (step.StartsWith("key:") || step.StartsWith("wait:"))
            {
                return null;
            }
            int end = step.IndexOfAny(new[] { '/', '?', '@', '=', '>' });
            return end < 0 ? step : step.Substring(0, end);
        }

        /// <summary>No loading screen is up, and the step's window is open and started (a key needs none).</summary>
        private static bool Ready(string step)
        {
            string window = WindowOf(step);
            return GameObject.Find(Def.eWindowType.LoadingWindow.ToString()) == null && GameObject.Find(Def.eWindowType.MapLoadingView.ToString()) == null
                && (window == null || IsStarted(window));
        }

        /// <summary>
        /// Takes one step: key:Name presses the key for a frame; Window? prints the texts shown in
        /// the window; Window/path=text types the text into the input field at the path;
        /// Window/path presses the button or toggle at the path (Window/ the window itself);
        /// Window/path@x,y taps it at that point of the screen, Window/path@Object/path over that
        /// object of the scene; Window/path>TARGET drags it (see Drag). False when the path isn't there.
        /// </summary>
        private static bool Step(string step)
        {
            double seconds;
            if (step.StartsWith("wait:"))
            {
                if (!double.TryParse(step.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Say("Start: step " + step + ": not a number of seconds");
                    return false;
                }
                // The player waits: the game's timers run on for that long before the next step.
                waitUntil = Time.realtimeSinceStartup + seconds;
                Say("Start: waiting " + step.Substring(5) + " s");
                return true;
            }
            if (step.StartsWith("key:"))
            {
                KeyCode key;
                if (!Enum.TryParse(step.Substring(4), out key))
                {
                    Say("Start: step " + step + ": no key " + step.Substring(4));
                    return false;
                }
                Say("Start: key " + key + " pressed");
                EngineLoop.PressKey(key);
                return true;
            }
            string window = WindowOf(step);
            Transform root = GameObject.Find(window).transform;
            if (step == window + "?")
            {
                Say("Start: " + window + " shows:");
                List<KeyValuePair<Component, string>> texts = new List<KeyValuePair<Component, string>>();
                Texts(root, window, texts);
                texts.ForEach(t => Say("  " + t.Value));
                return true;
            }
            int eq = step.IndexOf('=');
            if (eq < 0 && step.Contains(">"))
            {
                return Drag(step, root, window);
            }
            int at = eq < 0 ? step.IndexOf('@') : -1;
            int end = eq >= 0 ? eq : at >= 0 ? at : step.Length;
            string path = end > window.Length ? step.Substring(window.Length + 1, end - window.Length - 1) : "";
            Transform target = path.Length == 0 ? root : Child(root, path);
            if (target == null)
            {
                Say("Start: step " + step + ": no " + path + " shown in " + window);
                return false;
            }
            PointerEventData tap = new PointerEventData(EventSystem.current);
            if (at >= 0 && !Aim(step.Substring(at + 1), tap))
            {
                Say("Start: step " + step + ": nothing to tap at " + step.Substring(at + 1));
                return false;
            }
            try
            {
                if (eq >= 0)
                {
                    InputField field = Shown<InputField>(target);
                    if (field == null)
                    {
                        Say("Start: step " + step + ": " + path + " in " + window + " is not an input field");
                        return false;
                    }
                    // Each character typed goes through the field's check, as Unity's input field does.
                    string typed = "";
                    foreach (char c in step.Substring(eq + 1))
                    {
                        char kept = field.onValidateInput == null ? c : field.onValidateInput(typed, typed.Length, c);
                        typed += kept == 0 ? "" : kept.ToString();
                    }
                    field.text = typed;
                    field.onEndEdit.Invoke(field.text);
                    Say("Start: " + window + ": " + path + " typed: " + field.text);
                    return true;
                }
                IPointerClickHandler button = Shown<IPointerClickHandler>(target);
                if (button == null)
                {
                    Say("Start: step " + step + ": " + path + " in " + window + " is not a button");
                    return false;
                }
                Say("Start: " + window + ": " + path + (at >= 0 ? " tapped at " + step.Substring(at + 1) : " pressed"));
                button.OnPointerClick(tap);
            }
            catch (Exception e)
            {
                // As Unity does with a script's exception: it is logged and the game goes on.
                UnityEngine.Debug.LogException(e);
            }
            return true;
        }

        /// <summary>
        /// The shown child at the path (names of existing children; nothing is made); name#N is
        /// the Nth shown child of that name.
        /// </summary>
        private static Transform Child(Transform root, string path)
        {
            Transform current = root;
            foreach (string part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#');
                int nth;
                string name = part;
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out nth))
                {
                    name = part.Substring(0, hash);
                }
                else
                {
                    nth = 1;
                }
                Transform next = null;
                for (int i = 0; i < current.childCount && next == null; i++)
                {
                    Transform child = current.GetChild(i);
                    if (child.name == name && child.gameObject.activeInHierarchy && --nth == 0)
                    {
                        next = child;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// Where a tap lands: "x,y" is a point of the screen; a path of objects (the first a root
        /// object of the scene) is the object under the finger, which the physics ray then hits.
        /// </summary>
        private static bool Aim(string where, PointerEventData tap)
        {
            string[] xy = where.Split(',');
            float x, y;
            if (xy.Length == 2 && float.TryParse(xy[0], out x) && float.TryParse(xy[1], out y))
            {
                tap.position = new Vector2(x, y);
                return true;
            }
            Transform touched = Shown(where);
            Collider collider = touched == null ? null : touched.GetComponent<Collider>();
            if (collider == null)
            {
                return false;
            }
            EngineLoop.AimAt(collider);
            return true;
        }

        /// <summary>The shown object at the path, the first name a root object of the scene or a window.</summary>
        private static Transform Shown(string path)
        {
            int slash = path.IndexOf('/');
            GameObject top = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
            return top == null ? null : slash < 0 ? top.transform : Child(top.transform, path.Substring(slash + 1));
        }

        /// <summary>
        /// Drags the object at the path, as a finger does in the frames that follow: it goes down on
        /// the object, which begins the drag (the drag goes to the object or the parent that takes
        /// drags), moves to the target and lifts there; the target takes the drop. TARGET is a
        /// shown object (Window/path: a UI object, or Root/path: an object of the scene, which the
        /// physics ray then hits all the way), @x,y a point of the screen, or both (Root/path@x,y).
        /// </summary>
        private static bool Drag(string step, Transform root, string window)
        {
            int to = step.IndexOf('>');
            string path = to > window.Length ? step.Substring(window.Length + 1, to - window.Length - 1) : "";
            Transform source = path.Length == 0 ? root : Child(root, path);
            Transform dragged = source;
            while (dragged != null && Shown<IDragHandler>(dragged) == null)
            {
                dragged = dragged.parent;
            }
            if (dragged == null)
            {
                Say("Start: step " + step + ": " + (source == null ? "no " + path + " shown in " + window : path + " in " + window + " can't be dragged"));
                return false;
            }
            string target = step.Substring(to + 1);
            int at = target.IndexOf('@');
            Transform over = at == 0 ? null : Shown(at < 0 ? target : target.Substring(0, at));
            PointerEventData finger = new PointerEventData(EventSystem.current);
            Vector2 start = ScreenPoint(source);
            Vector2 end = over == null ? start : ScreenPoint(over);
            if ((at != 0 && over == null) || (at >= 0 && !Aim(target.Substring(at + 1), finger)))
            {
                Say("Start: step " + step + ": nothing to drag to at " + target);
                return false;
            }
            end = at >= 0 ? finger.position : end;
            Collider hit = over == null ? null : over.GetComponent<Collider>();
            Transform press = source;
            while (press != null && Shown<IPointerDownHandler>(press) == null)
            {
                press = press.parent;
            }
            Say("Start: " + window + ": " + path + " dragged to " + target);
            finger.position = finger.pressPosition = start;
            finger.pointerEnter = source.gameObject;
            finger.pointerCurrentRaycast = new RaycastResult { gameObject = source.gameObject };
            finger.pointerDrag = dragged.gameObject;
            EngineLoop.AimAt(null);
            Act(() =>
            {
                if (press != null)
                {
                    Shown<IPointerDownHandler>(press).OnPointerDown(finger);
                }
                IBeginDragHandler begin = Shown<IBeginDragHandler>(dragged);
                if (begin != null)
                {
                    begin.OnBeginDrag(finger);
                }
            });
            for (int i = 1; i <= DragFrames; i++)
            {
                float part = (float)i / DragFrames;
                dragging.Enqueue(() => Act(() =>
                {
                    Vector2 last = finger.position;
                    finger.position = Vector2.Lerp(start, end, part);
                    finger.delta = finger.position - last;
                    // Past halfway the finger is over the target, which a ray of the event system hits.
                    if (part >= 0.5f && over != null)
                    {
                        finger.pointerEnter = over.gameObject;
                        finger.pointerCurrentRaycast = new RaycastResult { gameObject = over.gameObject };
                    }
                    EngineLoop.AimAt(hit);
                    Shown<IDragHandler>(dragged).OnDrag(finger);
                }));
            }
            dragging.Enqueue(() => Act(() =>
            {
                EngineLoop.AimAt(hit);
                if (press != null && Shown<IPointerUpHandler>(press) != null)
                {
                    Shown<IPointerUpHandler>(press).OnPointerUp(finger);
                }
                Transform drop = over;
                while (drop != null && Shown<IDropHandler>(drop) == null)
                {
                    drop = drop.parent;
                }
                if (drop != null)
                {
                    Shown<IDropHandler>(drop).OnDrop(finger);
                }
                IEndDragHandler done = Shown<IEndDragHandler>(dragged);
                if (done != null)
                {
                    done.OnEndDrag(finger);
                }
            }));
            // The finger is gone: no later ray hits the target.
            dragging.Enqueue(() => EngineLoop.AimAt(null));
            return true;
        }

        /// <summary>Where the object is on the screen: through the UI camera for the UI, the main camera for the scene.</summary>
        private static Vector2 ScreenPoint(Transform t)
        {
            Camera camera = t.gameObject.GetComponentInParent<Canvas>() != null ? AppMain.Instance.GetManager<AorUIManager>().UICamera : Camera.main;
            return camera == null ? (Vector2)t.position : (Vector2)camera.WorldToScreenPoint(t.position);
        }

        /// <summary>Runs the player's input; a script's exception is logged and the game goes on, as in Unity.</summary>
        private static void Act(Action input)
        {
            try
            {
                input();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>The object's first component of the type, when it has one.</summary>
        private static T Shown<T>(Transform target) where T : class
        {
            T[] found = target.gameObject.GetComponents<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Every shown, non-empty text (Text, AorText, input field) under the object, by its path.</summary>
        private static void Texts(Transform node, string path, List<KeyValuePair<Component, string>> found)
        {
            foreach (Component c in node.gameObject.GetComponents<Component>())
            {
                string text = c is Text ? ((Text)c).text : c is InputField ? ((InputField)c).text : null;
                if (!string.IsNullOrEmpty(text))
                {
                    found.Add(new KeyValuePair<Component, string>(c, path + ": " + text.Replace("\n", "\\n")));
                }
            }
            for (int i = 0; i < node.childCount; i++)
            {
                Transform child = node.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                {
                    Texts(child, path + "/" + child.name, found);
                }
            }
        }

        /// <summary>
        /// Logs each text that the pop-up and tip windows newly show (the pop-up box, the float
        /// tips, the tip and introduction windows...): what the game answers a player with.
        /// </summary>
        private static void LogTips()
        {
            foreach (string window in TipWindows)
            {
                if (!IsStarted(window))
                {
                    continue;
                }
                string label = window == Def.eWindowType.PopWindow.ToString() ? "pop-up" : "tip";
                List<KeyValuePair<Component, string>> texts = new List<KeyValuePair<Component, string>>();
                Texts(GameObject.Find(window).transform, window, texts);
                foreach (KeyValuePair<Component, string> text in texts)
                {
                    string last;
                    if (!shownTips.TryGetValue(text.Key, out last) || last != text.Value)
                    {
                        Say("Start: " + label + ": " + text.Value);
                    }
                    shownTips[text.Key] = text.Value;
                }
            }
        }

        /// <summary>Logs (or stops logging) the windows that open and close, the requests, their replies, pushes and a lost connection.</summary>
        private static void Listen(bool on)
        {
            if (on)
            {
                ListenApp();
                ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Access, OnAccess);
                ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.Receive, OnReceive);
                ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.ReceiveErrorMsg, OnErrorReply);
                ConnectManager.Instance().gameEvent.AddEvent(eNetEvent.OnDisconnected, OnDisconnected);
                return;
            }
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Access, OnAccess);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.Receive, OnReceive);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.ReceiveErrorMsg, OnErrorReply);
            ConnectManager.Instance().gameEvent.RemoveEvent(eNetEvent.OnDisconnected, OnDisconnected);
        }

        /// <summary>Logs the windows that open and close and the pushes (the app-wide events).</summary>
        private static void ListenApp()
        {
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIOpened, OnOpened);
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.SG_OnUIClosed, OnClosed);
            AppMain.Instance.GlobalEvent.AddEvent(eNetEvent.NET_RECEIVE, OnPush);
        }

        private static void OnOpened(object[] e)
        {
            Say("Start: window open: " + e[0]);
        }

        private static void OnClosed(object[] e)
        {
            Say("Start: window closed: " + e[0]);
        }

        private static void OnPush(object[] e)
        {
            Say("Start: push " + ((ErlKVMessage)e[0]).Cmd);
        }

        private static void OnAccess(object[] e)
        {
            waiting++;
            Say("Start: request " + ((ErlKVMessage)e[0]).Cmd);
        }

        private static void OnReceive(object[] e)
        {
            waiting = Math.Max(0, waiting - 1);
            Say("Start: reply to " + ((ErlKVMessage)e[0]).Cmd);
        }

        private static void OnErrorReply(object[] e)
        {
            Say("Start: error reply: " + e[0]);
        }

        private static void OnDisconnected(object[] e)
        {
            waiting = 0;
            Say("Start: disconnected");
        }

        /// <summary>Types the account name into the login page and presses its start button.</summary>
        private static void Login(string account)
        {
            GameObject.Find(Def.eWindowType.TS_LoginPage.ToString()).transform.Find("root/InputID").GetComponent<AorInputField>().text = account;
            Say("Start: account " + account + " typed");
            Press(Def.eWindowType.TS_LoginPage.ToString(), "root/StartGameBtn");
        }

        /// <summary>The window is open and started (its buttons answer); a shown object that is no window (a layer, a menu) counts as open.</summary>
        private static bool IsStarted(string window)
        {
            GameObject go = GameObject.Find(window);
            if (go == null)
            {
                return false;
            }
            AorWindowBase[] found = go.GetComponents<AorWindowBase>();
            return found.Length > 0 ? found[0].isStarted : go.activeInHierarchy;
        }

        /// <summary>Presses the button at the path in the window, as a player would.</summary>
        private static void Press(string window, string button)
        {
            Say("Start: " + window + ": " + button + " pressed");
            GameObject.Find(window).transform.Find(button).GetComponent<AorButton>().OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }
}
