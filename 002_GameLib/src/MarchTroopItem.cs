/*
 * Drives one marching troop on the world map. Awake finds the child transforms and reads
 * screen-edge distances and audio paths from config. Init binds the troop to its data, moves the
 * troop visuals under a shared root and builds the soldiers. UpdatePos is then called repeatedly
 * to follow the troop's world object. Soldiers are MarchRoleItem instances in m_SoldierPlayList,
 * placed by index on move-formation and attack-formation slots that two MatrixRotate helpers turn
 * to the line angle. PlayerAttackAnimation or SwitchAttackState enter the Attack state and spawn
 * directional strike and fire effects, SwitchDirection returns to Move, PlayMarchMusic fades
 * looping march sounds by screen position, and ReleaseMusic and OnDestroy free the audio and the
 * detached troop object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using HonorFore.Audio;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.events;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLib
{
    /// <summary>
    /// Lives on the on-screen item, while its "troop" child is moved under a separate root in Init,
    /// so the two transforms are positioned and destroyed separately.
    /// </summary>
    public class MarchTroopItem : MonoSwitch
    {
        /// <summary>
        /// Each direction comment below names a pair of prefabs: attackPathN is chosen by
        /// GetAttackAnimationEffectPath and attackJinzhanPathN by
        /// GetAttackJinzhanAnimationEffectPath, both keyed on MapLineData.direction.
        /// </summary>
        private const string attackPath1 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect1"; //右（偏下）

        private const string attackJinzhanPath1 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect1"; //右（偏下）

        private const string attackPath2 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect2"; //下方（偏右）

        private const string attackJinzhanPath2 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect2"; //下方（偏右）

        private const string attackPath3 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect3"; //下边偏左

        private const string attackJinzhanPath3 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect3"; //下边偏左

        private const string attackPath4 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect4"; //左（偏下）

        private const string attackJinzhanPath4 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect4"; //左（偏下）

        private const string attackPath5 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect5"; //左（偏上）

        private const string attackJinzhanPath5 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect5"; //左（偏上）

        private const string attackPath6 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect6"; //上方（偏左）

        private const string attackJinzhanPath6 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect6"; //上方（偏左）

        private const string attackPath7 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect7"; //上边偏右

        private const string attackJinzhanPath7 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect7"; //上边偏右

        private const string attackPath8 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_gongjian_effect8"; //右（偏上）

        private const string attackJinzhanPath8 =
            "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_jinzhan_effect8"; //右（偏上）

        /// <summary>
        /// Loaded by InitFormation as a child of mEffectTran3, which UpdatePos shows and hides as
        /// the front soldiers cross the visible segment.
        /// </summary>
        private const string moveChenTuPath = "Effect/uiEffect/UI_xingjun_effect/UI_xingjun_chentu_effect"; //行军陈突效果

        /// <summary>
        /// Instantiated on every empty effect point under the matching mEffectTran4 container when
        /// the target is a city.
        /// </summary>
        private const string FightCityFirePath = "Effect/uiEffect/UI_gongcheng_effect/UI_gongcheng_fire_effect"; //城市着火效果

        private Transform mTran;

        /// <summary>
        /// Used as distance per second in SwitchDirection, so a 0.6-unit gap takes 0.6 / 0.3 = 2
        /// seconds to close.
        /// </summary>
        private float mRoleItemSpeed = 0.3f;
        private List<MarchRoleItem> m_SoldierPlayList = new List<MarchRoleItem>(); //攻城时候士兵播放集合

        /// <summary>
        /// Rotates every child of the "Attack" node, the slots soldiers walk to when an attack
        /// starts.
        /// </summary>
        private MatrixRotate mAttackMatrix = new MatrixRotate();

        /// <summary>
        /// Index i holds the move-formation slot used for soldier i; the list must have at least as
        /// many entries as m_SoldierPlayList.
        /// </summary>
        private List<Transform> mFormtaionTran = new List<Transform>(); //行军阵法脚本集合
        /// <summary>
        /// Rotates the move slots and all effect nodes together, so effects turn with the marching
        /// formation.
        /// </summary>
        private MatrixRotate mFormationMatrix = new MatrixRotate();

        /// <summary>
        /// Index i is the attack slot for soldier i in PlayerAttackAnimation, which indexes it
        /// without a bounds check.
        /// </summary>
        private List<Transform> mAttackFormtaionTran = new List<Transform>(); //战斗阵法脚本集合
        /// <summary>
        /// Template cloned once per soldier in InitFormation.
        /// </summary>
        private GameObject mShowPlayerItem; //行军点prefab

        private MapLinePlayerState mPlayState;
        private MapLineTroopData mTroopData;

        private Transform mBtnRoot; //点击根节点
        private AorUIEventListener m_btn; //点击脚本
        private Transform mMoveFormationRoot; //移动行军阵法跟节点
        public MapArmyData _MapArmyData;
        private MapLineData mLineData;
        private Transform mItemRoot; //行军点根节点
        private Transform mTroopRoot; //行军点列表根节点
        private string audioPath;
        private string musicPath;
        /// <summary>
        /// Pixel margins read from global config 102. PlayMarchMusic treats the band outside the
        /// screen between these two margins as a fade-out zone.
        /// </summary>
        private int distance_OutScreen_0 = 0;
        private int distance_OutScreen_1 = 0;
        /// <summary>
        /// Created lazily by _PlayArmyAudio on first successful load and destroyed, clip included,
        /// in ReleaseMusic.
        /// </summary>
        private AudioSource CurArmyAudioSource;
        private AudioSource CurArmyMusicSource;

        private Camera _worldCamera;
        private Camera _uiCamera;
        private Vector3 _worldPos;
        /// <summary>
        /// Set back to true on every Init; nothing in this class reads it.
        /// </summary>
        public bool isEnable = true;

        public MapLinePlayerState PlayState
        {
            get { return mPlayState; }
        }

        /// <summary>
        /// Read on each access, so a resolution change takes effect immediately in the audio
        /// calculations.
        /// </summary>
        private int ScreenWidth => Screen.width;
        private int ScreenHeight => Screen.height;

        /// <summary>
        /// All Find calls assume the prefab has troop/Root, troop/Item, troop/formation,
        /// troop/Attack, troop/effect to effect4 and btn; a missing child throws here or later on
        /// first use.
        /// </summary>
        private void Awake()
        {
            mTran = transform;
            mTroopTran = mTran.Find("troop");
            mItemRoot = mTroopTran.Find("Root");
            mShowPlayerItem = mTroopTran.Find("Item").gameObject;

            mMoveFormationRoot = mTroopTran.Find("formation");
            var mAttackFormationRoot = mTroopTran.Find("Attack");
            mEffectTran = mTroopTran.Find("effect");
            mEffectTran2 = mTroopTran.Find("effect2");
            mEffectTran3 = mTroopTran.Find("effect3");
            mEffectTran4 = mTroopTran.Find("effect4");
            // effect, effect2 and effect3 rotate with the formation, but effect4 only contributes
            // its grandchildren, the individual fire points, so the per-target containers stay
            // unrotated.
            mFormationMatrix.AddRotateObj(mEffectTran);
            mFormationMatrix.AddRotateObj(mEffectTran2);
            mFormationMatrix.AddRotateObj(mEffectTran3);
            int i = 0, childCount = 0;
            for (i = 0; i < mEffectTran4.childCount; i++)
            {
                var child = mEffectTran4.GetChild(i);
                for (var j = 0; j < child.childCount; j++)
                {
                    var grandChild = child.GetChild(j);
                    mFormationMatrix.AddRotateObj(grandChild);
                }
            }

            // Attack slots go to mAttackMatrix only, so SetMapRotate turns them with the same
            // angle but through a separate helper.
            for (i = 0, childCount = mAttackFormationRoot.childCount; i < childCount; i++)
            {
                Transform formtionTran = mAttackFormationRoot.GetChild(i);
                mAttackMatrix.AddRotateObj(formtionTran);
                mAttackFormtaionTran.Add(formtionTran);
            }

            // Move slots are kept both in the rotation helper and in mFormtaionTran, whose order
            // matches GetChild order.
            for (i = 0, childCount = mMoveFormationRoot.childCount; i < childCount; i++)
            {
                Transform formtionTran = mMoveFormationRoot.GetChild(i);
                mFormationMatrix.AddRotateObj(formtionTran);
                mFormtaionTran.Add(formtionTran);
            }


            mBtnRoot = mTran.Find("btn");

            string[] tmpStrSplit;
            {
                // 处理全局配置
                GlobalConfig globalConfig =
                    ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(102);
                // The value is expected to hold at least two '+'-separated parts, each with a ':';
                // only the text after the first ':' of the first two parts is used, below.
                tmpStrSplit = globalConfig.value.Split('+');
            }
            {
                // 处理音效配制
                AudioConfig config = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(10);
                // A missing audio config leaves the path empty, and _PlayArmyAudio then returns
                // without playing anything.
                audioPath = config != null ? config.path : "";

                config = ConfigManager.Instance.GetConfigFromDic<AudioConfig>(100023);
                musicPath = config != null ? config.path : "";
                
            }

            // Parsed after the audio block, so a malformed global config still fails Awake after
            // the audio paths are stored.
            distance_OutScreen_0 = StringUtils.Str2Int(tmpStrSplit[0].Split(':')[1]);
            distance_OutScreen_1 = StringUtils.Str2Int(tmpStrSplit[1].Split(':')[1]);

            // Stored here but not read anywhere in this class.
            _uiCamera = Main.Inst.GetManager<AorUIManager>().UICamera;
        }

        /// <summary>
        /// 清理显示区
        /// </summary>
        private void ClearEffectRoot()
        {
            // effect, effect2 and effect3 lose their spawned children, while effect4 containers
            // are only hidden, so fire effects already placed on their points survive and are
            // reused on the next city attack.
            UIUtils.ClearChildren(mEffectTran);
            mEffectTran.gameObject.SetActive(false);
            UIUtils.ClearChildren(mEffectTran2);
            mEffectTran2.gameObject.SetActive(false);
            UIUtils.ClearChildren(mEffectTran3);
            mEffectTran3.gameObject.SetActive(false);
            for (int i = 0; i < mEffectTran4.childCount; i++)
            {
                var child = mEffectTran4.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hiding also strips the attack and dust effects. Every soldier's sequence is stopped in
        /// both directions, so showing the troop again does not resume an earlier tween.
        /// </summary>
        public void SetActive(bool _state)
        {
            mTran.gameObject.SetActive(_state);
            mTroopTran.gameObject.SetActive(_state);
            if (!_state)
            {
                ClearEffectRoot();
            }

            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];
                _tmpItemScrip.StopSequence();
            }
        }
        /// <summary>
        /// Reparented under mTroopRoot by Init and destroyed explicitly in OnDestroy because it no
        /// longer sits under this object.
        /// </summary>
        private Transform mTroopTran;
        private MarchItem mMarchItem;
        private Transform mEffectTran;
        private Transform mEffectTran2;
        private Transform mEffectTran3;
        private Transform mEffectTran4;
        /// <summary>
        /// With mEndLine, bounds the segment in which soldiers are visible when isShowGo is set;
        /// see UpdatePos.
        /// </summary>
        private TwoDimensionLine mStartLine;
        private bool isShowGo = false;
        private TwoDimensionLine mEndLine;

        /// <summary>
        /// Must run after Awake. Resets the state to Move and builds or re-inits soldiers through
        /// InitFormation, then wires the click button; _call may be null, in which case clicks are
        /// ignored.
        /// </summary>
        public void Init(MapArmyData mapArmyData, MapLineData direction, Camera worldCamera,
            CallBack<PointerEventData> _call, MapLineTroopData troopData,
            Transform troopRoot, MarchItem _marchItem,
            TwoDimensionLine _line, bool _isShowGo, TwoDimensionLine _endLine)
        {
            _MapArmyData = mapArmyData;
            _worldCamera = worldCamera;
            mLineData = direction;
            mTroopData = troopData;
            isEnable = true;
            mTroopRoot = troopRoot;

            mMarchItem = _marchItem;
            mStartLine = _line;
            isShowGo = _isShowGo;
            mEndLine = _endLine;
            // Keeping local transforms (false) and zeroing the position puts the troop exactly at
            // troopRoot's origin until UpdatePos moves it.
            mTroopTran.SetParent(mTroopRoot, false);
            mTroopTran.transform.localPosition = Vector3.zero;

            mPlayState = MapLinePlayerState.Move;

            InitFormation(direction);

            // A new event object replaces any previous one, so only the latest callback receives
            // clicks.
            m_btn = GameUtils.AddComponent<AorUIEventListener>(mBtnRoot.gameObject);
            m_btn.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();
            m_btn.onEventClick.AddListener((o, p) =>
            {
                if (_call != null)
                    _call(p);
            });
        }

        /// <summary>
        /// Called repeatedly, it copies the tracked object's world position to the troop visuals
        /// and its screen position to this item. It then sets soldier visibility and march audio
        /// for the current state.
        /// </summary>
        public void UpdatePos()
        {
            // The Vector3 result loses z when stored in a Vector2, so this item's local position
            // holds raw pixel coordinates; PlayMarchMusic relies on this when it reads
            // transform.localPosition against Screen.width and Screen.height.
            Vector2 screenPos = _worldCamera.WorldToScreenPoint(mTroopData.obj.transform.position);
            mTran.localPosition = screenPos;
            mTroopTran.position = mTroopData.obj.transform.position;
            switch (PlayState)
            {
                case MapLinePlayerState.Move:
                {
                    // March sounds play only while one of these map-related windows is current;
                    // any other window stops them.
                    if (ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.MapViewPage
                        || ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.MapArmyFuncWindow
                        || ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.MapResouresInfoWindow
                        || ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.OtherUserInfoView
                        || ShowWindowManager.Instance.CurrentWindow == Def.eWindowType.FloatTipWindow
                    )
                    {
                        // 播放行军脚步与马蹄声
                        PlayMarchMusic();
                    }
                    else
                    {
                        StopMusic();
                    }

                    // With isShowGo, each soldier is shown only while TwoDimensionLine.InTwoLine
                    // reports its world position between mStartLine and mEndLine.
                    if (isShowGo)
                    {
                        for (int i = 0; i < m_SoldierPlayList.Count; i++)
                        {
                            MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];
                            if (TwoDimensionLine.InTwoLine(mStartLine, mEndLine, _tmpItemScrip.transform.position))
                            {
                                // Soldier 6 entering switches the dust effect on, and soldier 8
                                // leaving switches it off, so the dust spans the time the front of
                                // the formation is inside the segment.
                                if (i == 6)
                                {
                                    mEffectTran3.gameObject.SetActive(true);
                                }

                                _tmpItemScrip.gameObject.SetActive(true);
                            }
                            else
                            {
                                if (i == 8)
                                {
                                    mEffectTran3.gameObject.SetActive(false);
                                }

                                _tmpItemScrip.gameObject.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        // Without the segment check every soldier is always shown while moving.
                        for (int i = 0; i < m_SoldierPlayList.Count; i++)
                        {
                            MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];

                            _tmpItemScrip.gameObject.SetActive(true);
                        }
                    }
                }
                    break;
                // Attack always silences march audio and shows all soldiers, whatever the segment.
                case MapLinePlayerState.Attack:
                    StopMusic();
                    for (int i = 0; i < m_SoldierPlayList.Count; i++)
                    {
                        MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];
                        _tmpItemScrip.gameObject.SetActive(true);
                    }

                    break;
            }
        }

        /// <summary>
        /// Re-aims the troop to a new line. In Move each soldier snaps to its move slot, while in
        /// Attack soldiers keep their positions and only turn.
        /// </summary>
        public void SetMaplineData(MapLineData _lineData)
        {
            this.mLineData = _lineData;
            SetMapRotate();
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];

                switch (mPlayState)
                {
                    case MapLinePlayerState.Move:
                        // Slot i is paired with list entry i, so the list order decides which slot
                        // each soldier takes.
                        _tmpItemScrip.transform.localPosition = mFormtaionTran[i].transform.localPosition;
                        break;
                    case MapLinePlayerState.Attack:
                        break;
                }

                _tmpItemScrip.SetDirection(_lineData);
            }
        }

        private void SetMapRotate()
        {
            // The map angle is turned into a z rotation of 360 - Angle; for example Angle 90 gives
            // 270 degrees on both rotation helpers.
            Vector3 localEulerAngles = new Vector3(0, 0, 360-mLineData.Angle);
            mAttackMatrix.SetMapRotate(localEulerAngles);
            mFormationMatrix.SetMapRotate(localEulerAngles);
            
        }

        /// <summary>
        /// 初始化部队阵法
        /// </summary>
        /// <param name="direction"></param>
        private void InitFormation(MapLineData direction)
        {
            // Rotation is applied before soldiers are created, so slot positions copied below are
            // already rotated.
            SetMapRotate();

            ClearEffectRoot();
            // The dust effect is parented to mEffectTran3 by CreatObj and then turned to -Angle +
            // 180 degrees; Angle 90 gives 90.
            ResourceTool.CreatObj(moveChenTuPath, effect =>
            {
                if (null != effect)
                {
                    // Unity's overloaded == makes a destroyed component compare equal to null, so
                    // an effect that finishes loading after this item is gone is destroyed instead
                    // of being kept.
                    if (null == this)
                    {
                        Destroy(effect);
                        return;
                    }

                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -direction.Angle+180));
                }
            }, ELoadType.Default, true, mEffectTran3);

            // The first call creates soldiers. Later calls reuse the existing list and only reload
            // materials, scales, slots and state.
            if (m_SoldierPlayList.Count == 0)
            {
                for (int i = 0, lenght = mMoveFormationRoot.childCount; i < lenght; i++)
                {
                    var index = i;
                    var materialPath = GetMaterialByIndex(index);
                    // Only indices 0 to 12 have a material, so slots beyond 13 get no soldier.
                    if (string.IsNullOrEmpty(materialPath))
                    {
                        continue;
                    }

                    // Loads are asynchronous, so soldiers are appended in completion order and the
                    // list may be empty or partly filled for a while after this returns.
                    AorLoadObj(materialPath, Asset =>
                    {
                        var scale = GetScaleByIndex(index);
                        var itemObj = UIUtils.AddChild(mShowPlayerItem, mItemRoot);
                        itemObj.name = index.ToString();
                        itemObj.transform.localPosition = mFormtaionTran[index].transform.localPosition;
                        itemObj.transform.localScale = scale;
                        var _itemScript = GameUtils.AddComponent<MarchRoleItem>(itemObj);
                        _itemScript.Init(direction, mPlayState, Asset as Material);
                        m_SoldierPlayList.Add(_itemScript);
                    });
                }

                // Returning here skips the re-init loop, which only applies to soldiers that
                // already exist.
                return;
            }

            // Each reloaded material re-inits the soldier at the same index with the current state
            // and direction.
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                var index = i;
                var materialPath = GetMaterialByIndex(index);
                if (string.IsNullOrEmpty(materialPath))
                {
                    continue;
                }

                AorLoadObj(materialPath, Asset =>
                {
                    var scale = GetScaleByIndex(index);
                    var itemScript = m_SoldierPlayList[index];
                    itemScript.transform.localScale = scale;
                    itemScript.transform.localPosition = mFormtaionTran[index].transform.localPosition;
                    itemScript.Init(direction, mPlayState, Asset as Material);
                });
            }
        }

        /// <summary>
        /// Index 0 gets a 1.3 scale and every other index 1; the middle and tail groups are listed
        /// separately but return the same value.
        /// </summary>
        private Vector3 GetScaleByIndex(int _index)
        {
            switch (_index)
            {
                case 0:
                    return new Vector3(1.3f, 1.3f, 1.3f);
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    return new Vector3(1f, 1f, 1f);
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    return new Vector3(1f, 1f, 1f);
                default:
                    return Vector3.one;
            }
        }

        /// <summary>
        /// Maps the 16 line directions onto the eight melee prefabs; an unlisted direction yields
        /// an empty path.
        /// </summary>
        private string GetAttackJinzhanAnimationEffectPath(MapLineData _lineData)
        {
            switch (_lineData.direction)
            {
                case MapLineDirection.Right:
                case MapLineDirection.TopRight3:
                    return attackJinzhanPath8;
                case MapLineDirection.TopRight:
                case MapLineDirection.TopRight2:
                    return attackJinzhanPath7;
                case MapLineDirection.TopLeft3:
                case MapLineDirection.Top:
                    return attackJinzhanPath6;
                case MapLineDirection.BottomRight3:
                case MapLineDirection.Bottom:
                    return attackJinzhanPath2;
                case MapLineDirection.BottomRight:
                case MapLineDirection.BottomRight2:
                    return attackJinzhanPath1;
                case MapLineDirection.BottomLeft:
                case MapLineDirection.BottomLeft2:
                    return attackJinzhanPath3;
                case MapLineDirection.BottomLeft3:
                case MapLineDirection.Left:
                    return attackJinzhanPath4;
                case MapLineDirection.TopLeft:
                case MapLineDirection.TopLeft2:
                    return attackJinzhanPath5;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same eight screen sectors as the melee lookup but groups TopRight3 and
        /// BottomLeft differently: TopRight3 gives attackPath7 here against melee 8, and BottomLeft
        /// gives attackPath2 against melee 3.
        /// </summary>
        private string GetAttackAnimationEffectPath(MapLineData _lineData)
        {
            switch (_lineData.direction)
            {
                case MapLineDirection.Right:
                    return attackPath8;
                case MapLineDirection.TopRight:
                case MapLineDirection.TopRight2:
                case MapLineDirection.TopRight3:
                    return attackPath7;
                case MapLineDirection.TopLeft3:
                case MapLineDirection.Top:
                    return attackPath6;
                case MapLineDirection.BottomRight3:
                case MapLineDirection.Bottom:
                case MapLineDirection.BottomLeft:
                    return attackPath2;
                case MapLineDirection.BottomRight:
                case MapLineDirection.BottomRight2:
                    return attackPath1;
                case MapLineDirection.BottomLeft2:
                    return attackPath3;
                case MapLineDirection.BottomLeft3:
                case MapLineDirection.Left:
                    return attackPath4;
                case MapLineDirection.TopLeft:
                case MapLineDirection.TopLeft2:
                    return attackPath5;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Index 0 uses the first material, 1 to 7 the second and 8 to 12 the third; any other
        /// index returns an empty string, which callers treat as no soldier.
        /// </summary>
        private string GetMaterialByIndex(int _index)
        {
            string material = string.Empty;
            switch (_index)
            {
                case 0:
                    material = "Role/Role2D/army_March/Qibing/army_qibing";
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                    material = "Role/Role2D/army_March/Airen/army_airen";
                    break;
                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                    material = "Role/Role2D/army_March/Army/army_mat";
                    break;
            }

            return material;
        }

        /// <summary>
        /// Updates the army data and re-aims the soldiers. The click handler is replaced only when
        /// soldiers exist, so before the first material load completes the Init callback stays in
        /// place.
        /// </summary>
        public void UpdateMapArmyData(MapArmyData _data, MapLineData direction, CallBack<PointerEventData> _call)
        {
            this._MapArmyData = _data;
            SetMaplineData(direction);
            if (m_SoldierPlayList.Count > 0)
            {
                m_btn = GameUtils.AddComponent<AorUIEventListener>(mBtnRoot.gameObject);
                m_btn.onEventClick = new AorUIEventListener.AorUIEventListenerEvent();
                m_btn.onEventClick.AddListener((o, p) =>
                {
                    if (_call != null)
                        _call(p);
                });
            }
        }

        /// <summary>
        /// Soldiers switch animation before the stored state changes, so SetMaplineData and
        /// UpdatePos see the new state only after all soldiers are updated.
        /// </summary>
        public void UpdateFormationState(MapLinePlayerState _state)
        {
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];

                _tmpItemScrip.SetAnimationState(_state);
            }

            this.mPlayState = _state;
        }

        //切换攻城状态
        public void PlayerAttackAnimation(MapLineData _linedata)
        {
            // Clearing first removes any previous directional effects, so repeated attacks do not
            // stack them.
            this.ClearEffectRoot();

            mEffectTran.gameObject.SetActive(true);
            mEffectTran2.gameObject.SetActive(true);
            var effectPath = GetAttackAnimationEffectPath(_linedata);
            // Loading is deferred into callbacks handed to two soldiers' MoveToPos, so the effects
            // are tied to those soldiers' moves rather than created now.
            CallBack loadAttackEffect = () =>
            {
                ResourceTool.CreatObj(effectPath, effect =>
                {
                    if (null != effect)
                    {
                        if (null == this)
                        {
                            Destroy(effect);
                            return;
                        }

                        effect.transform.localPosition = Vector3.zero;
                    }
                }, ELoadType.Default, true, mEffectTran);
            };

            var attackJinzhanEffectPath = GetAttackJinzhanAnimationEffectPath(_linedata);
            CallBack loadJinzhanEffect = () =>
            {
                ResourceTool.CreatObj(attackJinzhanEffectPath, effect =>
                {
                    if (null != effect)
                    {
                        if (null == this)
                        {
                            Destroy(effect);
                            return;
                        }

                        effect.transform.localPosition = Vector3.zero;
                    }
                }, ELoadType.Default, true, mEffectTran2);
            };
            // Soldier 3 carries the melee effect callback and soldier 10 the ranged one. With
            // fewer than 11 soldiers the ranged effect is never created this way.
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                Transform target = mAttackFormtaionTran[i].transform;
                MarchRoleItem _itemScrip = m_SoldierPlayList[i];
                if (i == 3)
                {
                    _itemScrip.MoveToPos(target, _linedata, loadJinzhanEffect);
                }
                else
                {
                    if (i == 10)
                    {
                        _itemScrip.MoveToPos(target, _linedata, loadAttackEffect);
                    }
                    else
                    {
                        _itemScrip.MoveToPos(target, _linedata, null);
                    }
                }
            }

            // The state flips to Attack at once, before any soldier reaches its slot.
            this.mPlayState = MapLinePlayerState.Attack;

            // Only city and role_show targets get the attack sound, and only cities get fire
            // effects.
            if (_MapArmyData.endPosype == MapInfoType.mapcity)
            {
                //播放着火特效
                MapEffectManage.Inst.CreateFightTownEffect(_MapArmyData.endPosInfo);
                var spriteId = GameUtils.MarchInfoTypeToSpriteId(this._MapArmyData.endPosype,
                    this._MapArmyData.endPosInfo);
                // The sprite id chosen for the target names the effect4 container to light; a
                // target without a matching container gets no fire.
                Transform effectContainer = mEffectTran4.Find(spriteId.ToString());
                if (effectContainer != null)
                {
                    effectContainer.gameObject.SetActive(true);
                    for (int i = 0; i < effectContainer.childCount; i++)
                    {
                        var effectPoint = effectContainer.GetChild(i);
                        // An occupied point already holds a fire effect from an earlier attack, so
                        // this keeps one effect per point.
                        if (effectPoint.childCount == 0)
                        {
                            GameUtils.CreateContinueEffect(FightCityFirePath, effectPoint);
                        }
                    }
                }
                // On the dummy map the sound plays with the extra flag and at most dummyAudioCount
                // times. The counter is static and shared by all troops, and nothing in this class
                // resets it.
                if (MapModel.Instance.DummyMap)
                {
                    if (_dummyAudioCount < dummyAudioCount)
                    {
                        GameAudioManager.Inst.PlayAudioByID(100038, true);
                        _dummyAudioCount++;
                    }
                }
                else
                {
                    GameAudioManager.Inst.PlayAudioByID(100038);
                }
            }else if (_MapArmyData.endPosype == MapInfoType.role_show)
            {
                if (MapModel.Instance.DummyMap)
                {
                    if (_dummyAudioCount < dummyAudioCount)
                    {
                        GameAudioManager.Inst.PlayAudioByID(100038, true);
                        _dummyAudioCount++;
                    }
                }
                else
                {
                    GameAudioManager.Inst.PlayAudioByID(100038);
                }
            }
        }

        /// <summary>
        /// The immediate version of PlayerAttackAnimation, for a troop already in place: soldiers
        /// turn and switch animation where they stand, and both effects load right away instead of
        /// on arrival.
        /// </summary>
        public void SwitchAttackState(MapLineData _linedata)
        {
            //士兵方向和状态
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                MarchRoleItem _tmpItemScrip = m_SoldierPlayList[i];

                _tmpItemScrip.SetDirection(_linedata);
                _tmpItemScrip.SetAnimationState(MapLinePlayerState.Attack);
            }

            // Set before the effects and audio, matching the state already pushed to each soldier
            // above.
            this.mPlayState = MapLinePlayerState.Attack;
            {
                // 状态播放效果
                this.ClearEffectRoot();

                mEffectTran.gameObject.SetActive(true);
                mEffectTran2.gameObject.SetActive(true);
                var attackPath = GetAttackAnimationEffectPath(_linedata);
                // Both loads start at once and parent under effect and effect2, which were just
                // re-enabled after the clear.
                ResourceTool.CreatObj(attackPath, effect =>
                {
                    if (null != effect)
                    {
                        if (null == this)
                        {
                            Destroy(effect);
                            return;
                        }

                        effect.transform.localPosition = Vector3.zero;
                    }
                }, ELoadType.Default, true, mEffectTran);
                var attackJinzhanPath = GetAttackJinzhanAnimationEffectPath(_linedata);
                ResourceTool.CreatObj(attackJinzhanPath, effect =>
                {
                    if (null != effect)
                    {
                        if (null == this)
                        {
                            Destroy(effect);
                            return;
                        }

                        effect.transform.localPosition = Vector3.zero;
                    }
                }, ELoadType.Default, true, mEffectTran2);
                if (_MapArmyData.endPosype == MapInfoType.mapcity)
                {
                    //播放着火特效
                    MapEffectManage.Inst.CreateFightTownEffect(_MapArmyData.endPosInfo);
                    var spriteId = GameUtils.MarchInfoTypeToSpriteId(this._MapArmyData.endPosype,
                        this._MapArmyData.endPosInfo);
                    Transform effectContainer = mEffectTran4.Find(spriteId.ToString());
                    if (effectContainer != null)
                    {
                        effectContainer.gameObject.SetActive(true);
                        for (int i = 0; i < effectContainer.childCount; i++)
                        {
                            var effectPoint = effectContainer.GetChild(i);
                            if (effectPoint.childCount == 0)
                            {
                                GameUtils.CreateContinueEffect(FightCityFirePath, effectPoint);
                            }
                        }
                    }
                    if (MapModel.Instance.DummyMap)
                    {
                        if (_dummyAudioCount < dummyAudioCount)
                        {
                            GameAudioManager.Inst.PlayAudioByID(100038, true);
                            _dummyAudioCount++;
                        }
                    }
                    else
                    {
                        GameAudioManager.Inst.PlayAudioByID(100038);
                    }
                }else if (_MapArmyData.endPosype == MapInfoType.role_show)
                {
                    if (MapModel.Instance.DummyMap)
                    {
                        if (_dummyAudioCount < dummyAudioCount)
                        {
                            GameAudioManager.Inst.PlayAudioByID(100038, true);
                            _dummyAudioCount++;
                        }
                    }
                    else
                    {
                        GameAudioManager.Inst.PlayAudioByID(100038);
                    }

                }
            }
        }

        // 动态改变行军目标
        public void SwitchDirection(MapLineData moveToLinedata)
        {
            //切换行军状态
            mPlayState = MapLinePlayerState.Move;
            // Each soldier gets its own sequence, not stored here, that turns it when the sequence
            // starts and then walks it back to its move slot.
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                Transform target = mFormtaionTran[i].transform;
                MarchRoleItem _roleItem = m_SoldierPlayList[i];
                Transform _transform = _roleItem.transform;
                // Duration scales with distance, so all soldiers move at mRoleItemSpeed and
                // farther ones arrive later; a soldier already on its slot gets a zero-length
                // tween.
                float dis = Vector3.Distance(_transform.localPosition, target.localPosition);
                Sequence seq = DOTween.Sequence();
                // Turning in OnStart means direction changes when the tween actually begins rather
                // than when it is queued.
                seq.OnStart(() => { _roleItem.SetDirection(moveToLinedata); });
                seq.Append(_transform.DOLocalMove(target.localPosition, dis / mRoleItemSpeed));
            }
        }

        /// <summary>
        /// 设置渐变
        /// </summary>
        /// <param name="_alpha"></param>
        /// <param name="_duration"></param>
        public void SetAlpha(float _alpha, float _duration)
        {
            // Effects are removed outright instead of faded, so only the soldiers follow the alpha
            // tween.
            this.ClearEffectRoot();
            for (int i = 0; i < m_SoldierPlayList.Count; i++)
            {
                MarchRoleItem mapLinePlayItem = m_SoldierPlayList[i];
                mapLinePlayItem.SetAlpha(_alpha, _duration);
            }
        }

        /// <summary>
        /// Volume comes from this item's pixel position, as set by UpdatePos. The dummy map never
        /// plays march sounds.
        /// </summary>
        public void PlayMarchMusic()
        {
            if (MapModel.Instance.DummyMap)
            {
                return;
            }

            // Local position equals the screen position only because UpdatePos writes
            // WorldToScreenPoint output into it.
            var curPos = (Vector2) transform.localPosition;
            Position position;
            // The first branch covers a point inside the screen widened by distance_OutScreen_0
            // but outside the screen widened by distance_OutScreen_1. Because out position is
            // overwritten, the side used below comes from the second call.
            if (_GetPointPositionType(curPos, out position, distance_OutScreen_0) == PointPositionType.InScreen
                && _GetPointPositionType(curPos, out position, distance_OutScreen_1) == PointPositionType.OutScreen
            )
            {
                // For Up with Screen.height 1000, margins 300 and 100, and y 1100: 0.3 * (1 - 100
                // / 200) = 0.15, halved to 0.075 by _PlayArmyAudio.
                switch (position)
                {
                    case Position.Left:
                        _PlayArmyAudio(true,
                            0.3f * (1 - Mathf.Abs(curPos.x / distance_OutScreen_0 - distance_OutScreen_1)));
                        _PlayArmyAudio(false,
                            0.3f * (1 - Mathf.Abs(curPos.x / distance_OutScreen_0 - distance_OutScreen_1)));
                        break;
                    case Position.Right:
                        _PlayArmyAudio(true,
                            0.3f * (1 - Mathf.Abs(
                                (curPos.x - ScreenWidth) / distance_OutScreen_0 - distance_OutScreen_1)));
                        _PlayArmyAudio(false,
                            0.3f * (1 - Mathf.Abs(
                                (curPos.x - ScreenWidth) / distance_OutScreen_0 - distance_OutScreen_1)));
                        break;
                    case Position.Up:
                        _PlayArmyAudio(true,
                            0.3f *
                            (1 - (curPos.y - ScreenHeight) / (distance_OutScreen_0 - distance_OutScreen_1)));
                        _PlayArmyAudio(false,
                            0.3f *
                            (1 - (curPos.y - ScreenHeight) / (distance_OutScreen_0 - distance_OutScreen_1)));
                        break;
                    case Position.Down:
                        _PlayArmyAudio(true,
                            0.3f * (1 - Mathf.Abs(curPos.y / distance_OutScreen_0 - distance_OutScreen_1)));
                        _PlayArmyAudio(false,
                            0.3f * (1 - Mathf.Abs(curPos.y / distance_OutScreen_0 - distance_OutScreen_1)));
                        break;
                }
            }
            else if (_GetPointPositionType(curPos, out position, distance_OutScreen_1) == PointPositionType.InScreen)
            {
                // Inside the screen widened by distance_OutScreen_1, volume starts at 0.3 and
                // rises by up to 0.7 with a vertical factor and a horizontal factor, each scaled
                // by half the screen plus the margin.
                var f = 0f;
                if (curPos.x <= ScreenWidth / 2f)
                {
                    if (curPos.y >= ScreenHeight / 2f)
                    {
                        // In the upper half the vertical factor grows from 0 at the centre line
                        // toward 1 at the top edge plus margin.
                        f = Mathf.Abs(((curPos.y - ScreenHeight / 2f) / (ScreenHeight / 2f + distance_OutScreen_1)));
                    }
                    else if (curPos.y < ScreenHeight / 2f)
                    {
                        f = Mathf.Abs((curPos.y) / (ScreenHeight / 2f + distance_OutScreen_1));
                    }

                    // Left half example: width 1920, height 1080, margin 0, point (480, 810) gives
                    // vertical (810 - 540) / 540 = 0.5 and f = 0.3 + 0.7 * (480 / 960) * 0.5 =
                    // 0.475.
                    f = 0.3f + 0.7f * Mathf.Abs(curPos.x / (ScreenWidth / 2f + distance_OutScreen_1)) * f;
                }
                else if (curPos.x > ScreenWidth / 2f)
                {
                    if (curPos.y >= ScreenHeight / 2f)
                    {
                        f = Mathf.Abs(((curPos.y - ScreenHeight / 2f) / (ScreenHeight / 2f + distance_OutScreen_1)));
                    }
                    else if (curPos.y < ScreenHeight / 2f)
                    {
                        f = Mathf.Abs((curPos.y) / (ScreenHeight / 2f + distance_OutScreen_1));
                    }

                    // The right half mirrors the horizontal factor, so it is largest at the centre
                    // line and falls toward the right edge.
                    f = 0.3f + 0.7f *
                        (1 - Mathf.Abs(
                            ((curPos.x - ScreenWidth / 2f) / (ScreenWidth / 2f + distance_OutScreen_1)))) * f;
                }

                // Both the footstep sound and the music track get the same volume.
                _PlayArmyAudio(true, f);
                _PlayArmyAudio(false, f);
            }
        }

        /// <summary>
        /// Chooses the footstep or music source, then plays it at half the requested volume,
        /// loading and creating it on first use.
        /// </summary>
        private void _PlayArmyAudio(bool isAudio, float volume)
        {
            // Every caller's volume is halved here, so the loudest case, 1.0 from the in-screen
            // branch, plays at 0.5.
            volume *= 0.5f;
            AudioSource audioSource = isAudio ? CurArmyAudioSource : CurArmyMusicSource;

            var audioManager = Main.Inst.GetManager<AudioManager>();
            var audioPath = isAudio ? this.audioPath : this.musicPath;
            if (string.IsNullOrEmpty(audioPath))
            {
                return;
            }

            // With a clip already present the source is only resumed; volume is left unchanged
            // while the global sound volume is at or below 0.01.
            if (audioSource?.clip != null)
            {
                if (!audioSource.isPlaying) audioSource.Play();
                if (audioManager.SoundVolume > 0.01f)
                {
                    audioSource.volume = volume;
                }
            }
            else
            {
                // While a load is pending the source has no clip, so further calls start further
                // loads; the callback below handles each of them.
                AorLoadObj(audioPath, audio =>
                {
                    if ((AudioClip) audio == null)
                        return;
                    if (this == null)
                    {
                        Destroy(audio);
                        return;
                    }

                    // The field is re-read inside the callback so a source created by an earlier
                    // completed load is reused instead of adding a second AudioSource.
                    audioSource = isAudio ? CurArmyAudioSource : CurArmyMusicSource;
                    if (audioSource == null)
                    {
                        // New sources loop, so a clip keeps playing until StopMusic or
                        // ReleaseMusic.
                        audioSource = gameObject.AddComponent<AudioSource>();
                        audioSource.loop = true;
                    }

                    audioSource.clip = (AudioClip) audio;
                    if (audioManager.SoundVolume > 0.01f)
                    {
                        audioSource.volume = volume;
                    }

                    if (isAudio)
                        CurArmyAudioSource = audioSource;
                    else
                        CurArmyMusicSource = audioSource;

                    audioSource.Play();
                }, ELoadType.Default);
            }
        }

        /// <summary>
        /// offset widens the screen rectangle on every side. Sides are tested in the order right,
        /// left, up, down, so a corner point reports Right or Left. An in-screen point reports
        /// InScreen with position left at Left.
        /// </summary>
        private PointPositionType _GetPointPositionType(Vector2 _uiPosition, out Position position,
            float offset = 0.0f)
        {
            PointPositionType type = PointPositionType.InScreen;
            position = Position.Left;

            if (_uiPosition.x >= ScreenWidth + offset)
            {
                position = Position.Right;
                type = PointPositionType.OutScreen;
            }
            else if (_uiPosition.x <= -offset)
            {
                position = Position.Left;
                type = PointPositionType.OutScreen;
            }
            else if (_uiPosition.y >= ScreenHeight + offset)
            {
                position = Position.Up;
                type = PointPositionType.OutScreen;
            }
            else if (_uiPosition.y <= -offset)
            {
                position = Position.Down;
                type = PointPositionType.OutScreen;
            }

            return type;
        }

        /// <summary>
        /// Only pauses playback; sources and clips stay for reuse by _PlayArmyAudio.
        /// </summary>
        public void StopMusic()
        {
            if (CurArmyAudioSource != null && CurArmyAudioSource.isPlaying)
            {
                CurArmyAudioSource.Stop();
            }

            if (CurArmyMusicSource != null && CurArmyMusicSource.isPlaying)
            {
                CurArmyMusicSource.Stop();
            }
        }

        /// <summary>
        /// Side of the screen a point lies beyond, as reported by _GetPointPositionType.
        /// </summary>
        private enum Position
        {
            Up,
            Down,
            Left,
            Right
        }

        /// <summary>
        /// Also stops the shared attack sound 100038, then destroys each clip and source. The true
        /// flag allows destroying the clip asset itself.
        /// </summary>
        public void ReleaseMusic()
        {
            StopMusic();
            GameAudioManager.Inst.StopAudioByID(100038, MapModel.Instance.DummyMap);
            if (CurArmyAudioSource != null)
            {
                DestroyImmediate(CurArmyAudioSource.clip, true);
                DestroyImmediate(CurArmyAudioSource, true);
            }

            if (CurArmyMusicSource != null)
            {
                DestroyImmediate(CurArmyMusicSource.clip, true);
                DestroyImmediate(CurArmyMusicSource, true);
            }
        }

        /// <summary>
        /// Releases audio first, then destroys the troop object, which Init moved out of this
        /// object's hierarchy and would otherwise outlive it.
        /// </summary>
        public void OnDestroy()
        {
            base.OnDestroy();
            ReleaseMusic();
            if (mTroopTran != null)
            {
                DestroyImmediate(mTroopTran.gameObject);
            }
        }

        /// <summary>
        /// Cap for the dummy-map attack sound in PlayerAttackAnimation and SwitchAttackState.
        /// </summary>
        private const int dummyAudioCount = 3;
        /// <summary>
        /// Static, so the count accumulates across every MarchTroopItem rather than per troop.
        /// </summary>
        private static int _dummyAudioCount = 0;
    }
}
