/*
 * Turns a formation's layout into plain strings and keeps a camera target centred on it.
 * ResetCenterCamera moves CameraLookAt to the middle of the sides' bounding box.
 */
using System.Text;
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class Formation : MonoSwitch
    {
        public GameObject CameraSample;
        public Transform CameraLookAt;
        public int Index;
        public string Descript;
        public Transform[] sides;

        public bool IsAutoLookAtCenter = true;

        public string GetPointStr()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < sides.Length; i++)
            {
                // Each side contributes its world x and z only, joined by '+' and separated by
                // '|'. Sides at (1,0,2) and (3,0,4) give "1+2|3+4", and no sides give an empty
                // string.
                stringBuilder.Append(sides[i].position.x).Append("+").Append(sides[i].position.z);
                if (i != sides.Length - 1)
                {
                    stringBuilder.Append("|");
                }
            }
            return stringBuilder.ToString();
        }

        public string GetCameraPoints()
        {
            StringBuilder stringBuilder = new StringBuilder();
            Vector3 pos = CameraSample.transform.position;
            Quaternion rot = CameraSample.transform.rotation;
            // Writes seven values joined by '+': position x, y, z, then rotation x, y, z, w, in
            // the current culture's number format.
            stringBuilder.Append(pos.x).Append("+").Append(pos.y).Append("+").Append(pos.z).Append("+");
            stringBuilder.Append(rot.x).Append("+").Append(rot.y).Append("+").Append(rot.z).Append("+").Append(rot.w);
            return stringBuilder.ToString();
        }

        public void ResetCenterCamera()
        {
            if (IsAutoLookAtCenter && CameraLookAt != null)
            {
                // Uses the midpoint of the bounding box, not the average: sides at x 0, 2 and 10
                // centre on 5. With no sides, the extremes sum to zero, so the target moves to the
                // origin.
                Vector3 minPos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 maxPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < sides.Length; i++)
                {
                    minPos.x = Mathf.Min(sides[i].position.x, minPos.x);
                    minPos.y = Mathf.Min(sides[i].position.y, minPos.y);
                    minPos.z = Mathf.Min(sides[i].position.z, minPos.z);

                    maxPos.x = Mathf.Max(sides[i].position.x, maxPos.x);
                    maxPos.y = Mathf.Max(sides[i].position.y, maxPos.y);
                    maxPos.z = Mathf.Max(sides[i].position.z, maxPos.z);
                }
                CameraLookAt.position = (minPos + maxPos) / 2;
            }
        }
    }
}
