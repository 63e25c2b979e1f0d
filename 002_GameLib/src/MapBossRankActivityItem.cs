/*
 * A single row of the map boss ranking list. Awake caches the row's child components, and InitView
 * fills them from one MapBossRankData: ranks below 4 show a sprite and other ranks show their
 * number as text.
 */
using UnityEngine;
using HonorCore.Config;
using HonorFore.App;

namespace GameLib
{
  public class MapBossRankActivityItem : MonoBehaviour
  {

    private AorImage m_rankImg;
    private UnityEngine.UI.Text m_rankText;
    private UnityEngine.UI.Text m_sociatyName;
    private UnityEngine.UI.Text m_score;
    private Transform m_Transform;

    private void Awake()
    {
      m_Transform = transform;
      m_rankImg = m_Transform.Find("rank/img").GetComponent<AorImage>();
      m_rankText = m_Transform.Find("rank/Text").GetComponent<UnityEngine.UI.Text>();
      m_sociatyName = m_Transform.Find("sociatyName").GetComponent<UnityEngine.UI.Text>();
      m_score = m_Transform.Find("Score").GetComponent<UnityEngine.UI.Text>();
    }
    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="data"></param>
    /// <param name="info"></param>
    public void InitView(MapBossRankData data, ActivityShortInfo info)
    {
      // Orders below 4 take the sprite named RankOrder_ plus the order, so order 2 loads
      // RankOrder_2. The number text is blanked so that only the image shows.
      if (data.Order < 4)
      {
        m_rankText.text = "";
        m_rankImg.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder_" + data.Order, null, "Atlas/NewTagIcon/NewTagIconMat");
      }
      else
      {
        // Clearing the image means a row that was filled earlier with a top-three entry now shows
        // only the number.
        m_rankImg.LoadImage(null, null, null, "");
        m_rankText.text = data.Order.ToString();
      }
      m_sociatyName.text = data.sociatyName;
      ActivityConfig singleConfig = ConfigManager.Instance.GetConfigFromDic<ActivityConfig>(8);
      // The score is passed through GameUtils.NumToFormatString rather than printed raw.
      m_score.text = GameUtils.NumToFormatString(data.num);
    }
  }
}
