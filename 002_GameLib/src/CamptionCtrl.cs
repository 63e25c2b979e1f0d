/*
 * Shows one caption on a UI element as set by a CamptionConfig: at once, faded in, or typed out.
 * OnAwake caches the child "Text" label, the LayoutElement and the CanvasGroup, so Init has to
 * come after awake. Init stores the config and finish callback, and RefreshUI applies them,
 * calling the callback when the display ends.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorCore.Misc;
using DG.Tweening;
using HonorFore.App;

namespace GameLib
{
public class CamptionCtrl : MonoSwitch {

	private AorText m_Value;
    private LayoutElement m_LayoutElement;
    private CanvasGroup m_CanvasGroup;
    private CamptionConfig m_Config = null;
    private CallBack m_FinishCall;

    public  override void OnAwake()
    {
        base.OnAwake();
        m_Value = transform.Find("Text").GetComponent<AorText>();
        m_LayoutElement = this.GetComponent<LayoutElement>();
        m_CanvasGroup = this.GetComponent<CanvasGroup>();
    }
    public void Init(CamptionConfig config, CallBack finishCall)
    {
        m_Config = config;
        m_FinishCall = finishCall;
        RefreshUI();
    }

    void RefreshUI()
    {
        m_LayoutElement.preferredWidth = m_Config.Width;
        // A negative Width turns wrapping off. For example, Width -1 gives Overflow, while Width 0
        // or 300 gives Wrap.
        m_Value.horizontalOverflow = m_Config.Width >= 0 ? HorizontalWrapMode.Wrap : HorizontalWrapMode.Overflow;
        m_Value.alignment = m_Config.TextAn;
		m_Value.fontSize = m_Config.FontSize;
        // Only modes 0, 1 and 2 are handled. Any other DisplayType sets no text and never calls
        // the finish callback.
        switch (m_Config.DisplayType)
        {
            case 0:
                {
                    m_Value.text = m_Config.Value;
                    if (m_FinishCall != null) m_FinishCall();
                }
                break;
            case 1:
                {
                    // Alpha is zeroed first so the caption starts hidden, and the tween then
                    // raises it to 1 over ShowTime seconds.
                    m_CanvasGroup.alpha = 0;
                    m_Value.text = m_Config.Value;
                    DOTween.To(() => m_CanvasGroup.alpha,
                    (float p) =>
                    {
                        // Stops the tween from writing once the component is gone, since a
                        // destroyed Unity object compares equal to null.
                        if (m_CanvasGroup == null)
                        {
                            return;
                        }

                        m_CanvasGroup.alpha = p;
                    }, 1, m_Config.ShowTime).OnComplete(() =>
                    {
                        if (m_FinishCall != null) m_FinishCall();
                    });
                }
                break;
            case 2:
                {
                    // The text is not assigned beforehand; DOText writes it out over ShowTime
                    // seconds.
                    m_Value.DOText(m_Config.Value, m_Config.ShowTime).OnComplete(() =>
                    {
                        if (m_FinishCall != null) m_FinishCall();
                    });
                }
                break;
        }

    }
}

public class CamptionConfig
{
    public const int NORMAL = 0;
    public const int FADEIN = 1;
    public const int TYPER = 2;
    public string Value;
    public float Width;
    public TextAnchor TextAn;
    public int DisplayType;
    public float ShowTime;
    public LabelEffect Effect;
    public Color EffectColor;
    public bool IsPage;
	public int FontSize;

    public CamptionConfig(string camption, float width, TextAnchor textAn, int display, float showtime, LabelEffect effet, Color eColor, int isPage, int size)
    {
        this.Value = camption;
        this.Width = width;
        this.TextAn = textAn;
        this.DisplayType = display;
        this.ShowTime = showtime;
        this.Effect = effet;
        this.EffectColor = eColor;
        // Only 1 gives true; 0, 2 or any other value gives false.
        this.IsPage = isPage == 1;
        this.FontSize = size;
    }
}
}
