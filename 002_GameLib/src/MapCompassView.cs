/*
 * Keeps a pointer toward the player's own city on the map. When the city lies outside the visible
 * world area, it rotates an arrow toward the city and shows the distance in tiles; otherwise it
 * hides itself. Initialization must supply the map view before UpdateCompass or a click can do
 * anything, and UpdateCompass returns early without it. Clicking plays a sound and jumps the map
 * to the city.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorFore.App;
namespace GameLib
{
    public class MapCompassView : HonorFore.App.MonoSwitch
    {
        private Text compassValue;
        private AorButton compassBtn;

        private Transform mArrowTran;

        private MapTileView mapView;
        private HonorFore.GUI.AorUI.AorUIManager uiManager;

        private RectTransform mTran;

        public override void OnAwake()
        {
            base.OnAwake();
            mTran = transform.GetComponent<RectTransform>();
            compassBtn = mTran.GetComponent<AorButton>();
            compassBtn.onClick.AddListener(OnClickCompassBtn);
            mArrowTran = mTran.Find("Arrow");
            compassValue = mTran.Find("Text").GetComponent<Text>();
            // Starts hidden; only UpdateCompass turns it on.
            gameObject.SetActive(false);
        }

        public void Initialization(MapTileView mapView)
        {
            this.mapView = mapView;
        }

        /// <summary>
        /// Click handler added in OnAwake. It uses mapView without a null check, so Initialization
        /// must have run first.
        /// </summary>
        void OnClickCompassBtn()
        {
            mapView.SetMoveToween(false);
            GameAudioManager.Inst.PlayAudioByID(113);
            MapViewController.JumpMapPoint(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY);
        }

        public void UpdateCompass()
        {
            // Nothing is computed until the map core exists and both logic indices are at most
            // 1000.
            if(mapView == null || mapView.dmCore == null || mapView.logicIndexU > 1000 || mapView.logicIndexV > 1000)
            {
                return;
            }
            Vector2 myCityInMapPos = new Vector2(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY);
            Vector2 myCityInWorldPos = (Vector2)mapView.getWorldPosByUVIndex(MapModel.Instance.MyCityPosX, MapModel.Instance.MyCityPosY, true);
            myCityInWorldPos.y += 0.63f;
            float mScreenWidth = Screen.width;
            float mScreenHeight = Screen.height;
            int[] liveTileVec = mapView.getLiveTileInScreenPos(new Vector2(mScreenWidth/2, mScreenHeight/2), true);
            Vector2 cameraInMapPos = new Vector2(liveTileVec[0], liveTileVec[1]);
            // The reference point is the compass's anchored position offset by half the screen,
            // converted to world space. The arrow angle is measured from here.
            Vector2 cameraInWorldPos = (Vector2)mapView.ScreenPosToWorldPos(new Vector2(mTran.anchoredPosition.x+mScreenWidth / 2, mTran.anchoredPosition.y+mScreenHeight / 2));
            Vector3 lt =mapView.ScreenPosToWorldPos(new Vector2(mScreenWidth, mScreenHeight));
            Vector3 rb =  mapView.ScreenPosToWorldPos(new Vector2(0, 0));
            // World rectangle covering the whole screen, built from the screen's (0,0) corner and
            // its (width,height) corner.
            Rect screenWorldRect=new Rect(rb.x, rb.y, lt.x- rb.x, lt.y- rb.y);
            if (screenWorldRect.Contains(myCityInWorldPos))
            {
                gameObject.SetActive(false);
                return;
            }
            // Returns with visibility unchanged when the x difference is under 0.0001, which keeps
            // the Atan division below from dividing by zero.
            if(Math.Abs(myCityInWorldPos.x - cameraInWorldPos.x) < 0.0001f)
            {
                return;
            }
            gameObject.SetActive(true);
            if (compassValue == null)
            {
                return;
            }
            // Atan gives -90 to 90 degrees (57.29578 converts radians to degrees), so a city to
            // the left adds 180. With dx -1 and dy 1 this gives -45, then 135, pointing up and
            // left.
            float angle = 57.29578f* Mathf.Atan((myCityInWorldPos.y - cameraInWorldPos.y) / (myCityInWorldPos.x - cameraInWorldPos.x));
            if(myCityInWorldPos.x < cameraInWorldPos.x)
            {
                angle = 180f + angle;
            }
            mArrowTran.localEulerAngles = new Vector3(0, 0, angle);
            // Distance in map tiles between the city and the tile under the screen center, rounded
            // up; for example, 3.2 shows 4.
            compassValue.text = Lang.get("Special_Kilometer", Mathf.CeilToInt(Vector2.Distance(myCityInMapPos, cameraInMapPos)));
        }
    }
}
