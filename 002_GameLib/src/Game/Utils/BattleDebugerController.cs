/*
 * Toggles the battle debug panel with the A key and lets a slider set its transparency through a
 * CanvasGroup. Each time the panel is shown it reactivates the hero rows found under it and
 * resizes the background to the number of chiefs in the battle.
 */
using BattleSystem;
using GameLib;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Utils
{
    public class BattleDebugerController : MonoSwitch
    {
        bool nowlife = true;
        CanvasGroup cg;
        Slider sl;

        void Awake()
        {
            cg = transform.GetComponentInChildren<CanvasGroup>();
            sl = transform.GetComponentInChildren<Slider>();
            // Starts at half opacity; the listener reads sl.value, which equals the value passed
            // to it.
            sl.value = 0.5f;
            OnSliderChange(0.5f);
            sl.onValueChanged.AddListener(a => OnSliderChange(sl.value));
        }

        void OnSliderChange(float f)
        {
            if (cg != null)
            {
                cg.alpha = f;
            }
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (Input.GetKeyDown(KeyCode.A))
            {
                nowlife = !nowlife;
                // Children 0 and 1 are shown and hidden together.
                transform.GetChild(0).gameObject.SetActive(nowlife);
                transform.GetChild(1).gameObject.SetActive(nowlife);
                if (nowlife)
                {
                    BattleHeroDebuger[] debugers= transform.GetComponentsInChildren<BattleHeroDebuger>();
                    foreach (var item in debugers)
                    {
                        item.gameObject.SetActive(true);
                    }
                    BattleManager bmanager = AppMain.Instance.GetManager<BattleManager>();
                    int high = 0;
                    high += bmanager.Battle.AttackerChiefs.Count;
                    if (!bmanager.Battle.isNoChief)
                    {
                        high += bmanager.Battle.DefenserChiefs[0].Count;
                    }

                    // 20 pixels per hero row plus 23: 5 attackers and 5 defenders give 223.
                    // Defenders are counted only when isNoChief is false, and only from the first
                    // defender group.
                    transform.Find("con/RawImage").GetComponent<RectTransform>().sizeDelta = new Vector2(382.2f, high * 20 + 23);
                }
            }
        }
    }
}
