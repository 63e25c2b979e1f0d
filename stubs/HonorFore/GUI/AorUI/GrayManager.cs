// Stand-in for HonorFore's GrayManager (HonorFore.GUI.AorUI): shows UI graphics grey (by their grey
// state; nothing is drawn).
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace HonorFore.GUI.AorUI
{
    public static partial class GrayManager
    {
        /// <summary>Shows the graphic grey or in colour.</summary>
        public static void SetGray(Graphic graphic, bool isGray)
        {
            AorImage image = graphic as AorImage;
            if (image != null)
            {
                image.SetGray(isGray);
                return;
            }
            AorRawImage rawImage = graphic as AorRawImage;
            if (rawImage != null)
            {
                rawImage.SetGray(isGray);
            }
        }

        /// <summary>Shows the object's graphics and all under it grey or in colour.</summary>
        public static void SetGaryWithAllChildren(Transform root, bool isGray)
        {
            if (root == null)
            {
                return;
            }
            foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>(true))
            {
                SetGray(graphic, isGray);
            }
        }
    }
}
