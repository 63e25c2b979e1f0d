/*
 * Holds the record for one window: its parent window type, its stage config, its game object, and
 * the AorWindowBase component fetched from that object at construction.
 */
using UnityEngine;

using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
    /// <summary>
    /// 窗口信息
    /// </summary>
    public class WindowInfo
    {
        public Def.eWindowType Parent;

        public StageConfig config;

        public GameObject go;

        public AorWindowBase window;

        public WindowInfo(Def.eWindowType parent, StageConfig config, GameObject go)
        {
            this.Parent = parent;
            this.config = config;
            this.go = go;
            this.window = go.GetComponent<AorWindowBase>();
        }
    }
}
