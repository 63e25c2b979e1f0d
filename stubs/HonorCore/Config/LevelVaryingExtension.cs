// Replacement of the HonorCore level varying extension (outside framework): selects config values by level.
namespace HonorCore.Config
{
    /// <summary>
    /// Selects the level of level-varying config values: Lv[0] is the level (further entries
    /// are levels of other dimensions, read by values marked "dim").
    /// </summary>
    public partial class LevelVaryingExtension : VaryingExtension
    {
        public readonly int[] Lv;

        public LevelVaryingExtension(int[] lv)
        {
            Lv = lv ?? new int[0];
        }

        /// <summary>The level for the given dimension; 1 when not given.</summary>
        internal int GetLevel(int dim)
        {
            return dim >= 0 && dim < Lv.Length ? Lv[dim] : 1;
        }

        internal override string Key
        {
            get { return "lv:" + string.Join(",", Lv); }
        }
    }
}
