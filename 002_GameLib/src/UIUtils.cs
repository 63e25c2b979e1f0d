/*
 * Static helpers for Unity UI: they look up children by path with optional warnings, gray out
 * buttons and toggles, parent, place and clear transforms, set layers, add CanvasGroups that
 * decide which UI elements block raycasts, measure text, and build or parse hex colour strings.
 * Several helpers return null, default or nothing when the target is null. Other helpers do not
 * check their argument. The AddCanvasGroupSetIgnoreParentGroups wrapper relies on AddCanvasGroup
 * running before SetCanvasGroupIgnoreParentGroups, so that newly added groups also get the flag.
 */
using HonorCore;
using HonorCore.Misc;
using HonorFore.Asset;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
public static class UIUtils
{
	/// <summary>
	/// Returns null for a null parent; otherwise it delegates to the Transform overload, which does
	/// the lookup and the warning, and unwraps the result to its GameObject.
	/// </summary>
	public static GameObject GetChild(this GameObject parent, string childPath, bool needLog = true)
	{
		if (null == parent)
		{
			return null;
		}
		Transform targetTrans = GetChild(parent.transform, childPath, needLog);
		if (null != targetTrans)
		{
			return targetTrans.gameObject;
		}
		return null;
	}

	public static Transform GetChild(this Transform parentTrans, string childPath, bool needLog = true)
	{
		if (null == parentTrans)
		{
			return null;
		}
		// Find takes a path relative to parentTrans, so "Panel/Button" reaches a grandchild; a
		// miss returns null and logs only when needLog is true.
		Transform childTrans = parentTrans.Find(childPath);
		if (null == childTrans && needLog)
		{
			Log.Warning("childTrans is null,childPath=" + childPath + ",parentTrans=" + parentTrans.name);
		}
		return childTrans;
	}

	public static T GetChild<T>(this GameObject parent, string childPath, bool needLog = true) where T : Component
	{
		if (null == parent)
		{
			return default(T);
		}
		return GetChild<T>(parent.transform, childPath, needLog);
	}

	/// <summary>
	/// Returns default(T), which is null for a component, when the parent or the child is missing;
	/// a missing child and a missing component log different warnings.
	/// </summary>
	public static T GetChild<T>(this Transform parentTrans, string childPath, bool needLog = true) where T : Component
	{
		if (null == parentTrans)
		{
			return default(T);
		}
		Transform child = parentTrans.Find(childPath);
		if (null != child)
		{
			T com = child.GetComponent<T>();
			if (null == com && needLog)
			{
				Log.Warning("component is null,childPath=" + childPath + ",type=" + typeof(T));
			}
			return com;
		}
		else
		{
			if (needLog)
			{
				Log.Warning("child is null,childPath=" + childPath + ",parentTrans=" + parentTrans.name);
			}
			return default(T);
		}
	}

    /// <summary>
    /// Grays only the Image on the button object itself; children and interactable are left
    /// unchanged.
    /// </summary>
    public static void SetButtonGray(AorButton btn, bool bGray)
    {
        Image backImg = btn.GetComponent<Image>();
        if (backImg != null)
        {
            GrayManager.SetGray(backImg, bGray);
        }
    }
    //连同按钮上所有的图片都变灰，如果更换按钮图片，还能变灰
    public static void SetButtonGrayWithAllIcon(AorButton btn, bool bGray)
    {
        // This overload skips inactive children and includes the button's own Image, so the loop
        // covers the root image as well.
        Image[] imgs = btn.GetComponentsInChildren<Image>();
        Image backImg = btn.GetComponent<Image>();
        if (backImg != null)
        {
            GrayManager.SetGray(backImg, bGray);
        }
        if (imgs != null && imgs.Length > 0)
        {
            for (int i = 0; i < imgs.Length; i++)
            {
                GrayManager.SetGray(imgs[i], bGray);
            }
        }
    }
    /// <summary>
    /// 按钮灰化
    /// </summary>
    /// <param name="isGary">是否灰色</param>
    /// <param name="isInteractable">是否可点击</param>
    public static void SetButtonGray(AorButton btn, bool isGary, bool isInteractable , bool isShowAnim = true )
    {
        // Interactable and gray state are set independently, so a button can look gray yet still
        // be clickable; isShowAnim only enables or disables an Animation on the button object.
        btn.interactable = isInteractable;
        GrayManager.SetGaryWithAllChildren(btn.transform, isGary);
        Animation ani = btn.transform.transform.GetComponent<Animation>();
        if ( ani != null )
        {
            ani.enabled = isShowAnim;
        }
    }

