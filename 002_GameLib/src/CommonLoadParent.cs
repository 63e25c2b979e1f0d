/*
 * On start, loads the resource-title prefab asynchronously and attaches it under this object. When
 * IsNeedAjustVipViewMoneyTitlePos is set, that flag is copied onto the loaded ResTitleView.
 * GetLoadPath assigns the same fixed path whatever loadType is, so the null check in OnStart does
 * not stop the load.
 */
using System;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class CommonLoadParent : MonoSwitch
    {
        public enum LoadType
        {
            ResTitile,//资源显示条
        }
        public LoadType loadType;
        public bool IsNeedAjustVipViewMoneyTitlePos=false;

        private RectTransform rect;
        public override void OnAwake()
        {
            base.OnAwake();
            rect = GetComponent<RectTransform>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            string loadPath = GetLoadPath();
            if (loadPath == null)
            {
                return;
            }
            ResourceTool.CreatObj(loadPath, (GameObject go) =>
            {
                // If this component was destroyed before the load finished, the new instance is
                // destroyed instead of attached.
                if (null == this || null == gameObject)
                {
                    UnityEngine.Object.Destroy(go.gameObject);
                    return;
                }
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // this parent.
                go.transform.SetParent(transform, false);

                // The flag is copied only when the loaded root actually has a ResTitleView
                // component.
                if (IsNeedAjustVipViewMoneyTitlePos)
                {
                    var resTitle=go.GetComponent<ResTitleView>();
                    if (resTitle!=null)
                    {
                        resTitle.IsNeedAjustVipViewMoneyTitlePos = true;
                    }
                }
            });
        }

        /// <summary>
        /// The switch does nothing, so every LoadType resolves to the path assigned just above it.
        /// </summary>
        private string GetLoadPath()
        {
            string path = null;
            path = "CommRes/Common/ResTitleView";
            switch (loadType)
            {
                case LoadType.ResTitile:
                    break;
            }
            return path;
        }
    }
}
