/*
 * Holds one hero's skill: its level, config and index. The owning hero is looked up from
 * BagManager by SID whenever it is needed. isOpen compares the hero's stage with the skill's open
 * condition, and CheckSkillIsOpen raises level 0 to 1 once that holds. maxLv comes from the hero's
 * rise-star config. GetSkillDes fills the description with the current level's parameters, each
 * wrapped in green.
 */
using HonorCore.Config;using System.Collections;using System.Collections.Generic;
using GameLib;

namespace GameLib {
public class SkillData {

    public long sid;
    int _lv;
    public SkillConfig baseData;
    public  int mIndex;
    long mHeroSID;
    public int Lv{get{return _lv;} set{_lv = value;}}
    /// <summary>
    /// Looked up again on every access; returns null when BagManager has no hero for the SID.
    /// </summary>
    RoleData mRoleData{
    	get{
    		return BagManager.Inst.GetRoleBySID(mHeroSID);
    }
    }
    public void CheckSkillIsOpen()
    {
        // A skill still at level 0 becomes level 1 when the hero's stage reaches openCondition;
        // any other level is left as it is.
        if (Lv == 0 && isOpen)
            Lv = 1;
    }
    public bool IsMaxLv {
        get { return Lv >= maxLv; }
    }
    public bool isOpen
    {
        get
        {
            // A missing config or hero counts as closed.
            if (baseData == null || mRoleData == null)
                return false;
            return mRoleData.Stage >= baseData.openCondition;
        }
    }
    public int GetCurCost{
    	get{
    		// upLevelCost is indexed by level minus 1; level 0 has no entry and costs 0.
    		return Lv > 0 ? baseData.upLevelCost[Lv-1] : 0;
    	}
    }
    public static int MAXLV = 14;
    public int maxLv{
    	get{
    		return mRoleData.GetRiseStarConfig().addSkilLMaxLv;
    	}
    }
    public SkillData(long heroSID,long _sid, int lv,int index)
    {
        mIndex  = index;
        mHeroSID = heroSID;
        _lv = lv;
        sid = _sid;
        baseData = ConfigManager.Instance.GetConfigFromDic<SkillConfig>(_sid);
    }

    public string GetSkillDes()
    {
        string str = baseData.desc;
        // Level 0 shows level 1's parameters, so ParameterArray[0] is used for both.
        int curLv = Lv > 0 ? Lv : 1;
        if (baseData.ParameterArray.Length > 0)
        {
            // Rows are indexed by level minus 1: level 3 reads row 2, one string per placeholder.
            var tempStrings = new string[baseData.ParameterArray[curLv - 1].Length];
            for (int i = 0; i < tempStrings.Length; i++)
            {
                tempStrings[i] = ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Green, baseData.ParameterArray[curLv - 1][i]);
            }
            // The string[] is passed as the params array, so element i fills placeholder {i}.
            str = string.Format(baseData.desc, tempStrings);
        }
        if (baseData.ParameterArray.Length > 0)
            string.Format(baseData.desc, baseData.ParameterArray[curLv - 1]);
        return str;
    }
}
}
