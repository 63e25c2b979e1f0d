/*
 * Drives one formation card in the formation list: a UI entry with a title, a state line, a fight
 * value, a red point and a button, plus a sprite that is moved into a 3D scene and tied back to
 * the card as a floating UI item. OnAwake caches the child components. Init then stores config,
 * data, click callback, scene root and camera, places the scene sprite and calls OnRefresh.
 * OnRefresh builds either the unlocked layout, whose button runs the stored callback, or the
 * locked layout, which has a black sprite and a button that shows the unlock requirement.
 * RefreshItem swaps in new data and repeats that pass, and OnDestroy removes the moved sprite.
 */
using DG.Tweening;
using HonorCore.Misc;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Config;
using HonorCore.Enent;
using Color = UnityEngine.Color;

namespace GameLib
{
    internal class FormationItem : MonoSwitch
    {
        private Text _text;
        private Text _stateText;
        private RedPointPref _redPoint;
        private GameObject _fightValue;
        /// <summary>
        /// Public so the panel can fetch the UITextAnimation that OnAwake adds to this text's
        /// object.
        /// </summary>
        public Text _textFightValue;
        private UITextAnimation _tAni;
        private AorButton _btn;
        private FormationView parentView;
        private FormationConfig mConfig;
        private FormationData mData;
        private CallBack mCall;

        private Text mLockText;
        private HonorFore.GUI.AorUI.Components.FloatingItemHandler mFloatItem;
        private Transform mShowSceneSprite;
        private SpriteRenderer mShowPanelItemRender;
        private Transform mShowSelectPanelItemTran;
        private Camera m_sceneCamera;
        private AorText mLockDesc;
        private Transform mSceneItem;
        /// <summary>
        /// Base Y scale read once in OnAwake, so the stretch in InitSceneUIItem always adds to the
        /// prefab's value rather than to an earlier stretched one.
        /// </summary>
        private float panelIconoldYScale;
        private Transform m_Tran;

        public override void OnAwake()
        {
            base.OnAwake();
            m_Tran = transform;
            _text = m_Tran.Find("Text").GetComponent<Text>();
            mLockDesc = UIUtils.GetChild<AorText>(m_Tran, "LockDesc");
            _stateText = m_Tran.Find("FormationState/stateText").GetComponent<Text>();
            _redPoint = m_Tran.Find("RedPointPref").GetComponent<RedPointPref>();
            _fightValue = m_Tran.Find("FightValue").gameObject;
            _textFightValue = _fightValue.transform.Find("title/Text").GetComponent<Text>();
            mLockText = m_Tran.Find("lockText").GetComponent<Text>();
            _tAni = GameUtils.AddComponent<UITextAnimation>(_textFightValue.gameObject);
            _btn = UIUtils.GetChild<AorButton>(m_Tran, "btn");
            mShowSceneSprite = m_Tran.Find("itemSprite");
            mShowPanelItemRender = mShowSceneSprite.Find("panelIcon").GetComponent<SpriteRenderer>();
            panelIconoldYScale = mShowPanelItemRender.transform.localScale.y;
            mShowSelectPanelItemTran = mShowSceneSprite.Find("selectIcon");
        }

        /// <summary>
        /// The config and scene root must be stored before InitSceneUIItem runs, since it reads
        /// mConfig.id and reparents into mSceneItem.
        /// </summary>
        public void Init(FormationConfig _config, FormationData _data, CallBack _callback,Transform _sceneRoot, Camera _sceneCamera)
        {
            // Starts from the unlocked look, because OnRefresh only darkens the sprite and shows
            // the lock text in its locked branch and never undoes them.
            mLockText.gameObject.SetActive(false);
            mShowPanelItemRender.color = Color.white;
            _fightValue.SetActive(false);
            mConfig = _config;
            mData = _data;
            mCall = _callback;
            mSceneItem = _sceneRoot;
            m_sceneCamera = _sceneCamera;
            InitSceneUIItem();
            OnRefresh();
        }

