/*
 * An ObjectView that takes animation requests and ignores them. Cross-fade, play and speed calls
 * return at once without touching any Animator or Animation, so code written against ObjectView
 * can drive it when no model is loaded.
 */
using System;
using HonorFore.View;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore;
using HonorFore.App;
using HonorFore.Scene;
using UnityEngine;
using HonorCore;

namespace GameLib
{
    public class DummyView : ObjectView
    {
        public override string[] Anims
        {
            get { throw new NotImplementedException(); }
        }

        public override string CurrentAnim
        {
            get { throw new NotImplementedException(); }
        }

        public override void CrossFadeAnim(string aniName, float transitionDuration, WrapMode wrap, float speed, float startTim)
        {
        }

        public override void PlayAnim(string anim, WrapMode wrap, float speed, float startTime)
        {
        }

        public override void SetAnimSpeed(float speed)
        {
        }
    }
}
