/*
 * Drives the battle HUD that shows both sides' total HP as bars with moving markers, mask effects,
 * player names and a three-star display. OnStart must run first: it caches every child object,
 * subscribes to the battle's BattleStart and BattleRoundStart events, fills in the names and
 * starts loading the two bar effects. _OnBattleStart and _onBattleRoundStart sum the HP and MaxHp
 * of all non-CAKE roles. ShowStart then lets OnUpdate fill the bars through UpdateStar, and once
 * that finishes OnUpdate re-sums HP every frame and eases a trailing bar toward it. OnRoleDeath
 * counts own chief deaths, and HideStar drops a star on the third.
 */
using HonorFore.App;
using HonorFore.GUI.AorUI.Core;
using HonorCore.Enent;
using BattleSystem;
using System.Collections.Generic;
using HonorFore;

using DG.Tweening;
using HonorCore;
using System;
using HonorFore.Asset;
using HonorCore.Time;
using UnityEngine;

namespace GameLib
{
    public class BattleInfoUIComponent : AorUIComponent
    {
        /// <summary>
        /// Marker x positions are linear in the fill amount. Blue moves right from -81.226 by
        /// fill*162.459, and red moves left from 81.524 by fill*163.062. At fill 1, blue sits at
        /// about 81.233 and red at about -81.538.
        /// </summary>
        private float blueXStart = -81.226f;
        private float blueWidth = 162.459f;
        private float redXStart = 81.524f;
        private float redWidth = 163.062f;

        /// <summary>
        /// These are sums over non-CAKE roles only: current Hp and MaxHp for the own side and for
        /// the active enemy group. OnStart zeroes them and the battle event handlers refill them.
        /// </summary>
        private double _mybattleProcessValue=0;
        private double _enemybattleProcessValue=0;

        private double _mybattleProcessMaxValue=0;
        private double _enemybattleProcessMaxValue=0;

        /// <summary>
        /// MyTeam holds the camp 0 views from battle start. EmenyTeam is the current defender group
        /// and is swapped on each round start.
        /// </summary>
        List<RoleView> MyTeam = new List<RoleView>();
        List<BattleRole> EmenyTeam = new List<BattleRole>();

        /// <summary>
        /// OnUpdate skips all HP tracking while this is true. OnStart and each round start clear
        /// it.
        /// </summary>
        private bool isEnd = true;

        private AorImage m_myBlood;
        private AorImage m_myBloodLight;
        private AorImage m_enemyBlood;
        private AorImage m_enemyBloodLight;

        private BattleManager _bm;

        public GameObject leftEffectRoot;
        public GameObject rightEffectRoot;

        /// <summary>
        /// This child path is looked up inside each loaded bar effect. Its x scale is set to (1 -
        /// fill) * 14.6 + 0, so a full bar gives scale 0 and an empty one 14.6, with the blue side
        /// negated.
        /// </summary>
        private const string bloodMask = "xuecao_xueliang/plane_gai";
        private const float bloodMasMaxValue = 14.6f;
        private const float bloodInitialValue = 0.5f;
        private const int bloodMasMinValue = 0;

        /// <summary>
        /// These stay null until the matching effect finishes loading in OnStart's callback.
        /// </summary>
        private Transform redBloodMaskRect;
        private Transform blueBloodMaskRect;

        private RectTransform redPo;
        private RectTransform redPoLight;

        private Material blueSlider;
        private const string blueBlood = "Effect/uiEffect/xuetiao_Effect/UI_xuecao_blue_qipao";

        private Material redSlider;
        private const string redBlood = "Effect/uiEffect/xuetiao_Effect/UI_xuecao_red_qipao";

        private RectTransform bluePo;
        private RectTransform bluePoLight;

        private Transform star3, star2;

        private Animator ani;

        /// <summary>
        /// EffectActive latches this flag: once a call passes always as true, every later call
        /// keeps both effect roots hidden.
        /// </summary>
        private bool alwaysHide;

