/*
 * Read-only server entry: region, name, open, new, hot and recommended flags, the IP and port, and
 * atlas, material and sprite names.
 */
using UnityEngine;

namespace GameLib
{
    public class TempServerConfig : HonorCore.Config.Config
    {
        public readonly string ServerRegion;
        public readonly string ServerName;
        public readonly bool IsOpen;
        public readonly bool IsNew;
        public readonly bool IsHot;
        public readonly bool IsRecommend;
        public readonly string IP;
        public readonly int Port;

        public readonly string atlasPath;
        public readonly string matPath;
        public readonly string spriteName;
    }

}
