/*
 * Shows one label and value row: Awake caches the left text and the right text nested under it,
 * and Init fills both strings.
 */
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    class AttrItem : MonoBehaviour
    {
        AorText mLeftText;
        AorText mRightText;
        Transform mTran;

        void Awake()
        {
            mTran = transform;
            mLeftText = UIUtils.GetChild<AorText>(mTran, "left");
            mRightText = UIUtils.GetChild<AorText>(mLeftText.transform, "right");
        }

        public void Init(string leftText, string rightText)
        {
            mLeftText.text = leftText;
            mRightText.text = rightText;
        }
    }
}
