/*
 * Holds one guide action's readonly settings, loaded through the HonorCore config base:
 * conditions, action, parameters, flags, note id.
 */
using HonorCore.Config;


namespace GameLib
{
    public class GuideActionConfig : Config
    {
        public readonly long[] ConditionId;
        public readonly string Action;
        public readonly string[][] Param;
        public readonly bool IsForce;
        public readonly bool IsTransparent;
        public readonly long NoteId;
    }
}
