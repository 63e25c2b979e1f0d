// Stand-in for HonorFore's ELoadType (HonorFore.Asset): how an asset is loaded. Here every asset
// comes from Resources at once, so the modes only differ in name (see ../ENUMS.md).
namespace HonorFore.Asset
{
    public enum ELoadType
    {
        /// <summary>The loader's usual way.</summary>
        Default,
        /// <summary>Loaded before the call returns.</summary>
        Sync,
        /// <summary>Loaded in the background; the callback says when it is there.</summary>
        Async
    }
}