        private AorText myName;
        private AorText enemyName;

        /// <summary>
        /// Re-runs the whole OnStart setup, including the counter reset, the child lookups and the
        /// event subscriptions.
        /// </summary>
        public void OnRefresh()
        {
            OnStart();
        }

        /// <summary>
        /// Holds the sids of own-side chiefs already counted by OnRoleDeath. OnStart does not clear
        /// it, so the third-death star loss happens once per component.
        /// </summary>
        private HashSet<long> hadDeath = new HashSet<long>();

        /// <summary>
        /// Counts the stars still held. It starts at 3, is lowered by HideStar and is sent out with
        /// the StarsTrigger event.
        /// </summary>
        int nowStar = 3;

        protected override void OnStart()
        {
            nowStar = 3;
            _mybattleProcessValue = 0;
            _mybattleProcessMaxValue = 0;
            _enemybattleProcessValue = 0;
            _enemybattleProcessMaxValue = 0;

            // Every path below must exist under this object, because Find returns null and the
            // chained GetComponent or gameObject call then throws.
            m_myBlood = transform.Find("LeftUI/FrameSide").GetComponent<AorImage>();
            m_myBloodLight = transform.Find("LeftUI/FrameSideLight").GetComponent<AorImage>();
            m_enemyBlood = transform.Find("RightUI/FrameSide").GetComponent<AorImage>();
            m_enemyBloodLight = transform.Find("RightUI/FrameSideLight").GetComponent<AorImage>();

            star3 = transform.Find("MiddleDisk/Ui/star3");
            star2 = transform.Find("MiddleDisk/Ui/star2");

            ani = transform.Find("MiddleDisk/battleui_shizi").GetComponent<Animator>();

            LeftJian = transform.Find("LeftUI/jian").gameObject;
            RightJian = transform.Find("RightUI/jian").gameObject;
            LeftJian1 = transform.Find("LeftUI/jian (1)").gameObject;
            RightJian1 = transform.Find("RightUI/jian (1)").gameObject;
            LeftProgressBar = transform.Find("LeftProgressBar").gameObject;
            RightProgressBar = transform.Find("RightProgressBar").gameObject;
            MiddleDiskModel = transform.Find("MiddleDisk/battleui_shizi").gameObject;
            MiddleDisk_UI = transform.Find("MiddleDisk/Ui").gameObject;


            bluePo = transform.Find("LeftUI/po").GetComponent<RectTransform>();
            redPo = transform.Find("RightUI/po").GetComponent<RectTransform>();
            bluePoLight = transform.Find("LeftUI/poLight").GetComponent<RectTransform>();
            redPoLight = transform.Find("RightUI/poLight").GetComponent<RectTransform>();


            // The battle manager and its current Battle must already be set up, since the scene,
            // battle type and names are read right away.
            _bm = AppMain.Instance.GetManager<BattleManager>();

            _bm.Battle.Scene.AddEvent(EBattleEvent.BattleStart, _OnBattleStart);
            _bm.Battle.Scene.AddEvent(EBattleEvent.BattleRoundStart, _onBattleRoundStart);

            isEnd = false;

            leftEffectRoot = transform.Find("LeftUI/effect").gameObject;
            rightEffectRoot = transform.Find("RightUI/effect").gameObject;

            myName = transform.Find("LeftUI/playerName").GetComponent<AorText>();
            enemyName = transform.Find("RightUI/playerName").GetComponent<AorText>();
            // A TRYFORM battle shows no names. A PVE_RAID battle shows only the attacker's name.
            // Any other type shows both names, localized through Lang.GetInBattle, with empty
            // names left blank.
            if ( _bm.Battle.battleType != EBattleType.TRYFORM){
            myName.text = string.IsNullOrEmpty(_bm.Battle.attackName) ? "" : Lang.GetInBattle(_bm.Battle.attackName);
            if ( _bm.Battle.battleType != EBattleType.PVE_RAID) {
                enemyName.text = string.IsNullOrEmpty(_bm.Battle.enemyName) ? "" : Lang.GetInBattle(_bm.Battle.enemyName);
            } else{
                enemyName.text = "";
            }
                
            } else {
                myName.text = "";
                enemyName.text = "";
            }
            // The bar effects start hidden; ShowStart turns them on.
            EffectActive(false,false);
            // Each effect is loaded once. The callback parents it under its side's effect node
            // with zero offset and unit scale, then keeps its material and its mask transform.
            if (redBloodMaskRect == null)
            {
                ResourceTool.CreatObj(redBlood, (obj) =>
                {
                    // A failed load leaves the mask null, so the next OnStart requests the effect
                    // again.
                    if (null == obj)
                    {
                        return;
                    }
                    obj.transform.SetParent(transform.Find("RightUI/effect"));
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    redSlider = obj.GetComponentInChildren<MeshRenderer>().material;
                    redBloodMaskRect = obj.transform.FindChild(bloodMask);

                });
            }

            // Loads the blue effect the same way as the red one, parented under LeftUI/effect.
            if (blueBloodMaskRect == null)
            {
                ResourceTool.CreatObj(blueBlood, (obj) =>
                {
                    if (null == obj)
                    {
                        return;
                    }
                    obj.transform.SetParent(transform.Find("LeftUI/effect"));
                    obj.transform.localPosition = Vector3.zero;
                    obj.transform.localScale = Vector3.one;
                    blueSlider = obj.GetComponentInChildren<MeshRenderer>().material;
                    blueBloodMaskRect = obj.transform.FindChild(bloodMask);
                });
            }

        }

