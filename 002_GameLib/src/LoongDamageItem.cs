/*
 * Shows a running damage or heal total for a dragon skill, with its name and icon, and hides it
 * after a quiet period. ManualAwake must run first to find the widgets, and Init must register an
 * id before AddValue counts it. Each AddValue cancels the pending timers, tweens the shown number
 * up to the new total and restarts a 2 second timeout. TimeOut then plays the fade animation and
 * schedules fadeFalse to deactivate the object 2 seconds later.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using DG.Tweening;
using HonorCore.Time;

namespace GameLib
{
    class LoongDamageItem : MonoSwitch
    {
        Text skillName;
        AorRawImage skillIcon;
        Transform onDamage;
        Transform onHeal;
        AorText damageNum;
        Animator ani;
        bool lastIsOver;

        private readonly Color healColor=new Color(0,1,0.68235296f,1);
        private readonly Color damageColor=new Color(1,1,1,1);

        /// <summary>
        /// Running total per skill id. Init resets it to zero, but TimeOut only clears the text, so
        /// the next value after a fade counts on from the old total.
        /// </summary>
        Dictionary<long, int> Numbers = new Dictionary<long, int>();
        Dictionary<long, MagicDragonSkillConfig> Configs = new Dictionary<long, MagicDragonSkillConfig>();
        long nowId = -1;
        readonly float outTime = 2f;

        public void ManualAwake()
        {
            skillName = transform.Find("Name").GetComponent<Text>();
            skillIcon = transform.Find("my/icon").GetComponent<AorRawImage>();
            onDamage = transform.Find("-");
            damageNum = transform.Find("damage").GetComponent<AorText>();
            onHeal = transform.Find("+");
            ani = GetComponent<Animator>();
        }

        public void Init(long id, MagicDragonSkillConfig config)
        {
            // An id keeps the config from its first Init; later configs for the same id are
            // ignored.
            if (!Configs.ContainsKey(id))
            {
                Configs.Add(id, config);
            }

            if (!Numbers.ContainsKey(id))
            {
                Numbers.Add(id, 0);
            }
            else
            {
                Numbers[id] = 0;
            }
        }

        void OnDestroy()
        {
            TimerManager.RemoveTimer(fadeFalse);
            TimerManager.RemoveTimer(TimeOut);
        }

        public void AddValue(long id, int num,bool isHeal)
        {
            if (Numbers.ContainsKey(id))
            {
                Numbers[id] += num;



                    TimerManager.RemoveTimer(fadeFalse);
                    TimerManager.RemoveTimer(TimeOut);
                    if (nowId != id)
                    {
                        nowId = id;
                        skillName.text = Configs[id].SkillName;
                        skillIcon.LoadImage(Configs[id].SkillIconPath);
                        // Turned off here so the check below turns it back on with the new skill's
                        // name and icon.
                        gameObject.SetActive(false);
                    }

                    // After a timeout the fade animation has already run, so the object is cycled
                    // off and on before the number shows again.
                    if (lastIsOver)
                    {
                        gameObject.SetActive(false);
                        lastIsOver = false;
                    }
                    if (!gameObject.activeInHierarchy)
                    {
                        gameObject.SetActive(true);
                    }

                    damageNum.color = isHeal ? healColor : damageColor;

                    DOTween.Kill(this);

                    DOTween.To(() =>
                    {
                        // The tween starts from the number on screen, or from 0 after TimeOut has
                        // cleared the text.
                        return string.IsNullOrEmpty(damageNum.text) ? 0 : int.Parse(damageNum.text);
                    },
                    (p) =>
                    {
                        damageNum.text = p.ToString();
                    }, Numbers[id], 0.4f);
                    TimerManager.AddTimer(outTime, TimeOut);
                
            }
        }

        void fadeFalse()
        {
            gameObject.SetActive(false);
            lastIsOver = false;
        }

        void TimeOut()
        {
            lastIsOver = true;
            ani.Play("xiaoshi");
            TimerManager.AddTimer(outTime, fadeFalse);
            damageNum.text = "";
        }
    }
}
