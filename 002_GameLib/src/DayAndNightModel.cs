/*
 * Tracks which day or night phase applies now and the night tint for maps. Phases come from
 * MajorTimeConfig rows played back to back in a repeating cycle, measured from the server open
 * time. CalcIsNight picks the current phase and reschedules itself for the end of that phase.
 * Nothing is computed while the GM switch is off.
 */
using UnityEngine;
using HonorCore.Config;
using System.Collections.Generic;
using HonorCore.Misc;
using HonorCore.Time;
using GameLib;

public class DayAndNightModel
{
    #region --单例--
    private static DayAndNightModel mInst;
    public static DayAndNightModel Inst
    {
        get
        {
            if (mInst == null)
            {
                mInst = new DayAndNightModel();
            }
            return mInst;
        }
    }
    /// <summary>
    /// Clears the singleton so the next access to Inst builds a fresh model.
    /// </summary>
    public void OnDispose()
    {
        mInst = null;
    }
    #endregion

    List<MajorTimeConfig> majorConfigList = new List<MajorTimeConfig>();
    MajorTimeConfig _config;
    /// <summary>
    /// 当前昼/夜配置
    /// </summary>
    public MajorTimeConfig MajorConfig
    {
        get
        {
            // Computes the phase lazily on first read. While the switch is off, this stays null.
            if (_config == null)
            {
                CalcIsNight();
            }
            return _config;
        }
    }
    /// <summary>
    /// GM开关
    /// </summary>
    public bool IsOpen
    {
        get
        {
            return PlayerModel.Inst.IsOpenGM(Def.GMType.DayAndNight);
        }
    }


    /// <summary>
    /// 获得指定地图的颜色
    /// </summary>
    /// <param name="_grayLevel">地图亮度级别</param>
    /// <returns></returns>
    public Color GetNightCurrColorForMap(MapNightGrayLevel _grayLevel)
    {
        var _color = Color.white;
        SeasonConfig seasonCfg = SeasonModel.Instance.GetCurSeasonConfig();
        if (seasonCfg != null && seasonCfg.nightLightLevel != null && seasonCfg.nightLightLevel.Length != 0)
        {
            // The gray level picks an entry, clamped to the last one. Example: with levels {255,
            // 128} and a gray level of 5, entry 1 gives 128/255, about 0.5 grey. Without season
            // data, the color stays white.
            int _index = Mathf.Min(seasonCfg.nightLightLevel.Length - 1, (int)_grayLevel);
            float value = (float)seasonCfg.nightLightLevel[_index] / 255.0f;
            _color = new Color(value, value, value, 1);

        }
        return _color;
    }

    public void CalcIsNight()
    {
        if (!IsOpen)
            return;
        if (majorConfigList.Count == 0)
        {
            ConfigManager.Instance.GetConfigDic(majorConfigList);
        }
        long seconds = CommonModel.Inst.GetCurrentTimeInOpenServer();
        long sumTime = GetMajorSumTime();
        // The durations must sum to more than zero, or the % throws. Example: with phases of 100
        // and 50 and 230 seconds since open, the cycle position is 80; subtracting 100 leaves -20,
        // so the first phase is current and the next check comes 20 seconds later.
        seconds = seconds % sumTime;

        long updateTime = 0;
        for (int i = 0; i < majorConfigList.Count; i++)
        {
            var config = majorConfigList[i];
            seconds -= config.continueTime;

            if (seconds < 0)
            {
                _config = config;
                updateTime = (long)(Mathf.Abs(seconds));
                break;
            }
        }

        //计时刷新
        TimerManager.AddTimer(updateTime, CalcIsNight, true, false);
    }

    long GetMajorSumTime()
    {
        long seconds = 0;
        for (int i = 0; i < majorConfigList.Count; i++)
        {
            var config = majorConfigList[i];
            seconds += config.continueTime;
        }
        return seconds;
    }

}
