/*
 * Shows a countdown over a map town that is under attack or being given up. LoadAndSetPref loads
 * the prefab asynchronously, attaches it under the parent and calls SetData. SetData keeps the
 * town and the "Time" label, then registers OnTimer with TimerManager. On each tick, OnTimer looks
 * up the town's queue entry and writes the time left. OnDestroy unregisters the timer, so a
 * destroyed panel is never updated.
 */
using HonorCore.Misc;
using HonorCore.Time;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// Battle indicator over a contested map town: the time left of the town's fight state or of
    /// its giving up, whichever queue entry exists.
    /// </summary>
    public class MapCityFightFloatPanel : MonoSwitch
    {
        private const string PREFAB_PATH = "TSUprefabs/MapView/CityFightPoint";

        private MapTileTownData m_Data;
        private Text m_TimeText;

        /// <summary>
        /// Loads the indicator under parent, shows it for the town and hands it to callBack.
        /// </summary>
        public static void LoadAndSetPref(Transform parent, MapTileTownData data, CallBack<GameObject> callBack)
        {
            ResourceTool.CreatObj(PREFAB_PATH, delegate(GameObject obj)
            {
                // A failed load ends here without calling callBack.
                if (obj == null)
                {
                    return;
                }
                // The parent can be destroyed while the prefab is still loading; the new object is
                // then thrown away instead of being left without a parent.
                if (parent == null)
                {
                    Object.Destroy(obj);
                    return;
                }
                // Passing false keeps the prefab's local position and scale relative to the new
                // parent.
                obj.transform.SetParent(parent, false);
                MapCityFightFloatPanel panel = obj.GetComponent<MapCityFightFloatPanel>();
                if (panel == null)
                {
                    panel = obj.AddComponent<MapCityFightFloatPanel>();
                }
                panel.SetData(data);
                if (callBack != null)
                {
                    callBack(obj);
                }
            });
        }

        public void SetData(MapTileTownData data)
        {
            m_Data = data;
            m_TimeText = UIUtils.GetChild<Text>(gameObject, "Time");
            // The text is filled at once, so the label is not blank until the first tick.
            OnTimer();
            // Removing before adding means calling SetData again on the same panel never leaves
            // two registrations of OnTimer.
            TimerManager.RemoveTimer(OnTimer);
            TimerManager.AddTimer(1, OnTimer, true);
        }

        private void OnTimer()
        {
            if (m_Data == null || m_TimeText == null)
            {
                return;
            }
            // The fight state is keyed by the tile's position, while the giving-up entry below is
            // keyed by the town's config id. The fight state wins when both exist.
            MSGQueueItemData queue = MSGQuequeManager.Inst.GetMSGQueue((long)m_Data.GetPosInt, MSGQueueType.MapCityState);
            if (queue == null)
            {
                queue = MSGQuequeManager.Inst.GetMSGQueue(m_Data.Config.id, MSGQueueType.GivingUpCity);
            }
            // The label is empty when neither queue entry exists, for example after the fight has
            // ended.
            m_TimeText.text = queue != null ? TimeUtils.ConvertSecondSTo_h_m_s(queue.LeftTime) : "";
        }

        protected override void OnDestroy()
        {
            TimerManager.RemoveTimer(OnTimer);
            base.OnDestroy();
        }
    }
}
