/*
 * In the Unity editor, waits until the app reports it is initialized and then creates one
 * DetailMapMiniView on that frame. isCreate stops later Update calls from creating another.
 */
namespace GameLib
{
    using HonorFore.GUI.AorUI;
    using UnityEngine;

    public class DetailMapMiniEditor : MonoBehaviour
    {
        bool isCreate;

        public DetailMapMiniView mapView;

        void Update()
        {
            if (Application.isEditor && HonorFore.App.AppMain.IsInited && !isCreate)
            {
                isCreate = true;
                CreateMap();
            }
        }

        void CreateMap()
        {
            mapView = DetailMapMiniView.CreateDetailMapMiniView<DetailMapMiniView>(0,
                0, null);
        }
    }
}
