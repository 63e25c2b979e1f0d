/*
 * Holds one technology's id, its config and a level kept between 0 and the config's maxLv, and
 * reports whether it is the technology the model is currently upgrading.
 */
namespace GameLib
{
    using HonorCore.Config;
    using UnityEngine;
    
    public class TechnologyData
    {
        public long Sid { get; }
        public TechnologyConfig Config { get; }
        private int lv;
        public int Lv
        {
            get
            {
                return this.lv;
            }
            private set
            {
                this.lv = Mathf.Clamp(value, 0, this.MaxLv);
            }
        }
        public int MaxLv
        {
            get
            {
                return this.Config.maxLv;
            }
        }

        public bool IsMaxLv()
        {
            return this.Lv >= this.MaxLv;
        }
        public TechnologyData(long sid, int lv)
        {
            this.Sid = sid;
            // Config must be set before Lv, because the clamp in the Lv setter reads MaxLv from
            // it; UpLevel at the cap leaves the level unchanged.
            this.Config = ConfigManager.Instance.GetConfigFromDic<TechnologyConfig>(sid, (VaryingExtension)null);
            this.Lv = lv;
        }

        public void UpLevel()
        {
            this.Lv++;
        }
        public bool IsInUpgrade()
        {
            if (TechnologyModel.Instance.CurUpgradeTechId != 0 && this.Sid == TechnologyModel.Instance.CurUpgradeTechId)
            {
                return true;
            }
            return false;
        }
    }
}
