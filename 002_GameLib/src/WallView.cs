/*
 * Builds wall views as bare GameObjects carrying a WallView component, parked far below the scene
 * at y -99999. Both Create overloads run finishCallBack synchronously before returning and do not
 * use customCreate; the first also stores the role config and camp. The view reports no
 * animations.
 */
using UnityEngine;
using HonorCore.Config;
using System;
using HonorCore.Misc;
using HonorFore;
using HonorFore.Graphics;
using HonorFore.Asset;

namespace GameLib
{
public class WallView : ModelView
{
    public WallMode wallViewEffect;

    public static string effectRoot = "wallEffectPoint";

	/// <summary>
    /// 战斗人物视图创建
    /// </summary>
    /// <param name="camp">camp</param>
    /// <param name="name">name</param>
    /// <param name="roleCfg">roleCfg</param>
    /// <param name="level">级别</param>
    /// <param name="finishCallBack">回调</param>
    /// <param name="customCreate">自定义创建方法</param>
	public static WallView Create(int camp,string name,RoleViewConfig roleCfg,int level, CallBack finishCallBack = null, Action<string,Action<GameObject>,ELoadType> customCreate = null)
	{
		
		// Nothing is loaded here, so the callback runs immediately, with only the empty object and
		// its component in place.
		var obj = new GameObject(name);

		obj.transform.position = new Vector3 (0, -99999, 0);
		var view = obj.AddComponent<WallView>();
		view.config = roleCfg;
		view.camp = camp;
		
		if(finishCallBack != null ) finishCallBack();
		return view;
	}

    public static WallView Create(string path, CallBack finishCallBack = null, Action<string, Action<GameObject>, ELoadType> customCreate = null)
    {
        var obj = new GameObject(path);
        obj.transform.position = new Vector3(0, -99999, 0);
        var view = obj.AddComponent<WallView>();

        if(finishCallBack != null)
            finishCallBack();
        return view;
    }

    /// <summary>
    /// A null animation list and an empty current name tell callers the wall has no animations.
    /// </summary>
    public override string[] Anims
    {
        get { return null; }
    }

    public override string CurrentAnim
    {
        get { return ""; }
    }
}
}
