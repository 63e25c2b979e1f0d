/*
 * Shows the world map of game servers as a grid the player can scroll. On start, each server
 * config is placed on a square spiral by its id, the scroll content is sized to the farthest
 * server, and the view is centred on the player's own server. Grid coordinates and content
 * position convert through xDistance and yDistance, which are a quarter of the stage width and
 * half its height, so one screen shows a 4 by 2 block of cells. Every frame, OnUpdate works out
 * which cells are on screen and, when the own server is not among them, shows a reset button whose
 * arrow points toward it. Clicking a server opens a shared function menu.
 */
namespace GameLib
{
	using HonorCore.Config;
	using HonorFore.App;
	using HonorFore.Asset;
	using HonorFore.GUI.AorUI;
	using HonorFore.GUI.AorUI.layout;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
    //全图服务器列表
    class MapWorldWindow : AorWindowBase
    {
        const string CirclePath = "TSUprefabs/MapView/FunctionCircle";

        FuncMenuController floatFuncUI;

        private Transform mTran;
        //返回按钮
        private AorButton mResetBtn;
        //返回当前服
        private Transform mResetArrow;

        private AorImage mResetBtnArrow;

        private RectTransform mResetBtnTran;
        //本服区域服务器图标
        private AorImage mSelfServerIcon;
        //当前服的id.
        private Text mSelfServerId;

        private GameObject serverItem;

        //大地图Content
        private RectTransform scrollContent;
        private Transform scrollTran;

        //服务器之间X轴的距离
        private float xDistance;
        //和服务器之间Y轴的距离
        private float yDistance;

        //居中的最大偏移量
        private Vector2 minOffset;
        //最大偏移量
        private Vector2 maxOffset;

        //默认的中心点.
		private Vector2 defaultCenterCoord;
        //当前的中心点坐标
        private Vector2 currentCenterCoord;
        //自己服务器的坐标.
        private Vector2 selfServerXY;
        private int selfServerId;

        const int verticalCount = 2;
        const int horizontanCount = 4;

        //返回父地图
        private AorButton mMapBtn;
        //item.
        private GameObject mServerItem;

        private float xMax;
        private float yMax;

        private float leftMax;
        private float rightMax;

        private float upMax;
        private float lowerMax;

        //在偏移区域检测中使用的Width
        private float mSizeDeltaX;
        //在偏移区域检测中使用的Height
        private float mSizeDeltaY;

        private AorButton mMainLandBtn;

        private float test;

        public override void OnAwake()
        {
            base.OnAwake();

            mTran = this.transform;

            mSizeDeltaX = Main.Inst.GetManager<AorUIManager>().Stage.rect.width;
            mSizeDeltaY = Main.Inst.GetManager<AorUIManager>().Stage.rect.height;

            mMapBtn = UIUtils.GetChild<AorButton>(mTran, "BtnInfo/MapBtn");
            mMainLandBtn = UIUtils.GetChild<AorButton>(mTran, "BtnInfo/MainLandBtn");
            mResetBtn = UIUtils.GetChild<AorButton>(mTran, "BtnInfo/ReSetBtn");

            mSelfServerId = UIUtils.GetChild<Text>(mResetBtn.transform, "Text");
            mSelfServerIcon = UIUtils.GetChild<AorImage>(mResetBtn.transform, "icon");

            mResetArrow = mResetBtn.transform.Find("Arrow");

            scrollContent = mTran.Find("Scroll/Content").GetComponent<RectTransform>();
            scrollTran = mTran.Find("Scroll");

            mServerItem = mTran.Find("serverItem").gameObject;

            // One cell is a quarter of the stage wide and half of it high, so a 1920 by 1080 stage
            // gives cells of 480 by 540.
            xDistance = mSizeDeltaX / horizontanCount;
            yDistance = mSizeDeltaY / verticalCount;

            minOffset = new Vector2(xDistance, yDistance);
            maxOffset = new Vector2(xDistance * horizontanCount, yDistance * verticalCount);

            defaultCenterCoord = new Vector2(0, 0);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Sends false on DetailMapSetState while this window is open, and OnDestroy sends true
            // again, so the two calls must stay paired.
            Main.Inst.GlobalEvent.DispatchEvent(eName.DetailMapSetState, false);

            InitServerList();

            InitBtn();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Main.Inst.GlobalEvent.DispatchEvent(eName.DetailMapSetState, true);
        }

        void InitBtn()
        {
            UIUtils.JustAddOneButtonEvent(mResetBtn, ResetBtnOnClick);
            UIUtils.JustAddOneButtonEvent(mMapBtn, GoToMapBtnOnClick);
            UIUtils.JustAddOneButtonEvent(mMainLandBtn, GoToMainLandOnClick);
        }