    /// <summary>
	/// 设置Toggle置灰
	/// </summary>
	/// <param name="tog">Toggle对象</param>
	/// <param name="bGray">是否要置灰</param>
	public static void SetTogGray(Toggle tog, bool bGray)
    {
        // Both targetGraphic and graphic must be assigned, because .gameObject is read on each;
        // only AorImage components are grayed.
        AorImage backImg = tog.targetGraphic.gameObject.GetComponent<AorImage>();
        AorImage frontImg = tog.graphic.gameObject.GetComponent<AorImage>();
        if (backImg != null)
        {
            backImg.SetGray(bGray);
        }
        if (frontImg != null)
        {
            frontImg.SetGray(bGray);
        }
    }

	/// <summary>
	/// 只添加一个ButtonEvent，先清除点击事件里面的全部
	/// </summary>
	/// <param name="_Button"></param>
	/// <param name="_Event"></param>
	public static void JustAddOneButtonEvent(this UnityEngine.UI.Button _Button, UnityEngine.Events.UnityAction _Event)
	{
		// Clearing first means repeated calls leave exactly one runtime listener instead of
		// stacking handlers; persistent listeners set in the Inspector are not removed by
		// RemoveAllListeners.
		_Button.onClick.RemoveAllListeners();
		_Button.onClick.AddListener(_Event);
	}

	/// <summary>
	/// Reads the child's local position, rotation and scale and writes the same values back, so the
	/// local transform ends up as it was read.
	/// </summary>
	public static void UnderParent(Transform child)
	{
		var temp_LocalPosition = child.localPosition;
		var temp_LocalRotation = child.localRotation;
		var temp_LocalScale = child.localScale;

		child.localPosition = temp_LocalPosition;
		child.localRotation = temp_LocalRotation;
		child.localScale = temp_LocalScale;
	}

	/// <summary>
	/// Without a parent, the one-argument ResourceTool.AddChild is used and notModifyTransform has
	/// no effect.
	/// </summary>
	public static GameObject AddChild(this GameObject child, Transform parent = null, bool notModifyTransform = true)
	{
		GameObject childobj;
		if (null != parent)
		{
			childobj = ResourceTool.AddChild(child, parent);
			if (notModifyTransform)
			{
				UnderParent(childobj.transform);
			}
		}
		else
		{
			childobj = ResourceTool.AddChild(child);
		}
		return childobj;
	}

    /// <summary>
	/// 动态创建transform
	/// </summary>
	/// <param name="_Name"></param>
	/// <param name="_Parent"></param>
	/// <returns></returns>
	public static Transform NewTransform(string _Name, Transform _Parent)
    {
        // Reuses an existing child found by _Name, so repeated calls with the same name return the
        // same transform instead of creating duplicates.
        Transform trans;
		Transform layer = _Parent.Find(_Name);
		if (null != layer)
        {
			trans = layer;
        }
        else
        {
            GameObject obj = new GameObject(_Name);
            // Passing false keeps the new object's local values at identity relative to _Parent
            // rather than preserving its world pose.
            obj.transform.SetParent(_Parent, false);
            trans = obj.transform;
        }

        return trans;
    }

