/*
 * Carries what one help row needs: its list index, its config entry, and the callback the row
 * invokes with itself and its negated extra height when opened.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;using HonorCore.Config;using UnityEngine;using HonorCore.Misc;using GameLib;
namespace GameLib {
public class HelpItemData 
{
    public int _index_id;
    public HelpItemConfig ThisHelpItemConfig;
    public CallBack<HelpItemData, float> ThisCallBack;
    public HelpItemData(HelpItemConfig _HelpItemConfig, CallBack<HelpItemData, float> _CallBack, int id_index)
    {
        _index_id = id_index;
        ThisHelpItemConfig = _HelpItemConfig;
        ThisCallBack = _CallBack;
    }
}
}
