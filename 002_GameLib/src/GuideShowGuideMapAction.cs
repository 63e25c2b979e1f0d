/*
 * Shows the scripted guide map. Execute switches the map model to a dummy map at a fixed city
 * position and subscribes two global events. LoadingComplete advances the guide and ends the wait.
 * SetLoadingMapClose plays map music and writes fixed tiles into the tile view and the map model,
 * chosen by the first config parameter.
 */
namespace GameLib
{
    using HonorCore.Enent;
    using UnityEngine;
    public class GuideShowGuideMapAction : GuideAction
    {
        public GuideShowGuideMapAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
        }

        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            if (!IsCanExecute)
            {
                return false;
            }

            SetMask();
            MapModel.Instance.DummyMap            = true;
            MapModel.Instance.myCityMapPos.x      = 631;
            MapModel.Instance.myCityMapPos.y      = 421;
            // The ContainsEvent check keeps repeated Execute calls from registering both handlers
            // twice, and only the call that registers them sets the wait.
            if (!Main.Inst.GlobalEvent.ContainsEvent(eNameUI.LoadingComplete, new EventCallBack(OnGuideMapLoadOk)))
            {
                SetWait(true);
                Main.Inst.GlobalEvent.AddEvent(eNameUI.LoadingComplete, new EventCallBack(OnGuideMapLoadOk), true);
                Main.Inst.GlobalEvent.AddEvent(eNameUI.SetLoadingMapClose, new EventCallBack(OnGuideMapInitOk), true);
            }

            return true;
        }

        private bool IsCanExecute
        {
            get 
            {
                return m_Steps == null || Index == m_Steps.Index;
            }
        }

        /// <summary>
        /// Runs on LoadingComplete, clearing the wait set in Execute and letting the guide move on.
        /// </summary>
        private void OnGuideMapLoadOk(params object[] args)
        {
            IsCanNext = true;
            SetIndex();
            SetWait(false);
        }

        private void OnGuideMapInitOk(params object[] args)
        {
            GameAudioManager.Inst.PlayGuideMapMusic();
            // Config.Param[0][0] must parse as an integer or int.Parse throws. Values 1 to 4 pick
            // a tile set below, and any other value applies only the city tiles.
            int _index = int.Parse(Config.Param[0][0]);
            // The view is found by object name; if no object has that name, Find returns null and
            // GetComponent throws.
            MapTileView tileView = GameObject.Find("TileMap2DView45R").GetComponent<MapTileView>();
            // 主城
            tileView.UpdateTileData(0, 630, 422, true);
            tileView.UpdateTileData(0, 630, 421, true);
            tileView.UpdateTileData(0, 629, 421, true);
            tileView.UpdateTileData(0, 633, 420, true);
            tileView.UpdateTileData(0, 633, 423, true);
            // Case 1 records four tiles in the model and then shows each through the view
            // callback. Cases 2 and 3 record one tile and update the view directly, and case 4
            // changes only the view.
            if (_index == 1)
            {
                MapModel.Instance.UpdateTileDataMap(MapTileData.Create(630, 420, 100, 550110));
                MapModel.Instance.UpdateTileDataMap(MapTileData.Create(632, 419, 100, 550110));
                MapModel.Instance.UpdateTileDataMap(MapTileData.Create(631, 422, 100, 550110));
                MapModel.Instance.UpdateTileDataMap(MapTileData.Create(633, 420, 100, 550110));
                tileView.OnShowTileCallBack(630, 420, 100);
                tileView.OnShowTileCallBack(632, 419, 100);
                tileView.OnShowTileCallBack(631, 422, 100);
                tileView.OnShowTileCallBack(633, 420, 100);
            }
            else if (_index == 3)
            {
                MapModel.Instance.UpdateTileDataMap(MapTileData.Create(630, 420, 254, 35011));
                tileView.UpdateTileData(254, 630, 420, true);
            }
            else if (_index == 2)
            {
                MapModel.Instance.UpdateTileDataMap(MapTileData.Create(630, 420, 100, 550160));
                tileView.UpdateTileData(100, 630, 420, true);
            }
            else if (_index == 4)
            {
                tileView.UpdateTileData(51, 632, 419, true);
            }
        }
    }
}
