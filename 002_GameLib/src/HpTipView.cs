using System.Collections;
using System.Collections.Generic;
using BattleSystem;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    /// <summary>
    /// A floating battle number (damage, crit, heal or miss) over a role. At most MAXCOUNT show at
    /// once; each rises for LIFE_TIME seconds and then goes back to the pool (deactivated).
    /// </summary>
    public class HpTipView : MonoBehaviour
    {
        public const int MAXCOUNT = 30;
        private const float LIFE_TIME = 1f;
        private const float RISE = 80f;

        /// <summary>
        /// Sound of a number appearing (preloaded with the battle).
        /// </summary>
        public static long tipAudio = 113;

        /// <summary>
        /// Numbers on screen now.
        /// </summary>
        public static int NOWCOUNT;

        /// <summary>
        /// Damage each phalanx (chief with its troops) has taken in this battle.
        /// </summary>
        public static Dictionary<BattleRole, int> PhalanxHps = new Dictionary<BattleRole, int>();

        public int tipValue;

        public static bool isCanShowHp(BattleRole role)
        {
            return role != null && NOWCOUNT < MAXCOUNT;
        }

        /// <summary>
        /// Shows tipValue the way type says, starting random seconds into the rise so numbers of
        /// the same moment do not cover each other.
        /// </summary>
        public void ApplyValue(BattleManager bm, EHpTipType type, float random, BattleRole role)
        {
            Text text = GetComponentInChildren<Text>();
            switch (type)
            {
                case EHpTipType.Miss:
                    text.text = Lang.get("Battle_Miss");
                    text.color = Color.white;
                    break;
                case EHpTipType.Heal:
                    text.text = "+" + tipValue;
                    text.color = ColorTools.Color_NewGreen;
                    break;
                default:
                    text.text = "-" + tipValue;
                    text.color = type == EHpTipType.Crit ? ColorTools.Color_NewOrange : ColorTools.Color_NewRed;
                    BattleRole phalanx = role.chiefRole ?? role;
                    int hp;
                    PhalanxHps.TryGetValue(phalanx, out hp);
                    PhalanxHps[phalanx] = hp + tipValue;
                    break;
            }
            NOWCOUNT++;
            GameAudioManager.Inst.PlayAudioByID(tipAudio);
            StartCoroutine(Rise(random));
        }

        private IEnumerator Rise(float startTime)
        {
            Vector3 start = transform.localPosition;
            float time = startTime;
            while (time < LIFE_TIME)
            {
                transform.localPosition = start + new Vector3(0, RISE * time / LIFE_TIME, 0);
                time += Time.deltaTime;
                yield return null;
            }
            transform.localPosition = start;
            NOWCOUNT--;
            gameObject.SetActive(false);
        }
    }
}
