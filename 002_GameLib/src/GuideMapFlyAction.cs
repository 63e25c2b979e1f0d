/*
 * Runs a guide step that zooms the main map camera out and back in, moving the view to the
 * player's city in between. Execute caches the map view controller on one call and starts the
 * sequence on a later call. After a one-second timer it tweens the orthographic size to 9, starts
 * map loading once the size passes 8, locates the map beside the city, then tweens the size back
 * to 5. Only when that last tween completes does it release the wait and mark the step ready. The
 * _isTrigger flag is shared by the update and completion handlers and keeps loading from starting
 * twice.
 */
using DG.Tweening;
using HonorFore.App;
using HonorCore.Misc;
using UnityEngine;
using HonorCore.Time;

namespace GameLib
{
    #region 引导功能-主界面移动镜头
    public class GuideMapFlyAction : GuideAction
    {
        private MapViewController m_MapView;
        private float m_EffectTime;
        public GuideMapFlyAction(GuideActionConfig config, int index = 0) : base(config, index)
        {
            // Duration in seconds of the final zoom back to size 5; a config value of "2" gives a
            // two-second tween.
            m_EffectTime = StringUtils.Str2Float(config.Param[0][0]);
        }
        //主页面移动镜头
        public override bool Execute()
        {
            if (!Condition())
            {
                return false;
            }

            SetMask();
            if (m_MapView == null)
            {
                // This call only caches the controller and returns true. The zoom sequence starts
                // on the next Execute call.
                m_MapView = ShowWindowManager.Instance.FindWindow(Def.eWindowType.MapViewPage, null).GetComponent<MapViewController>();
            }
            else
            {
                // The wait holds for the whole zoom cycle and is released only in the final
                // tween's OnComplete.
                SetWait(true);
                TimerManager.AddTimer(1f, delegate
                {
                    m_MapView.mapView.IsUpdateMap = false;
                    bool _isTrigger = false;
                    m_MapView.mapView.viewCamera.DOOrthoSize(9, 3).OnUpdate(delegate
                    {
                        m_MapView.mapView.ChangeCameraOrthographicSize(m_MapView.mapView.viewCamera.orthographicSize);
                        // With the zoom going to 9 over 3 seconds, this branch fires partway
                        // through, as soon as the size passes 8. Loading therefore starts before
                        // the zoom ends, and _isTrigger stops later updates from starting it
                        // again.
                        if (m_MapView.mapView.viewCamera.orthographicSize > 8 && !_isTrigger)
                        {
                            _isTrigger = true;
                            AppMain.Instance.GetManager<StageManager>().currentStage.ShowMapLoading(delegate
                            {
                                m_MapView.mapView.IsUpdateMap = true;
                                CallBack OutAct = delegate
                                {
                                    m_MapView.MainButtonView.MapViewBtn.gameObject.SetActive(true);
                                    LineManager.Inst.ClearLine();
                                    MapEffectManage.Inst.RemoveAllLine();
                                    m_MapView.mapView.viewCamera.DOOrthoSize(5, m_EffectTime).OnStart(delegate
                                    {
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingMapClose);
                                    }).OnComplete(delegate 
                                    {
                                        IsCanNext = true;
                                        SetWait(false);
                                        SetIndex();
                                    });
                                };
                                // Centres the map one cell right of the player's city, so a city
                                // at 120,45 locates to 121,45. OutAct is passed as the callback
                                // for that jump.
                                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.MapLocateTo, MapModel.Instance.MyCityPosX + 1, MapModel.Instance.MyCityPosY,
                                    MapJumpType.None, OutAct);
                            }, null);
                        }
                    }).OnComplete(delegate
                    {
                        m_MapView.mapView.IsUpdateMap = true;
                        // Runs only if no update carried the size past 8. It repeats the same
                        // locate-and-zoom sequence, but map updates are switched back on before
                        // loading rather than inside the loading callback.
                        if (!_isTrigger)
                        {
                            _isTrigger = true;
                            AppMain.Instance.GetManager<StageManager>().currentStage.ShowMapLoading(delegate
                            {
                                CallBack OutAct = delegate
                                {
                                    m_MapView.MainButtonView.MapViewBtn.gameObject.SetActive(true);
                                    LineManager.Inst.ClearLine();
                                    MapEffectManage.Inst.RemoveAllLine();
                                    m_MapView.mapView.viewCamera.DOOrthoSize(5, m_EffectTime).OnStart(delegate
                                    {
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.SetLoadingMapClose);
                                    }).OnComplete(delegate 
                                    {
                                        IsCanNext = true;
                                        SetWait(false);
                                        SetIndex();
                                    });
                                };
                                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.MapLocateTo, MapModel.Instance.MyCityPosX + 1, MapModel.Instance.MyCityPosY,
                                    MapJumpType.None, OutAct);
                            }, null);
                        }
                    });
                });
            }
            // Returns true while the timer and tweens are still pending; advancing waits for the
            // IsCanNext set in the last zoom's completion.
            return true;
        }
    }

    #endregion
}
