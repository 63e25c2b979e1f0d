/*
 * Reaches a launcher loading component by scene path and component type name, then calls its
 * methods by name through ref_InvokeMethod_Inst_Public, with no typed reference to it. Each step
 * returns quietly when the object or component is not found.
 */
using UnityEngine;

namespace GameLib
{
    public class Reflection2
    {
        /// <summary>
        /// 进度条
        /// </summary>
        /// <param name="value"></param>
        public static void SetLauncherProgress(float value)
        {
            InvokeFunc("Launcher/LauncherLoading", "LauncherLoading", "SetProgress", value);
        }

        /// <summary>
        /// 进度条初始化完成
        /// </summary>
        public static void LauncherComplete()
        {
            InvokeFunc("Launcher/LauncherLoading", "LauncherLoading", "LauncherComplete");
        }

        public static Component GetComponent(string path, string comName)
        {
            // GameObject.Find only finds active objects; a missing object or component gives null.
            GameObject gobj = GameObject.Find(path);
            if (gobj != null)
            {
                return gobj.GetComponent(comName);
            }
            return null;
        }

        private static void InvokeFunc(string path, string comName, string funcName, params object[] param)
        {
            Component com = GetComponent(path, comName);
            if (com != null)
            {
                com.ref_InvokeMethod_Inst_Public(funcName, param);
            }
        }

        /// <summary>
        /// Overload for a component already in hand; a null component is ignored.
        /// </summary>
        public static void InvokeFunc(Component component, string funcName, params object[] param)
        {
            if (component != null)
            {
                component.ref_InvokeMethod_Inst_Public(funcName, param);
            }
        }
    }
}
