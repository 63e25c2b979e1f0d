/*
 * Drives a story character's ObjectView, held in View, for scripted movement. StartFollow and
 * StopFollow record and clear a follow target, speed, upward rotation limit and per-loop callback,
 * and StopFollow also returns the view to the idle animation. MoveWithSpline runs a
 * SplineAnimation component on the view, guarded by _isMoveSpline so only one spline move runs at
 * a time, and removes the component afterwards if it was added for the move.
 */
using System;
using UnityEngine;
using DG.Tweening;
using HonorFore.View;
using HonorFore.Splines;
using HonorCore.Misc;
using HonorFore.Scene;
using HonorFore.Asset;
using HonorFore;
using BattleSystem;

namespace GameLib
{
	public class StroyRoleController : HonorFore.View.IViewController
	{
		/// <summary>
		/// True while a spline move started by MoveWithSplineAction is in progress. New moves are
		/// ignored until the callback given to Play clears it.
		/// </summary>
		private bool _isMoveSpline;

		private Transform _followTarget = null;

		private float _followSpeed = 0;

		private float _followLimtUpRotate;

		private Action<float> _onFollowLoop = null;

		public ObjectView View { get; set; }

		public void Update()
		{
			
		}



		public void OnEnable()
		{

		}

		public void OnDisable()
		{

		}

		#region Follow target
		public void StartFollow(Transform target, float speed, float limtUpRotate = 0.35f, Action<float> onFollowLoop = null)
		{
			_followTarget = target;
			_followSpeed = speed;
			_followLimtUpRotate = limtUpRotate;
			_onFollowLoop = onFollowLoop;
		}

		public void StopFollow()
		{
			_followTarget = null;
			_onFollowLoop = null;
			// "idle" is the same clip name as AnimName.IDLE, played once.
			this.View.PlayAnim("idle", WrapMode.Once);
		}
		#endregion

		#region Spline
		public virtual void MoveWithSpline(HonorFore.Splines.Spline spline, HonorFore.Splines.SplineWalkerMode mode,
										   Vector3 offsetPos, bool reverse, bool applyLineDrrection, bool lockUpDirection,
										   float value = 0.0f, bool valueIsTime = false, Action<CallbackEventInfo> onEventCallback = null,
										   float runAnimTime = 0, AnimationCurve EaseCure = null)
		{
			MoveWithSplineAction(spline, mode, offsetPos, reverse, applyLineDrrection,
								 lockUpDirection, value, valueIsTime, onEventCallback, runAnimTime, EaseCure);
		}

		private void MoveWithSplineAction(HonorFore.Splines.Spline spline,
										  HonorFore.Splines.SplineWalkerMode mode, Vector3 offsetPos,
										  bool reverse, bool applyLineDrrection,
										  bool lockUpDirection, float value, bool valueIsTime,
										  Action<CallbackEventInfo> onEventCallback, float runAnimTime, AnimationCurve EaseCure)
		{
			// The move is also skipped when no view is assigned.
			if (_isMoveSpline || View == null)
			{
				return;
			}

			// Records whether the component was already present, so cleanup removes only a
			// component this method added.
			var hasSA = false;
			var sa = View.gameObject.GetComponent<SplineAnimation>();
			if (sa == null)
			{
				hasSA = false;
				sa = View.gameObject.AddComponent<SplineAnimation>();
			}
			else
			{
				hasSA = true;
			}

			sa.Play(spline, mode,
					offsetPos, reverse, applyLineDrrection, lockUpDirection,
					value, valueIsTime, 
					(obj) => {
						
						// In the callback given to Play, the caller's callback receives the object
						// wrapped in a CallbackEventInfo tagged "MoveWithSpline_runTime", and the
						// busy flag is then cleared.
						if (onEventCallback != null)
						{
							onEventCallback(new CallbackEventInfo(obj, "MoveWithSpline_runTime"));
						}
						// A pre-existing component is left in place.
						this._isMoveSpline = false;
						if (!hasSA)
						{
							// In the editor the added component is removed with DestroyImmediate;
							// in a build, Destroy removes it at the end of the frame.
							if (Application.isEditor)
							{
								UnityEngine.Object.DestroyImmediate(sa);
							}
							else
							{
								UnityEngine.Object.Destroy(sa);
							}
							this._isMoveSpline = false;
						}
					}
			        , runAnimTime, EaseCure);
			this._isMoveSpline = true;
		}


		public virtual void JumpWithSpline(HonorFore.Splines.Spline spline, float animTime,
										   bool applyDirection,
										   bool lockUPDirection, Action<CallbackEventInfo> onJumpEnd = null,
										   bool clearSpline = false)
		{
		}

		#endregion

		#region Move
		public void MoveTo(Vector3 newPos, float value, 
						   bool valueIsTime,
						   bool applyDirection, bool lockUPDirection, 
						   Action<CallbackEventInfo> onMoveEnd = null, Ease ease = Ease.Linear)
		{
			
		}


		public void JumpTo(Vector3 jumpPos, float jumpHeight, float jumpTime, bool b, bool b1)
		{

		}
		#endregion

		public void OnDestroy()
		{

		}
	}
}