        public void EffectActive(bool active,bool always = false)
        {
            alwaysHide |= always;
            if (alwaysHide)
            {
                leftEffectRoot.SetActive(false);
                rightEffectRoot.SetActive(false);
                return;
            }
            leftEffectRoot.SetActive(active);
            rightEffectRoot.SetActive(active);
        }

        /// <summary>
        /// Removes one star. It lowers nowStar, shakes the current top star for 0.4 s, shrinks that
        /// star to zero starting 0.3 s in, and broadcasts the new count.
        /// </summary>
        public void HideStar()
        {
            nowStar--;
            if (ani.enabled)
            {
                ani.enabled = false;
            }
            // star3 is chosen until its scale reaches zero, so the first call takes star3 and a
            // call made after that shrink ends takes star2. A second call within about 0.7 s still
            // lands on star3.
            Transform trans = star3.localScale == Vector3.zero ? star2 : star3;

            trans.DOShakeRotation(0.4f, new Vector3(60, 60, 60), 100, 900f);

            // The shrink starts 0.3 s in, overlapping the last 0.1 s of the 0.4 s shake, and ends
            // about 0.7 s after the call.
            TimerManager.AddTimer(0.3f, () =>
            {
                trans.DOScale(0, 0.4f).SetEase(Ease.InQuint);
            });

            AppMain.Instance.GlobalEvent.DispatchEvent(eName.StarsTrigger, nowStar);
        }

        public void OnRoleDeath(BattleRole role)
        {
            // Counts only camp 0 chiefs, each sid once and no more than three. The third distinct
            // death calls HideStar, and the Count < 3 check stops any further deaths from being
            // counted.
            if (role.Camp == 0 && role.Data.battleRoleType == EBattleRoleType.Chief && !hadDeath.Contains(role.Data.sid) && hadDeath.Count < 3)
            {
                hadDeath.Add(role.Data.sid);

                if (hadDeath.Count >= 3)
                {
                    HideStar();
                }
            }
        }

