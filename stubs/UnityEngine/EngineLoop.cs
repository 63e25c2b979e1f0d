// Stand-in only (no such class in Unity): the host's driver of the UnityEngine stand-in's player
// loop. Each Frame() advances Time by 1/Application.targetFrameRate (30 frames a second when it
// is not set), then, as Unity's player loop does: Start (once) on the behaviours that run,
// FixedUpdate for each fixed time step passed, Update, delayed calls and coroutines, LateUpdate,
// WaitForEndOfFrame coroutines, and last the objects destroyed during the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        internal static readonly List<Exception> s_Exceptions = new List<Exception>();
        private static bool s_InFrame;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The exceptions scripts threw in message methods (Awake, Update ...), coroutines and
        /// delayed calls; Unity logs them and goes on, and so does the loop.</summary>
        public static IList<Exception> Exceptions
        {
            get { return s_Exceptions; }
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            if (s_InFrame)
            {
                throw new InvalidOperationException("EngineLoop.Frame called from inside a frame");
            }
            s_InFrame = true;
            try
            {
                int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                Time.BeginFrame(1f / rate);
                foreach (MonoBehaviour behaviour in SceneObjects.s_Behaviours.ToArray())
                {
                    if (behaviour.m_EnabledCalled && !behaviour.m_Started && !behaviour.m_Destroyed)
                    {
                        behaviour.m_Started = true;
                        System.Collections.IEnumerator routine = Lifecycle.Call(behaviour, "Start") as System.Collections.IEnumerator;
                        if (routine != null && behaviour.isActiveAndEnabled)
                        {
                            behaviour.StartCoroutine(routine);
                        }
                    }
                }
                while (Time.BeginFixedStep())
                {
                    CallAll("FixedUpdate");
                    Time.EndFixedStep();
                }
                CallAll("Update");
                CoroutineRunner.RunInvokes();
                CoroutineRunner.RunPhase(CoroutineRunner.Phase.Update);
                CallAll("LateUpdate");
                CoroutineRunner.RunPhase(CoroutineRunner.Phase.EndOfFrame);
                SceneObjects.ProcessDestroys();
            }
            finally
            {
                s_InFrame = false;
            }
        }

        /// <summary>Calls the message on every started behaviour that is enabled on an active object.</summary>
        private static void CallAll(string message)
        {
            foreach (MonoBehaviour behaviour in SceneObjects.s_Behaviours.ToArray())
            {
                if (behaviour.m_Started && behaviour.m_EnabledCalled && !behaviour.m_Destroyed && Lifecycle.Has(behaviour, message))
                {
                    Lifecycle.Call(behaviour, message);
                }
            }
        }

        /// <summary>Runs frames; stops early once Application.Quit() was called.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until done() is true (checked before each frame), at most maxFrames of
        /// them, stopping early once Application.Quit() was called; returns done().</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (done())
                {
                    return true;
                }
                Frame();
            }
            return done();
        }

        /// <summary>Presses the key: Input.GetKeyDown gives it in the next frame, GetKeyUp in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.s_PressedKey = key;
            Input.s_PressedFrame = Time.frameCount + 1;
        }

        /// <summary>A tap aimed at the collider: the next physics ray hits it.</summary>
        public static void AimAt(Collider collider)
        {
            Physics.s_Aimed = collider;
        }

        /// <summary>Drops every object, coroutine, loaded asset and saved preference and sets the clock
        /// back to zero (for tests).</summary>
        public static void Reset()
        {
            SceneObjects.Reset();
            CoroutineRunner.Reset();
            Lifecycle.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Random.Reset();
            Time.Reset();
            Application.Reset();
            s_Exceptions.Clear();
            Input.s_PressedFrame = -1;
            Physics.s_Aimed = null;
            QuitRequested = false;
        }
    }
}
