/*
 * When the shared model says adaptation is needed, resizes this object's RectTransform once on
 * awake. Depending on the chosen AdapterType it sets the width, the height or both to the model's
 * BgWidth; otherwise the rect keeps its authored size.
 */
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class AdapterBGSetter : MonoSwitch
    {
        public AdapterType type;
        private RectTransform mCurRect;

        public override void OnAwake()
        {
            base.OnAwake();
            if (CommonModel.Inst.IsNeedAdapter)
            {
                mCurRect = GetComponent<RectTransform>();
                if (type == AdapterType.All)
                {
                    // All uses BgWidth for both axes, so the rect ends up square.
                    mCurRect.sizeDelta = new Vector2(CommonModel.Inst.BgWidth, CommonModel.Inst.BgWidth);
                }
                else if (type == AdapterType.Height)
                {
                    mCurRect.sizeDelta = new Vector2(mCurRect.sizeDelta.x, CommonModel.Inst.BgWidth);
                }
                else if (type == AdapterType.Width)
                {
                    mCurRect.sizeDelta = new Vector2(CommonModel.Inst.BgWidth, mCurRect.sizeDelta.y);
                }
            }
        }
    }
}
