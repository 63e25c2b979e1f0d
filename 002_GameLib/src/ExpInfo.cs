/*
 * Holds an old and a new experience total with the ExperienceUtils that reads them; the
 * one-argument constructor leaves both totals at 0.
 */
using UnityEngine;
using HonorCore.Config;

namespace GameLib
{
    public class ExpInfo
    {
        public long OldExp;
        public long NewExp;
        public ExperienceUtils ExpUtils;

        public ExpInfo(ExperienceUtils exputils)
        {
            this.ExpUtils = exputils;
        }

        public ExpInfo(long oldexp, long newexp, ExperienceUtils exputils)
        {
            this.OldExp = oldexp;
            this.NewExp = newexp;
            this.ExpUtils = exputils;
        }
    };
}
