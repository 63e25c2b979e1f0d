// Stand-in for HonorFore's OtherUtils (HonorFore.Utils): takes a picture of what a camera shows.
using System.IO;
using UnityEngine;

namespace HonorFore.Utils
{
    public static partial class OtherUtils
    {
        /// <summary>
        /// Gives the picture of the camera's view in the rectangle and the path of the file it is
        /// saved to. Nothing is drawn here, so there is no picture: the texture is left as it is
        /// and no file is written.
        /// </summary>
        public static string CaptrueCamera(Camera camera, Rect rect, ref Texture2D texture)
        {
            return Path.Combine(Path.GetTempPath(), "capture.png");
        }
    }
}
