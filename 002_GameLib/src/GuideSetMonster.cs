/*
 * Puts the game into the dummy-map monster guide by turning on MapModel's and TriggerGuideModel's
 * flags. IsWaitMarch is also set, so GuideWaitMarchAction holds until that flag turns false.
 */
namespace GameLib
{
    using UnityEngine;

    public class GuideSetMonster : GuideAction
    {
        public GuideSetMonster(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }
            // Returns true without setting any flag or IsCanNext.
            if (MainGameController.Instance == null)
            {
                return true;
            }
            SetMask();
            MapModel.Instance.DummyMap = true;
            TriggerGuideModel.Instance.IsMonsterGuide = true;
            TriggerGuideModel.Instance.IsWaitMarch = true;
            // No wait is set, so the step can advance straight away.
            IsCanNext = true;
            return true;
        }
    }
}
