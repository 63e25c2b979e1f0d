/*
 * Holds, as a lazily created singleton, the screen points that resource-gain effects fly to and
 * the UI-camera layer they are shown on. Resource types are split into three lists, and
 * GetResFlyScreenPosition checks them to choose a head point, a per-type resource point or the bag
 * point, each computed from the UI camera on first use. A global obstruction event shows or hides
 * the camera layer and every registered GameObject, and objects registered later take the current
 * state. The model also keeps a weather value that raises a UI event on each set, and Dispose
 * undoes the event and timer hooks and clears the singleton.
 */
using HonorFore.App;
using UnityEngine;
using HonorFore.Game;
using System.Collections.Generic;
using HonorFore.GUI.AorUI;
using UnityEngine.EventSystems;
using SimpleTimer = HonorCore.Time.TimerManager;

namespace GameLib
{
    /// <summary>
    /// 玩家资源获取特效 各个坐标记录
    /// </summary>
    public class EffectPositionModel:ModelBase
    {
        /// <summary>
        /// Backing field for Inst. Dispose sets it to null, so the next Inst access builds a fresh
        /// model with new layers and subscriptions.
        /// </summary>
        static EffectPositionModel mInst;

        MajorCityWeatherState mMajorCityWeather;
        /// <summary>
        /// Every assignment dispatches MajorCityWeatherChange, even when the value is unchanged.
        /// </summary>
        public MajorCityWeatherState MajorCityWeather
        {
            get
            {
                return mMajorCityWeather;
            }
            set
            {
                mMajorCityWeather = value;
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.MajorCityWeatherChange);
            }
        }

        void RandomMajorCityWeatherState()
        {
            bool _IsSunShine = Random.Range(0, 100) >= 50;
            MajorCityWeather = MajorCityWeatherState.Sunshine;
        }

        /// <summary>
        /// The constructor is private, so this getter is the only way to obtain the model.
        /// Construction needs AppMain's AorUIManager and an object named EventSystem in the scene.
        /// </summary>
        public static EffectPositionModel Inst
        {
            get
            {
                if(mInst == null)
                {
                    mInst = new EffectPositionModel();
                }
                return mInst;
            }
        }

        EventSystem     AllEventSystem;
		AorUIManager    UIManager;
        ParticleSystem  HintEffect;

        /// <summary>
        /// These three lists decide where an effect for a type flies. They are filled once in the
        /// constructor and not changed by this class afterwards.
        /// </summary>
        List<ResType> mHeadResType;
        List<ResType> mResResType;
        List<ResType> mBagResType;

        public RectTransform        SubTopFloatLayer;
        public Transform            UICameraLayer;
        /// <summary>
        /// These objects are shown only while the UI camera layer is unobstructed. Entries can turn
        /// null when their objects are destroyed, and the remove method prunes them as it walks the
        /// list.
        /// </summary>
        List<GameObject>            mNeedCloseWhenNotInMajorCity;

        EffectPositionModel()
        {
            mHeadResType = new List<ResType>()
            {
                ResType.Res_Pvp,
                ResType.Res_Pve,
                ResType.Res_Feats,
                ResType.Res_Exp,
                ResType.Res_VipExp,
                ResType.Res_Sense,
            };
            mResResType = new List<ResType>()
            {
                ResType.Res_Wood,
                ResType.Res_Forage,
                ResType.Res_Iron,
                ResType.Res_Mineral,
                ResType.Res_Wood_Safe,
                ResType.Res_Forage_Safe,
                ResType.Res_Iron_Safe,
                ResType.Res_Mineral_Safe,
                ResType.Res_Money,
                ResType.Res_Rmb,
            };
            mBagResType = new List<ResType>()
            {
                ResType.Null,
                ResType.Res_SociatyExp,
                ResType.Res_SociatyContribute
            };
            mNeedCloseWhenNotInMajorCity = new List<GameObject>();
            SubTopFloatLayer = AppMain.Instance.GetManager<AorUIManager>().AddSubFloatingTLayerByName("EffectLayer");
            // UICameraLayer is parented to the UI camera's transform and starts active. Registered
            // objects, however, start hidden until the first obstruction event sets isShow.
            UICameraLayer = UIUtils.NewTransform("UICameraLayer", AppMain.Instance.GetManager<AorUIManager>().UICamera.transform);
            UICameraLayer.gameObject.SetActive(true);

            RandomMajorCityWeatherState();
            AppMain.Instance.GlobalEvent.AddEvent(GameEvent.UIManagerGraphicRayContainerChange, OnGraphicDrawObstructionChange);
			UIManager = AppMain.Instance.GetManager<AorUIManager>();

			AllEventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            // Registers the weather roll with the shared timer, with 3600 as the interval
            // argument. Dispose removes it by the same delegate.
            SimpleTimer.AddTimer(3600, RandomMajorCityWeatherState, false, false);
        }

