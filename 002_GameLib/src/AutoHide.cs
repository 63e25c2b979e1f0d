/*
 * Deactivates the GameObject it is attached to when Hide is called.
 */
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class AutoHide : MonoSwitch
    {
        public void Hide()
        {
            // Deactivating also stops Update calls on this object's components.
            gameObject.SetActive(false);
        }
    }
}
