// Stand-in for Unity's MonoBehaviour (UnityEngine): a script component. Its Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy (found by name, any access)
// are called by the player loop of EngineLoop; it runs coroutines and delayed calls.
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        /// <summary>Start has run.</summary>
        [NonSerialized] internal bool m_Started;
        /// <summary>Being destroyed (its OnDisable/OnDestroy calls are running).</summary>
        [NonSerialized] internal bool m_Ending;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoroutineRunner.Start(this, routine, null);
        }

        /// <summary>Starts the named method (which returns an IEnumerator) as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        /// <summary>Starts the named method, given the value as its one parameter, as a coroutine.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Lifecycle.CallByName(this, methodName, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return CoroutineRunner.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        /// <summary>Stops the coroutine running this very iterator (a new iterator matches nothing).</summary>
        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineRunner.Stop(this, routine);
        }

        /// <summary>Stops the coroutines started by this name.</summary>
        public void StopCoroutine(string methodName)
        {
            CoroutineRunner.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }

        /// <summary>Calls the named method after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            CoroutineRunner.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            CoroutineRunner.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            CoroutineRunner.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return CoroutineRunner.IsInvoking(this, methodName);
        }
    }
}