	/// <summary>
	/// Object.Destroy is deferred until the end of the frame, so the children stay in place during
	/// the loop and indices 0..count-1 remain valid.
	/// </summary>
	public static void ClearChildren(this Transform tran)
	{
		if (null != tran)
		{
			int count = tran.childCount;
			for (int i = 0; i < count; i++)
			{
				var child = tran.GetChild(i);
				if (null != child)
				{
					UnityEngine.Object.Destroy(child.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// DestroyImmediate removes each child at once, so index 0 is taken every time and count is
	/// decremented as the exit condition; with 3 children, count goes 3→2→1→0 and the loop stops.
	/// </summary>
	public static void ClearChildrenImmediate(Transform tran)
	{
		if (null != tran)
		{
			int count = tran.childCount;
			for (int i = 0; i < count;)
			{
				count--;
				var child = tran.GetChild(0);
				// The child is deactivated and detached before destruction so it leaves the
				// hierarchy at once.
				child.gameObject.SetActive(false);
				child.SetParent(null);
				UnityEngine.Object.DestroyImmediate(child.gameObject);
			}
		}
	}

	/// <summary>
	/// 设置UI
	/// </summary>
	/// <param name="target"></param>
	/// <param name="parent"></param>
	public static void SetTargetParent(Transform target, Transform parent)
	{
		if (null == target)
		{
			return;
		}
		// SetParent keeps the world pose by default, so local values are recomputed; a null parent
		// moves the target to the scene root.
		target.SetParent(parent);
	}

	/// <summary>
	/// 设置UI位置
	/// </summary>
	/// <param name="target"></param>
	/// <param name="position"></param>
	public static void SetTargetPosition(Transform target, Vector3 position)
	{
		if (null == target)
		{
			return;
		}
		target.localPosition = position;
	}

	/// <summary>
	/// 设置旋转的值
	/// </summary>
	/// <param name="target"></param>
	/// <param name="euler"></param>
	public static void SetTargetRotation(Transform target, Vector3 euler)
	{
		if (null == target)
		{
			return;
		}
		// euler is in degrees, applied in local space.
		target.localRotation = Quaternion.Euler(euler);
	}

	/// <summary>
	/// 设置缩放
	/// </summary>
	/// <param name="target"></param>
	/// <param name="scale"></param>
	public static void SetTargetScale(Transform target, Vector3 scale)
	{
		if (null == target)
		{
			return;
		}
		target.localScale = scale;
	}

	/// <summary>
	/// 设置Lay
	/// </summary>
	public static void SetLayer(Transform target, string layerName)
	{
		// The loop covers the target and its direct children; the layer name is looked up again
		// for each child, and an unknown name gives -1.
		if (null != target)
		{
			target.SetLayer(LayerMask.NameToLayer(layerName));
			int count = target.childCount;
			for ( int i = 0; i < count; i++ )
			{
				target.GetChild(i).SetLayer(LayerMask.NameToLayer(layerName));
			}
		}
	}

	/// <summary>
	/// Walks up the parent chain until some ancestor, or the target itself, has a CanvasGroup, and
	/// returns null once it passes the root.
	/// </summary>
	private static CanvasGroup GetCanvasGroup(Transform target)
	{
		if (null == target)
		{
			return null;
		}
		CanvasGroup can = target.GetComponent<CanvasGroup>();
		if (null == can)
		{
			can = GetCanvasGroup(target.parent);
		}
		return can;
	}

	/// <summary>
	/// 添加CanvasGroup组
	/// </summary>
	/// <param name="root"></param>
	public static void AddCanvasGroup(Transform root) {
		// Covers each active MaskableGraphic under root, root included, that has no CanvasGroup on
		// its own object; existing groups are left untouched.
		MaskableGraphic[] maskableGraphics = root.GetComponentsInChildren<MaskableGraphic>();

        int count = maskableGraphics.Length;
        for(int i = 0; i < count; i++) {
			MaskableGraphic item = maskableGraphics[i];
			CanvasGroup canvasGroup = item.transform.GetComponent<CanvasGroup>();
			if (null == canvasGroup)
			{
				Mask mask = item.transform.GetComponent<Mask>();
				Button btn = item.transform.GetComponent<Button>();
                AorButton aBtn = item.transform.GetComponent<AorButton>();
                AorUIEventListener uilistener = item.transform.GetComponent<AorUIEventListener>();
                AorTextIncSprites aTextTncSprite = item.transform.GetComponent<AorTextIncSprites>();
                InputField input = item.transform.GetComponent<InputField>();
                AorInputField aInput = item.transform.GetComponent<AorInputField>();
                Toggle toggle = item.transform.GetComponent<Toggle>();
                Slider slider = item.transform.GetComponent<Slider>();
                // Plain graphics with none of these mask, button, listener, input, toggle or
                // slider components get blocksRaycasts false, so only interactive elements keep
                // catching clicks; both branches set ignoreParentGroups true.
                if (null == mask && null == btn && null == aBtn && null == uilistener && null == aTextTncSprite && null == input && null == aInput && null == toggle && null == slider )
				{
                
					CanvasGroup canvasgroup = item.gameObject.AddComponent<CanvasGroup>();

					canvasgroup.interactable = true;
					canvasgroup.blocksRaycasts = false;
					canvasgroup.ignoreParentGroups = true;
				}
				else
				{
					CanvasGroup canvasgroup = item.gameObject.AddComponent<CanvasGroup>();

					canvasgroup.interactable = true;
					canvasgroup.blocksRaycasts = true;
					canvasgroup.ignoreParentGroups = true;
				}
			}
		}
	}

	/// <summary>
	/// 设置所有的CanvasGroup组是否忽略父标志
	/// </summary>
	/// <param name="root"></param>
	/// <param name="_isState"></param>
	public static void SetCanvasGroupIgnoreParentGroups(Transform root , bool _isState)
	{
		// Includes a group on root itself and only active objects.
		CanvasGroup [] canvasGroup_Array = root.GetComponentsInChildren<CanvasGroup>();
		int count = 0 , listCount = canvasGroup_Array.Length;

		for ( ; count < listCount; count++)
		{
			canvasGroup_Array[count].ignoreParentGroups = _isState;
		}
	}

	/// <summary>
	/// 添加CanvasGroup组 并且设置IgnoreParentGroups标志
	/// </summary>
	/// <param name="root"></param>
	/// <param name="_isState"></param>
	public static void AddCanvasGroupSetIgnoreParentGroups(this Transform root , bool _isState)
	{
		//没有CanvasGroup组就增加
		UIUtils.AddCanvasGroup(root);
		//设置所有子对象的CanvasGroup组的IgnoreParentGroups标志
		UIUtils.SetCanvasGroupIgnoreParentGroups(root , _isState);
	}

	/// <summary>
	/// 设置是否接收射线
	/// </summary>
	/// <param name="root"></param>
	/// <param name="_isState"></param>
	public static void SetCanvasRaycastParentGroups(Transform root , bool _isState)
	{
		// Despite the name, this sets raycastTarget on every active Graphic under root, root
		// included, and does not touch CanvasGroups.
		Graphic [] graphic_Array = root.GetComponentsInChildren<Graphic>();
		int count = 0 , listCount = graphic_Array.Length;
		for (; count < listCount; count++)
		{
			graphic_Array[count].raycastTarget = _isState;
		}
	}

	/// <summary>
	/// Must be started with StartCoroutine; WaitForSeconds uses scaled time, so a timeScale of 0
	/// delays the callback indefinitely.
	/// </summary>
	public static IEnumerator DelayRun(CallBack callback, float time)
	{
		yield return new WaitForSeconds(time);
		callback.Invoke();
	}
    /// <summary>
    /// 名字格式设置
    /// </summary>
    /// <param name="text"></param>
    public static void SetTextNameFormat(AorText text)
    {
    }

	/// <summary>
	/// 计算字符的长度
	/// </summary>
	/// <param name="str"></param>
	public static float GetTextPreferredWidthByString( this AorText text , string str)
	{
		// Zero extents mean no wrapping limit, giving the single-line width; dividing by
		// pixelsPerUnit converts the pixel measurement back to UI units.
		TextGenerationSettings settings = text.GetGenerationSettings(Vector2.zero);
		return text.cachedTextGeneratorForLayout.GetPreferredWidth(str, settings) / text.pixelsPerUnit;
	}
	/// <summary>
	/// 计算字符的高度
	/// </summary>
	/// <param name="str"></param>
	public static float GetTextPreferredHeightByString( this AorText text , string str)
	{
		// Fixing the width to the text's current rect makes wrapping match the displayed box while
		// the height stays unconstrained.
		TextGenerationSettings settings = text.GetGenerationSettings(Vector2.right * text.GetPixelAdjustedRect().size.x  );
		return text.cachedTextGeneratorForLayout.GetPreferredHeight(str, settings) / text.pixelsPerUnit;
	}

	/// <summary>
	/// 颜色富文本
	/// </summary>
	/// <param name="_color"></param>
	/// <param name="_text"></param>
	public static string GetColorRichText( Color32 _color , string _text )
	{
		// Alpha is ignored; each channel becomes two lowercase hex digits, e.g. (255, 8, 0) gives
		// "ff", "08" and "00", so the result is "<color=#ff0800>text</color>".
		StringBuilder tempPool = new StringBuilder();

		tempPool.Append("<color=#");
		int r = _color.r;
		int g = _color.g;
		int b = _color.b;
		tempPool.Append(Convert.ToString(r, 16).PadLeft(2, '0'));
		tempPool.Append(Convert.ToString(g, 16).PadLeft(2, '0'));
		tempPool.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
		tempPool.Append(">");
		tempPool.Append(_text);
		tempPool.Append("</color>");
		return tempPool.ToString();
	}

	/// <summary>
	/// 设置所有子对象的状态
	/// </summary>
	/// <param name="_root"></param>
	/// <param name="_state"></param>
	public static void SetAllChildActive(Transform _root , bool _state)
	{
		// Affects direct children only; grandchildren keep their own active flags.
		for (int count = 0; count < _root.childCount; count++)
		{
			Transform _child = _root.GetChild(count);
			_child.gameObject.SetActive(_state);
		}
	}

    /// <summary>
    /// 16进制字符串转为颜色
    /// </summary>
    /// <param name="_text"></param>
    /// <returns></returns>
    public static Color32 SexadecimalToColor ( string _text )
    {
        // Expects at least six hex characters with no leading '#'; only the first six are read and
        // alpha stays 255, e.g. "1A2B3C" gives (26, 43, 60, 255).
        Color32 _color = new Color32(0 , 0 , 0 , 255 );

        if ( string.IsNullOrEmpty(_text) || _text.Length < 6 )
        {
            // A null or short string yields opaque white rather than black.
            return Color.white ; 
        }
        _color.r = (byte)SexadecimalToInt(_text.Substring(0 , 2)) ;
        _color.g = (byte)SexadecimalToInt(_text.Substring(2 , 2));
        _color.b = (byte)SexadecimalToInt(_text.Substring(4 , 2));

        return _color;
    }

    //带透明度的
    public static Color32 SexadecimalToColorAlpha(string _text )
    {
        Color32 _color = new Color32(0, 0, 0, 255);
        
        if (string.IsNullOrEmpty(_text) || _text.Length < 6)
        {
            return Color.white;
        }
        _color.r = (byte)SexadecimalToInt(_text.Substring(0, 2));
        _color.g = (byte)SexadecimalToInt(_text.Substring(2, 2));
        _color.b = (byte)SexadecimalToInt(_text.Substring(4, 2));

        // The characters after the sixth are read by StringUtils.ToInt as a percentage, e.g. 50
        // gives 0.5 * 255 = 127.5, which the byte cast truncates to 127.
        float _alpha = StringUtils.ToInt(_text.Substring(6)) / 100f;
        _color.a = (byte)(_alpha * 255);

        return _color;
    }

    /// <summary>
    /// 16进制字符串转24位整形
    /// </summary>
    /// <param name="_text"></param>
    /// <returns></returns>
    static int SexadecimalToInt ( string _text )
    {
        // Each character is weighted by 16^(length-1-index) and summed, e.g. "3C" gives 3*16 + 12
        // = 60; characters outside 0-9 and a-f add 0.
        int _value = 0  ;
        byte _temp_v;
        string _s_text;
        for ( int count = 0; count < _text.Length; count ++)
        {
            _temp_v = 0;
            _s_text = _text.Substring( count , 1);
            char _CH = Convert.ToChar(_s_text);
            _CH = Char.ToLower(_CH);
            if ( _CH >= '0' && _CH <= '9' )
            {
                // A single decimal digit always parses, so this yields 0 to 9.
                byte.TryParse(_s_text, out _temp_v);
            }
            else
            {
                _s_text = _s_text.ToLower();
                switch (_s_text)
                {
                    case "a":
                        _temp_v = 10;
                        break;
                    case "b":
                        _temp_v = 11;
                        break;
                    case "c":
                        _temp_v = 12;
                        break;
                    case "d":
                        _temp_v = 13;
                        break;
                    case "e":
                        _temp_v = 14;
                        break;
                    case "f":
                        _temp_v = 15;
                        break;
                }
            }

            _value += _temp_v * (int)Mathf.Pow(16 , _text.Length - 1- count );
        }

        return _value ;
    }

    public static string GetAttributeIcon(string type)
    {
        // Enum.Parse throws if type is not a PropType name; the s_ variants share the base attack
        // and defence icons, and any unlisted member returns an empty string.
        string iconName = "";
        PropType t = (PropType)Enum.Parse(typeof(PropType), type);
        switch (t)
        {
            case PropType.attack:
            case PropType.s_attack:
                iconName = "icon_" + PropType.attack.ToString();
                break;
            case PropType.defence:
            case PropType.s_defence:
                iconName = "icon_" + PropType.defence.ToString();
                break;
            case PropType.hp:
                iconName = "icon_" + PropType.hp.ToString();
                break;
            case PropType.soldier_num:
                iconName = "icon_" + PropType.soldier_num.ToString();
                break;
            case PropType.DragonPower:
                iconName = "icon_" + PropType.DragonPower.ToString();
                break;
            case PropType.DragonBody:
                iconName = "icon_" + PropType.DragonBody.ToString();
                break;
            case PropType.DragonWill:
                iconName = "icon_" + PropType.DragonWill.ToString();
                break;
            case PropType.DragonWisdom:
                iconName = "icon_" + PropType.DragonWisdom.ToString();
                break;

        }

        return iconName;
    }

	//检查文本是否超高
	public static bool GetTextIsCrossHeight(Text _text)
	{
		// True when the laid-out text needs more height than its RectTransform provides.
		if (_text.rectTransform.rect.height < _text.preferredHeight)//超过文本框
			return true;
		else
			return false;
	}

	//返回文本框行数
	public static int GetTextLine(Text _text)
	{
		// One line's height is measured from the first character at the current width, then the
		// total preferred height is divided by it and truncated, e.g. 90 / 30 gives 3; empty text
		// throws on _text.text[0].
		float lineHeight = _text.cachedTextGenerator.GetPreferredHeight(_text.text[0].ToString(), _text.GetGenerationSettings(Vector2.right * _text.GetPixelAdjustedRect().size.x)) / _text.pixelsPerUnit;
		return (int)(_text.preferredHeight / lineHeight);
	}
}
}
