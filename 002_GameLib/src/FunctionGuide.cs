using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// Takes the player to a feature from a tip, a task or a drop source: switches to the scene
    /// the feature lives in (main city, world map), closing the open windows, and then opens the
    /// feature there.
    /// </summary>
    public class FunctionGuide
    {
        private static FunctionGuide _instance;
        public static FunctionGuide Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FunctionGuide();
                }
                return _instance;
            }
        }

        #region 场景与窗口
        /// <summary>
        /// Runs action in a scene: at once when the scene is the current one, else once the scene
        /// has been switched to. With closeWindow the open windows close first.
        /// </summary>
        public void JumpFunction(CallBack action, SceneType scene = SceneType.MainGame, bool closeWindow = true, ELoadType loadType = ELoadType.Default)
        {
            if (closeWindow)
            {
                ShowWindowManager.Instance.CloseAllWindowImmediate(UIViewType.Window);
            }
            StageManager stageManager = AppMain.Instance.GetManager<StageManager>();
            if (stageManager != null && stageManager.CurSceneType == scene)
            {
                if (action != null)
                {
                    action();
                }
                return;
            }
            ShowWindowManager.Instance.GotoUI(StageManager.GetSceneStageWindowType(scene), true, action, loadType);
        }

        private static void Open(Def.eWindowType type, params object[] args)
        {
            ShowWindowManager.Instance.OpenUI(type.ToString(), false, null, ELoadType.Default, args);
        }

        /// <summary>
        /// Opens a window in the main city.
        /// </summary>
        private void OpenInCity(Def.eWindowType type, params object[] args)
        {
            JumpFunction(() => Open(type, args));
        }
        #endregion

        #region 主城建筑
        private static long GetAreaSid(BuildingSID sid)
        {
            BuildingAreaItemData area = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(sid);
            return area == null ? -1 : area.BuildingAreaSID;
        }

        /// <summary>
        /// Moves the city camera onto a building area, then runs callBack.
        /// </summary>
        public void GuideBuildingArea(long areaSid, CallBack callBack)
        {
            JumpFunction(() => AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, areaSid, BuildingLocateType.CentreView, callBack));
        }

        /// <summary>
        /// Moves onto a building area and opens its circle of functions (or of building, when
        /// empty).
        /// </summary>
        public void GuideBuildingAreaAndOpenCircleFunction(long areaSid, CallBack callBack = null)
        {
            GuideBuildingArea(areaSid, () =>
            {
                AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.OpenCircleFunctionn, areaSid, true);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public void GuideBuildingAndOpenCircleFunction(BuildingSID sid, CallBack callBack = null)
        {
            long areaSid = GetAreaSid(sid);
            if (areaSid < 0)
            {
                JumpFunction(callBack);
                return;
            }
            GuideBuildingAreaAndOpenCircleFunction(areaSid, callBack);
        }

        /// <summary>
        /// A task's building: its circle when the building stands, else the area to build it on.
        /// </summary>
        public void GuideBuildingForTask(BuildingSID sid)
        {
            GuideBuildingAndOpenCircleFunction(sid);
        }

        public void GuideMainRoadMid()
        {
            long areaSid = GetAreaSid(BuildingSID.LordMansion);
            JumpFunction(() => AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, areaSid, BuildingLocateType.MainRoadMiddle));
        }

        /// <summary>
        /// Moves onto a building, then opens its function window.
        /// </summary>
        public void GuideBuildingFunction(BuildingSID sid, ELoadType loadType = ELoadType.Default, params object[] args)
        {
            long areaSid = GetAreaSid(sid);
            GuideBuildingArea(areaSid, () => OpenBuildingFunction(sid, args));
        }

        /// <summary>
        /// Opens a building's function window without moving the camera.
        /// </summary>
        public void GuideBuildingFunction_NoTween(BuildingSID sid, ELoadType loadType = ELoadType.Default)
        {
            JumpFunction(() => OpenBuildingFunction(sid));
        }

        /// <summary>
        /// The window a building's main button opens, as the building's function circle does.
        /// </summary>
        private static void OpenBuildingFunction(BuildingSID sid, params object[] args)
        {
            switch (sid)
            {
                case BuildingSID.Altar: Open(Def.eWindowType.WorshipWindow); break;
                case BuildingSID.MarketPlace: ShopMallModel.Inst.OpenPanel(Def.ShopType.Mall, 0); break;
                case BuildingSID.Lottery: Open(Def.eWindowType.LotteryWindow); break;
                case BuildingSID.Portal: Open(Def.eWindowType.LevelWindow); break;
                case BuildingSID.BulletinBoard: Open(Def.eWindowType.ServerNoticeWindow); break;
                case BuildingSID.Sociaty: SociatySystemModel.Inst.SociatyButton(); break;
                case BuildingSID.KnightGlory: Open(Def.eWindowType.KnightGloryWindow); break;
                case BuildingSID.HeroPalace: Open(Def.eWindowType.HeroPalaceWindow); break;
                case BuildingSID.WareHouse: WarehouseModel.Inst.OpenPanel(); break;
                case BuildingSID.Barrack: BarracksModel.Inst.OpenPanel(); break;
                case BuildingSID.DrillGround: DrillGroundModel.Inst.OpenPanel(); break;
                case BuildingSID.WarHall: WarHallModel.Inst.OpenPanel(); break;
                case BuildingSID.TradeDock: TradeDockModel.Inst.OpenPanel(); break;
                case BuildingSID.Invalides: InvalidesModel.Inst.OpenPanel(); break;
                case BuildingSID.TechnologyAcademy: Open(Def.eWindowType.TechnologyTreeWindow); break;
                case BuildingSID.DefensiveWall: CityDefenceModel.Instance.OpenPanel(CityDefenceTag.CityDefenceUpgrade); break;
                case BuildingSID.MagicDragonNest: Open(Def.eWindowType.ChallengeMagicDragonHoleView, args); break;
                case BuildingSID.Carnival: Open(Def.eWindowType.ActivityWindow); break;
                default: GuideBuildingUpgradeView(sid); break;
            }
        }

        /// <summary>
        /// Opens the upgrade window of a building.
        /// </summary>
        public void GuideBuildingUpgrade(BuildingSID sid)
        {
            JumpFunction(() => GuideBuildingUpgradeView(sid));
        }

        /// <summary>
        /// The upgrade window, reached from another building's upgrade conditions.
        /// </summary>
        public void GuideBuildingUpgrade_BuildingUpgradeView(BuildingSID sid)
        {
            GuideBuildingUpgradeView(sid);
        }

        private static void GuideBuildingUpgradeView(BuildingSID sid)
        {
            long areaSid = GetAreaSid(sid);
            if (areaSid < 0)
            {
                return;
            }
            Open(Def.eWindowType.BuildingUpgradeWindow, areaSid, BuildingUpgradeWindow.BuildingOperationType.Upgrade,
                new CallBack(() => AppMain.Instance.GlobalEvent.DispatchEvent(MainGame.GotoBuilding, areaSid, BuildingLocateType.UpgradeView)));
        }

        /// <summary>
        /// Opens the speed-up window of a building's queue.
        /// </summary>
        public void GuideBuildingQueueSpeed(BuildingSID sid, BuildingSpeedOnType type)
        {
            GuideBuildingQueueSpeed(GetAreaSid(sid), type);
        }

        public void GuideBuildingQueueSpeed(long areaSid, BuildingSpeedOnType type)
        {
            Open(Def.eWindowType.QueueSpeedWindow, type, areaSid);
        }

        /// <summary>
        /// A resource building of the kind that can be built now, or a tip when none can.
        /// </summary>
        public void GuideAnyResBuildingCanUnlock(ResBuildingType type)
        {
            GuideResArea(BuildingManager.Inst.GetAnyResBuildingCanUnlock(type));
        }

        /// <summary>
        /// A resource building of the kind below level lv.
        /// </summary>
        public void GuideAnyResBuildingLVLessThan(ResBuildingType type, long lv)
        {
            GuideResArea(BuildingManager.Inst.GetAnyResBuildingLessThan(type, (int)lv));
        }

        private void GuideResArea(long areaSid)
        {
            if (areaSid <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NoBuildingCanDo"));
                return;
            }
            GuideBuildingAreaAndOpenCircleFunction(areaSid);
        }

        /// <summary>
        /// The city defence window on a tab, with a defence selected.
        /// </summary>
        public void GuideDefenciveWallWithPreShowId(CityDefenceTag tag, long selectId)
        {
            CityDefenceModel.Instance.PreSelectID = selectId;
            JumpFunction(() => CityDefenceModel.Instance.OpenPanel(tag));
        }

        /// <summary>
        /// The technology window with a technology selected.
        /// </summary>
        public void GuideTechnologyWithPreShowId(long techId)
        {
            TechnologyModel.Instance.PreSelectID = techId;
            OpenInCity(Def.eWindowType.TechnologyTreeWindow);
        }
        #endregion

        #region 关卡
        /// <summary>
        /// The stage page, on a stage when given.
        /// </summary>
        public void GuideFightFB(long levelId = -1L, bool showDetailWindow = false, LevelDifficultyType type = LevelDifficultyType.Normal, ELoadType loadType = ELoadType.Default)
        {
            JumpFunction(() => LevelModel.Instance.OnShowLevelPage(levelId, showDetailWindow, type, loadType));
        }

        public void GuideFighDetailFB(long levelId)
        {
            LevelModel.Instance.OnShowLevelDetailWindow(levelId);
        }
        #endregion

        #region 地图
        public void GuideMapView(CallBack callBack = null)
        {
            MapViewController.GotoMap(callBack);
        }

        /// <summary>
        /// The world map at a tile.
        /// </summary>
        public void GuideMapView_Pos(int u, int v, CallBack callBack = null, MapJumpType justShow = MapJumpType.None)
        {
            MapViewController.JumpMapPoint(u, v, justShow, callBack);
        }

        /// <summary>
        /// The world map with the search panel open, to find a target.
        /// </summary>
        private void GuideMapSearch()
        {
            GuideMapView(() =>
            {
                if (MapViewController.Instance != null)
                {
                    NearMapInfoModel.Inst.OpenPanel(MapViewController.Instance.mapView);
                }
            });
        }

        public void GuideMapViewForMonster(TaskSystemConfig task)
        {
            GuideMapSearch();
        }

        public void GuideMapViewForRes(long lv)
        {
            GuideMapSearch();
        }

        public void GuideMapViewForResType(ResType type)
        {
            GuideMapSearch();
        }

        public void GuideMapViewMagicDragonHole()
        {
            GuideMapSearch();
        }

        /// <summary>
        /// The world map at the player's city, where the sociaty's towns are taken from.
        /// </summary>
        public void GuideMapViewGroupOccupyTown()
        {
            GuideMapView_Pos(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY);
        }
        #endregion

        #region 功能界面
        /// <summary>
        /// Goes where a feature's FuncOpenConfig points (jumpFuncType, jumpFuncArgs); a feature
        /// that is not open shows its unlock text instead.
        /// </summary>
        public void GuideFunction(FUNCTION_ID id, FuncOpenConfig config)
        {
            if (config == null || !FunctionModel.Instance.IsOpen(id, true))
            {
                return;
            }
            string[] args = string.IsNullOrEmpty(config.jumpFuncArgs) ? new string[0] : config.jumpFuncArgs.Split(',');
            long arg = args.Length > 0 && config.jumpFuncType != eJumpFuncType.CustomOpen ? StringUtils.Str2Long(args[0]) : -1L;
            switch (config.jumpFuncType)
            {
                case eJumpFuncType.FightNormalFB: GuideFightFB(arg, false, LevelDifficultyType.Normal); break;
                case eJumpFuncType.FightDifficultyFB: GuideFightFB(arg, false, LevelDifficultyType.Difficulty); break;
                case eJumpFuncType.Shop: GuideShop(arg > 0 ? (Def.ShopType)arg : Def.ShopType.Mall); break;
                case eJumpFuncType.Map: GuideMapView(); break;
                case eJumpFuncType.Sociaty: JumpFunction(() => SociatySystemModel.Inst.SociatyButton()); break;
                case eJumpFuncType.SociatyTech: GuideSociatyTech(); break;
                case eJumpFuncType.SociatyShop: GuideSociatyShop(); break;
                case eJumpFuncType.SociatyDoante: GuideSociatyDoante(); break;
                case eJumpFuncType.Chat: ChatModel.Instance.OpenPanel(ChatChannel.World); break;
                case eJumpFuncType.Activity: OpenInCity(Def.eWindowType.ActivityWindow); break;
                case eJumpFuncType.EmperorTask: OpenInCity(Def.eWindowType.TaskSystemWindow); break;
                case eJumpFuncType.Building: GuideBuildingFunction((BuildingSID)arg); break;
                case eJumpFuncType.MagicDragonStore: OpenInCity(Def.eWindowType.MagicDragonShopView); break;
                case eJumpFuncType.CustomOpen:
                    Def.eWindowType window;
                    if (args.Length > 0 && System.Enum.TryParse(args[0], out window))
                    {
                        OpenInCity(window);
                    }
                    break;
            }
        }

        public void GuideHero()
        {
            OpenInCity(Def.eWindowType.HeroView);
        }

        /// <summary>
        /// From a lost battle: the heroes to train them; callBack runs once the way is taken.
        /// </summary>
        public void GuidHeroTrain(CallBack callBack)
        {
            JumpFunction(() =>
            {
                Open(Def.eWindowType.HeroView);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public void GuidMagicDragonTrain(CallBack callBack)
        {
            JumpFunction(() =>
            {
                Open(Def.eWindowType.MagicDragonView);
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public void GuidHeroPalace(CallBack callBack)
        {
            JumpFunction(() =>
            {
                if (FunctionModel.Instance.IsOpen(FUNCTION_ID.HeroPalace, true))
                {
                    Open(Def.eWindowType.HeroPalaceWindow);
                }
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public void GuideMagicDragonView()
        {
            OpenInCity(Def.eWindowType.MagicDragonView);
        }

        /// <summary>
        /// Points at the level reward box of the main page for a few seconds.
        /// </summary>
        public void GuideLvAwardBox()
        {
            JumpFunction(() => AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.MainLeftTopView_JunpEffect, 3f));
        }

        /// <summary>
        /// The recharge page; moneyTitleLeft puts the money title on the left.
        /// </summary>
        public void GuideRecharge(bool moneyTitleLeft = false, ELoadType loadType = ELoadType.Default, bool keepWindows = false)
        {
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.VIPView.ToString(), false, null, loadType, VipViewTag.Recharge, moneyTitleLeft);
        }

        public void GuideVIP()
        {
            Open(Def.eWindowType.VIPView, VipViewTag.Vip);
        }

        public void GuideShop(Def.ShopType type)
        {
            ShopMallModel.Inst.OpenPanel(type, 0);
        }

        public void GuideShop_Mall()
        {
            GuideShop(Def.ShopType.Mall);
        }

        public void GuideSociatyShop()
        {
            GuideSociaty(Def.eWindowType.SociatyShopWindow);
        }

        public void GuideSociatyDoante()
        {
            GuideSociaty(Def.eWindowType.SociatyContributeWindow);
        }

        public void GuideSociatyTech()
        {
            GuideSociaty(Def.eWindowType.SociatyContributeAwardWindow);
        }

        /// <summary>
        /// A sociaty window; without a sociaty, the sociaty entry instead.
        /// </summary>
        private void GuideSociaty(Def.eWindowType window)
        {
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                JumpFunction(() => SociatySystemModel.Inst.SociatyButton());
                return;
            }
            OpenInCity(window);
        }
        #endregion
    }
}
