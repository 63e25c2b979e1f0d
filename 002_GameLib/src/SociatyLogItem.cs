/*
 * Fills one log row from a string of the form text$number. The text goes to the name label. The
 * number is converted by StringUtils.Str2Int and TimeKit.GetDateTime and shown as year.month.day
 * hour:minute.
 */
using HonorFore.App;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameLib
{
    public class SociatyLogItem : MonoSwitch
    {

         Text m_name;
         Text m_time;

         Transform m_Transform;

        public void InitView(string info)
        {
            // The string must contain '$' for infos[1] to exist.
            var infos = info.Split('$');
            m_Transform = transform;
            m_name = m_Transform.Find("name").GetComponent<Text>();
            m_name.text = infos[0];
            m_time = m_Transform.Find("time").GetComponent<Text>();
            var timeString = HonorCore.Time.TimeKit.GetDateTime(StringUtils.Str2Int(infos[1])).ToString("yyyy.MM.dd HH:mm");
            m_time.text = timeString;
        }

        
    }
}
