/*
 * Moves a float from a starting current value toward an end value by a fixed step on each Update,
 * passing every new value to a callback. When looping, it steps back toward the start value so the
 * value swings between the two. Init must run first, since Update does nothing until isInit is
 * set, and Close ends a run early. The completion callback is cleared after it runs, so it fires
 * at most once per Init.
 */
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
	class ChangeNum : MonoSwitch
	{
		public float startValue;
		public float endValue;
		public float duration;
		public bool isLoop;

		private CallBack<float> callBack;
		private CallBack mCall;
		private float currentValue;
		private float speed;

		private bool isInit;
		private bool isStart;
		private bool isEnd;
		public int loopCount;
		private int executeLoopCount;

		public void Init(float _currentValue, float _startValue, float _endValue, float _duration, CallBack<float> _callBack, bool _isLoop = false, CallBack _call = null, int _loopCount = int.MaxValue)
		{
            // A zero duration leaves every field as it was, so a fresh instance never starts.
            if (_duration == 0) return;
			currentValue = _currentValue;
			startValue = _startValue;
			endValue = _endValue;
			duration = _duration;
			callBack = _callBack;
			isLoop = _isLoop;
			// The step is added once per Update call, so duration counts frames, not seconds. For
			// example, current 0, end 10 and duration 5 give a step of 2 per frame.
			speed = (endValue - currentValue) / _duration;

			mCall = _call;
			isStart = true;
			isEnd = false;
			isInit = true;
			loopCount = 0;
			executeLoopCount = _loopCount;
		}
		void Update()
		{
			if (isInit && gameObject.activeSelf)
			{
				if (isStart)
				{
					currentValue += speed;
					currentValue = Mathf.Clamp(currentValue, Mathf.Min(startValue, endValue), Mathf.Max(startValue, endValue));
					if (callBack != null) callBack(currentValue);
					// The clamp snaps an overshoot to exactly endValue, which is what lets this
					// exact float comparison succeed.
					if (currentValue == endValue)
					{
						isStart = false;
						isEnd = true;
						// Each leg, forward or back, adds one, so a full round trip raises
						// loopCount by 2 toward executeLoopCount.
						loopCount++;

						if (!isLoop)
						{
							isInit = false;
							ExecuteCall();
							return;
						}
						if (executeLoopCount <= loopCount)
						{
							isInit = false;
							ExecuteCall();
							return;
						}
					}
				}
				else if (isEnd)
				{
					currentValue -= speed;
					currentValue = Mathf.Clamp(currentValue, Mathf.Min(startValue, endValue), Mathf.Max(startValue, endValue));
					if (callBack != null) callBack(currentValue);
					if (currentValue == startValue)
					{
						isEnd = false;
						isStart = true;
						loopCount++;

						if (!isLoop)
						{
							isInit = false;
							ExecuteCall();
							return;
						}
						if (executeLoopCount <= loopCount)
						{
							isInit = false;
							ExecuteCall();
						}
					}
				}
			}
		}
		private void ExecuteCall()
		{
			if (mCall != null)
			{
				mCall();
				mCall = null;
			}
		}

		public void Close()
		{
			callBack = null;
			isInit = false;
			ExecuteCall();
		}

		public bool InInit()
		{
			return isInit;
		}
	}
}
