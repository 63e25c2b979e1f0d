/*
 * Keeps this object turned toward the main camera: OnAwake fetches the camera once through the
 * graphics manager and faces it, then OnUpdate re-aims every frame while that reference is set.
 */
using UnityEngine;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Misc;


using HonorFore.App;
using HonorFore.Graphics;

namespace GameLib
{
public class LookAtMainCamera : MonoSwitch
{

    private Camera cam;

    public override void OnAwake()
    {

        if(AppMain.Instance != null && AppMain.Instance.GetManager<GraphicsManager>() != null && AppMain.Instance.GetManager<GraphicsManager>().mainCamera != null)
        {
            cam = AppMain.Instance.GetManager<GraphicsManager>().mainCamera.GetComponent<Camera>();
            transform.LookAt(cam.transform);
        }
    }

    protected override void OnUpdate()
    {
        if (cam != null)
        {
            transform.LookAt(cam.transform);
        }
    }
}
}
