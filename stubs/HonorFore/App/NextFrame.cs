// Stand-in only (no such class in HonorFore): calls put off to the next frame, made by a hidden
// object that the Unity stand-in's loop updates.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HonorFore.App
{
    internal partial class NextFrame : MonoBehaviour
    {
        private static readonly List<Action> s_Calls = new List<Action>();
        private static NextFrame s_Runner;

        /// <summary>Calls the action in the next frame's Update.</summary>
        internal static void Call(Action action)
        {
            s_Calls.Add(action);
            if (s_Runner == null)
            {
                s_Runner = new GameObject("[NextFrame]").AddComponent<NextFrame>();
            }
        }

        private void Update()
        {
            Action[] calls = s_Calls.ToArray();
            s_Calls.Clear();
            foreach (Action call in calls)
            {
                call();
            }
        }
    }
}
