/*
 * Config row for a city defence unit: localized name and description, icons and UI images, and a
 * normal attack entry. It also holds arrays for level limits, cost, time, attack, defence, hp,
 * damage reduction, caps and lineup bonus.
 */
using HonorCore.Config;
namespace GameLib
{
    public class CityDefenceConfig:Config
    {
        [LangAsset]
        public readonly string name;
        [LangAsset]
        public readonly string desc;
        public readonly string icon;
        public readonly string[] UIImage;
        public readonly int[] lvLimit;
        public readonly string[][] cost;
        public readonly int[] time;
        public readonly int[] attack;
        public readonly int[] defence;
        public readonly int[] hp;
        public readonly int[] reduceHurtPhy;
        public readonly int[] reduceHurtMag;
        public readonly string normalAttack;
        public readonly int[] maxCount;
        public readonly int[] maxBuildCount;
        public readonly int[] addLineupCount;
        public readonly string UiIcon;
    }
}