        private void _OnBattleStart(params object[] args)
        {
            // Own totals come from the camp 0 role views. CAKE roles are left out of both HP and
            // MaxHp.
            MyTeam = _bm.GetRoleViews(0, false);

            for (int i = 0; i < MyTeam.Count; i++)
            {
                BattleRole role = MyTeam[i].GetController<BattleRoleController>().BattleRole;
                if (role.Data.battleRoleType != EBattleRoleType.CAKE)
                {
                    _mybattleProcessMaxValue += role.Data[ERoleProperty.MaxHp];
                    _mybattleProcessValue += role.Data[ERoleProperty.Hp];
                }
            }

            // Enemy totals start from defender group 0; _onBattleRoundStart swaps in later groups.
            EmenyTeam = _bm.Battle.Defensers[0];

            for (int i = 0; i < EmenyTeam.Count; i++)
            {

                if (EmenyTeam[i].Data.battleRoleType != EBattleRoleType.CAKE)
                {
                    _enemybattleProcessMaxValue += EmenyTeam[i].Data[ERoleProperty.MaxHp];
                    _enemybattleProcessValue += EmenyTeam[i].Data[ERoleProperty.Hp];
                }
            }

            // The trailing values start equal to the real totals, so OnUpdate does not animate
            // until HP actually changes.
            _hp1 = _mybattleProcessValue;
            _hp2 = _enemybattleProcessValue;

        }
        /// <summary>
        /// Places the blue marker and scales the blue mask from a 0..1 fill. For example, fill 0.25
        /// gives x = -81.226 + 40.615 = -40.611 and a mask x scale of -(0.75 * 14.6) = -10.95. Both
        /// masks must be loaded before this runs.
        /// </summary>
        private void SetPoPosBlue(float value)
        {
            float y = bluePo.anchoredPosition3D.y;
            float x = blueXStart + value * blueWidth;
            float valueScale = (1 - value) * bloodMasMaxValue + bloodMasMinValue;
            blueBloodMaskRect.localScale = new Vector3(-valueScale, 1, redBloodMaskRect.localScale.z);
            bluePo.anchoredPosition3D = new Vector3(x, y, bluePo.anchoredPosition3D.z);
        }

        /// <summary>
        /// Moves only the light marker; the mask follows the main marker.
        /// </summary>
        private void SetPoPosBlueLight(float value)
        {
            float y = bluePoLight.anchoredPosition3D.y;
            float x = blueXStart + value * blueWidth;

            bluePoLight.anchoredPosition3D = new Vector3(x, y, bluePoLight.anchoredPosition3D.z);
        }

        /// <summary>
        /// Mirrors the blue side. Fill 0.25 gives x = 81.524 - 40.7655 = 40.7585 and a positive
        /// mask scale of 10.95.
        /// </summary>
        private void SetPoPosRed(float value)
        {
            float y = redPo.anchoredPosition3D.y;
            float x = redXStart - value * redWidth;
            float valueScale = (1 - value) * bloodMasMaxValue + bloodMasMinValue;
            redBloodMaskRect.localScale = new Vector3(valueScale, 1, redBloodMaskRect.localScale.z);
            redPo.anchoredPosition3D = new Vector3(x, y, redPo.anchoredPosition3D.z);
        }

        private void SetPoPosRedLight(float value)
        {
            float y = redPoLight.anchoredPosition3D.y;
            float x = redXStart - value * redWidth;

            redPoLight.anchoredPosition3D = new Vector3(x, y, redPoLight.anchoredPosition3D.z);
        }

