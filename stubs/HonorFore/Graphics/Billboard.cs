// Stand-in for HonorFore's Billboard (HonorFore.Graphics): turns its object to face the camera each
// frame (keeping the initial rotation on top).
using UnityEngine;

namespace HonorFore.Graphics
{
    public partial class Billboard : MonoBehaviour
    {
        public Camera Camera;

        public Quaternion InitialRotation = Quaternion.identity;

        private void LateUpdate()
        {
            if (Camera != null)
            {
                transform.rotation = Camera.transform.rotation * InitialRotation;
            }
        }
    }
}
