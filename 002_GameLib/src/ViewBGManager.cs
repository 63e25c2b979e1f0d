/*
 * Deactivates its own GameObject on awake, so the object it is attached to starts hidden.
 */
using DG.Tweening;
using HonorCore.Config;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using GameLib;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    public class ViewBGManager : MonoSwitch
    {
        public override void OnAwake()
        {
            base.OnAwake();
            gameObject.SetActive(false);
        }
    }
}
