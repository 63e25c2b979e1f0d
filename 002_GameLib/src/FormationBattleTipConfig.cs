/*
 * Config row holding one localized tip text for formation battles.
 */
using HonorCore.Config;
namespace GameLib
{
    public class FormationBattleTipConfig:Config
    {
        [LangAsset]
        public readonly string tipLabel;
    }
}
