/*
 * On notch screens only, enlarges this UI rect once at start by the values set in the inspector.
 * Left and Bottom move the lower-left corner outward and Right and Top move the upper-right corner
 * outward, so Left 20 shifts the left edge 20 units left. Width and Height add to sizeDelta.
 */
using GameLib;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;

public class ImageIphoneAdaptive : MonoSwitch
{
    public float Left;
    public float Right;
    public float Top;
    public float Bottom;
    public float Width;
    public float Height;

    RectTransform mRect;

    public override void OnAwake()
    {
        base.OnAwake();
        mRect = transform.GetComponent<RectTransform>();
    }

    protected override void OnStart()
    {
        base.OnStart();
        AorUIManager aorUIMana = Main.Inst.GetManager<AorUIManager>();
        if (aorUIMana.IsNotchScreen)
        {
            if (Left != 0 || Right != 0 || Top != 0 || Bottom != 0)
            {
                mRect.offsetMin = mRect.offsetMin - new Vector2(Left, Bottom);
                mRect.offsetMax = mRect.offsetMax + new Vector2(Right, Top);
            }
            if (Width != 0 || Height != 0)
            {
                mRect.sizeDelta = mRect.sizeDelta + new Vector2(Width, Height);
            }
        }
    }
}
