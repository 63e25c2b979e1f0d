/*
 * Config row for a magic dragon skill. It holds LangAsset name and description, icon, type,
 * quality, unlock and maximum level, and arrays for parameters, upgrade effects, magic cost,
 * cooldown and upgrade cost. Optional UI display data (an effect, a model path and animation, and
 * a transform table) is gated by canUiShow. GetPosition, GetRotate and GetScale turn the transform
 * table into Unity Vector3 values. ParseUpLvEffect caches the upgrade-effect texts after passing
 * them through Lang.getLang.
 */
using HonorCore.Config;
using UnityEngine;

namespace GameLib
{
    public class MagicDragonSkillConfig : Config
    {
        /// <summary>
        /// 技能名称
        /// </summary>
        [LangAsset]
        public readonly string SkillName;
        /// <summary>
        /// 技能描述
        /// </summary>
        [LangAsset]
        public readonly string Descri;
        /// <summary>
        /// 技能图片路径
        /// </summary>
        public readonly string SkillIconPath;
        /// <summary>
        /// 技能分类
        /// </summary>
        public readonly string SkillType;
        /// <summary>
        /// 小技能还是大技能
        /// </summary>
        public readonly int isBigSkill;
        /// <summary>
        /// 技能品阶
        /// </summary>
        public readonly int SkillQuality;
        /// <summary>
        /// 解锁等级
        /// </summary>
        public readonly int UnlockLv;
        /// <summary>
        /// 技能最大等级
        /// </summary>
        public readonly int MaxLv;
        /// <summary>
        /// 技能最大等级开启的花费
        /// </summary>
        public readonly int[][] MaxLvLimit;
        public readonly string[][] SkillParameter;
        public readonly string[] UpLvEffect;
        public readonly int[] MagicCost;
        public readonly int[] CooldownTime;
        public readonly string[] UpLvCost;

        public readonly int SkillExpSid;
        /// <summary>
        /// 是否可以作为特效显示的资源
        /// </summary>
        public bool canUiShow
        {
            // True only when uiEffect, modelPath and modelAnim are all non-empty. circleEffect and
            // modelLocalSet are not checked here, so the transform getters can still fail when
            // this returns true.
            get
            {
                if (string.IsNullOrEmpty(uiEffect)) return false;
                if (string.IsNullOrEmpty(modelPath)) return false;
                if (string.IsNullOrEmpty(modelAnim)) return false;
                return true;
            }
        }
        /// <summary>
        /// 特效资源
        /// </summary>
        public readonly string uiEffect;
        public readonly string modelPath;
        /// <summary>
        /// Rows 0, 1 and 2 supply position, rotation and scale to GetPosition, GetRotate and
        /// GetScale. Each row needs at least three floats, or those calls throw
        /// IndexOutOfRangeException; for example, row {0, 1.5, 2} becomes Vector3(0, 1.5, 2).
        /// </summary>
        public readonly float[][] modelLocalSet;
        public readonly string modelAnim;
        public readonly string circleEffect;
        public Vector3 GetPosition()
        {
            return new Vector3(modelLocalSet[0][0], modelLocalSet[0][1], modelLocalSet[0][2]);
        }
        public Vector3 GetRotate()
        {
            return new Vector3(modelLocalSet[1][0], modelLocalSet[1][1], modelLocalSet[1][2]);
        }
        public Vector3 GetScale()
        {
            return new Vector3(modelLocalSet[2][0], modelLocalSet[2][1], modelLocalSet[2][2]);
        }


        /// <summary>
        /// Backing cache for ParseUpLvEffect; it stays null until the first read.
        /// </summary>
        private string[] m_ParseUpLvEffect;
        public string[] ParseUpLvEffect
        {
            get
            {
                // The array is built only on first access. Every later read returns the same
                // array, so the Lang.getLang results are fixed at that moment.
                if (m_ParseUpLvEffect == null)
                {
                    m_ParseUpLvEffect = new string[UpLvEffect.Length];
                    for (int i = 0; i < UpLvEffect.Length; i++)
                    {
                        // Each UpLvEffect entry is resolved through Lang.getLang with "{0}" as the
                        // second argument, and index order is kept.
                        m_ParseUpLvEffect[i] = Lang.getLang(UpLvEffect[i], "{0}");
                    }
                }
                return m_ParseUpLvEffect;
            }
        }
    }
}
