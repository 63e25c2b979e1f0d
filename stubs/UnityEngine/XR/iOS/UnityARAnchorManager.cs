// Stand-in for the iOS AR plug-in's UnityARAnchorManager (UnityEngine.XR.iOS): keeps the detected AR
// planes; there is no AR session here, so there are none.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
    public partial class UnityARAnchorManager : IDisposable
    {
        private readonly List<ARPlaneAnchorGameObject> m_Planes = new List<ARPlaneAnchorGameObject>();

        public List<ARPlaneAnchorGameObject> GetCurrentPlaneAnchors()
        {
            return new List<ARPlaneAnchorGameObject>(m_Planes);
        }

        public void HideAllAnchors()
        {
            SetActive(false);
        }

        public void ShowAllAnchor()
        {
            SetActive(true);
        }

        private void SetActive(bool active)
        {
            foreach (ARPlaneAnchorGameObject plane in m_Planes)
            {
                if (plane.gameObject != null)
                {
                    plane.gameObject.SetActive(active);
                }
            }
        }

        public void Dispose()
        {
            m_Planes.Clear();
        }
    }
}
