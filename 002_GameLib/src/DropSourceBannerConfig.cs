/*
 * Config row that holds only a banner path.
 */
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class DropSourceBannerConfig : Config
    {
        public readonly string Path;
    }
}
