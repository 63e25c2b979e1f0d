/*
 * Reports guide completion through the SDK handler and lets the guide move on at once, with no
 * wait.
 */
namespace GameLib
{
	using HonorCore.Misc;
	using UnityEngine;
	public class GuideVipValueTipAction : GuideAction
	{
		public GuideVipValueTipAction(GuideActionConfig config, int index = 0):base(config, index)
		{

		}

		public override bool Execute()
		{
			if(!Condition())
				return false;

            SetMask();
			SDKHandler.inst.SendGuideFinish();
            IsCanNext = true;
           
			return true;
		}
	}
}