        float redStarPer;
        float BlueStarPer;
        bool isStar = false;
        bool isStartEnd = false;
        float TweenTime;
        /// <summary>
        /// Starts the opening fill. The targets are each side's current HP ratio, and tweenTime
        /// sets the per-frame lerp factor used by UpdateStar (tweenTime / 30, about 0.033 for the
        /// default of 1). Does nothing if OnStart has not yet found the markers.
        /// </summary>
        public void ShowStart(float tweenTime = 1f)
        {
            if (bluePoLight == null || bluePo == null || redPoLight == null || redPo == null)
            {
                return;
            }
            redStarPer = (float)(_enemybattleProcessValue / _enemybattleProcessMaxValue);
            BlueStarPer = (float)(_mybattleProcessValue / _mybattleProcessMaxValue);
            TweenTime = tweenTime;
            isStar = true;
            bluePoLight.gameObject.SetActive(true);
            bluePo.gameObject.SetActive(true);
            redPoLight.gameObject.SetActive(true);
            redPo.gameObject.SetActive(true);
            EffectActive(true,false);
        }

        /// <summary>
        /// OnStart caches these objects. They switch between the intro state (progress bars and
        /// disk model) and the final state (jian markers and disk UI).
        /// </summary>
        GameObject LeftProgressBar, RightProgressBar, LeftJian, RightJian, LeftJian1,
            RightJian1, MiddleDiskModel, MiddleDisk_UI;

        public static readonly long shiziAudio = 104;
        /// <summary>
        /// Plays the intro disk with its sound. ReplaceUI swaps in the final UI after 1.8 s.
        /// </summary>
        public void TweenOnStart()
        {
            MiddleDiskModel.SetActive(true);
            GameAudioManager.Inst.PlayAudioByID(shiziAudio);

            MiddleDisk_UI.SetActive(false);
            RightProgressBar.SetActive(true);
            LeftProgressBar.SetActive(true);

            // ReplaceUI runs once, 1.8 s later. OnDestroy removes this timer through the same
            // method.
            TimerManager.AddTimer(1.8f, ReplaceUI);
        }

