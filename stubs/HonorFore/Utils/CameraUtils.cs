// Stand-in for HonorFore's CameraUtils (HonorFore.Utils): what a camera sees on the plane at a distance
// in front of it.
using UnityEngine;

namespace HonorFore.Utils
{
    public static partial class CameraUtils
    {
        /// <summary>Half the width and height of the camera's view at the distance.</summary>
        public static Vector2 GetCornerHalfSize(Camera camera, float distance)
        {
            float halfHeight = camera.orthographic ? camera.orthographicSize : distance * (float)System.Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * camera.aspect, halfHeight);
        }

        /// <summary>
        /// The four corners (upper left, upper right, lower right, lower left, in world space) of
        /// the view at the distance, scaled by scale about its centre and widened by extra.
        /// </summary>
        public static Vector3[] GetCorners(Camera camera, float distance, float scale, float extra)
        {
            Vector2 half = GetCornerHalfSize(camera, distance) * scale + new Vector2(extra, extra);
            Transform t = camera.transform;
            Vector3 centre = t.position + t.forward * distance;
            Vector3 right = t.right * half.x;
            Vector3 up = t.up * half.y;
            return new Vector3[]
            {
                centre - right + up,
                centre + right + up,
                centre + right - up,
                centre - right - up
            };
        }
    }
}
