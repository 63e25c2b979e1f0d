/*
 * Config row for a looping tip: a LangAsset label, a LoopTipType, and a run time and run speed.
 */
using HonorCore.Config;

namespace GameLib
{
  public class FormationTipConfig : Config
  {
        [LangAsset]
        public readonly string tipLabel;
        public readonly LoopTipType type;
        public readonly float runTime;
        public readonly float runSpeed;
  }
}