        Vector2 mHeadEffectAnchorPoint;
        /// <summary>
        /// 头部特效锚定点
        /// </summary>
        public Vector2 HeadEffectAnchorPoint
        {
            get
            {
                // A zero value means not yet computed, so the point is computed on first read and
                // then reused, reflecting the screen size at that time. For example, viewport
                // (0.072, 0.8371) on a 1920x1080 screen gives about (138.2, 904.1).
                if (mHeadEffectAnchorPoint == Vector2.zero)
                {
					mHeadEffectAnchorPoint = AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.072f, 0.8371f));
                }
                return mHeadEffectAnchorPoint;
            }
        }

        Dictionary<ResType, Vector2> mResEffectAnchorPoint;
        /// <summary>
        /// 资源特效锚定点
        /// </summary>
        public Dictionary<ResType, Vector2> ResEffectAnchorPoint
        {
            get
            {
                if(mResEffectAnchorPoint == null)
                {
                    // The keys cover every entry of the resource list, so the indexer in
                    // GetResFlyScreenPosition finds each resource type. The dictionary is built
                    // once, on first read.
                    mResEffectAnchorPoint = new Dictionary<ResType, Vector2>()
                    {
						{ ResType.Res_Forage, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.505f,0.884f))},
						{ ResType.Res_Wood, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.614f, 0.884f))},
						{ ResType.Res_Mineral, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.721f, 0.884f))},
						{ ResType.Res_Iron, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.821f, 0.884f))},

						{ ResType.Res_Forage_Safe, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.5053f,0.884f))},
						{ ResType.Res_Wood_Safe, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.614f, 0.884f))},
						{ ResType.Res_Mineral_Safe, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.721f, 0.884f))},
						{ ResType.Res_Iron_Safe, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.821f, 0.884f))},

						{ ResType.Res_Money, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.405f, 0.884f))},
						{ ResType.Res_Rmb, AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.305f, 0.884f))}
                    };
                }
                return mResEffectAnchorPoint;
            }
        }

        Vector2 mBagEffectAnchorPoint;
        /// <summary>
        /// 背包特效锚定点
        /// </summary>
        public Vector2 BagEffectAnchorPoint
        {
            get
            {
                if (mBagEffectAnchorPoint == Vector2.zero)
                {
                    // For example, viewport (0.6, 0.18) on a 1920x1080 screen gives (1152, 194.4).
                    mBagEffectAnchorPoint = AppMain.Instance.GetManager<AorUIManager>().UICamera.ViewportToScreenPoint(new Vector2(0.6f, 0.18f));
                }
                return mBagEffectAnchorPoint;
            }
        }

        public Vector2 GetResFlyScreenPosition(ResType _ResType)
        {
            // The head list is checked before the resource list. Any type in neither list falls to
            // the bag point, including types that are absent from the bag list.
            Vector2 anchorPoint = Vector2.zero;
            if(mHeadResType.Contains(_ResType))
            {
                anchorPoint = HeadEffectAnchorPoint;
            }
            else if(mResResType.Contains(_ResType))
            {
                anchorPoint = ResEffectAnchorPoint[_ResType];
            }
            else
            {
                anchorPoint = BagEffectAnchorPoint;
            }
            return anchorPoint;
        }

        /// <summary>
        /// 判断资源特效是否飞到头部特效区域
        /// </summary>
        /// <param name="_ResType"></param>
        /// <returns></returns>
        public bool IsInHeadType(ResType _ResType)
        {
            return mHeadResType.Contains(_ResType);
        }

        public bool IsInResType(ResType _ResType)
        {
            return mResResType.Contains(_ResType);
        }

        public bool IsInBagType(ResType _ResType)
        {
            return mBagResType.Contains(_ResType);
        }

        bool isShow = false;
        void OnGraphicDrawObstructionChange(params object[] _Args)
        {
            // The first argument is converted through ToString, so a bool or text that bool.Parse
            // accepts works. Anything else makes bool.Parse throw before any visibility changes.
            bool _IsObstruction = bool.Parse(_Args[0].ToString());
            // isShow keeps the latest state so that objects registered later start with it.
            isShow = !_IsObstruction;
            if (UICameraLayer != null)
            {
                UICameraLayer.gameObject.SetActive(!_IsObstruction);
            }
            for (int i = 0; i < mNeedCloseWhenNotInMajorCity.Count; i++)
            {
                mNeedCloseWhenNotInMajorCity[i].SetActive(!_IsObstruction);
            }
        }
        
        public void AddToNeedCloseWhenNotInMajorCity11(GameObject _GameObject)
        {
            if(_GameObject != null)
            {
                mNeedCloseWhenNotInMajorCity.Add(_GameObject);
                // There is no duplicate check, so an object added twice needs two removals.
                _GameObject.SetActive(isShow);
            }
                
        }

        public void RemoveFromNeedCloseWhenNotInMajorCity11(GameObject _GameObject)
        {
            if(_GameObject == null)
            {
                return;
            }
            // The walk runs backward so that RemoveAt does not shift entries not yet visited. Null
            // entries met before the match are pruned on the way, and Unity's == treats destroyed
            // objects as null, so those are pruned too. The walk stops at the first match.
            for(int i = mNeedCloseWhenNotInMajorCity.Count - 1; i >= 0; i--)
            {
                if(mNeedCloseWhenNotInMajorCity[i] == null)
                {
                    mNeedCloseWhenNotInMajorCity.RemoveAt(i);
                }
                else if(mNeedCloseWhenNotInMajorCity[i].Equals(_GameObject))
                {
                    mNeedCloseWhenNotInMajorCity.RemoveAt(i);
                    break;
                }
            }
        }

		public void SetEventSystemState(bool _IsEnable)
		{
            // Turns input handling on or off through the EventSystem found at construction, and
            // does nothing if none was found.
            if(AllEventSystem != null)
            {
                AllEventSystem.enabled = _IsEnable;
            }
		}


        public override void Dispose()
        {
            base.Dispose();
            // Clears the list without touching the objects themselves. It then drops the singleton
            // and unhooks the handlers added in the constructor, so a later Inst builds a new
            // instance.
            mNeedCloseWhenNotInMajorCity.Clear();
            mInst = null;
            AppMain.Instance.GlobalEvent.RemoveEvent(GameEvent.UIManagerGraphicRayContainerChange, OnGraphicDrawObstructionChange);
            SimpleTimer.RemoveTimer(RandomMajorCityWeatherState);
        }
    }
}