        private void InitSceneUIItem()
        {
            // After this the sprite lives under the scene root, outside this card's hierarchy, so
            // destroying the card alone would leave it behind.
            mShowSceneSprite.SetParent(mSceneItem);
            mShowSceneSprite.localScale = Vector3.one;
            mShowSceneSprite.localPosition =Vector3.zero;
            mShowSceneSprite.localEulerAngles = Vector3.zero;
            // The sprite name appends the config id to a fixed prefix, for example id 3 gives
            // "page_team_03".
            AorLoadSprite("Atlas/FormationPanel/RGBA/FormationPanelAtlas_RGBA",null, "page_team_0" + mConfig.id, (Sprite sprite , Material ma) =>
            {
                mShowPanelItemRender.sprite = sprite;
                // The Y scale grows by a tenth per step away from id 4, for example id 1 adds 0.3,
                // id 4 adds 0 and id 6 adds 0.2.
                mShowPanelItemRender.transform.localScale = new Vector3(mShowPanelItemRender.transform.localScale.x,panelIconoldYScale + Mathf.Abs((mConfig.id-4f)*0.1f),mShowPanelItemRender.transform.localScale.z);
            });
            mShowSceneSprite.gameObject.SetActive(true);
            var _uiManager = AppMain.Instance.GetManager<HonorFore.GUI.AorUI.AorUIManager>();
            var _pRect = m_Tran.GetComponent<RectTransform>();
            // Registers the card's RectTransform to follow the scene root as seen through the
            // scene camera, so the UI card tracks the 3D sprite.
            mFloatItem = _uiManager.AddFloatingUiItemToUIBackLayerB(mSceneItem , _pRect , m_sceneCamera,
                new Vector2(0, 0.5f), Vector2.zero,
                HonorFore.GUI.AorUI.Components.ScaleType.UniformScale, 35,HonorFore.GUI.AorUI.ScaleModeType.OnlyScale);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cleans up the sprite that InitSceneUIItem moved out of this object's hierarchy.
            if (mShowSceneSprite != null)
            {
                GameObject.Destroy(mShowSceneSprite.gameObject);
            }
        }

        private void OnRefresh()
        {
            if (mConfig.IsFormationUnlock())
            {
                mLockDesc.gameObject.SetActive(false);
                _text.text = Lang.get("LevelDetailWindow_Title_1", StringUtils.GetChineseNumDesc((int)mData.id));
                var result = GameUtils.GetFormationStateDesc(mData.CurrentState);
                // An empty description means the formation is in no special state, so the line
                // instead shows how many roles it holds out of the maximum.
                if (result != "")
                {
                    _stateText.text = result;
                    _stateText.gameObject.SetActive(true);
                }
                else
                {
                    _stateText.gameObject.SetActive(true);
                    // A partly filled formation shows its count in red and a full one in green,
                    // for example 3 of 5 gives a red "3".
                    if (mData.GetRoleList().Count < FormationData.maxInFormationCount)
                    {
                        var colorStr = "<color=#ff0000>" + mData.GetRoleList().Count + "</color>";
                        _stateText.text = Lang.get("Formation_State_9", colorStr, FormationData.maxInFormationCount);

                    }
                    else
                    {
                        var colorStr = "<color=#00ff0c>" + mData.GetRoleList().Count + "</color>";
                        _stateText.text = Lang.get("Formation_State_9", colorStr, FormationData.maxInFormationCount);
                    }

                }   
                // The animation is given the current fighting value before the text is set and the
                // block shown.
                _tAni.Init(_textFightValue, mData.GetFighting());
                _fightValue.SetActive(true);
                _textFightValue.text = mData.GetFighting().ToString();
                UIUtils.JustAddOneButtonEvent(_btn, () => { mCall?.Invoke(); });

                _redPoint.InitFormationData(mData);
            }
            else
            {
                _fightValue.SetActive(false);
                _textFightValue.text = mData.GetFighting().ToString();
                mShowPanelItemRender.color = Color.black;
                mLockText.gameObject.SetActive(true);
                int netTpe;
                int role_lv;
                int border;
                // GetLimitType reports whether one limit applies and fills the two values. For a
                // single limit, border picks the key suffix and which value is shown: border 0
                // gives "Formation_Tip18_0" with netTpe, while border 1 gives "Formation_Tip18_1"
                // with role_lv.
                var singleLimit = mConfig.GetLimitType(out netTpe, out role_lv, out border);
                var tip = !singleLimit
                    ? Lang.get("Formation_Tip18_multi", netTpe, role_lv)
                    : Lang.get("Formation_Tip18_" + border, border == 0 ? netTpe : role_lv);
                mLockText.text = tip;
                mLockDesc.gameObject.SetActive(true);
                // The click handler reads the limits again when clicked and uses the Tip11 keys
                // with the same border rule, showing the result as a floating message.
                UIUtils.JustAddOneButtonEvent(_btn,  () =>
                {
                    int _netTpe;
                    int _role_lv;
                    int _border;
                    var _singleLimit = mConfig.GetLimitType(out _netTpe, out _role_lv, out _border);
                    var _tip = !_singleLimit
                        ? Lang.get("Formation_Tip11_multi",  _netTpe, _role_lv)
                        : Lang.get("Formation_Tip11_"+_border, _border == 0 ? _netTpe : _role_lv);
                    PopViewManager.Instance.ShowFloatView(_tip, 0.5f, 0, false);
                });
            }
        }

        public void SetBtnSelected(bool select)
        {
            mShowSelectPanelItemTran.gameObject.SetActive(select);
        }

        public void RefreshItem(FormationData _data)
        {
            // Undoes the locked look before the new data is applied, so a formation that has
            // become unlocked is not left black with its lock text showing.
            mShowPanelItemRender.color = Color.white;
            mLockText.gameObject.SetActive(false);
            _fightValue.SetActive(false);
            mData = _data;
            OnRefresh();
        }
    }
}
