/*
 * Two plain data holders describe an animation. AnimationUpdateCall pairs a callback with a float
 * trigger value, and AnimationInfo bundles a ShowFormationAnimationType, a delay, a layer, an
 * optional start callback and an optional list of those update calls. Neither type runs anything
 * itself: both only store what their constructors or setters receive, so whatever consumes them
 * decides when the callbacks fire.
 */
using System;
using System.Collections.Generic;
using HonorCore.Misc;

namespace GameLib
{
    /// <summary>
    /// Being a struct, each copy carries the same callback reference and trigger value; both are
    /// fixed at construction and exposed read-only.
    /// </summary>
    public struct AnimationUpdateCall
    {
        CallBack call;
        float triggerValue;

        public CallBack Call
        {
            get
            {
                return call;
            }
        }

        public float TriggerValue
        {
            get
            {
                return triggerValue;
            }
        }

        public AnimationUpdateCall(CallBack _call, float _triggerValue)
        {
            call = _call;
            triggerValue = _triggerValue;
        }
    }

    public class AnimationInfo
    {
        private ShowFormationAnimationType type;
        private float delayTime;
        private int layer;
        private CallBack startCall;
        private List<AnimationUpdateCall> updateList;

        public ShowFormationAnimationType Type
        {
            get
            {
                return type;
            }
        }
        public float DelayTime
        {
            get
            {
                return delayTime;
            }
        }
        public int Layer
        {
            get
            {
                return layer;
            }
        }
        public CallBack StartCall
        {
            get
            {
                return startCall;
            }
            set
            {
                startCall = value;
            }
        }
        public List<AnimationUpdateCall> UpdateList
        {
            get
            {
                return updateList;
            }
            set
            {
                updateList = value;
            }
        }

        /// <summary>
        /// StartCall and UpdateList default to null when omitted, so readers must check for null.
        /// The list reference is stored as passed, not copied, and the setters can replace it
        /// later.
        /// </summary>
        public AnimationInfo(ShowFormationAnimationType _type, float _delayTime, int _layer, CallBack _startCall = null, List<AnimationUpdateCall> _updateList = null)
        {
            type = _type;
            delayTime = _delayTime;
            layer = _layer;
            startCall = _startCall;
            updateList = _updateList;
        }
    }
}
