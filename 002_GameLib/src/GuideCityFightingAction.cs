/*
 * Opens the guide aside window once the step's condition holds, and keeps the guide waiting until
 * the callback passed to OpenUI runs.
 */
namespace GameLib
{
	using UnityEngine;
    using HonorFore.Asset;

	public class GuideCityFightingAction : GuideAction
	{
		public GuideCityFightingAction(GuideActionConfig config, int index = 0):base(config, index)
		{

		}

		public override bool Execute()
		{
			if(!Condition())
				return false;

			SetMask();
			SetWait(true);
			HonorCore.Misc.CallBack call = new HonorCore.Misc.CallBack(OnCompelete);
			ShowWindowManager.Instance.OpenUI(Def.eWindowType.GuideAsideWindow, ELoadType.Default, 3, call);
			return true;
		}

		/// <summary>
		/// Runs as the OpenUI callback; it sets IsCanNext and the index before it clears the wait.
		/// </summary>
		private void OnCompelete()
		{
            IsCanNext = true;
            SetIndex();
            SetWait(false);
		}
	}
}
