/*
 * Displays a bar of player currency counters, with the set of counters chosen by the serialized
 * show flags. OnAwake builds the ordered showList. OnStart clones the Item template under a child
 * named after each type, loads its icon, attaches a UITextAnimation that formats and animates the
 * count, and then subscribes to global resource, VIP and stamina events. OnEnable resets the icon
 * scale tweens and refreshes each counter, and OnDestroy unsubscribes. Other code can ask for an
 * icon's screen position or make it pulse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.GUI.AorUI;
using HonorFore.Graphics;
using HonorCore.Enent;
using HonorCore.Misc;
using DG.Tweening;

namespace GameLib
{
    public class MoneyTitleView : MonoSwitch
    {
        /// <summary>
        /// These flags are read only once, in OnAwake, so changing them later does not change which
        /// counters exist.
        /// </summary>
        public bool showPvp;
        public bool showPve;
        public bool IsShowMagicCard;
        public bool showHeroCardPool;


        private AorButton storeButton;


        /// <summary>
        /// Both counters are on by default. OnAwake turns the second one off when recharge is open
        /// and IsShowTecentCoin is set.
        /// </summary>
        public bool showMoney = true;
        public bool showRmb = true;

        /// <summary>
        /// Template that OnStart copies once for each shown type.
        /// </summary>
        GameObject item;
        // 每一个材料的位置信息
        Dictionary<ResType, Transform> mResPositionDic = new Dictionary<ResType, Transform>();
        // 数量动画
        Dictionary<ResType, UITextAnimation> mResAniDic = new Dictionary<ResType, UITextAnimation>();
        [SerializeField]
        bool mestShow = false;
        public bool IsNeedAjustVipViewMoneyTitlePos = false;

        /// <summary>
        /// Gives the order of the counters and also filters which resource updates get applied.
        /// </summary>
        List<ResType> showList;


        public override void OnAwake()
        {
            base.OnAwake();
            item = base.transform.Find("Item").gameObject;
            if (Main.Inst.IsOpenRecharge() && Main.Inst.IsShowTecentCoin)
            {
                showRmb = false;
            }
            showList = new List<ResType>();
            if (showMoney)
            {
                showList.Add(ResType.Res_Money);
            }
            if (showRmb)
            {
                showList.Add(ResType.Res_Rmb);
            }
            if (showPvp)
            {
                showList.Add(ResType.Res_Pvp);
            }
            if (showPve)
            {
                showList.Add(ResType.Res_Pve);
            }
            if (showHeroCardPool)
            {
                showList.Add(ResType.Res_HeroCardExpPool);
            }
        }

        // 瑶光枢体力变化
        private void OnUpdatePVEAndPVP(params object[] args)
        {
            // Only a shown type has a counter under its child, so a type that is not shown is
            // skipped.
            var pvpTrans = showList.Contains(ResType.Res_Pvp) ? transform.Find("Res_Pvp").GetChild(0) : null;
            // Each counter shows current over maximum; for example, a count of 30 with a maximum
            // of 120 shows 30/120.
            if (pvpTrans != null)
            {
                AorText mValue = pvpTrans.Find("Value").GetComponent<AorText>();
                mValue.text = PlayerModel.Inst.GetCoinCount(ResType.Res_Pvp) + "/" + PlayerModel.Inst.GetMaxPvpPoint();
            }
            var pveTrans = showList.Contains(ResType.Res_Pve) ? transform.Find("Res_Pve").GetChild(0) : null;
            if (pveTrans != null)
            {
                AorText mValue = pveTrans.Find("Value").GetComponent<AorText>();
                mValue.text = PlayerModel.Inst.GetCoinCount(ResType.Res_Pve) + "/" + PlayerModel.Inst.GetMaxPvePoint();
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The reset runs only once the position map has entries, which OnStart adds.
            if (mResPositionDic.Count > 0 && showList.Count == showList.Count)
            {
                for (int i = showList.Count - 1; i >= 0; --i)
                {
                    var item = mResPositionDic[showList[i]];
                    // Kills any pulse from ShiningResIcon that the disable interrupted and
                    // restores the scale, which it may have left as high as 1.2.
                    DOTween.Kill(item);
                    item.transform.localScale = Vector3.one;
                }
            }
            for (int i = 0; i < showList.Count; ++i)
            {
                // Until OnStart has added the animations, OnUserUpdate returns early for every
                // type.
                OnUserUpdate(showList[i]);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            for (int i = 0; i < showList.Count; ++i)
            {
                var _showType = showList[i];
                transform.Find(_showType.ToString()).gameObject.SetActive(true);
                // Each counter is cloned under a child whose name matches the enum name, such as
                // Res_Money, and that child is activated first.
                GameObject _resItem = UIUtils.AddChild(item, transform.Find(_showType.ToString()));
                _resItem.gameObject.SetActive(true);
                AorImage icon = _resItem.transform.Find("Icon").GetComponent<AorImage>();
                icon.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(_showType));
                // Add throws on a duplicate key, so OnStart must run only once per instance;
                // showList as built in OnAwake holds each type at most once.
                mResPositionDic.Add(_showType, icon.transform);

                Text _resValue = _resItem.transform.Find("Value").GetComponent<Text>();
                mResAniDic.Add(_showType, _resValue.gameObject.AddComponent<UITextAnimation>());
                // Each loop pass has its own _showType, so each closure formats its own type.
                // Money and the premium currency get formatted numbers, the stamina types append
                // their maximum, and the pool types ignore the animated value and show the current
                // count.
                mResAniDic[_showType].customFunc = (txt, value) =>
                {
                    switch (_showType)
                    {
                        case ResType.Res_Money:
                            {
                                txt.text = GameUtils.NumToFormatString(value);
                                break;
                            }
                        case ResType.Res_Rmb:
                            {
                                txt.text = GameUtils.NumToFormatString(value);
                                break;
                            }
                        case ResType.Res_Pve:
                            {
                                txt.text = value.ToString() + "/" + PlayerModel.Inst.GetMaxPvePoint();
                                break;
                            }
                        case ResType.Res_Pvp:
                            {
                                txt.text = value.ToString() + "/" + PlayerModel.Inst.GetMaxPvpPoint();
                                break;
                            }
                        case ResType.Res_MagicDragonExpPool:
                            {
                                txt.text = GameUtils.NumToFormatString(PlayerModel.Inst.GetCoinCount(ResType.Res_MagicDragonExpPool));
                                break;
                            }
                        case ResType.Res_HeroCardExpPool:
                            {
                                txt.text = GameUtils.NumToFormatString(PlayerModel.Inst.GetCoinCount(ResType.Res_HeroCardExpPool));
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                };
                mResAniDic[_showType].Init(_resValue);
                OnUserUpdate(_showType);
            }
            // Stamina refreshes come from Main.Inst, while resource and VIP events come from
            // AppMain.Instance; OnDestroy removes all three from the same sources.
            Main.Inst.GlobalEvent.AddEvent(eName.Flourish_Internal_Update, OnUpdatePVEAndPVP);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnResUpdate, OnUserUpdate);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnVipLvUpdate, OnVIPUpdate);
        }
        // 获取资源坐标
        public Vector2 GetResIconScreenAnchorPosition(ResType _ResType)
        {
            // Returns (-10000, -10000) as an off-screen marker. A type that was never shown is not
            // in the map, so the indexer throws before the null check is reached.
            if (mResPositionDic == null)
            {
                return new Vector2(-10000.0f, -10000.0f);
            }
            var trans = mResPositionDic[_ResType];
            if (trans == null)
            {
                return new Vector2(-10000.0f, -10000.0f);
            }
            var uiCamera = AppMain.Instance.GetManager<AorUIManager>().UICamera;
            // Passes the icon's world position through the UI camera to get pixel coordinates.
            Vector2 anchorPos = uiCamera.WorldToScreenPoint(trans.position);
            return anchorPos;
        }
        // 瑶光枢物资闪烁
        public void ShiningResIcon(ResType _ResType)
        {
            var shiningTransform = mResPositionDic[_ResType];
            // Kills a running pulse without completing it, so rapid calls restart from the current
            // scale.
            DOTween.Kill(shiningTransform, false);
            // Scales up to 1.2 over 0.05 s and back again as two yoyo loops, then settles to 1.0
            // over 0.01 s.
            shiningTransform.DOScale(1.2f, 0.05f).SetLoops(2, DG.Tweening.LoopType.Yoyo).OnComplete(() =>
            {
                shiningTransform.DOScale(1.0f, 0.01f);
            });
        }

        private void OnUserUpdate(params object[] args)
        {
            // A view with no parent is treated as closed, so the update is ignored.
            if (transform.parent == null)
            {
                return;
            }
            // The first event argument must be a ResType. Updates for types that are not shown, or
            // that arrive before OnStart has created the animation, are dropped.
            var resType = (ResType)args[0];
            if (showList.IndexOf(resType) < 0)
            {
                return;
            }
            if (!mResAniDic.ContainsKey(resType))
            {
                return;
            }
            mResAniDic[resType].SetValue((int)PlayerModel.Inst.GetCoinCount(resType));
        }

        private void OnVIPUpdate(params object[] args)
        {
            if (transform.parent == null)// 当前页面已被关闭
            {
                return;
            }
            for (int i = 0; i < this.showList.Count; ++i)
            {
                var resType = this.showList[i];
                // Reruns each formatter directly with the current count, skipping the animation,
                // so the stamina texts fetch their maximum again.
                mResAniDic[resType].customFunc(mResAniDic[resType].txt, (int)PlayerModel.Inst.GetCoinCount(resType));
            }
        }

        protected override void OnDestroy()
        {
            // Unsubscribing is skipped when the app instance no longer exists.
            if (AppMain.Instance != null)
            {
                Main.Inst.GlobalEvent.RemoveEvent(eName.Flourish_Internal_Update, OnUpdatePVEAndPVP);
                AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnResUpdate, OnUserUpdate);
                AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnVipLvUpdate, OnVIPUpdate);
            }
            base.OnDestroy();


        }

    }
}
