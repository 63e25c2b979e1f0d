/*
 * A dropdown row that shows a label and reports its own index to a caller-supplied callback when
 * clicked. OnAwake wires the button once, and SetData can be called again later to reuse the row
 * with a new index, label and callback.
 */
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class DropDownItem : MonoSwitch
    {
        /// <summary>
        /// Button on this same GameObject; its click listener is added once in OnAwake.
        /// </summary>
        private AorButton btn;
        private AorText mName;
        private int index;
        private CallBack<int> mCall;

        public override void OnAwake()
        {
            base.OnAwake();
            btn = transform.GetComponent<AorButton>();
            mName = transform.Find("ItemLabel").GetComponent<AorText>();
            btn.onClick.AddListener(BtnClick);
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Any earlier index and callback are overwritten, so only the latest callback receives
        /// clicks.
        /// </summary>
        public void SetData(int mIndex, string name, CallBack<int> call)
        {
            index = mIndex;
            mName.text = name;
            mCall = call;
        }

        void BtnClick()
        {
            // A click before SetData, or after SetData with a null callback, does nothing.
            if (mCall != null)
            {
                mCall(index);
            }
        }
    }
}
