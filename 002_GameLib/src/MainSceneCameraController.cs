/*
 * Disables the object's Animator whenever this component is enabled, after MonoSwitch's own enable
 * handling.
 */
using HonorFore.App;
using UnityEngine;

namespace GameLib
{
    public class MainSceneCameraController : MonoSwitch
    {
        protected override void OnEnable()
        {
            base.OnEnable();
            GetComponent<Animator>().enabled = false;
        }
    }

}
