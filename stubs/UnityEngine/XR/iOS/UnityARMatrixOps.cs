// Stand-in for the iOS AR plug-in's UnityARMatrixOps (UnityEngine.XR.iOS): the position and
// rotation held in a transformation matrix.
namespace UnityEngine.XR.iOS
{
    public partial class UnityARMatrixOps
    {
        public static Vector3 GetPosition(Matrix4x4 matrix)
        {
            return new Vector3(matrix.m03, matrix.m13, matrix.m23);
        }

        public static Quaternion GetRotation(Matrix4x4 matrix)
        {
            return Quaternion.LookRotation(new Vector3(matrix.m02, matrix.m12, matrix.m22), new Vector3(matrix.m01, matrix.m11, matrix.m21));
        }
    }
}
