/*
 * Pairs a role with a slot index and derives its attack distance by comparing that index against a
 * formation-wide threshold.
 */
using System;
namespace GameLib
{
    public class PositionData
    {
        public RoleData roleData;
        public int Index;
        public AttackDistance attackType
        {
            get
            {
                // An index equal to nearIndex counts as Far, not Near.
                if (Index < FormationData.nearIndex)
                {
                    return AttackDistance.Near;
                }
                else
                {
                    return AttackDistance.Far;
                }
            }
        }

        public int State = -1;

    }
}