        void GoToMapBtnOnClick()
        {
            SGGame.Instance.GotoParent();
        }

        void GoToMainLandOnClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapWorldWindow);
        }

        void ResetBtnOnClick()
        {
            Restoration();
        }

        /// <summary>
        /// Scrolls the content to centre the own server, but only within the grid, so the 4 by 2
        /// view never leaves it. The centre may move at most xMax - 2 cells sideways and yMax - 1
        /// cells up or down.
        /// </summary>
        void Restoration()
        {
            Vector2 wantCenterTarget = new Vector2(selfServerXY.x, selfServerXY.y);
            if (Mathf.Abs(leftMax) <= 2 && wantCenterTarget.x < 0)
            {
                wantCenterTarget.x = 0;
            }

            if (Mathf.Abs(rightMax) <= 2 && wantCenterTarget.x > 0)
            {
                wantCenterTarget.x = 0;
            }

            if (Mathf.Abs(upMax) <= 1 && wantCenterTarget.x > 0)
            {
                wantCenterTarget.y = 0;
            }

            if (Mathf.Abs(lowerMax) <= 1 && wantCenterTarget.x < 0)
            {
                wantCenterTarget.y = 0;
            }

            // Example: xMax = 3 allows x between -1 and 1, so a server at x = -2.5 is centred at
            // -1. With xMax = 2 the only allowed x is 0.
            wantCenterTarget.x = Mathf.Clamp(wantCenterTarget.x, leftMax + 2, rightMax - 2);
            wantCenterTarget.y = Mathf.Clamp(wantCenterTarget.y, lowerMax + 1, upMax - 1);

            Vector2 newPosition = GetPoistionByXy(wantCenterTarget);
            // The grid position becomes a content offset of the opposite sign, because moving the
            // content left brings cells on the right into view.
            scrollContent.transform.localPosition = new Vector3(newPosition.x, newPosition.y, 0);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            // Fractional grid coordinate of the screen centre, worked out from the content
            // position.
            Vector2 currentLocalQuaternion = GetCurrentXY(false);
            currentCenterCoord = defaultCenterCoord + currentLocalQuaternion;

            List<Vector2> transCoord = GetViewAreaServer();

            if (!transCoord.Contains(selfServerXY))
            {
                // The own server is off screen, so the arrow is aimed from the reset button's grid
                // position toward it.
                Vector2 resetPosition = GetResetBtnXY();

                Vector2 quantity = new Vector2((selfServerXY.x - resetPosition.x), (selfServerXY.y - resetPosition.y));

                float angel = GetAngelByQuantity(new Vector2(0, 1), quantity);

                // Example: with the own server straight to the right, the angle is 90 and the
                // rotation is 0; with it straight above, the angle is 0 and the rotation is 90.
                Quaternion needQuaternion = Quaternion.Euler(new Vector3(0, 0, 90 - angel));

                mResetArrow.transform.localRotation = needQuaternion;

                mResetBtn.gameObject.SetActive(true);
            }
            else
            {
                mResetBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns the angle in degrees between the two vectors, found from the dot product and
        /// arccos, from 0 to 180. It is negated when quan2 points left, so the result runs from
        /// -180 to 180 measured from quan1.
        /// </summary>
        float GetAngelByQuantity(Vector2 quan1, Vector2 quan2)
        {
            bool isNeg = false;
            if (quan2.x < 0)
            {
                isNeg = true;
            }
            float tempX = quan1.x * quan2.x + quan1.y * quan2.y;
            float tempY = Mathf.Sqrt(Mathf.Pow(quan1.x, 2) + Mathf.Pow(quan1.y, 2));
            float tempZ = Mathf.Sqrt(Mathf.Pow(quan2.x, 2) + Mathf.Pow(quan2.y, 2));
            float tempAcos = tempX / (tempY * tempZ);
            float Acos = Mathf.Acos(tempAcos);
            float result = (Acos / Mathf.PI) * 180;
            if (isNeg)
            {
                result = -result;
            }
            return result;
        }

        //根据中心点得到当前的 XY(returnInt是否返回int,逻辑上传到服务器使用int)
        Vector2 GetCurrentXY(bool returnInt)
        {
            // Content moved by a negative amount means the view centre lies to the right. With
            // 480-wide cells, a position of (-960, 0) gives (2, 0), and the int version truncates
            // toward zero.
            float m_x = scrollContent.transform.localPosition.x;
            float m_y = scrollContent.transform.localPosition.y;

            if (returnInt)
            {
                return new Vector2((int)(-m_x / xDistance), (int)(-m_y / yDistance));
            }
            else
            {
                return new Vector2(-m_x / xDistance, -m_y / yDistance);
            }
        }
        //根据XY得到目标点位置
        Vector2 GetPoistionByXy(Vector2 vec)
        {
            // Inverse of GetCurrentXY: cell (1, -1) with 480 by 540 cells gives a position of
            // (-480, 540).
            Vector2 newVec = new Vector2(vec.x, vec.y);
            newVec.x *= xDistance;
            newVec.y *= yDistance;

            return new Vector2(-newVec.x, -newVec.y);
        }
        //根据当前XY位置得到ResetBtn的XY坐标
        Vector2 GetResetBtnXY()
        {
            float x = scrollContent.anchoredPosition.x;
            float y = scrollContent.anchoredPosition.y;

            // Computed from the content's anchored position and shifted by 1.5 cells in x and 0.5
            // cells in y.
            return new Vector2(-(x / xDistance) + 1.5f, -(y / yDistance) + 0.5f);
        }

        //得到自己服务器所在区域的邻近地区服务器.
        List<Vector2> GetViewAreaServer()
        {
            // Lists the centres of the 4 by 2 block of cells around the view centre, plus the
            // centre itself. With the centre at (0, 0), x runs over -1.5, -0.5, 0.5, 1.5 and y
            // over -0.5, 0.5, which are half-integers like the values GetXYById returns.
            List<Vector2> transCoord = new List<Vector2>();
            float xCount = 2;
            float yCount = 1;
            for (float x = -xCount; x < xCount; x++)
            {
                for (float y = -yCount; y < yCount; y++)
                {
                    Vector2 target = new Vector2(Mathf.CeilToInt(currentCenterCoord.x) + x + 0.5f, Mathf.CeilToInt(currentCenterCoord.y) + y + 0.5f);
                    transCoord.Add(target);
                }
            }

            transCoord.Add(currentCenterCoord);

            return transCoord;
        }

        void InitServerList()
        {
            // When Main.Inst.IsSDK is false, the server list comes from TempServerConfig.
            // Otherwise no items are created and only Restoration runs.
            if (!Main.Inst.IsSDK)
            {
                // Starting bounds of 2 by 1 cells match half of the 4 by 2 view, so on this path
                // the content is never scaled below one screen.
                xMax = 2f;
                yMax = 1f;
                long[] ids = ConfigManager.Instance.GetConfigSidDic<TempServerConfig>();
                for (int i = 0; i < ids.Length; i++)
                {
                    TempServerConfig tempServerConfig = ConfigManager.Instance.GetConfigFromDic<TempServerConfig>(ids[i]);
                    // The own server is the config whose IP and port equal the player's. Its cell
                    // becomes selfServerXY, which the reset button and its arrow use.
                    if (tempServerConfig.IP.Equals(PlayerModel.Ip) && tempServerConfig.Port == PlayerModel.Port)
                    {
                        selfServerXY = GetXYById((int)tempServerConfig.id);
                        mSelfServerIcon.LoadImage(tempServerConfig.atlasPath, tempServerConfig.spriteName, (image) =>
                        {
                        }, tempServerConfig.matPath);

                        mSelfServerId.text = String.Format("#{0}", tempServerConfig.id);

                        selfServerId = (int)tempServerConfig.id;
                    }
                    InitItem(tempServerConfig);
                }


                // The content grows by xMax / 2 in width and by yMax in height. Bounds of xMax = 3
                // and yMax = 2 make it 1.5 times as wide and 2 times as high.
                float sizex = xMax;
                sizex /= 2;
                sizex = Mathf.Max(0, sizex);
                float sizey = yMax;
                sizey = Mathf.Max(0, sizey);
                scrollContent.sizeDelta = new Vector2(scrollContent.sizeDelta.x * sizex, scrollContent.sizeDelta.y * sizey);
            }

            Restoration();
        }

        void InitItem(TempServerConfig _config)
        {
            TempServerConfig config = _config;
            GameObject _item = UIUtils.AddChild(mServerItem);
            _item.transform.SetParent(scrollContent, false);

            Vector2 coord = GetXYById((int)_config.id);

            float tempx = coord.x;
            float tempy = coord.y;

            // The bounds grow with each server's coordinate rounded away from zero, so a cell at
            // -1.5 counts as 2.
            xMax = Mathf.Max(xMax, Mathf.Abs((float)Math.Round(tempx, MidpointRounding.AwayFromZero)));
            yMax = Mathf.Max(yMax, Mathf.Abs((float)Math.Round(tempy, MidpointRounding.AwayFromZero)));

            leftMax = -xMax;
            rightMax = xMax;

            upMax = yMax;
            lowerMax = -yMax;

            RectTransform rt = _item.GetComponent<RectTransform>();
            _item.name = "" + _config.id;
            _item.SetActive(true);

            MapWorldSeverItem mapWorldSeverItem = _item.GetComponent<MapWorldSeverItem>();
            if (null == mapWorldSeverItem)
            {
                mapWorldSeverItem = _item.AddComponent<MapWorldSeverItem>();
            }
            // Clicking the item opens or toggles the function menu at this item's position.
            mapWorldSeverItem.Init(_config, delegate ()
            {
                CreateFuncUI(mapWorldSeverItem.transform.localPosition, _config);
            });

            // The item sits at its cell centre in content space. For example, cell (-0.5, 0.5)
            // with 480 by 540 cells is placed at (-240, 270).
            rt.anchoredPosition = new Vector2(tempx * xDistance, tempy * yDistance);

        }

        /// <summary>
        /// Walks a square spiral of cells out from the origin, with run lengths 1, 1, 2, 2, 3, 3
        /// and so on, counting ids from 1. It returns the cell centre offset by half a cell. Ids 1
        /// to 4 give (-0.5, 0.5), (0.5, 0.5), (0.5, -0.5) and (-0.5, -0.5), ids 5 and 6 give (-1.5,
        /// -0.5) and (-1.5, 0.5), and ids of 0 or less return zero.
        /// </summary>
        Vector2 GetXYById(int _id)
        {
            if (_id <= 0)
            {
                return Vector2.zero;
            }
            int x = 0;
            int y = 0;
            int currentID = 1;
            for (int i = 1; i > 0; i++)
            {
                // Odd passes move right and then down, even passes left and then up; the loop ends
                // only through a return.
                int step = i % 2 == 0 ? -1 : 1;
                Func<bool, bool> get = (isX) =>
                {
                    for (int k = 0; k < i; k++)
                    {
                        if (_id == currentID)
                        {
                            return false;
                        }

                        if (isX)
                        {
                            x += step;
                        }
                        else
                        {
                            y -= step;
                        }
                        currentID++;
                    }
                    return true;
                };

                if (!get(true))
                {
                    return (new Vector2(x - 0.5f, y + 0.5f));
                }
                if (!get(false))
                {
                    return (new Vector2(x - 0.5f, y + 0.5f));
                }
            }
            return Vector2.zero;
        }

        /// <summary>
        /// Toggles the shared function menu. Clicking a different server, or the same one while the
        /// menu is hidden, rebuilds its buttons and shows it at that item, and clicking the same
        /// server while the menu is shown hides it. The first click loads the prefab, and setup
        /// runs in its InitCallback.
        /// </summary>
        void CreateFuncUI(Vector3 logicPos, TempServerConfig tempConfig)
        {
            if (floatFuncUI != null)
            {
                if (floatFuncUI.transform.localPosition != logicPos || !floatFuncUI.isShow)
                {
                    InitFuncmenuBtn(tempConfig);
                    floatFuncUI.SetParentShow(scrollContent, logicPos);
                }
                else
                {
                    floatFuncUI.HideUI(null);
                }
            }
            else
            {
                ResourceTool.CreatObj(CirclePath, (GameObject go) =>
                {
                    floatFuncUI = go.GetComponent<FuncMenuController>();
                    floatFuncUI.InitCallback = () =>
                    {
                        InitFuncmenuBtn(tempConfig);
                        floatFuncUI.SetParentShow(scrollContent, logicPos);
                        floatFuncUI.transform.localScale = Vector3.one;
                    };
                });
            }
        }

        void InitFuncmenuBtn(TempServerConfig tempConfig)
        {
            Transform parent = floatFuncUI.transform.Find("BtnS");
            GameObject BtnPref = floatFuncUI.transform.Find("BtnPref2").gameObject;
            List<string> textGroup = new List<string>();
            List<string> iconGroup = new List<string>();
            textGroup.Add(Lang.get("Map_Func_Name_15", new object[0]).ToString());
            textGroup.Add(Lang.get("MapWorldWindow_Desc4"));
            iconGroup.Add("Map_Def");
            iconGroup.Add("Basic");
            floatFuncUI.InitFuncBtn(parent, BtnPref, textGroup, iconGroup, (index, trans) =>
            {
                // Index 1 closes this window when the chosen server is the player's own and
                // otherwise shows the MapWorldWindow_Desc1 message. Any other index hides the
                // menu.
                if (index ==1)
                {
                    //跳转到所在服的地图
                    if (PlayerModel.Ip.Equals(tempConfig.IP) && PlayerModel.Port == tempConfig.Port)
                    {
                        ShowWindowManager.Instance.CloseUI(Def.eWindowType.MapWorldWindow);
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("MapWorldWindow_Desc1"), 0.5f);
                    }
                }
                else
                {
                    floatFuncUI.HideUI(null);
                }
            }, true);
        }
    }
}
