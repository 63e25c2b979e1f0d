// Stand-in for HonorFore's OtherUtils (HonorFore.Utils): takes a picture of what a camera shows.
using System.IO;
using UnityEngine;

namespace HonorFore.Utils
{
    public static partial class OtherUtils
    {
        /// <summary>
        /// A texture of the camera's view in the rectangle (blank here: nothing is drawn), saved
        /// in the temporary folder; returns the file's path.
        /// </summary>
        public static string CaptrueCamera(Camera camera, Rect rect, ref Texture2D texture)
        {
            texture = new Texture2D((int)rect.width, (int)rect.height);
            string path = Path.Combine(Path.GetTempPath(), "capture.png");
            return path;
        }
    }
}
