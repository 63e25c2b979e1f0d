/*
 * Shows a role or dragon portrait on a background tinted by stage or star level. OnAwake caches
 * the qualityBG image and the icon children. Each SetData overload loads an icon and picks the
 * background color through GetRoleItemBgColor. SetClick attaches a single click callback through
 * an event listener component, and the remaining members toggle the background or grey out both
 * images.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

namespace GameLib
{
public class RoleItem : MonoSwitch
{
    public AorRawImage IconImg { get { return mIcon; } }

    private HonorFore.GUI.AorUI.events.AorUIEventListener eventListener;
    /// <summary>
    /// Background whose color shows quality; HideBg and ShowBg toggle its object.
    /// </summary>
    private AorImage mQualityBgImage;
    private AorRawImage mIcon;
    private AorButton mBtn;

    public override void OnAwake()
    {
        base.OnAwake();
        mQualityBgImage = UIUtils.GetChild<AorImage>(transform, "qualityBG");
        mIcon = UIUtils.GetChild<AorRawImage>(transform, "icon");
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    /// <summary>
    /// The SetData overloads need OnAwake to have run, because they use the cached children. isBig
    /// selects the large icon path.
    /// </summary>
    public void SetData(RoleData data, bool isBig = false)
    {
        mIcon.LoadImage(isBig? data.baseConfig.IconBig : data.baseConfig.icon);
        mQualityBgImage.color = GetRoleItemBgColor(data.Stage);
    }

    public void SetData(RoleSimpleData data)
    {
        mIcon.LoadImage(data.baseConfig.icon);
        mQualityBgImage.color = GetRoleItemBgColor(data.Stage);
    }

    public void SetData(int stage, string icon)
    {
        mIcon.LoadImage(icon);
        mQualityBgImage.color = GetRoleItemBgColor(stage);
    }

    /// <summary>
    /// Dragons use their star count as the quality level.
    /// </summary>
    public void SetData(MagicDragonData _magicData)
    {
        mIcon.LoadImage(_magicData.mBaseConfig.icon);
        mQualityBgImage.color = GetRoleItemBgColor(_magicData.star);
    }

    /// <summary>
    /// Reuses or adds the listener component and clears earlier click listeners, so only the latest
    /// callback fires. Passing false for isclick turns off click handling.
    /// </summary>
    public void SetClick(Action<GameObject> callback, bool isclick = true)
    {
        if (null == eventListener)
        {
            eventListener = gameObject.GetComponent<HonorFore.GUI.AorUI.events.AorUIEventListener>();
        }
        if (null == eventListener)
        {
            eventListener = gameObject.AddComponent<HonorFore.GUI.AorUI.events.AorUIEventListener>();
        }
		eventListener.Click = isclick;
		if(eventListener.onEventClick == null)
			eventListener.onEventClick = new HonorFore.GUI.AorUI.events.AorUIEventListener.AorUIEventListenerEvent();
		else
        	eventListener.onEventClick.RemoveAllListeners();
		eventListener.onEventClick.AddListener((o,p) => {
            // A null callback is allowed; the click is then ignored.
            if ( null != callback )
            {
                callback(o);
            }
        });
    }

    /// <summary>
    /// Unlike SetData, this resizes the icon to its texture's native size once the image has
    /// loaded.
    /// </summary>
    public void SetIcon(string path)
    {
        mIcon.LoadImage(path, (obj) =>
        {
            obj.SetNativeSize();
        });
    }

    /// <summary>
    /// 关闭Item背景
    /// </summary>
    public void HideBg()
    {
        mQualityBgImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// 开启背影背景
    /// </summary>
    public void ShowBg()
    {
        mQualityBgImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置Item灰度
    /// </summary>
    /// <param name="gray">If set to <c>true</c> gray.</param>
    public void SetItemGray(bool gray)
    {
        mIcon.SetGray(gray);
        mQualityBgImage.SetGray(gray);
    }

    /// <summary>
    /// Maps level ranges to colors: 0-1 white, 2-4 green, 5-8 blue, 9-14 purple and 15-21 orange.
    /// Any other value, including negatives and 22 or more, falls to white; for example, 7 gives
    /// blue.
    /// </summary>
    public static Color GetRoleItemBgColor(int quality)
    {
        var bgColor = ColorTools.HeadQulity_White;
        switch (quality)
        {
            case 0:
            case 1:
                bgColor = ColorTools.HeadQulity_White;
                break;
            case 2:
            case 3:
            case 4:
                bgColor = ColorTools.HeadQulity_Green;
                break;
            case 5:
            case 6:
            case 7:
            case 8:
                bgColor = ColorTools.HeadQulity_Blue;
                break;
            case 9:
            case 10:
            case 11:
            case 12:
            case 13:
            case 14:
                bgColor = ColorTools.HeadQulity_Purple;
                break;
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
                bgColor = ColorTools.HeadQulity_Orange;
                break;

            default:
                break;
        }
        return bgColor;
    }
}
}
