/*
 * Drives one strategy card in the battle UI: it shows the skill's magic cost, cooldown fill and
 * ready glow, and lets the player drag the card onto the battlefield to cast. InitView binds the
 * card by index to an entry of the battle's attacker stratagem caster and loads its art and
 * effects. The drag callbacks only record state. OnUpdate does the per-frame work: it moves the
 * shared SelectEffect circle with the pointer, raycasts into the scene and reports the chosen spot
 * to BattleManager. OnEndDrag issues a StrategySkillCmdAction when the drop lands on a "skillin"
 * collider away from the card, and a long press opens the skill description.
 */
using System;
using DG.Tweening;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Time;
using HonorFore;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.GUI.AorUI.Components;
using BattleSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameLib
{
	public class ThirtySixStrategiesView : MonoSwitch, IBeginDragHandler, IEventSystemHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
	    const string CardFire = "Effect/uiEffect/Kapai_ranshao/Kapairanshao";
		const string kuangPath = "Texture/LoongSkill/icon_card_01";
		const string kuangBlackPath = "Texture/LoongSkill/icon_card_02";
        private AorRawImage _icon;
        private Image _cd;
        public GameObject fullEffect;
        private BattleManager _bm;
        private int _index;
        /// <summary>
        /// Recomputed every frame in OnUpdate. It is true only when the cooldown is over, the
        /// caster entry allows a cast, and none of isLock, _bm.IsBack or Battle.IsAuto is set.
        /// </summary>
        public bool IsCanCast
        {
            get { return _isCanCast; }
        }
        private bool _isCanCast = false;
        private bool _isCasted = false;
        private double _cdTotal;
        private double _currentCd;
        /// <summary>
        /// Set once in InitView from Battle.IsCanManual; nothing in this class recomputes it.
        /// </summary>
        private bool isLock;
        private Image _imageMask;
        private AorRawImage kuang;
        /// <summary>
        /// Shown while the cooldown is running and hidden once the fill reaches zero.
        /// </summary>
        private AorRawImage kuangBlack;
        public MagicDragonSkillConfig Config
        {
            get { return _StrategyConfig; }
        }
        private MagicDragonSkillConfig _StrategyConfig;
        private LoongSkillConfig config;
        /// <summary>
        /// Skill range from the loong skill config. It sets the circle scale as radius / 2.7 (5.4
        /// gives scale 2), and its square is passed to OnSkillChoosing.
        /// </summary>
        private float attackRadius;
        private AorText magicValue;

        /// <summary>
        /// Invoked on the first OnUpdate frame of a drag and then cleared, so each subscription
        /// fires once.
        /// </summary>
        public System.Action OnDraging;

        /// <summary>
        /// Set from outside this class; while true, the ready glow and the LoongSkillOk dispatch
        /// are held back.
        /// </summary>
        public bool isCasting;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Looked up on every enable, so these references are refreshed each time the card is
            // re-enabled.
            _icon = transform.Find("procress/icon").GetComponent<AorRawImage>();
            _cd = transform.Find("CD").GetComponent<Image>();
            fullEffect = transform.Find("full_effect").gameObject;
            magicValue = transform.Find("magic/value").GetComponent<AorText>();
            kuang = transform.Find("Back").GetComponent<AorRawImage>();
            kuangBlack = transform.Find("mask").GetComponent<AorRawImage>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // SelectEffect is static, so destroying any card removes the circle shared by all of
            // them.
            if (SelectEffect != null)
            {
                Destroy(SelectEffect);
            }
            transform.DOKill();
        }

        /// <summary>
        /// OnUpdate does nothing until this has run, because _bm stays null before it. index picks
        /// the entry in attackerStratagemsCaster.Infos that every later lookup uses.
        /// </summary>
        public void InitView(long strategyId, int index)
        {
            _bm = AppMain.Instance.GetManager<BattleManager>();
            _index = index;
            _StrategyConfig = ConfigManager.Instance.GetConfigFromDic<MagicDragonSkillConfig>(_bm.Battle.attackerStratagemsCaster.Infos[_index].behaviorid);
            skillLv = _bm.Battle.attackerStratagemsCaster.Infos[_index].level;
            config = _bm.Battle.attackerStratagemsCaster.Infos[_index].behavior.Config.loongSkill;
            attackRadius = (float)config.AttackRange;
            magicValue.text = config.MagicCost.ToString();
            _icon.LoadImage(_StrategyConfig.SkillIconPath, null);
            _cd.fillAmount = 1f;
            isLock = !_bm.Battle.IsCanManual;
            kuang.LoadImage(kuangPath);
            kuangBlack.LoadImage(kuangBlackPath);

            // The BattleEnd event hides the ready glow. OnUpdate only re-shows it while the battle has
            // started.
            _bm.Battle.Scene.AddEvent(EBattleEvent.BattleEnd, args =>
            {
                if (fullEffect.activeInHierarchy)
                {
                    fullEffect.SetActive(false);
                }
            });

            // Loads asynchronously. The effect is destroyed if the card or its glow holder is gone
            // by the time it arrives. The added CanvasGroup keeps the glow from blocking pointer
            // raycasts.
            ResourceTool.CreatObj("Effect/uiEffect/UI_kapai_gaoliang/UI_kapai_gaoliang", obj =>
            {
                if (obj == null) return;
                if (this == null || fullEffect == null)
                {
                    Destroy(obj);
                    return;
                }
                obj.transform.SetParent(fullEffect.transform, false);
                obj.transform.localPosition = Vector3.zero;
                fullEffect.AddComponent<CanvasGroup>().blocksRaycasts = false;
                fullEffect.SetActive(false);
            });
            _isCasted = false;

            // The fire effect is created once per card, and later InitView calls only hide it. Its
            // quad's main texture is set to the skill icon when the icon loads.
            if (kapaiEffect == null)
            {
                ResourceTool.CreatObj(CardFire, g =>
                {
                    kapaiEffect = g;
                    kapaiEffect.SetActive(false);
                    kapaiEffect.transform.SetParent(transform);
                    kapaiEffect.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.7f, -14.6f, 0f);
                    kapaiEffect.GetComponent<RectTransform>().localScale = Vector3.one;
                    AorLoadObj(_StrategyConfig.SkillIconPath, image =>
                    {
                      kapaiEffect.transform.Find("root/Quad").GetComponent<MeshRenderer> ().materials [0].SetTexture ("_MainTex", image as Texture);
                    });
                });
            }
            else
            {
              kapaiEffect.SetActive(false);
            }
        }
		/// <summary>
		/// Vertical distance DoTween moves a card below its real position; it is shared by all
		/// cards.
		/// </summary>
		static public Vector3 yOffset = new Vector3(0, 376, 0);
        protected override void OnUpdate()
        {
            // Runs before the started check, so the shared circle is also removed after the battle
            // has ended.
            if (_bm != null && _bm.Battle != null && _bm.Battle.IsEnd && SelectEffect != null && SelectEffect.activeInHierarchy)
            {
                Destroy(SelectEffect);
            }

            // Returns when there is no manager, no battle, or the battle has not started.
            if (null != _bm && (_bm.Battle == null || !_bm.Battle.IsStart) || null == _bm)
            {
                return;
            }
            // Side 0's magic is compared with this skill's cost, and the cost text turns red when
            // it falls short.
            if (_bm.Battle.GetMagicValue(0) < config.MagicCost)
            {
                magicValue.color = Color.red;
            }
            else
            {
                magicValue.color = Color.white;
            }
            _cdTotal = _bm.Battle.attackerStratagemsCaster.Caster.CdManager.GetTotalCD(_bm.Battle.attackerStratagemsCaster.Infos[_index].behaviorid);
            _currentCd = _bm.Battle.attackerStratagemsCaster.Caster.CdManager.GetCd(_bm.Battle.attackerStratagemsCaster.Infos[_index].behaviorid, _cdTotal);
            // The fill is remaining cooldown over total cooldown, so 3 of 12 seconds left gives
            // 0.25. At 0 or below, the card counts as off cooldown.
            _cd.fillAmount = (float)(_currentCd / _cdTotal);
            if (_cd.fillAmount <= 0)
            {
                kuangBlack.gameObject.SetActive(false);
                if (_bm.Battle.attackerStratagemsCaster.Infos[_index].isCanCast && !isLock
	                && !_bm.IsBack && !_bm.Battle.IsAuto)
                { _isCanCast = true; }
                else
                { _isCanCast = false; }
            }
            else
            {
                kuangBlack.gameObject.SetActive(true);
                _isCanCast = false;
            }

            // LoongSkillOk is dispatched every frame while the card is ready. The glow and its
            // sound only start on the frame the glow turns on.
            if (_isCanCast && !isCasting)
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.LoongSkillOk, _StrategyConfig.id);
                if (!fullEffect.activeInHierarchy)
                {
                    fullEffect.SetActive(true);
                    GameAudioManager.Inst.PlayAudioByID(100006);
                }
            }
            else
            {
                if (fullEffect.activeInHierarchy)
                {
                    fullEffect.SetActive(false);
                }
            }

            // While a valid target spot is held, BattleManager receives it each frame with the
            // squared radius and the camp from GetCamp.
            if (nowPos != null)
            {
                AppMain.Instance.GetManager<BattleManager>().OnSkillChoosing(nowPos.Value, attackRadius* attackRadius, GetCamp(config.RelationType));
            }
            if (isDraging)
            {
                OnDraging?.Invoke();
                OnDraging = null;

                // The circle appears only after the pointer leaves this card. On the first frame
                // the UI raycast hits an object not under this card, isOut latches and the circle
                // is requested. A frame with no UI object under the pointer leaves isOut
                // unchanged.
                if (!isOut)
                {
                    result = mEventData.pointerCurrentRaycast;
                    endObj = result.gameObject;
                    if (endObj != null)
                    {
                        endview = endObj.GetComponentInParent<ThirtySixStrategiesView>();
                        if (endview != this)
                        {
                            isOut = true;
                            // SelectEffect loads asynchronously, so the placement code below is
                            // skipped until the load finishes.
                            BegionDragCall();
                        }
                    }
                }
                if (isOut)
                {
                    if (SelectEffect != null)
                    {
                        // Rescaled each frame from the radius. A world raycast from the battle
                        // camera at the mouse position places it on whatever it hits.
                        SelectEffect.transform.localScale = Vector3.one * attackRadius / 2.7f;
                        if (!SelectEffect.activeSelf)
                        {
                            SelectEffect.SetActive(true);
                        }
                        Ray ray = AppMain.Instance.GetManager<BattleManager>().battleCamera.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit))
                        {
                            SelectEffect.transform.position = hit.point;
                            isBack = false;
                            result = mEventData.pointerCurrentRaycast;
                            endObj = result.gameObject;
                            // Pointing back at this card counts as a cancel, even over a "skillin"
                            // collider.
                            if (endObj != null)
                            {
                                endview = endObj.GetComponentInParent<ThirtySixStrategiesView>();
                                if (endview != null && endview == this)
                                {
                                    isBack = true;
                                }
                            }
                            // Only a collider named "skillin" is a valid target. SetCircleColor
                            // runs only when the circle enters or leaves it, and nowPos holds the
                            // circle position while it is inside.
                            if (hit.collider.gameObject.name == "skillin" && !isBack)
                            {
                                if (!isSkillIn)
                                {
                                    SetCircleColor(false);
                                }
                                isSkillIn = true;
                                nowPos = SelectEffect.transform.position;
                            }
                            else
                            {
                                if (isSkillIn)
                                {
                                    SetCircleColor(true);
                                }
                                isSkillIn = false;
                                nowPos = null;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Needs SelectEffect to exist already.
        /// </summary>
        public void SetSelectEffectPos(Vector3 pos)
        {
            SelectEffect.transform.position = pos;
        }
        /// <summary>
        /// Places the circle like the drag branch of OnUpdate, but at a given screen position and
        /// without the check for the pointer being back over the card.
        /// </summary>
        public void GuideDraging(Vector3 pos)
        {
            if (SelectEffect != null)
            {
                SelectEffect.transform.localScale = Vector3.one * attackRadius / 2.7f;
                if (!SelectEffect.activeSelf)
                {
                    SelectEffect.SetActive(true);
                }
                Ray ray = AppMain.Instance.GetManager<BattleManager>().battleCamera.ScreenPointToRay(pos);
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    SelectEffect.transform.position = hit.point;
                    if (hit.collider.gameObject.name == "skillin")
                    {
                        if (!isSkillIn)
                        {
                            SetCircleColor(false);
                        }
                        isSkillIn = true;
                        nowPos = SelectEffect.transform.position;
                    }
                    else
                    {
                        if (isSkillIn)
                        {
                            SetCircleColor(true);
                        }
                        isSkillIn = false;
                        nowPos = null;
                    }
                }
            }
        }
        /// <summary>
        /// Allies map to 0, Enemy maps to 1, and any other relation falls back to 0.
        /// </summary>
        private int GetCamp(ERoleRelationType type)
        {
            switch (type)
            {
                case ERoleRelationType.Allies:
                    return 0;
                case ERoleRelationType.Enemy:
                    return 1;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Latches true once the drag leaves this card; OnBeginDrag resets it.
        /// </summary>
        private bool isOut;
        private Vector3 realPosition;
        private bool isSkillIn = false;
        /// <summary>
        /// World position of a valid target, or null while the circle is outside "skillin".
        /// </summary>
        private Vector3? nowPos = null;

        private bool isDraging = false;
        private PointerEventData mEventData;
        public System.Action OnEndDragFirst;

        /// <summary>
        /// Cancels the pending long-press description. When IsBack is set it returns before
        /// touching thisTimeCanCast, so that flag keeps its value from the previous drag.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            isOut = false;
            TimerManager.RemoveTimer(iconBtnCall);
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().ShowSkillDes(null, 1);
            if (_bm.IsBack)
            {
                return;
            }

            if (!_isCanCast)
            {
                thisTimeCanCast = false;
                return;
            }
            nowPos = null;
            isDraging = false;
            thisTimeCanCast = true;
            // Reparenting to the card's parent keeps the fire effect out of the card's scale
            // tween. OnEndDrag's 1.3-second timer puts it back.
            if (kapaiEffect != null)
            {
                kapaiEffect.transform.SetParent(transform.parent);
            }
            // The dragged card grows to 1.15 while each sibling card shrinks to 0.94.
            transform.DOScale(Vector3.one * 1.15f, 0.2f).SetEase(Ease.OutBack);
            SetOtherScale(0.94f, 0.2f);
        }

        private void BegionDragCall()
        {
            if (SelectEffect == null)
            {
                CreateSkillCircle();
            }
            if (SelectEffect != null)
            {
                if (!SelectEffect.activeSelf)
                {
                    SelectEffect.transform.localScale = Vector3.one * attackRadius / 2.7f;
                    SelectEffect.SetActive(true);
                }
            }
        }

        public void SetRealPosition(Vector3 p)
        {
            realPosition = p;
        }

        /// <summary>
        /// When isIn is true the card moves to realPosition.y; otherwise it moves to 376 below it,
        /// over 0.6 seconds.
        /// </summary>
        public void DoTween(bool isIn)
        {
            transform.DOLocalMoveY(isIn ? realPosition.y : realPosition.y - yOffset.y, 0.6f).SetEase(Ease.InOutBack);
        }

        private void SetOtherScale(float scale, float tweenTime)
        {
            // Siblings are matched by _index rather than by reference, so a card sharing this
            // index is not rescaled.
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                ThirtySixStrategiesView view = transform.parent.GetChild(i).GetComponent<ThirtySixStrategiesView>();
                if (view != null && view._index != _index)
                {
                    transform.parent.GetChild(i).DOScale(Vector3.one * scale, tweenTime).SetEase(Ease.OutBack);
                }
            }
        }

        /// <summary>
        /// Loads asynchronously and overwrites the static SelectEffect, so the circle loaded last
        /// is the one every card uses.
        /// </summary>
        public void CreateSkillCircle()
        {
            ResourceTool.CreatObj(_StrategyConfig.circleEffect, g =>
            {
                SelectEffect = g;
                SelectEffect.SetActive(false);
            });
        }
        /// <summary>
        /// Only stores the event and the dragging flag; OnUpdate reads mEventData each frame.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!_isCanCast || !thisTimeCanCast)
            {
                if (SelectEffect != null)
                {
                    SelectEffect.SetActive(false);
                }
                if (kapaiEffect != null)
                {
                    kapaiEffect.SetActive(false);
                }

                return;
            }
            mEventData = eventData;
            isDraging = true;
        }

        private GameObject kapaiEffect;
        /// <summary>
        /// Static, so one target circle is shared by every card.
        /// </summary>
        public static GameObject SelectEffect;
        private bool thisTimeCanCast = false;
        /// <summary>
        /// true shows child "R" and hides "B"; false does the reverse.
        /// </summary>
        private void SetCircleColor(bool isRed)
        {
            SelectEffect.transform.Find("B").gameObject.SetActive(!isRed);
            SelectEffect.transform.Find("R").gameObject.SetActive(isRed);
        }

        RaycastResult result;
        GameObject endObj;
        ThirtySixStrategiesView endview;
        bool isBack = false;
        /// <summary>
        /// The teardown runs for every drop. OnEndDragFirst fires once, the target is cleared, and
        /// OnSkillChoosing gets radius 0 with camp -1. Only castable drags continue past this
        /// point.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            isBack = false;
            result = eventData.pointerCurrentRaycast;
            endObj = result.gameObject;
            if (endObj != null)
            {
                endview = endObj.GetComponentInParent<ThirtySixStrategiesView>();
                if (endview != null && endview == this)
                {
                    isBack = true;
                }
            }

            OnEndDragFirst?.Invoke();
            OnEndDragFirst = null;
            nowPos = null;
            isDraging = false;
            AppMain.Instance.GetManager<BattleManager>().OnSkillChoosing(Vector3.zero, 0, -1);
            if (!_isCanCast || !thisTimeCanCast)
            {
                return;
            }

            transform.localScale = Vector3.one;
            SetOtherScale(1f, 0.2f);
            // A drop outside "skillin" or back on this card cancels without a command.
            if (!isSkillIn || isBack)
            {
                if (SelectEffect != null)
                {
                    SelectEffect.SetActive(false);
                }
                return;
            }
            // The card dips 200 units and rises back after 0.4 seconds. The fire effect returns
            // under the card at its starting offset after 1.3 seconds.
            transform.localPosition -= new Vector3(0, 200, 0);
            if (kapaiEffect != null)
            {
                kapaiEffect.SetActive(true);
            }
            TimerManager.AddTimer(0.4f, () =>
            {
                if (transform != null)
                {
                    transform.DOLocalMoveY(transform.localPosition.y + 200, 0.2f).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        transform.localScale = Vector3.one;
                    });
                }
            });
            TimerManager.AddTimer(1.3f, () =>
            {
                if (kapaiEffect != null)
                {
                    kapaiEffect.SetActive(false);
                    kapaiEffect.transform.SetParent(transform);
                    kapaiEffect.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.7f, -14.6f, 0f);
                    kapaiEffect.GetComponent<RectTransform>().localScale = Vector3.one;
                }
            });

            // The command uses the circle's x and z; without a circle both are 0.
            Vector3 pos = SelectEffect == null ? Vector3.zero : SelectEffect.transform.position;
            if (SelectEffect != null)
            {
                SelectEffect.SetActive(false);
            }
            if (isSkillIn && transform != null)
            {
                _bm.Battle.DoCmdAction(new StrategySkillCmdAction(_index, pos.x, pos.z));
            }
        }

        /// <summary>
        /// Holding for 1 second opens the description through iconBtnCall, unless OnPointerUp or
        /// OnBeginDrag removes the timer first.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            TimerManager.AddTimer(1f, iconBtnCall);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            TimerManager.RemoveTimer(iconBtnCall);
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().ShowSkillDes(null, 1);
        }

        private void iconBtnCall()
        {
            ShowWindowManager.Instance.FindWindow(Def.eWindowType.TS_BattlePage).GetComponent<BattleController>().ShowSkillDes(_StrategyConfig, skillLv);
        }
        /// <summary>
        /// Level copied from the caster entry in InitView and passed to the description.
        /// </summary>
        int skillLv = 1;
    }
}
