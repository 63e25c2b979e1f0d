using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// What a camera sees on the plane at a distance in front of it.
    /// </summary>
    public static class CameraUtils
    {
        /// <summary>
        /// Half width (x) and half height (y) of the view at distance.
        /// </summary>
        public static Vector2 GetCornerHalfSize(Camera camera, float distance)
        {
            float halfHeight = camera.orthographic
                ? camera.orthographicSize
                : distance * (float)System.Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * camera.aspect, halfHeight);
        }

        /// <summary>
        /// The view's corners at distance: top left, top right, bottom left, bottom right. The
        /// half size is multiplied by scale and widened by buff world units on each side.
        /// </summary>
        public static Vector3[] GetCorners(Camera camera, float distance, float scale, float buff)
        {
            Vector2 half = GetCornerHalfSize(camera, distance) * scale + new Vector2(buff, buff);
            Transform tran = camera.transform;
            Vector3 center = tran.position + tran.forward * distance;
            Vector3 right = tran.right * half.x;
            Vector3 up = tran.up * half.y;
            return new Vector3[]
            {
                center - right + up,
                center + right + up,
                center - right - up,
                center + right - up,
            };
        }
    }
}
