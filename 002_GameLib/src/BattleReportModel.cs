/*
 * Holds battle report state as one shared instance exposed through Instance, adding nothing beyond
 * ModelBase.
 */
using HonorCore.Net.Erl;
using HonorCore.Config;
using HonorCore;
using DG.Tweening;
using UnityEngine;

namespace GameLib
{
    //战斗数据
    public class BattleReportModel : ModelBase
    {
        public readonly static BattleReportModel Instance = new BattleReportModel();
     
        public BattleReportModel()
        { 
        
        }

        public override void Dispose()
        {
            base.Dispose();

        }

    }

}
