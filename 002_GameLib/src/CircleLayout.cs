/*
 * Lays out the active children of this RectTransform on an arc of a circle around its center, one
 * child every mIntervalAngel degrees, with the arc centered straight down or straight up. OnAwake
 * sets the radius to half the RectTransform's width and OnStart runs the first layout. Setting
 * CircleRadius or DownDir re-runs SetPosition at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameLib{
    public class CircleLayout : HonorFore.App.MonoSwitch
    {
        /// <summary>
        /// Angle in degrees between neighbouring children along the arc.
        /// </summary>
        public float mIntervalAngel = 30; 

        private float mCircleRadius;
        private bool mDownDir = true;
        public float CircleRadius
        {
            get
            {
                return mCircleRadius;
            }

            set
            {
                mCircleRadius = value;
                SetPosition();
            }
        }

        public bool DownDir { get { return mDownDir; } set { mDownDir = value; SetPosition(); } }

        public override void OnAwake()
        {
            base.OnAwake();
            mCircleRadius = transform.GetComponent<RectTransform>().rect.width / 2;
        }

        protected override void OnStart()
        {
            base.OnStart();

            SetPosition();
        }

        public void SetPosition()
        {
            var activeChildren = GetActiveChildren();
            // Example: 30 degrees and 3 active children give allAngel 60, so with DownDir the
            // start is 240 and the children sit at 240, 270 and 300 degrees. A single child lands
            // at 270, which is (0, -radius).
            float allAngel = mIntervalAngel * (activeChildren.Count - 1);
            float start = 0;
            if (mDownDir)
            {
                start = 270 - allAngel / 2;
            }
            else
            {
                start = 90 - allAngel / 2;
            }

            for (int i = 0; i < activeChildren.Count; ++i)
            {
                float angel = (start + i * mIntervalAngel) * Mathf.PI / 180;
                activeChildren[i].anchoredPosition = new Vector2(mCircleRadius * Mathf.Cos(angel), mCircleRadius * Mathf.Sin(angel));
            }
        }

        private List<RectTransform> GetActiveChildren()
        {
            List<RectTransform> ret = new List<RectTransform>();
            // Only children whose own activeSelf is set are placed; inactive ones keep whatever
            // position they had.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    ret.Add(child.GetComponent<RectTransform>());
                }
            }
            return ret;
        }
    }
}
