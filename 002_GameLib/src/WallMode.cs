/*
 * Drives a wall's damage effects from a falling value. Play fires each stage once, when the value
 * crosses that stage's threshold downward. The right, left and middle stages each play a sound,
 * run their animation forward, show their Yan object and hide their Del object; the stone stage
 * only invokes sToneAction. The stone animation itself starts when the global siege-effect-end
 * event arrives carrying StoneIndex. ReSet runs every animation backwards and restores the
 * objects, and OnDestroy stops the three stage sounds.
 */
using UnityEngine;
using System;
using HonorFore.App;
using HonorCore.Enent;

namespace GameLib
{
    public class WallMode : MonoSwitch
    {
        /// <summary>
        /// OnStoneBoom compares this with the event's first argument; only an equal value starts
        /// the stone animation.
        /// </summary>
        public static int StoneIndex = 9999;

        public Animation right;
        public GameObject rightYan;
        public GameObject rightDel;
        public string rightAniName;
        /// <summary>
        /// A stage fires when Play's value drops from above its threshold to at or below it.
        /// </summary>
        public double rightPer;

        public Animation left;
        public GameObject leftYan;
        public GameObject leftDel;
        public string leftAniName;
        public double leftPer;

        public Animation middle;
        public GameObject middleYan;
        public GameObject middleDel;
        public string middleAniName;
        public double middlePer;

        public Animation tone;
        public GameObject toneBoom;
        public GameObject toneSmook;
        public string toneAniName;
        public double tonePer;

        /// <summary>
        /// Invoked when the value crosses tonePer; if null, that stage does nothing.
        /// </summary>
        public Action sToneAction;

        /// <summary>
        /// The value passed to the previous Play call. Because it starts at 1, a threshold of 1 or
        /// more cannot fire on the first call, since lastPer must be above the threshold.
        /// </summary>
        private double lastPer = 1f;


        /// <summary>
        /// Each check needs lastPer above and per at or below the threshold. For example, with
        /// rightPer 0.7, calls with 0.8 then 0.6 fire step 1, and a later 0.5 does not. A single
        /// drop from 1 to 0.1 can fire all four stages in order, while rising values fire nothing.
        /// </summary>
        public void Play(double per)
        {
            if(lastPer > rightPer && per <= rightPer)
            {
                PlayStep1();
            }

            if(lastPer > leftPer && per <= leftPer)
            {
                PlayStep2();
            }

            if(lastPer > middlePer && per <= middlePer)
            {
                PlayStep3();
            }
            if(lastPer > tonePer && per <= tonePer && sToneAction != null)
            {
                sToneAction();
            }

            lastPer = per;
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Subscribes only when Main.Inst exists; otherwise the stone animation is never
            // started by the event.
            if (Main.Inst != null)
            {
                Main.Inst.GlobalEvent.AddEvent(eName.TheSiegeEffectPlayEnd, OnStoneBoom, true);
            }

            // Stone effects start hidden. OnStoneBoom shows only the smoke, while toneBoom is only
            // ever hidden, here and in OnStoneBoomBack.
            if (toneBoom != null)
            {
                toneBoom.SetActive(false);
            }

            if (toneSmook != null)
            {
                toneSmook.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces the three objects that the forward stages hide and the back stages show again.
        /// </summary>
        public void SetDelete(GameObject right, GameObject left, GameObject middle)
        {
            rightDel = right;
            leftDel = left;
            middleDel = middle;
        }

        private void OnStoneBoom(params object[] args)
        {
            // The first event argument must be a boxed int, or this cast throws.
            var index = (int)args[0];
            if(index == StoneIndex && tone != null && !string.IsNullOrEmpty(toneAniName))
            {
                tone[toneAniName].speed = 1;
                tone.Play(toneAniName);
                if(toneSmook != null)
                {
                    toneSmook.SetActive(true);
                }
            }
        }

        private void OnStoneBoomBack()
        {
            if (tone != null && !string.IsNullOrEmpty(toneAniName))
            {
                // A speed of -1 plays the clip backwards, undoing the forward play started in
                // OnStoneBoom.
                tone[toneAniName].speed = -1;
                tone.Play(toneAniName);
                if (toneBoom != null)
                {
                    toneBoom.SetActive(false);
                }

                if (toneSmook != null)
                {
                    toneSmook.SetActive(false);
                }
            }
        }

        private void PlayStep1()
        {
            if (right != null && !string.IsNullOrEmpty(rightAniName))
            {
                // Sound ids 107, 108 and 109 belong to the right, left and middle stages, and
                // OnDestroy stops all three.
                GameAudioManager.Inst.PlayAudioByID(107);
                right[rightAniName].speed = 1;
                right.Play(rightAniName);
                if(rightYan != null)
                {
                    rightYan.gameObject.SetActive(true);
                }
                if (rightDel != null)
                {
                    rightDel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Undoes PlayStep1: the animation runs in reverse, Yan is hidden and Del is shown again,
        /// with no sound.
        /// </summary>
        private void PlayStep1Back()
        {
            if (right != null && !string.IsNullOrEmpty(rightAniName))
            {
                right[rightAniName].speed = -1;
                right.Play(rightAniName);
                if (rightYan != null)
                {
                    rightYan.gameObject.SetActive(false);
                }
                if (rightDel != null)
                {
                    rightDel.gameObject.SetActive(true);
                }
            }
        }


        private void PlayStep2()
        {
            if (left != null && !string.IsNullOrEmpty(leftAniName))
            {
                GameAudioManager.Inst.PlayAudioByID(108);
                left[leftAniName].speed = 1;
                left.Play(leftAniName);
                if (leftYan != null)
                {
                    leftYan.gameObject.SetActive(true);
                }
                if (leftDel != null)
                {
                    leftDel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Undoes PlayStep2 in the same way as PlayStep1Back.
        /// </summary>
        private void PlayStep2Back()
        {
            if (left != null && !string.IsNullOrEmpty(leftAniName))
            {
                left[leftAniName].speed = -1;
                left.Play(leftAniName);
                if (leftYan != null)
                {
                    leftYan.gameObject.SetActive(false);
                }
                if (leftDel != null)
                {
                    leftDel.gameObject.SetActive(true);
                }
            }
        }

        private void PlayStep3()
        {
            if (middle != null && !string.IsNullOrEmpty(middleAniName))
            {
                GameAudioManager.Inst.PlayAudioByID(109);
                middle[middleAniName].speed = 1;
                middle.Play(middleAniName);
                if (middleYan != null)
                {
                    middleYan.gameObject.SetActive(true);
                }
                if (middleDel != null)
                {
                    middleDel.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Undoes PlayStep3 in the same way as PlayStep1Back.
        /// </summary>
        private void PlayStep3Back()
        {
            if (middle != null && !string.IsNullOrEmpty(middleAniName))
            {
                middle[middleAniName].speed = -1;
                middle.Play(middleAniName);
                if (middleYan != null)
                {
                    middleYan.gameObject.SetActive(false);
                }
                if (middleDel != null)
                {
                    middleDel.gameObject.SetActive(true);
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops stage sounds that may still be playing when the wall is destroyed.
            GameAudioManager.Inst.StopAudioByID(107);
            GameAudioManager.Inst.StopAudioByID(108);
            GameAudioManager.Inst.StopAudioByID(109);
        }

        /// <summary>
        /// Reverses all four stages but leaves lastPer unchanged. A stage crossed earlier fires
        /// again only after Play has seen a value above its threshold.
        /// </summary>
        public void ReSet()
        {
            PlayStep1Back();
            PlayStep2Back();
            PlayStep3Back();
            OnStoneBoomBack();
        }
    }
}