        /// <summary>
        /// Ends the intro: hides the intro objects, shows the jian markers and the disk UI, and
        /// grows both names to full scale over 0.8 s (from zero after Reset).
        /// </summary>
        private void ReplaceUI()
        {
            RightProgressBar.SetActive(false);

            LeftProgressBar.SetActive(false);

            MiddleDiskModel.SetActive(false);
            LeftJian.SetActive(true);
            RightJian.SetActive(true);
            LeftJian1.SetActive(true);
            RightJian1.SetActive(true);
            MiddleDisk_UI.SetActive(true);
            myName.transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.InQuint);
            enemyName.transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.InQuint);
        }
        protected override void OnDestroy()
        {

            base.OnDestroy();
            // Cancels a ReplaceUI call still pending from TweenOnStart.
            TimerManager.RemoveTimer(ReplaceUI);
        }

        /// <summary>
        /// Brings the overlay back to its pre-intro state: empty bars, hidden markers, names scaled
        /// to zero, and intro objects off.
        /// </summary>
        public void Reset()
        {
            m_myBloodLight.fillAmount = 0;
            m_myBlood.fillAmount = 0;
            m_enemyBloodLight.fillAmount = 0;
            m_enemyBlood.fillAmount = 0;

            // Fill 0 puts each marker at its start x and each mask at its full scale of 14.6. Both
            // masks must already be loaded.
            SetPoPosBlue(0);
            SetPoPosBlueLight(0);
            SetPoPosRed(0);
            SetPoPosRedLight(0);
            // Clearing both phase flags stops UpdateStar and the per-frame HP tracking until
            // ShowStart runs again.
            isStartEnd = false;
            isStar = false;
            myName.transform.localScale = Vector3.zero;
            enemyName.transform.localScale = Vector3.zero;
            bluePoLight.gameObject.SetActive(false);
            bluePo.gameObject.SetActive(false);
            redPoLight.gameObject.SetActive(false);
            redPo.gameObject.SetActive(false);
            LeftJian.SetActive(false);
            RightJian.SetActive(false);
            LeftJian1.SetActive(false);
            RightJian1.SetActive(false);
            MiddleDiskModel.SetActive(false);
            MiddleDisk_UI.SetActive(false);

            RightProgressBar.SetActive(false);

            LeftProgressBar.SetActive(false);

        }
        private void UpdateStar()
        {
            // Each frame moves every fill by TweenTime/30 of its remaining gap, so the speed
            // depends on frame rate. For example, with TweenTime 1 and a blue target of 0.8
            // starting from 0, the gap shrinks by a factor of 29/30 per frame and drops below 0.1
            // after 62 frames.
            m_myBloodLight.fillAmount = Mathf.Lerp(m_myBloodLight.fillAmount, BlueStarPer, TweenTime / 30);
            m_myBlood.fillAmount = Mathf.Lerp(m_myBlood.fillAmount, BlueStarPer, TweenTime / 30);
            m_enemyBloodLight.fillAmount = Mathf.Lerp(m_enemyBloodLight.fillAmount, redStarPer, TweenTime / 30);
            m_enemyBlood.fillAmount = Mathf.Lerp(m_enemyBlood.fillAmount, redStarPer, TweenTime / 30);

            // Only the blue light bar decides when the fill is finished. Once it is within 0.1 of
            // its target, all four bars snap to their targets and control passes to the HP
            // tracking in OnUpdate.
            if (Math.Abs(BlueStarPer - m_myBloodLight.fillAmount) < 0.1f)
            {
                m_myBloodLight.fillAmount = BlueStarPer;
                m_myBlood.fillAmount = BlueStarPer;
                m_enemyBloodLight.fillAmount = redStarPer;
                m_enemyBlood.fillAmount = redStarPer;
                isStar = false;
                isStartEnd = true;
            }
            // The markers follow the bars on every frame, including the snap frame.
            SetPoPosBlue(m_myBlood.fillAmount);
            SetPoPosBlueLight(m_myBloodLight.fillAmount);

            SetPoPosRed(m_enemyBlood.fillAmount);
            SetPoPosRedLight(m_enemyBloodLight.fillAmount);
        }
        private void _onBattleRoundStart(params object[] args)
        {
            // args[0] is the index of the new defender group. Enemy totals are summed afresh for
            // that group, while the own totals carry over.
            int index = (int)args[0];
            EmenyTeam = _bm.Battle.Defensers[index];
            _enemybattleProcessValue = 0;
            _enemybattleProcessMaxValue = 0;
            for (int i = 0; i < EmenyTeam.Count; i++)
            {

                if (EmenyTeam[i].Data.battleRoleType != EBattleRoleType.CAKE)
                {
                    _enemybattleProcessMaxValue += EmenyTeam[i].Data[ERoleProperty.MaxHp];
                    _enemybattleProcessValue += EmenyTeam[i].Data[ERoleProperty.Hp];
                }
            }
            isEnd = false;
        }

        double _hp1;
        double _myHpLerpTime;
        double _hp2;
        double _enemyHpLerpTime;
        protected override void OnUpdate()
        {
            base.OnUpdate();
            // The opening fill runs before the isEnd check, so it plays even while tracking is
            // off.
            if (isStar)
            {
                UpdateStar();
            }
            if (isEnd)
            {
                return;
            }
            // With no enemies left, the red bar is emptied and both masks are set to the full 14.6
            // scale, with no HP tracking that frame. The masks are skipped if either effect has
            // not loaded.
            if (EmenyTeam.Count == 0)
            {
                m_enemyBlood.fillAmount = 0;
                if (blueBloodMaskRect != null && redBloodMaskRect != null)
                {
                    blueBloodMaskRect.localScale = new Vector3(-bloodMasMaxValue, 1, blueBloodMaskRect.localScale.z);
                    redBloodMaskRect.localScale = new Vector3(bloodMasMaxValue, 1, redBloodMaskRect.localScale.z);
                }

                return;
            }
            // HP tracking starts only after UpdateStar has set isStartEnd.
            if (!isStartEnd)
            {
                return;
            }

            // Totals are re-summed from live role data every frame, and the previous sums are kept
            // to detect a change.
            double battleProcessValue_my = _mybattleProcessValue;
            _mybattleProcessValue = 0;
            for (int i = 0; i < MyTeam.Count; i++)
            {
                BattleRole role = MyTeam[i].GetController<BattleRoleController>().BattleRole;
                if (role.Data.battleRoleType != EBattleRoleType.CAKE)
                {
                    _mybattleProcessValue += role.Data[ERoleProperty.Hp];
                }
            }

            double battleProcessValue_enemy = _enemybattleProcessValue;
            _enemybattleProcessValue = 0;

            for (int i = 0; i < EmenyTeam.Count; i++)
            {
                BattleRole role = EmenyTeam[i];
                if (role.Data.battleRoleType != EBattleRoleType.CAKE)
                {
                    _enemybattleProcessValue += role.Data[ERoleProperty.Hp];
                }
            }

            // Any change restarts the lerp clock, so the trailing bar eases from where it is
            // toward the new total.
            if (battleProcessValue_my != _mybattleProcessValue)
            {
                _myHpLerpTime = 0;
            }

            if (battleProcessValue_enemy != _enemybattleProcessValue)
            {
                _enemyHpLerpTime = 0;
            }

            // The light bar jumps to the true ratio while the main bar follows the trailing _hp1.
            // For example, with max 1000 and HP falling from 800 to 600, the light bar goes to 0.6
            // at once and the main bar eases down from 0.8.
            if (_hp1 != _mybattleProcessValue)
            {
                // _myHpLerpTime is the seconds since the last change and is used as the lerp t. Mathf.Lerp
                // clamps t to 1, so the animated bar reaches the real HP about one second after
                // the last hit.
                _myHpLerpTime += Time.deltaTime;
                _hp1 = Mathf.Lerp((float)_hp1, (float)_mybattleProcessValue, (float)_myHpLerpTime);

                m_myBloodLight.fillAmount = (float)(this._mybattleProcessValue / _mybattleProcessMaxValue);
                m_myBlood.fillAmount = (float)(_hp1 / _mybattleProcessMaxValue);

                SetPoPosBlueLight(m_myBloodLight.fillAmount);
                SetPoPosBlue(m_myBlood.fillAmount);

                // The mask is set again from the true ratio, overriding the trailing value
                // SetPoPosBlue just wrote, so the mask tracks the light bar. A ratio of 0.6 gives
                // -(0.4 * 14.6) = -5.84.
                float valueScale = (1 - (float)((this._mybattleProcessValue / _mybattleProcessMaxValue))) * bloodMasMaxValue + bloodMasMinValue;
                blueBloodMaskRect.localScale = new Vector3(-valueScale, 1, redBloodMaskRect.localScale.z);
            }


            // The enemy side mirrors the own side, using _hp2 and its own lerp clock.
            if (_hp2 != _enemybattleProcessValue)
            {
                _enemyHpLerpTime += Time.deltaTime;
                _hp2 = Mathf.Lerp((float)_hp2, (float)_enemybattleProcessValue, (float)_enemyHpLerpTime);

                m_enemyBloodLight.fillAmount = (float)(_enemybattleProcessValue / _enemybattleProcessMaxValue);
                m_enemyBlood.fillAmount = (float)(_hp2 / _enemybattleProcessMaxValue);

                SetPoPosRed(m_enemyBlood.fillAmount);
                SetPoPosRedLight(m_enemyBloodLight.fillAmount);

                // The red mask follows the true enemy ratio with a positive scale.
                float valueScale = (1 - (float)((_enemybattleProcessValue / _enemybattleProcessMaxValue))) * bloodMasMaxValue + bloodMasMinValue;
                redBloodMaskRect.localScale = new Vector3(valueScale, 1, redBloodMaskRect.localScale.z);
            }
        }
    }
}
