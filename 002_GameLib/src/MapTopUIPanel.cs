/*
 * Drives the top bar of the map screen: coordinate inputs prefilled with the player's city
 * position, a locate button that jumps the map to the typed point, a favorite button and an area
 * name label. OnAwake finds the child objects, OnStart subscribes to global events and OnDestroy
 * removes the same handlers. Initialization supplies the MapTileView that the favorite button
 * passes on and runs a first warning check. Map movement updates the area label, while queue and
 * city-point events recompute whether the enemy warning effect is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using HonorFore.App;


namespace GameLib
{
    public class MapTopUIPanel : HonorFore.App.MonoSwitch
    {
        public AorInputField inputX;
        public AorInputField inputY;
        AorButton locateBtn;
        AorButton favoriteBtn;



        /// <summary>
        /// Set only by Initialization; the favorite handler reads it at click time, so a click
        /// before Initialization passes null.
        /// </summary>
        MapTileView mapView;
        Transform mPos;
        Transform mTran;
        AorText areaPosText;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform;
            mPos = mTran.Find("Pos");
            inputX = mPos.Find("InputX").GetComponent<AorInputField>();
            inputX.text = MapModel.Instance.MyCityPosX.ToString();
            inputY = mPos.Find("InputY").GetComponent<AorInputField>();
            inputY.text = MapModel.Instance.MyCityPosY.ToString();
            locateBtn = mPos.Find("locateBtn").GetComponent<AorButton>();
            locateBtn.onClick.AddListener(OnClickLocateBtn);
            favoriteBtn = mPos.Find("favoriteBtn").GetComponent<AorButton>();

            areaPosText = mTran.Find("Bg/Text_Area").GetComponent<AorText>();

            // In right-to-left languages the X and Y fields swap on-screen positions.
            if(Lang.isRTL)
            {
                GameUtils.SwapGameObejctPos(inputX.transform , inputY.transform);
            }

            favoriteBtn.onClick.AddListener(delegate () {
                FavoriteWindowModel.Inst.OpenFavoritePanel(mapView);
            });
        }

        protected override void OnStart()
        {
            base.OnStart();
            InitEvent();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();

        }

        /// <summary>
        /// Calls the warning update with no arguments, which skips the queue-type filter and always
        /// recomputes.
        /// </summary>
        public void Initialization(MapTileView mapView)
        {
            this.mapView = mapView;
            UpdateCityEarlyWarningBtn();
        }

        private void UpdateCityEarlyWarningBtn(params object[] args)
        {
            // When arguments are given, the first is cast to MSGQueueType and only the three
            // listed types go on to refresh.
            if(args.Length > 0){
                if(MSGQueueType.OtherServerOtherArmyState != (MSGQueueType)(args[0])
                && MSGQueueType.OtherArmyState != (MSGQueueType)(args[0])
                && MSGQueueType.Formation != (MSGQueueType)(args[0])){
                    return;
                }
            }
            CityEarlyWarningModel.Inst.UpdateNeedDic();
            CityEarlyWarningModel.Inst.UpdateOtherNeedDic();
            
            // The effect is on if either the same-server or the other-server check finds an enemy;
            // the result is sent as the event argument.
            var curEarly = CityEarlyWarningModel.Inst.HasEnemyEndForMe() || CityEarlyWarningModel.Inst.HasOtherServerEnemyEndForMe();
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CityWarningViewEffect, curEarly);
        }

        private void InitEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
            Main.Inst.GlobalEvent.AddEvent(eName.OnMineCityPointChange, UpdateCityEarlyWarningBtn);
            Main.Inst.GlobalEvent.AddEvent(eName.OnMapMoving ,UpdateCurAreaPos);
        }

        private void UpdateCurAreaPos(params object[] args)
        {
            // Expects two boxed ints as the map coordinates; the matching area's name becomes the
            // label.
            int x = (int)args[0];
            int y = (int)args[1];
            MapAreaConfig config=MapModel.Instance.GetAreaForUV(x,y);
            areaPosText.text=config.name;
        }

        private void RemoveEvent()
        {
            // Uses the same delegates as InitEvent so no handler stays registered after
            // destruction.
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateCityEarlyWarningBtn);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnMineCityPointChange, UpdateCityEarlyWarningBtn);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnMapMoving , UpdateCurAreaPos);

        }

        void OnClickLocateBtn()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
            int x = 0;
            int y = 0;

            x = StringUtils.Str2Int(inputX.text);
            y = StringUtils.Str2Int(inputY.text);

            // TryParse sets the value to 0 when the text is not a number, so empty input locates
            // at 0.
            int.TryParse(inputX.text, out x);
            int.TryParse(inputY.text, out y);

            // For example, "-5" becomes 0 and "1500" becomes 1000.
            x = Mathf.Clamp(x, 0, 1000);
            y = Mathf.Clamp(y, 0, 1000);

            if (x != Mathf.Clamp(x, 0, 1000) || y != Mathf.Clamp(y, 0, 1000))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Point_Error"), 0.5f);
                return;
            }

            // Writes the clamped values back so the fields show the point actually jumped to.
            inputX.text = x.ToString();
            inputY.text = y.ToString();

            MapViewController.JumpMapPoint(x, y, MapJumpType.JustShowSelect, null);
        }

    }
}
