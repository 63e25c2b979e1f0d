/*
 * Rotates a set of transforms around their parent's origin by moving their local positions; their
 * orientation is left unchanged. Each registered transform keeps the local position it had when it
 * was added. SetMapRotate builds a rotation matrix from Euler angles in degrees and places every
 * transform at its stored position rotated by that matrix. Because each call starts from the
 * stored position, repeated calls do not build on each other.
 */
using System.Collections.Generic;
using UnityEngine;
using HonorCore.Time;

namespace GameLib
{
    public class RotateObj
    {
        public Transform rotateTran;
        public Vector3 rotatePos;
    }

    public class MatrixRotate
    {
        Vector3 rotation;
        public Vector3 Rotation
        {
            get { return rotation; }
            // The setter is the only place rotationMatrix is updated, so the matrix changes only
            // when Rotation is assigned. It is built from the sines and cosines of the angles in
            // radians, and with all angles at zero the columns reduce to the identity matrix.
            set
            {
                rotation = value;
                float x = rotation.x * Mathf.Deg2Rad;
                float y = rotation.y * Mathf.Deg2Rad;
                float z = rotation.z * Mathf.Deg2Rad;
                float sinX = Mathf.Sin(x);
                float cosX = Mathf.Cos(x);
                float sinY = Mathf.Sin(y);
                float cosY = Mathf.Cos(y);
                float sinZ = Mathf.Sin(z);
                float cosZ = Mathf.Cos(z);
                Matrix4x4 matrix = new Matrix4x4();
                matrix.SetColumn(0, new Vector4(cosY * cosZ, cosX * sinZ + sinX * sinY * cosZ, sinX * sinZ - cosX * sinY * cosZ, 0));
                matrix.SetColumn(1, new Vector4(-cosY * sinZ, cosX * cosZ - sinX * sinY * sinZ, sinX * cosZ + cosX * sinY * sinZ, 0));
                matrix.SetColumn(2, new Vector4(sinY, -sinX * cosY, cosX * cosY, 0));
                matrix.SetColumn(3, new Vector4(0, 0, 0, 1));
                rotationMatrix = matrix;
            }
        }
        Matrix4x4 rotationMatrix;

        Transform mTran;

        public List<RotateObj> mRotateObjList = new List<RotateObj>();

        public void AddRotateObj(Transform tran)
        {
            if (tran == null)
                return;

            RotateObj rotateObj = new RotateObj();
            rotateObj.rotateTran = tran;
            // The position is captured only once, so the next SetMapRotate overwrites any move
            // made to the transform after this.
            rotateObj.rotatePos = tran.localPosition;
            mRotateObjList.Add(rotateObj);
        }

        public void RemoveRotateObj(Transform tran)
        {
            if (mRotateObjList.Exists((v) => v.rotateTran == tran))
            {
                RotateObj data = mRotateObjList.Find((v) => v.rotateTran == tran);
                mRotateObjList.Remove(data);
            }
        }

        public void SetMapRotate(Vector3 rotate)
        {
            Rotation = rotate;
            for (int i = 0; i < mRotateObjList.Count; i++)
            {
                RotateObj rotateObj = mRotateObjList[i];
                // MultiplyPoint3x4 applies the rotation part with a zero translation from the
                // fourth column.
                rotateObj.rotateTran.localPosition = rotationMatrix.MultiplyPoint3x4(rotateObj.rotatePos);
            }
        }

    }

}
