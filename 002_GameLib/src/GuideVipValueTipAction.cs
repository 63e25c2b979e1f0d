namespace GameLib
{
    using HonorCore.Guide;
	using HonorCore.Misc;
    using HonorFore.Template;
	using UnityEngine;
    using HonorFore.Language;
    using HonorFore.DataType;
	/// <summary>
	/// Tutorial step that reports guide completion through SDKHandler and lets the tutorial advance
	/// at once.
	/// </summary>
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
